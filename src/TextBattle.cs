/*
 * Runs the battle dialogue box: showing slides the panel in, labels the speaker and types the text
 * one character per frame, while hiding slides the panel out and clears the text.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TextBattle : TextAct {

  public override IEnumerator ShowText(string key, string mood, Individuals person, string text) {
    char[] textChars = text?.ToCharArray();
    System.Text.StringBuilder tx = new System.Text.StringBuilder();

    // Null or empty text only slides the panel away.
    if (string.IsNullOrEmpty(text)) {
      mainTrans.DOAnchorPosY(hiddenY, .5f);
      yield break;
    }

    mainTrans.DOAnchorPosY(shownY, .5f);

    FindObjectsOfType<BattleAnimal>();

    // Narrator and major lines hide the name tag; any other key is shown with its first letter
    // capitalised, e.g. "fox" as "Fox".
    if (key != "narrator" && key != "major") {
      char[] name = key.ToCharArray();
      name[0] = char.ToUpper(name[0]);
      string nameToString = name.ArrayToString();

      _leftNameBg.enabled = true;
      _leftNameText.enabled = true;
      _leftNameText.text = nameToString;

    } else {
      _leftNameBg.enabled = false;
      _leftNameText.enabled = false;
    }


    // Appends one character per frame, so a 40-character line takes 40 frames, and then pauses for
    // 0.2 seconds.
    for (int i = 0; i < textChars.Length; i++) {
      tx.Append(textChars[i]);
      mainText.text = tx.ToString();
      yield return 0;
    }

    yield return new WaitForSeconds(0.2f);
  }

  public override IEnumerator HideText() {
    mainTrans.DOAnchorPosY(hiddenY, .4f);
    yield return new WaitForSeconds(0.4f);

    mainText.text = "";
  }

  /// <summary>
  /// Caches the panel transform and its x so that HideDirect can snap the panel to hiddenY at once;
  /// registration is skipped in debug mode.
  /// </summary>
  protected override void OnEnable() {
    mainTrans = GetComponent<RectTransform>();
    mainX = mainTrans.anchoredPosition.x;
    if (!_debugMode) {
      ControllerAct.diff.SetControl(this);
    }

    HideDirect();
  }

  void Start() {
    if (!_debugMode) {
      ControllerAct.diff.SetControl(this);
    }
  }

  protected override void HideDirect() {
    mainTrans.anchoredPosition = new Vector2(mainX, hiddenY);
    mainText.text = "";
  }
}
