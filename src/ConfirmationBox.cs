/*
 * Shows one persistent confirm dialog: the first instance survives scene loads, and later copies
 * destroy themselves in Awake. Init fills the three texts from localisation keys and slides the
 * panel from y 900 to 0. Buttons are accepted only after that slide ends. Either button then
 * blocks further presses, calls the callback with true (left) or false (right), plays a tap and
 * slides back up before hiding.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
///     Confirm box to reset, overwrite, finish, do a crime
/// </summary>
public class ConfirmationBox : MonoBehaviour
{
  private Action<bool> OnValid;
  public static ConfirmationBox diff;
  public TMP_Text          label;
  public TMP_Text          left;
  public TMP_Text          right;
  private RectTransform    trans;
  /// <summary>
  /// False while sliding or hidden, so a double tap cannot call the callback twice.
  /// </summary>
  private bool             isAvailable;

  private void Awake()
  {
    if (diff != null)
    {
      Destroy(gameObject);
      return;
    }
    diff = this;
    DontDestroyOnLoad(gameObject);
    trans                   = GetComponent<RectTransform>();
    // Parked off-screen at y 900 and inactive until Init.
    trans.anchoredPosition = new Vector2(0, 900);
    gameObject.SetActive(false);
  }

  /// <summary>
  ///     Initiate the confirm box at upper position
  /// </summary>
  public void Init(Action<bool> onValid, string keyLabel, string keyLeft = "ui_confirm",
                   string       keyRight = "ui_cancel")
  {
    // A new Init replaces any earlier callback.
    OnValid = onValid;
    gameObject.SetActive(true);
    label.text        = Util.GetLoc(keyLabel);
    left.text         = Util.GetLoc(keyLeft);
    right.text        = Util.GetLoc(keyRight);
    trans.DOAnchorPosY(0, 0.4f).SetEase(Ease.OutSine).OnComplete(() => { isAvailable = true; });
  }

  /// <summary>
  ///     Go down and return Value = true
  /// </summary>
  public void LeftButton()
  {
    if (!isAvailable)
    {
      return;
    }
    isAvailable = false;

    // The callback runs before the slide-out starts.
    OnValid?.Invoke(true);
    AudioController.Instance.PlaySound("tap");
    trans.DOAnchorPosY(900, 0.3f).SetEase(Ease.OutSine).OnComplete(() => { gameObject.SetActive(false); });
  }

  /// <summary>
  ///     Go down and return Value = false
  /// </summary>
  public void RightButton()
  {
    if (!isAvailable)
    {
      return;
    }
    isAvailable = false;

    OnValid?.Invoke(false);
    AudioController.Instance.PlaySound("tap");
    trans.DOAnchorPosY(900, 0.3f).SetEase(Ease.OutSine).OnComplete(() => { gameObject.SetActive(false); });
  }
}
