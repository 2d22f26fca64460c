// J10 endings (end screen, record across runs, vignettes, restart) and the per-node save of J3, through the host's scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test plays a short story through the host to an ending or a save point, then reads the end
/// screen, its thumbnails and the stored saves.
/// </summary>
public class EndingTests
{
    /// <summary>
    /// The template is filled by string.Format: {0} is the node that Start jumps to, and {1} holds
    /// lines inserted before napoleon speaks. The closing "~" line is what ends the game.
    /// </summary>
    const string Story = @"title: EndSpyAdvance
tags: DayCanvas revisit
colorID: 0
---
Time passes.
===
title: Start
tags: max DayCanvas_spring
colorID: 0
---
The pigs gather.
[[{0}]]
===
title: {0}
tags: NightCanvas jumpOnly=1
colorID: 0
---
{1}
napoleon: From now on, the farm is mine.
The farm falls silent.~
===";

    static GameRun ToTheEnd(string node = "Ending", string lines = "", string dataDir = null)
    {
        // Reading on until "ends: " waits for the end screen's counter. Passing an earlier run's
        // dataDir keeps that run's saves, and with them the record of met endings.
        var game = new GameRun(string.Format(Story, node, lines), dataDir: dataDir).Do("press NewGameButton");
        Assert.True(game.ReadUntil("ends: "));
        return game;
    }

    /// <summary>
    /// This looks up the end screen's thumbnail for an ending by its child name, "EndThumb_"
    /// followed by the node name.
    /// </summary>
    static DeathVignette Thumb(string node) =>
        EndScreen.diff.thumbLandscape.transform.Find("EndThumb_" + node).GetComponent<DeathVignette>();

    static string[] MetDeaths()
    {
        MetEnds met = null;
        // The met array is read right after Load, so the callback must already have run by then,
        // or the read fails.
        SaveSystem.Load<MetEnds>("MetDeaths", (d, ok) => met = d, false);
        return met.name.ToArray();
    }

    [Fact]
    public void ATildeLineShowsTheEndScreenWithInputOff()
    {
        string reached = null;
        var game = new GameRun(string.Format(Story, "Ending", ""));
        // The handler captures the ending text, which is expected to arrive without its trailing
        // "~".
        DialogueAct.Instance.OnEndReach += text => reached = text;
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("EndTitleText: The Farm Is His"));

        Assert.False(ControllerAct.diff.InGame);
        Assert.Equal("The farm falls silent.", reached);
        Assert.False(game.Saw("The farm falls silent"));               // the ending line itself is not shown
        Assert.False(DialogueAct.Instance.nodes.First(n => n.name == "Start").visited);
        Assert.True(game.Saw("ends: 1") && game.Saw("endsMax: / 3"));
        // The thumbnail of the ending just reached shows the red background and no question mark.
        Assert.Equal(Thumb("Ending").redColBack, Thumb("Ending").thumbBackground.color);
        Assert.False(Thumb("Ending").thumbQuestion.enabled);
        Assert.True(game.Saw("EndRebellionQuestion: ?"));              // locked endings

        game.Do("press EndBookButton", "press RestartButton");      // inert until the sequence ends
        Assert.False(game.Saw("handbook: HANDBOOK"));
        Assert.True(EndScreen.diff.gameObject.activeInHierarchy);
        game.Do("key Space", "wait 1", "press EndBookButton");
        Assert.True(game.Saw("handbook: HANDBOOK"));
        game.Do("press HandbookBack", "press EndPeopleButton");
        Assert.True(game.Saw("ui_population: POPULATION"));
        game.Do("press PopulationBack", "press EndAchievementsButton");
        Assert.True(game.Saw("ui_achievements: ACHIEVEMENTS"));
        game.Do("press AchievementsBack");
        Assert.False(ControllerAct.diff.InGame);                      // closing a panel does not resume play

