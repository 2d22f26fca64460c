// J9 achievements (checks, notifications, across-runs list, yearly display, book, slots, counters) and J18 Steam, through the host's scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives a new GameRun with press, click, key, hover and wait steps, then checks the
/// lines it printed (Out) and the active scene objects found by name.
/// </summary>
public class AchievementTests
{
    /// <summary>
    /// Two nodes in the runner's title/tags/---/body/=== format: a one-line EndSpyAdvance node,
    /// then a Start node tagged max DayCanvas_spring whose body is the given text.
    /// </summary>
    static string Story(string body) =>
        "title: EndSpyAdvance\ntags: DayCanvas revisit\ncolorID: 0\n---\nTime passes.\n===\ntitle: Start\ntags: max DayCanvas_spring\ncolorID: 0\n---\n" + body + "\n===\n";
    /// <summary>
    /// Start holds just two plain lines, with no set commands, options or jumps.
    /// </summary>
    static readonly string Quiet = Story("A quiet day.\nA quiet night.");

    [Fact]
    public void NewlyMetAchievementsPopUpWithTheirStampOneAtATime()
    {
        var game = new GameRun().Do("press NewGameButton");
        game.ReadUntil("Line: Empty");
        game.Do("move 380 350", "wait 1", "click 380 350");              // Cheer: napoleon+ and pigs+, both met at once
        Assert.True(game.WaitFor("NotificationTitle: The Pigs Rise"));
        game.WaitFor("♪ stamp", 0);
        // Keeps notification titles and stamp sounds in printed order; the first five must
        // alternate, so each title is stamped before the next title shows.
        var shown = game.Out.Where(l => l.StartsWith("NotificationTitle") || l == "♪ stamp").ToList();
        Assert.Equal(new[] { "NotificationTitle: The Rebellion", "♪ stamp", "NotificationTitle: Napoleon's Favour", "♪ stamp",
            "NotificationTitle: The Pigs Rise" }, shown.Take(5));
        // Checked while The Pigs Rise, the third title, is still up, so number and slot stamp
        // belong to that notification.
        Assert.Equal("02", Text("NotificationNumber"));
        Assert.Equal("stamp_ach_pigs_rise", Find("NotificationSlotStamp").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ConditionsCompareStrictlyOnceTheGameIsReadyAndEachIsQueuedOnce()
    {
        var game = new GameRun(Quiet).Do("press NewGameButton");
        // Swaps the controller's list, through reflection, for seven made-up achievements on pigs
        // and hens; later is available only from year 5, so it never shows up in Met below.
        SceneBuilder.Set(AchievementController.Instance, "_achievements", new List<SOAchiement> {
            Ach("eq", 0, ("pigs", 3, Ope.equal)), Ach("ne", 0, ("pigs", 3, Ope.notequal)), Ach("ab", 0, ("pigs", 3, Ope.above)),
            Ach("be", 0, ("pigs", 3, Ope.below)), Ach("any", 0, ("pigs", 99, Ope.between)),      // other operators never fail
            Ach("both", 0, ("pigs", 3, Ope.equal), ("hens", 9, Ope.above)), Ach("later", 5, ("pigs", 0, Ope.above)) });
        // Each SetValue on this storage is expected to rerun every check, whichever variable it
        // sets.
        var vars = VariableAct.diff;
        // Lists, in list order, the names the controller has recorded for the current run.
        string[] Met() => new[] { "eq", "ne", "ab", "be", "any", "both", "later" }.Where(AchievementController.Instance.HasCurrentAchievement).ToArray();

        // With GameReady false a change is ignored: nothing is recorded, although pigs is already
        // 3.
        GameSave.GameReady = false;
        vars.SetValue("hens", new Yarn.Value(1));
        Assert.Empty(Met());
        GameSave.GameReady = true;
        // Worked case with pigs 3: eq and any pass; ne, ab and be fail because the comparisons are
        // strict; both fails because hens 2 is not above 9.
        vars.SetValue("hens", new Yarn.Value(2));                         // pigs 3
        Assert.Equal(new[] { "eq", "any" }, Met());
        // pigs 4 adds ne and ab (4 > 3); eq stays listed although 4 is not 3, so a met achievement
        // is kept.
        vars.SetValue("pigs", new Yarn.Value(4));
        Assert.Equal(new[] { "eq", "ne", "ab", "any" }, Met());
        // pigs 2 adds be (2 < 3), making five met.
        vars.SetValue("pigs", new Yarn.Value(2));
        vars.SetValue("pigs", new Yarn.Value(3));                         // met again: not queued again
        Assert.Equal(new[] { "eq", "ne", "ab", "be", "any" }, Met());
        // Thirty seconds let the queue drain: one stamp for each of the five met, and the notifier
        // ends available.
        game.Do("wait 30");
        Assert.Equal(5, game.Out.Count(l => l == "♪ stamp"));
        Assert.True(AchievementNotification.Instance.Available);
    }

    [Fact]
    public void TheAcrossRunsListIsKeptAndTheBookShowsEachLookAndCount()
    {
        // A first run meets The Rebellion and the cheer achievements before it saves.
        var first = new GameRun().Do("press NewGameButton");
        first.ReadUntil("Line: Empty");
        first.Do("move 380 350", "wait 1", "click 380 350");
        Assert.True(first.ReadUntil("Line: The hens will lay for all of us."));    // Barn entered: saved

        // The second run shares the first run's data folder, so the book can show what the last
        // run met beside this run's own Rebellion.
        var game = new GameRun(dataDir: first.DataDir).Do("press NewGameButton");
        Assert.True(game.WaitFor("NotificationTitle: The Rebellion"));
        game.Do("key Escape", "press AchievementsButton");
        Assert.Equal("Year 1", Text("BookYear"));
        var met = Find("AchSlot1Stamp").GetComponent<Image>();                        // met this run: a coloured stamp
        Assert.True(met.enabled && met.color.a == 1 && met.sprite.name == "stamp_ach_rebellion");
        var grey = Find("AchSlot2Stamp").GetComponent<Image>();                       // met in the last run only
        Assert.True(grey.enabled && grey.color.a < 0.5f);
        Assert.False(Find("AchSlot3Stamp").GetComponent<Image>().enabled);             // not met: title only
        Assert.Equal("Full Nests", Text("AchSlot3Title"));
        // The four counters read in order: 2 of 6 achievements and 1 of 3 destinies.
        Assert.Equal(new[] { "2", "/ 6", "1", "/ 3" }, new[] { "achievements", "achievementsMax", "destinies", "destiniesMax" }
            .Select(n => Find(n).GetComponent<Text>().text));

        // Hovering the grey slot shows its description in the magnifier.
        game.Do("hover AchSlot2");
        Assert.True(game.Saw("AchieveMagnifierText: The pigs were cheered by all."));
    }

    [Fact]
    public void TheBookPagesThroughYearsAndDestinies()
    {
        var game = new GameRun(Quiet).Do("press NewGameButton", "key Escape", "press AchievementsButton");
        Assert.Equal("Year 1", Text("BookYear"));
        game.Do("press NextPageButton");
        // Year 2's first slot is numbered 04, while Year 1's first slot is 01, as checked below.
        Assert.Equal(("Year 2", "04"), (Text("BookYear"), Text("AchSlot1Number")));
        game.Do("press NextPageButton", "press PreviousPageButton");       // past the last page: back shows the one before
        Assert.Equal(("Year 1", "01"), (Text("BookYear"), Text("AchSlot1Number")));
        game.Do("press PreviousPageButton", "press NextPageButton");       // before the first page: next shows the second
        Assert.Equal("Year 2", Text("BookYear"));
        // The destinies heading stays empty on year pages until DestiniesButton is pressed.
        Assert.Equal("", Text("BookDestinies"));
        game.Do("press DestiniesButton");
        Assert.Equal(("Destinies", "A Tired Horse", "II"), (Text("BookDestinies"), Text("DestinySlot2Title"), Text("DestinySlot2Number")));
    }

    [Fact]
    public void ANewYearShowsLastYearsAndThisYearsAchievements()
    {
        // Start sets $year to 2 between its two lines.
        var game = new GameRun(Story("Snow.\n<<set $year to 2>>\nThaw.")).Do("press NewGameButton");
        Assert.True(game.ReadUntil("YearNumber: 2"));                        // the key that sets the year does not turn the page
        // The yearly screen shows last year first and takes the player out of play, so InGame is
        // false.
        Assert.True(game.WaitFor("YearlyTitle: Year One"));
        Assert.Equal("The Rebellion", Text("YearSlot1Title"));
        Assert.False(ControllerAct.diff.InGame);
        // Each Return turns to the next year page; after Year Two a second Return closes the
        // screen and play resumes.
        game.Do("key Return");
        Assert.True(game.Saw("YearlyTitle: Year Two"));
        Assert.Equal("The First Winter", Text("YearSlot1Title"));
        game.Do("key Return");
        Assert.True(ControllerAct.diff.InGame);
        // The closed panel ends at y 1700, compared to one decimal place.
        Assert.Equal(1700, Find("YearlyAchievements").transform.position.y, 1);
    }

    [Fact]
    public void AYearWithMoreAchievementsThanSlotsShowsTheRestOnASecondPage()
    {
        // Runs the whole check in landscape, then in portrait; Portrait is set only while the run
        // is created.
        foreach (bool portrait in new[] { false, true })
        {
            Host.Portrait = portrait;
            var game = new GameRun(Story("Snow.\n<<set $year to 2>>\nThaw.")).Do("press NewGameButton");
            Host.Portrait = false;
            // a0 is year 0 and never shown; a1 to a6 are year 1 and a7 is year 2, and each number
            // equals its name, so slots read a1, a2 and so on.
            var list = new[] { 0, 1, 1, 1, 1, 1, 1, 2 }.Select((year, i) => Ach("a" + i, year, ("pigs", 99, Ope.above))).ToList();
            SceneBuilder.Set(AchievementController.Instance, "_achievements", list);
            // The book is rebuilt from the same list with this pass's orientation.
            AchievementBook.Instance.SetUpList(list, portrait);
            Assert.True(game.ReadUntil("YearNumber: 2"));
            Assert.Equal(("Year One", "a1", "a4"), (Text("YearlyTitle"), Text("YearSlot1Number"), Text("YearSlot4Number")));
            game.Do("key Return");                                        // four slots: the fifth and sixth follow
            // The page after holds a5 and a6; the unused third slot reads a single space.
            Assert.Equal(("Year One", "a5", "a6", " "), (Text("YearlyTitle"), Text("YearSlot1Number"), Text("YearSlot2Number"), Text("YearSlot3Number")));
            game.Do("key Return");
            Assert.Equal(("Year Two", "a7"), (Text("YearlyTitle"), Text("YearSlot1Number")));
            game.Do("key Return");
            Assert.True(ControllerAct.diff.InGame);
        }
    }

    [Fact]
    public void SteamGetsEachKeyOnceAndTheOverlayOrAPauseStopsTime()
    {
        FreshSteam();
        var game = new GameRun(Story("<<set $year to 7>>\nLate.\n<<set $year to 8>>\nLater."));
        int reports = 0;
        // Counts log lines asking to report af_years; both year changes, to 7 and to 8, are
        // expected to ask, yet Steam must print the key once.
        Application.logMessageReceived += (text, _, _) => { if (text == "Report achievement af_years") reports++; };
        game.Do("press NewGameButton");
        game.ReadUntil("Line: Later.");
        Assert.True(reports >= 2);
        Assert.Equal(1, game.Out.Count(l => l == "steam: achievement af_years"));

        // Turns the Steam overlay, then an application pause, on and off: while it is on, a second
        // of waiting must leave Time.time unchanged, and once it is off time must move again.
        foreach (var stop in new System.Action<bool>[] { SteamFriends.HostSetOverlay, Engine.ApplicationPause })
        {
            float t = Time.time;
            stop(true);
            game.Do("wait 1");
            Assert.Equal(t, Time.time);
            stop(false);
            game.Do("wait 1");
            Assert.True(Time.time > t);
        }
    }

    /// <summary>The Steam stand-in is static across runs in one process: start each test from a fresh account.</summary>
    static void FreshSteam()
    {
        // Calls Clear through reflection on every non-public static field of SteamUserStats; each
        // must hold a collection with a public Clear method, or this throws.
        foreach (var f in typeof(SteamUserStats).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            ((IEnumerable)f.GetValue(null)).GetType().GetMethod("Clear").Invoke(f.GetValue(null), null);
        // Empties the static handlers list of both callback types, so no handler registered by an
        // earlier run still fires.
        foreach (var t in new[] { typeof(Callback<GameOverlayActivated_t>), typeof(Callback<UserAchievementStored_t>) })
            ((IList)t.GetField("handlers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    static SOAchiement Ach(string name, int year, params (string var, float value, Ope op)[] conditions)
    {
        // A blank SOAchiement is made without running any constructor, then passed to the
        // one-argument constructor, and the fields below are set on the result.
        var blank = (SOAchiement)RuntimeHelpers.GetUninitializedObject(typeof(SOAchiement));
        // number is set to name, so a slot number shows as a1 and the like.
        return new SOAchiement(blank)
        {
            name = name, number = name, availableAchievementYear = year,
            conditions = conditions.Select(c => new AchievementCondition(c.var, c.value, c.op)).ToArray(),
        };
    }

    /// <summary>
    /// Gives the first active object with that name; First throws if there is none.
    /// </summary>
    static GameObject Find(string name) => Engine.AllGameObjects.First(g => g.name == name && g.activeInHierarchy);
    /// <summary>
    /// Gives the text of that object's TMP_Text component.
    /// </summary>
    static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;
}
