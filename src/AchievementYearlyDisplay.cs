/*
 * Slides an achievement panel on screen, shows the achievements of the previous year and then of
 * the given year page by page on key presses, and slides the panel away again.
 * ShowYearlyAchievements clears ControllerAct.diff.InGame and starts a coroutine that sets it back
 * only after the hide tween. DisplayAchievements fills the slot objects for the current
 * orientation from AchievementBook.Instance.AchievementList. The coroutine keeps paging while that
 * list holds an entry whose Year and Page match its counter. DisplayYear writes one label into
 * every year text.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using TMPro;
using Yarn.Unity;

public class AchievementYearlyDisplay : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance; once the object is destroyed, Unity's overloaded null check
    /// treats it as null and the scene is searched again.
    /// </summary>
    private static AchievementYearlyDisplay _instance;
    
    [Header("Settings")]
    [SerializeField] TextMeshProUGUI[] _yearText;
    [SerializeField] GameObject[] _portraitAchievementPositions;
    [SerializeField] GameObject[] _landscapeAchievementPositions;
    
    [Space]
    [SerializeField] Vector3 _hidePosition;
    [SerializeField] Vector3 _showPosition;

    private int _pageNumber;
    private int _maxBookPageNumber;
    private RectTransform _achievementTransform;

    /// <summary>
    /// Logs and then returns null when no AchievementYearlyDisplay exists in the scene, so callers
    /// get null rather than an exception here.
    /// </summary>
    public static AchievementYearlyDisplay Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<AchievementYearlyDisplay>();
            }
            
            if (_instance == null) {
                Debug.Log("[AchievementYearlyDisplay] Couldn't find Notification Game Object!");
            }
            
            return _instance;
        }
    }

    /// <summary>
    /// Runs on every enable, so the panel starts at the hidden position no matter where the last
    /// tween left it.
    /// </summary>
    void OnEnable() {
        _achievementTransform = GetComponent<RectTransform>();
        _achievementTransform.localPosition = _hidePosition;
    }

    public void ShowYearlyAchievements(int year, bool portraitMode)
    {
        // Stays false for the whole display; the coroutine sets it back to true half a second
        // after the hide tween starts.
        ControllerAct.diff.InGame=false;
        StartCoroutine(_showYearlyAchievement(year, portraitMode));
    }
    
    private bool _portraitLeft = true;

    private IEnumerator _showYearlyAchievement(int year, bool portraitMode)
    {
        // Shared by both year loops and not reset between them, so the page lookup for the current
        // year continues from the count reached for the previous year.
        int page = 0;
        bool nextpage;
        // The 0.5 s tween is not awaited, so input is already polled while the panel is still
        // moving.
        _achievementTransform.DOLocalMove(_showPosition, 0.5f);
        // The key press that led here is not read as input for the first page.
        yield return null;

        // Only years above 1 show a previous year first; for year 3 the panel shows the "Year Two"
        // pages, then "Year Three".
        if (year > 1) {
            DisplayYear(year - 1.0f);

            do {
                // A false return means the slots filled up; after a key press the entries past
                // the slots are placed from the first slot, and count as the next page.
                if (!DisplayAchievements(year - 1, page, portraitMode)) {
                    while (!GetAnyInput()) {
                        yield return null;
                    }
                    DisplayAchievements(year - 1, page, portraitMode, true);
                    page++;
                    // Skips a frame so the key press that showed the overflow entries is not read
                    // again; anyKeyDown stays true for that whole frame.
                    yield return null;
                }

                while (!GetAnyInput()) {
                    yield return null;
                }
                page++;

                nextpage = false;

                // Another page follows only if some entry of the previous year has a Page equal to
                // the advanced counter; after page 0, the loop goes on only if an entry with Page
                // 1 exists.
                foreach (ListLink l in AchievementBook.Instance.AchievementList) {
                    if ((year - 1) == l.Year && page == l.Page) {
                        nextpage = true;
                        break;
                    }
                }

                yield return null;
            } while (nextpage);
        }

        DisplayYear(year);

        do {
            if (!DisplayAchievements(year, page, portraitMode)) {
                while (!GetAnyInput()) {
                    yield return null;
                }
                DisplayAchievements(year, page, portraitMode, true);
                page++;
                yield return null;
            }

            while (!GetAnyInput()) {
                yield return null;
            }
            page++;

            nextpage = false;

            foreach (ListLink l in AchievementBook.Instance.AchievementList) {
                if (year == l.Year && page == l.Page) {
                    nextpage = true;
                    break;
                }
            }

            // No frame is skipped after the last page, so the hide tween starts in the same frame
            // as the final key press.
            if (nextpage) {
                yield return null;
            }
        } while (nextpage);
        
        _achievementTransform.DOLocalMove(_hidePosition, 0.5f);
        // Waits out the hide tween before giving control back to the game.
        yield return new WaitForSeconds(0.5f);
        ControllerAct.diff.InGame=true;
    }

    /// <summary>
    /// Fills the achievement slots with the achievements of the given year.
    /// </summary>
    /// <returns>False when the slots run out before all achievements are placed.</returns>
    private bool DisplayAchievements(int year, int page, bool portraitMode, bool secondPass = false)
    {
        if (portraitMode) {
            Debug.Log("[AchievementYearlyDisplay] Achievement count stored in list: " + AchievementBook.Instance.AchievementList.Count);

            // The second pass skips the entries the slots held in the first one.
            int index = (secondPass ? -_portraitAchievementPositions.Length : 0);

            // Entries are taken in list order, and each entry of the year advances index whether
            // or not it is written. With 6 slots and 8 entries, the first pass fills slots 0–5 and
            // returns false at the seventh. The second pass starts at -6, skips six entries,
            // writes the last two to slots 0 and 1, then clears slots 2–5.
            foreach (ListLink l in AchievementBook.Instance.AchievementList) {
                if (year == l.Year) {
                    if (_portraitAchievementPositions.Length == index) {
                        return false;
                    }
                    if (index >= 0) _portraitAchievementPositions[index].GetComponent<AchievementSlot>().Achievement = l.Achievement;
                    index++;
                }
            }

            // Clears the slots past the last entry so a shorter page does not keep achievements
            // from the page shown before it.
            for (; index < _portraitAchievementPositions.Length; index++) {
                if (index < _portraitAchievementPositions.Length) {
                    _portraitAchievementPositions[index].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        } else if (!portraitMode ) {
            int index = (secondPass ? -_landscapeAchievementPositions.Length : 0);

            foreach (ListLink l in AchievementBook.Instance.AchievementList) {
                if (year == l.Year) {
                    // As in portrait, a year with more entries than landscape slots is paged.
                    if (_landscapeAchievementPositions.Length == index) {
                        return false;
                    }
                    if (index >= 0) _landscapeAchievementPositions[index].GetComponent<AchievementSlot>().Achievement = l.Achievement;
                    index++;
                }
            }

            for (; index < _landscapeAchievementPositions.Length; index++) {
                if (index < _landscapeAchievementPositions.Length) {
                    _landscapeAchievementPositions[index].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        }

        // Also returned when the year has no entries, in which case every slot has been cleared.
        return true;
    }

    /// <summary>
    /// Takes a float because it is called with year - 1.0f; years above 4 show as year 4.
    /// </summary>
    private void DisplayYear(float year)
    {
        string display = " ";

        // The float cases match only whole values, so a negative or fractional year matches none
        // and leaves the label as a single space.
        switch (year > 4.0f ? 4.0f : year) {
            case 0.0f: display = "Destinies"; break;
            case 1.0f: display = "Year One"; break;
            case 2.0f: display = "Year Two"; break;
            case 3.0f: display = "Year Three"; break;
            case 4.0f: display = "Year Four and above"; break;
        }

        for (int i = 0; i < _yearText.Length; i++) {
            _yearText[i].text = display;
        }
    }

    private bool GetAnyInput()
    {
        // anyKeyDown is true only in the frame a key or mouse button goes down, so a held key does
        // not page repeatedly.
        return Input.anyKeyDown;
    }
}