        // Each press on a thumbnail toggles its vignette: the first shows the text, and the second
        // hides the vignette again.
        game.Do("press EndThumb_EndRebellion");
        Assert.True(game.Saw("EndRebellionVignetteText: The animals rose again against their masters."));
        game.Do("press EndThumb_EndRebellion");
        Assert.False(Thumb("EndRebellion").vignette.activeSelf);
    }

    [Fact]
    public void RestartClearsTheSaveKeepsTheRecordAndPlaysAgain()
    {
        var game = ToTheEnd();
        // Restart deletes the game save but leaves the record of met endings and sets the
        // secondplay flag to 1.
        game.Do("key Space", "wait 1", "press RestartButton", "wait 1");
        Assert.False(GameSave.SaveExistCheck());
        Assert.DoesNotContain(Engine.AllGameObjects, g => g.name == "ContinueButton" && g.activeInHierarchy);
        Assert.Equal(new[] { "Ending" }, MetDeaths());
        Assert.Equal(1, PlayerPrefs.GetInt("secondplay"));

        // The reloaded scene plays a new game to the same ending: recorded once.
        game.Out.Clear();
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: The pigs gather."));
        Assert.DoesNotContain("destiny_tired_horse", AchievementController.Instance._currentAchievements.name);
        Assert.True(game.ReadUntil("ends: 1"));
        // Reaching the same ending a second time adds no duplicate to the record.
        Assert.Equal(new[] { "Ending" }, MetDeaths());
    }

    [Fact]
    public void TriumphsAreRecordedByNapoleonAcrossRuns()
    {
        // The BirdTriumph node is expected to end as EndCabalVictory.
        var first = ToTheEnd("BirdTriumph");                          // napoleon starts at 3
        Assert.True(first.Saw("EndTitleText: The Cabal's Victory"));
        Assert.Equal(Thumb("EndCabalVictory").redColBack, Thumb("EndCabalVictory").thumbBackground.color);
        // Quitting ends the first run, so the second run can open the same data folder.
        first.Do("quit");

        // With napoleon at 0, the DogTriumph node ends as EndSquealerVictory. Both endings are
        // then in the record, and the earlier one's thumbnail turns grey because it was met in a
        // past run, not this one.
        var second = ToTheEnd("DogTriumph", "<<set $napoleon to 0>>", first.DataDir);
        Assert.Equal(new[] { "EndCabalVictory", "EndSquealerVictory" }, MetDeaths());
        Assert.True(second.Saw("ends: 2"));
        Assert.Equal(Thumb("EndCabalVictory").greyColBack, Thumb("EndCabalVictory").thumbBackground.color);
        Assert.False(Thumb("EndCabalVictory").thumbQuestion.enabled);
    }

    [Fact]
    public void EachNodeIsSavedButNotABattleOne()
    {
        var game = new GameRun(@"title: Start
tags: max DayCanvas_spring
colorID: 0
---
The humans come.
[[Yard]]
===
title: Yard
tags: BarnCanvas jumpOnly=1
colorID: 0
---
The animals gather in the yard.
[[Fight]]
===
title: Fight
tags: BattleCanvas jumpOnly=1
colorID: 0
---
The web holds.
===").Do("press NewGameButton");
        // This reloads the "GameState" save from disk on each call, so every check sees what was
        // saved most recently.
        SaveData Saved()
        {
            SaveData data = null;
            SaveSystem.Load<SaveData>("GameState", (d, ok) => data = d, false);
            return data;
        }
        Assert.True(game.ReadUntil("Line: The humans come."));
        Assert.Equal("Start", Saved().currentNode.name);
        Assert.True(game.ReadUntil("Line: The animals gather in the yard."));
        Assert.Equal("Yard", Saved().currentNode.name);
        Assert.True(Saved().allNodes.First(n => n.name == "Start").visited);
        // The result is not asserted here, because the check that follows depends only on which
        // node is current.
        game.ReadUntil("The web holds.");
        Assert.Equal("Fight", ControllerAct.diff.CurrentNode.name);
        // The save still names Yard, so opening the BattleCanvas node Fight did not overwrite it.
        Assert.Equal("Yard", Saved().currentNode.name);
    }
}
