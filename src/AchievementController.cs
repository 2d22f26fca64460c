/*
 * Tracks which achievements the player earns and queues their on-screen announcements. On enable
 * it subscribes CheckAchievements to the event's update and YearAchievementDisplay to the new-year
 * event, resets its lists and loads the ever-met names. Each check, once the game is ready, tests
 * every achievement already available for the current year against its conditions. Passing ones go
 * into the current-run list and the ever-met list, and first-time current ones are queued in
 * _showAchievements. A coroutine then hands the queue to AchievementNotification one item at a
 * time, waiting on its Available flag. If ScreenOrientation.Instance is missing on enable, it
 * loads scene 0 and subscribes nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class MetAchievement
{
    public List<string> name;
    public MetAchievement()
    {
        name = new List<string>();
    }
    /// <summary>
    /// Copies the name list, so later additions to this object leave the source untouched.
    /// </summary>
    public MetAchievement(MetAchievement list)
    {
        name = new List<string>(list.name);
    }
}

public class AchievementController : MonoBehaviour
{
    #region Instance

    static AchievementController _instance;

    /// <summary>
    /// Caches the first object found in the scene; when none exists it logs and returns null, and
    /// searches again on the next access.
    /// </summary>
    public static AchievementController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchievementController>();
            }
            if (_instance == null)
            {
                Debug.Log("[AchievementNotification] Couldn't find Notification Game Object!");
            }
            return _instance;
        }
    }

    #endregion

    #region References

    [SerializeField] private SOEvent _event;
    [Header("Achievements")]
    [SerializeField] private List<SOAchiement> _achievements = new List<SOAchiement>();

    public List<Color> _stampColors;
    #endregion

    #region Variables

    private List<SOAchiement> _showAchievements;
    private bool _portraitMode;
    public MetAchievement _onceMetAchievements;
    public MetAchievement _currentAchievements;

    private IEnumerator _notificationsRoutine;

    #endregion

    #region Properties

    public List<SOAchiement> Achievements
    {
        get
        {
            Debug.Log("[AchievementController] Returning " + _achievements.Count + " achievements");
            return _achievements;
        }
        set
        {
            // Replaces the list only when the new one is non-empty and starts with a non-null
            // entry, but the book is refreshed with the current list either way.
            if (value.Count > 0 && value[0] != null) _achievements = value;
            AchievementBook.Instance?.SetUpList(_achievements, ScreenOrientation.Instance.PortraitMode);
        }
    }

    #endregion

    #region GetSets

    /// <summary>
    /// Returns the number of year-bound achievements
    /// </summary>
    /// <param name="max">TRUE = GetTotalAchievements</param>
    /// <returns>(if TRUE) Returns total count || (if FALSE) returns count of ever met ones</returns>
    public int GetAchievementsNumber(bool max = false)
    {
        // Year-bound means an availability year above zero; for example, entries with years 0, 0
        // and 3 give a max count of 1.
        List<SOAchiement> l = _achievements.FindAll(it => it.availableAchievementYear > 0);
        if (max) return l.Count;
        // Counts against the ever-met list, not the current-run list.
        return l.FindAll(it => _onceMetAchievements.name.Contains(it.name)).Count;
    }

    /// <summary>
    /// Returns the number of destinies (achievements available from year 0)
    /// </summary>
    /// <param name="max">TRUE = GetTotalAchievements</param>
    /// <returns>(if TRUE) Returns total count || (if FALSE) returns count of ever met ones</returns>
    public int GetDestiniesNumber(bool max = false)
    {
        List<SOAchiement> l = _achievements.FindAll(it => it.availableAchievementYear == 0);
        if (max) return l.Count;
        return l.FindAll(it => _onceMetAchievements.name.Contains(it.name)).Count;
    }
    #endregion

    #region Init/Destroy

    private void OnEnable()
    {
        if (ScreenOrientation.Instance == null)
        {
            SceneManager.LoadSceneAsync(0);
            return;
        }

        _event.OnUpdate += CheckAchievements;
        VariableAct.diff.OnNewYear += YearAchievementDisplay;

        _showAchievements = new List<SOAchiement>();
        _portraitMode = ScreenOrientation.Instance.PortraitMode;
        // Fresh empty lists are made before loading, so they exist even if the load supplies
        // nothing.
        _onceMetAchievements = new MetAchievement();
        _currentAchievements = new MetAchievement();

        SaveSystem.Load<MetAchievement>("MetAchievements", LoadMetAchieve, true);
    }

    private void OnDisable()
    {
        _event.OnUpdate -= CheckAchievements;
        if (VariableAct.diff != null) VariableAct.diff.OnNewYear -= YearAchievementDisplay;
    }

    #endregion

    #region Save/Load Methods

    public MetAchievement SaveAchievements()
    {
        // Only the ever-met list is written here; the current-run list is returned for the caller
        // to store and later pass back through LoadAchievements.
        SaveSystem.Save("MetAchievements", _onceMetAchievements, true);
        return _currentAchievements;
    }

    private void LoadMetAchieve(MetAchievement list, bool full)
    {
        if (full) _onceMetAchievements = new MetAchievement(list);
    }

    public bool HasMetAchievement(string a)
    {
        return _onceMetAchievements.name.Contains(a);
    }
    public bool HasCurrentAchievement(string a)
    {
        return _currentAchievements.name.Contains(a);
    }

    public void LoadAchievements(MetAchievement _achievSave)
    {
        _currentAchievements = new MetAchievement(_achievSave);
    }

    #endregion

    public void YearAchievementDisplay(int year)
    {
        // Year 0 and below never trigger a yearly display.
        if (year < 1) return;
        // A year restored from a save (before the game is ready) is not a new one.
        if (!GameSave.GameReady) return;
        AchievementYearlyDisplay.Instance?.ShowYearlyAchievements(year, _portraitMode);
    }

    /// <summary>
    /// If proper conditions are meet, then add it to it's lists
    /// </summary>
    private void CheckAchievements()
    {
        if (!GameSave.GameReady)
            return;

        float year = VariableAct.diff.Year;
        for (int i = 0; i < _achievements.Count; i++)
        {
            //For each achievement already available this year
            if (_achievements[i].availableAchievementYear <= year)
            {
                bool isGood = true;

                //For all condition inside the achievement
                foreach (AchievementCondition condition in _achievements[i].conditions)
                {
                    // Stops at the first failed condition; an achievement with no conditions
                    // passes as soon as its year is reached.
                    if (!isGood) break; //If failed, exit current condition, go to next achievement

                    float value = VariableAct.diff.GetValue(condition.variableName).AsNumber;
                    switch (condition.operation)
                    {
                        // Comparisons are strict: with a target of 10, a value of exactly 10 fails
                        // both above and below.
                        case Ope.above: if (value <= condition.value) isGood = false; break;
                        case Ope.below: if (value >= condition.value) isGood = false; break;
                        case Ope.equal: if (value != condition.value) isGood = false; break;
                        case Ope.notequal: if (value == condition.value) isGood = false; break;
                        default: break;
                    }
                }

                if (isGood)
                {
                    // Queued for display only the first time in the current run, so a name met in
                    // an earlier run is announced again in a new run.
                    if (!_currentAchievements.name.Contains(_achievements[i].name))
                    {
                        _currentAchievements.name.Add(_achievements[i].name);
                        _showAchievements.Add(_achievements[i]);
                    }
                    if (!_onceMetAchievements.name.Contains(_achievements[i].name))
                    {
                        _onceMetAchievements.name.Add(_achievements[i].name);
                        // Once more than 53 names are ever met, each further new one reports
                        // again, e.g. the 54th and every later one.
                        if (_onceMetAchievements.name.Count > 53) SocialAct.diff.ReportAchievement("af_stamps");
                    }
                }
            }
        }

        if (_showAchievements.Count > 0)
            DisplayAchievements();
    }

    private void DisplayAchievements()
    {
        // The queue is not cleared on restart, so the new routine picks up remaining items
        // together with the new ones.
        if (_notificationsRoutine != null)
        {
            StopCoroutine(_notificationsRoutine);
            _notificationsRoutine = null;
        }
        _notificationsRoutine = ShowNotifications();
        try
        {
            StartCoroutine(_notificationsRoutine);
        }
        catch { }
    }

    private IEnumerator ShowNotifications()
    {
        // Counter is the queue length at start; each pass removes one head item and decrements it.
        int counter = _showAchievements.Count;
        while (counter > 0)
        {
            while (AchievementNotification.Instance == null) yield return 0;

            // The head is removed only after its notification finishes, so a restarted routine
            // finding the notification busy waits, then drops that already-shown head rather than
            // showing it twice.
            if (AchievementNotification.Instance != null && !AchievementNotification.Instance.Available)
            {
                while (!AchievementNotification.Instance.Available) yield return 0;
                _showAchievements.RemoveAt(0);
                counter--;
            }

            // Shows the head, then waits until the notification sets Available again before
            // removing it.
            if (_showAchievements.Count > 0 && _showAchievements[0] != null)
            {
                AchievementNotification.Instance?.ShowNotification(_showAchievements[0]);
                yield return 5;

                while (!AchievementNotification.Instance.Available) yield return 0;
                _showAchievements.RemoveAt(0);
                counter--;
            }
            else
            {
                // A null head is dropped without being shown.
                if (_showAchievements.Count > 0) _showAchievements.RemoveAt(0);
                counter--;
            }
        }
        _showAchievements.Clear();
        _notificationsRoutine = null;
    }
}
