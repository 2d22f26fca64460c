/*
 * Records which ending the player reached and plays the end-screen sequence. Awake hides the
 * screen, registers it in the static diff, and asks SaveSystem to load the saved MetEnds under
 * "MetDeaths". Show turns the current story node into an ending name, records it once, saves, and
 * starts the EndController coroutine. The book, people, achievement and restart handlers do
 * nothing until that coroutine has finished and set triggered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class EndScreen : MonoBehaviour
{
    private RectTransform _mainRect;
    public MetEnds gameoverMet;

    public GameObject thumbLandscape;
    public GameObject thumbPortrait;
    public GameObject title;
    public GameObject deathscreen;
    public int deathNumber=8;
    public static EndScreen diff;
    public string currentNodeName;
    public Image Background;

    private bool triggered = false;

    private void Awake()
    {
        Hide();
        gameoverMet = new MetEnds();
        SaveSystem.Load<MetEnds>("MetDeaths", LoadDeaths, true);

        diff = this;
    }

    /// <summary>
    /// With max true this returns the configured total, 8 by default; otherwise it returns how many
    /// distinct endings gameoverMet holds.
    /// </summary>
    public int GetEndsNumber(bool max=false)
    {
        if (max)
            return deathNumber;
        return gameoverMet.name.Count;
    }

    /// <summary>
    /// SaveSystem.Load callback; when full is false, the empty MetEnds created in Awake stays in
    /// place.
    /// </summary>
    private void LoadDeaths(MetEnds ends, bool full)
    {
        if (full)
        {
            gameoverMet = ends;
        }
    }
    
    
    public void Show()
    {
        transform.parent.Find("TitleScreen").gameObject.SetActive(false);
        ControllerAct.diff.InGame = false;
        currentNodeName = ControllerAct.diff.CurrentNode.name;
        // Both triumph nodes become one of two ending names, chosen by whether the "napoleon"
        // story variable is above zero, so the recorded name can differ from the node name.
        if (currentNodeName == "BirdTriumph" || currentNodeName == "DogTriumph")
        {
            bool isNapoleon = VariableAct.diff.GetValue("napoleon").AsNumber > 0;
            currentNodeName = (isNapoleon) ? "EndCabalVictory" : "EndSquealerVictory";
        }
        // A name is stored only once, so a repeated ending neither saves again nor reports the
        // achievement again; the eighth distinct name makes Count exceed 7 and reports
        // "af_endings".
        if (!gameoverMet.name.Contains(currentNodeName))
        {
            gameoverMet.name.Add(currentNodeName);
            SaveSystem.Save<MetEnds>("MetDeaths", gameoverMet, true);
            if (gameoverMet.name.Count > 7)
            {
                SocialAct.diff.ReportAchievement("af_endings");
            }
        }
        gameObject.SetActive(true);
        // Only the thumb object that matches the current orientation stays active.
        if (ScreenOrientation.Instance.isLandscape)
        {
            thumbLandscape.SetActive(true);
            thumbPortrait.SetActive(false);
        }
        else
        {
            thumbLandscape.SetActive(false);
            thumbPortrait.SetActive(true);
        }

        StartCoroutine("EndController");
    }

    /// <summary>
    /// Fades the background from opaque to clear over 0.5 s, then waits for any key or held mouse
    /// button. It fades back to opaque so the deathscreen and title switch off unseen, then fades
    /// out and disables the background; only after that does triggered unlock the buttons.
    /// </summary>
    private System.Collections.IEnumerator EndController()
    {
        Background.DOFade(1f, 0f);
        Background.DOFade(0f, 0.5f);

        yield return new WaitForSeconds(0.5f);
        while (!GetAnyInput())
        {
            yield return 0;
        }
        
        Background.DOFade(1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        
        deathscreen.SetActive(false);
        title.SetActive(false);
        Background.DOFade(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Background.gameObject.SetActive(false);
        triggered = true;
    }

    public void ShowBook()
    {
        if (!triggered)
            return;
        Menu.diff.ShowHandbook();
    }

    public void ShowPeople()
    {
        if (!triggered)
            return;
        Menu.diff.ShowPopulation();
    }

    public void ShowAchieve()
    {
        if (!triggered)
            return;
        Menu.diff.ShowAchievements();
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the saved game, sets the "secondplay" preference to 1 and reloads scene index 0.
    /// </summary>
    public void Restart()
    {
        if (!triggered)
            return;
        GameSave.ClearSaveData(true);
        PlayerPrefs.SetInt("secondplay", 1);
        SceneManager.LoadSceneAsync(0);
    }

    private bool GetAnyInput()
    {
        return Input.anyKey;
    }
}
