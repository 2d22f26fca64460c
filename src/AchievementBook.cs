/*
 * Lays out achievements as a paged book of slot objects. SetUpList groups achievements by
 * availableAchievementYear: year 0 goes into the destinies list, and each later year becomes one
 * book page in the achievement list. ShowBookPage and ShowDestiniesPage copy one page's entries
 * into the AchievementSlot components of the portrait or landscape slot arrays, picked by
 * ScreenOrientation.Instance.PortraitMode, and empty the slots left over. The shown position is
 * kept in fields, so ShowBookPage(change), ShowNextPage and ShowPreviousPage can step relative to
 * it. SetUpList must run before paging, because the page bounds come from it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AchievementBook : MonoBehaviour {

    private static AchievementBook _instance;
        /// <summary>
        /// Found with FindObjectOfType on first access and cached; while no AchievementBook exists
        /// in the scene it returns null and repeats the search on each access.
        /// </summary>
        public static AchievementBook Instance
        {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchievementBook>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// SetUpList clears the list this returns and then assigns a new one, so a reference taken
    /// before a rebuild ends up empty rather than refreshed.
    /// </summary>
    public List<ListLink> AchievementList
    {
        get { return _achievementList; }
    }   
    
    public List<ListLink> DestiniesList
    {
        get { return _destiniesList; }
    }

    /// <summary>
    /// Anything assigned in the Inspector is dropped when OnEnable calls SetUpList.
    /// </summary>
    [SerializeField]
    List<ListLink> _achievementList = new List<ListLink>();

    private List<ListLink> _destiniesList = new List<ListLink>();

    [Header("Settings")]
    [SerializeField]
    private GameObject[] _portraitAchievementPositions;

    [SerializeField]
    private GameObject[] _portraitDestiniesPositions;

    [SerializeField]
    private GameObject[] _landscapeAchievementPositions;

    [SerializeField]
    private GameObject[] _landscapeDestiniesPositions;

    [SerializeField]
    private TextMeshProUGUI[] _yearDisplay;

    [SerializeField]
    private TextMeshProUGUI[] _yearDestiniesDisplay;

    /// <summary>
    /// Half of the shown book page, 0 or 1 in portrait; ShowBookPage(change) steps through it
    /// before moving to another book page.
    /// </summary>
    private int _pageNumber;

    /// <summary>
    /// Index of the shown book page, which is the achievement year minus one.
    /// </summary>
    private int _bookPageNumber;

    private int _pageDestinyNumber;

    private int _bookPageDestinyNumber;

    /// <summary>
    /// Last year reached by the SetUpList scan; ShowBookPage accepts book pages below it, so with
    /// years 0 to 3 filled it is 3 and book pages 0 to 2 are valid.
    /// </summary>
    private int _maxBookPageNumber;

    private int _maxDestiniesBookPageNumber;

    /// <summary>
    /// Raised at the start of every ShowBookPage and ShowDestiniesPage call, including requests
    /// that ShowBookPage then rejects.
    /// </summary>
    public System.Action OnSwitchPage;

    private void OnEnable()
    {
        Debug.Log("ACHIEVEMENT COUNT: " + AchievementController.Instance.Achievements.Count);

        // Rebuilds the pages on every enable, so they match AchievementController's achievements
        // at that moment.
        SetUpList(AchievementController.Instance.Achievements, ScreenOrientation.Instance.PortraitMode);
    }

    public void SetUpList(List<SOAchiement> achievements, bool portraitMode)
    {
        _achievementList.Clear();
        _achievementList = new List<ListLink>();

        _destiniesList.Clear();
        _destiniesList = new List<ListLink>();

        var achievementCount = achievements.Count;

        // Years 0 to 7 are scanned in order, and the first year with no achievements ends the
        // scan, so entries of any later year are left out.
        int maxYear = 8;

        for (var year = 0; year < maxYear; year++)
        {
            var availableAchievements = achievements.FindAll(it => { return it.availableAchievementYear == year; });

            if (availableAchievements.Count == 0)
            {
                break;
            }

            // Counts from 1 within each year, so the split between page 0 and page 1 restarts for
            // every year.
            var listPosition = 1;

            // If year 0 is empty the loop breaks before this, and the value from any earlier call
            // is kept.
            _maxBookPageNumber = year;

            foreach (SOAchiement currentAchievement in availableAchievements)
            {
                if (year == 0)
                {
                    // Year 0 entries are destinies and all share book page 0, page 0.
                    _destiniesList.Add(new ListLink(currentAchievement.availableAchievementYear, 0, 0, currentAchievement));
                }
                else
                {
                    // Entries past the number of _portraitAchievementPositions slots go on page 1.
                    // With 6 slots, the 7th entry onward all share page 1, and nothing goes past
                    // page 1.
                    int currentPage = listPosition > _portraitAchievementPositions.Length ? 1 : 0;

                    // Year N lands on book page N - 1, so the first achievement year opens the
                    // book.
                    _achievementList.Add(new ListLink(currentAchievement.availableAchievementYear, currentPage, year - 1, currentAchievement));

                    listPosition++;
                }
            }
        }

        _maxDestiniesBookPageNumber = 0;

        // Only achievement pages are drawn here; destinies slots keep their contents until
        // ShowDestiniesPage runs.
        if (_achievementList.Count > 0)
        {
            ShowBookPage(0, 0);
        }
    }

    /// <summary>
    /// Portrait opens the second half (page 1) of the final book page; landscape shows that whole
    /// book page from page 0.
    /// </summary>
    public void ShowLastBookPage()
    {
        if (ScreenOrientation.Instance.PortraitMode)
        {
            ShowBookPage(_maxBookPageNumber - 1, 1);
        }
        else
        {
            ShowBookPage(_maxBookPageNumber - 1, 0);
        }
    }

    /// <summary>
    /// A positive change goes forward; zero or a negative change goes back. In portrait, forward
    /// from page 0 opens page 1 of the same book page, and forward from page 1 opens page 0 of the
    /// next one. In landscape, forward always opens the next book page. Back from page 1 returns to
    /// page 0, and back from page 0 opens page 0 of the previous book page.
    /// </summary>
    public bool ShowBookPage(int change)
    {
        var portraitMode = ScreenOrientation.Instance.PortraitMode;

        if (change > 0)
        {
            if (_pageNumber == 0 & portraitMode)
            {
                return ShowBookPage(_bookPageNumber, _pageNumber + 1);
            }
            else
            {
                return ShowBookPage(_bookPageNumber + 1, 0);
            }
        }
        else
        {
            if (_pageNumber > 0)
            {
                return ShowBookPage(_bookPageNumber, _pageNumber - 1);
            }
            else
            {
                return ShowBookPage(_bookPageNumber - 1, 0);
            }
        }
    }

    /// <summary>
    /// Returns false when bookPage is out of range and true otherwise; in landscape the page
    /// argument is stored but does not filter entries.
    /// </summary>
    public bool ShowBookPage(int bookPage, int page)
    {
        if (OnSwitchPage != null)
        {
            OnSwitchPage();
        }

        var portraitMode = ScreenOrientation.Instance.PortraitMode;
        var year = " ";

        // A rejected request leaves the position where it was.
        if (bookPage < 0 || bookPage >= _maxBookPageNumber)
        {
            return false;
        }
        _pageNumber = page;
        _bookPageNumber = bookPage;

        // The label uses the first entry of this book page, e.g. key "ui_year2" for year 2; with
        // no entry it stays a single space.
        foreach (ListLink currentListLink in _achievementList)
        {
            if (bookPage == currentListLink.BookPage)
            {
                year = Util.GetLoc("ui_year" + currentListLink.Year);
                break;
            }
        }

        for (int i = 0; i < _yearDisplay.Length; i++)
        {
            _yearDisplay[i].text = year;
        }

        if (portraitMode)
        {
            var positionCounter = 0;

            Debug.Log("[AchievementBook] Portrait Mode showing book page: " + bookPage + " page: " + page);

            // Entries fill slots in list order. Once every slot is filled the method returns, so
            // matching entries past the slot count are not placed and no slot needs clearing.
            foreach (ListLink currentListLink in _achievementList)
            {
                if (bookPage == currentListLink.BookPage && page == currentListLink.Page)
                {
                    _portraitAchievementPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = currentListLink.Achievement;

                    positionCounter++;
                    if (positionCounter >= _portraitAchievementPositions.Length)
                    {
                        return true;
                    }
                }
            }

            // Slots this page did not fill are emptied so entries from the previous page do not
            // linger.
            for (; positionCounter < _portraitAchievementPositions.Length; positionCounter++)
            {
                if (positionCounter < _portraitAchievementPositions.Length)
                {
                    _portraitAchievementPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        }
        else if (!portraitMode)
        {
            var positionCounter = 0;

            // Landscape shows the entries of the book page whatever their Page, as many as there
            // are landscape slots.
            foreach (ListLink currentListLink in _achievementList)
            {
                if (bookPage == currentListLink.BookPage)
                {
                    _landscapeAchievementPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = currentListLink.Achievement;
                    positionCounter++;
                    if (positionCounter >= _landscapeAchievementPositions.Length)
                    {
                        return true;
                    }
                }
            }

            for (; positionCounter < _landscapeAchievementPositions.Length; positionCounter++)
            {
                if (positionCounter < _landscapeAchievementPositions.Length)
                {
                    _landscapeAchievementPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A page of 0 or less steps back one book page, stopping at 0. A positive page stays where
    /// requested unless it is the last page of this book page or lies past it; in that case it
    /// advances to page 0 of the next book page. The advance is bounded by _maxBookPageNumber.
    /// </summary>
    public void ShowDestiniesPage(int bookPage, int page = 0)
    {
        if (OnSwitchPage != null)
        {
            OnSwitchPage();
        }

        var portraitMode = ScreenOrientation.Instance.PortraitMode;
        _pageDestinyNumber = page;
        _bookPageDestinyNumber = bookPage;

        // With bookPage 2 and page 0 this shows book page 1, page 0; with bookPage 0 it stays on
        // book page 0, page 0.
        if (page <= 0)
        {
            if (_bookPageDestinyNumber > 0)
            {
                _bookPageDestinyNumber -= 1;
                bookPage = _bookPageDestinyNumber;
                page = 0;
                _pageDestinyNumber = page;
            }
            else
            {
                _bookPageDestinyNumber = 0;
                bookPage = _bookPageDestinyNumber;
                page = 0;
                _pageDestinyNumber = 0;
            }
        }
        else
        {
            // found marks whether the requested page has entries; maxPageNumber is the highest
            // Page among this book page's entries, 0 when there are none.
            var found = false;
            var maxPageNumber = 0;

            for (int i = 0; i < _destiniesList.Count; i++)
            {
                if (_destiniesList[i].BookPage == bookPage && page == _destiniesList[i].Page)
                {
                    found = true;
                }

                if (_destiniesList[i].BookPage == bookPage && maxPageNumber < _destiniesList[i].Page)
                {
                    maxPageNumber = _destiniesList[i].Page;
                }
            }

            if (found)
            {
                if (page == maxPageNumber)
                {
                    if (_maxBookPageNumber != _bookPageDestinyNumber)
                    {
                        _bookPageDestinyNumber += 1;
                        bookPage = _bookPageDestinyNumber;
                        page = 0;
                        _pageDestinyNumber = page;
                    }
                }
            }
            else
            {
                // SetUpList puts every destiny on book page 0, page 0. So (0, 1) finds nothing,
                // sees 1 > 0, and with _maxBookPageNumber above 0 moves to book page 1, page 0,
                // which holds no destinies and so clears every slot.
                if (page > maxPageNumber && _maxBookPageNumber > _bookPageDestinyNumber)
                {
                    _bookPageDestinyNumber += 1;
                    bookPage = _bookPageDestinyNumber;
                    page = 0;
                    _pageDestinyNumber = page;
                }
            }
        }

        Debug.Log("[AchievementBook] Destinies Page: " + bookPage);

        // Destinies pages put one fixed title from the "ui_destinies" key on every label instead
        // of a year.
        for (int i = 0; i < _yearDestiniesDisplay.Length; i++)
        {
            _yearDestiniesDisplay[i].text = Util.GetLoc("ui_destinies");
        }

        if (portraitMode)
        {
            // Set Destinies Portrait Mode
            var positionCounter = 0;

            // Fills slots in list order, then empties those left over so the previous page's
            // destinies are cleared.
            foreach (ListLink currentListLink in _destiniesList)
            {
                if (bookPage == currentListLink.BookPage && page == currentListLink.Page)
                {
                    _portraitDestiniesPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = currentListLink.Achievement;
                    positionCounter++;
                }
            }

            for (; positionCounter < _portraitDestiniesPositions.Length; positionCounter++)
            {
                if (positionCounter < _portraitDestiniesPositions.Length)
                {
                    _portraitDestiniesPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        }
        else if (!portraitMode)
        {
            var positionCounter = 0;

            foreach (ListLink currentListLink in _destiniesList)
            {
                if (bookPage == currentListLink.BookPage && page == currentListLink.Page)
                {
                    _landscapeDestiniesPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = currentListLink.Achievement;
                    positionCounter++;
                }
            }

            for (; positionCounter < _landscapeDestiniesPositions.Length; positionCounter++)
            {
                if (positionCounter < _landscapeDestiniesPositions.Length)
                {
                    _landscapeDestiniesPositions[positionCounter].GetComponent<AchievementSlot>().Achievement = null;
                }
            }
        }
    }

    /// <summary>
    /// Both return false when no page exists in that direction; the view stays unchanged, but
    /// OnSwitchPage has already been raised.
    /// </summary>
    public bool ShowNextPage()
    {
        return ShowBookPage(1);
    }

    public bool ShowPreviousPage()
    {
        return ShowBookPage(-1);
    }

    /// <summary>
    /// Both destinies navigation methods pass (0, 0), which the page &lt;= 0 branch always resolves
    /// to book page 0, page 0.
    /// </summary>
    public void ShowNextDestiniesPage()
    {
        ShowDestiniesPage(0, 0);
    }

    public void ShowPreviousDestiniesPage()
    {
        ShowDestiniesPage(0, 0);
    }
}
