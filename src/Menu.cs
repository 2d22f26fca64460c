using System;
using UnityEngine;

/// <summary>
/// Shows one panel at a time (settings, handbook, population, achievements) and pauses the game
/// while it is open. Lives on an object that stays active, with AchievementBook, PortraitsController
/// and the AchieveMagnifier child.
/// </summary>
public class Menu : MonoBehaviour
{
    private static Menu _diff;

    /// <summary>
    /// Lazily found singleton; null while no active Menu exists.
    /// </summary>
    public static Menu diff
    {
        get
        {
            if (_diff == null)
                _diff = FindObjectOfType<Menu>();
            return _diff;
        }
    }

    [SerializeField] private GameObject _settingsPanel;
    [SerializeField] private GameObject _handbookPanel;
    [SerializeField] private GameObject _populationPanel;
    [SerializeField] private GameObject _achievementsPanel;

    public Action OnHideMenu;

    private GameObject _shownPanel;
    private bool _resumeGame;

    /// <summary>
    /// Escape calls this every time, so it also closes the settings when they are already shown.
    /// </summary>
    public void ShowSettingsMenu()
    {
        if (_shownPanel == _settingsPanel)
        {
            HideMenu();
            return;
        }
        ShowPanel(_settingsPanel);
    }

    public void ShowHandbook()
    {
        ShowPanel(_handbookPanel);
    }

    public void ShowPopulation()
    {
        ShowPanel(_populationPanel);
        PortraitsController.diff.ShowPortraits();
    }

    public void ShowAchievements()
    {
        ShowPanel(_achievementsPanel);
        // The book lives on this always-active object, so its OnEnable rebuild is done here on each show.
        AchievementBook.Instance.SetUpList(AchievementController.Instance.Achievements, ScreenOrientation.Instance.PortraitMode);
    }

    /// <summary>
    /// Closes the shown panel (the panels' back buttons) and resumes the game only if it was
    /// running when the first panel opened.
    /// </summary>
    public void HideMenu()
    {
        if (_shownPanel == null)
            return;
        _shownPanel.SetActive(false);
        _shownPanel = null;
        if (OnHideMenu != null)
            OnHideMenu();
        if (_resumeGame)
            ControllerAct.diff.InGame = true;
    }

    /// <summary>
    /// Switching from one panel to another keeps the state saved when the first one opened. On the
    /// title screen there is no ControllerAct yet, so there is no game to pause.
    /// </summary>
    private void ShowPanel(GameObject panel)
    {
        if (_shownPanel != null)
            _shownPanel.SetActive(false);
        else
            _resumeGame = ControllerAct.diff != null && ControllerAct.diff.InGame;

        if (ControllerAct.diff != null)
            ControllerAct.diff.InGame = false;
        panel.SetActive(true);
        _shownPanel = panel;
    }
}
