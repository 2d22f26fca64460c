// J17 debug tools (chapter menu, SkipToNode, the automatic tester and its keys) and J19 other screens.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts its own GameRun and checks the result through the controller's current node,
/// Yarn variables read back with GameRun.Var, and the lines the host has seen.
/// </summary>
public class DebugTests
{
    [Fact]
    public void ChapterMenuJumpsToTheSectionsFirstNode()
    {
        // The fourth cloned chapter button is pressed, and the section's first node, Winter, is
        // expected to be current at once, with no wait in between.
        var game = new GameRun().Do("press NewGameButton", "key Escape", "press ChaptersButton", "press ChapterButton(Clone) 4");
        Assert.Equal("Winter", ControllerAct.diff.CurrentNode.name);
        game.Do("key Escape");      // closes the menu (and the new year's screen, which waits for a key)
        Assert.True(game.WaitFor("Line: Snow covers the fields. A new year begins."));
    }

    [Fact]
    public void SkipToNodeSetsTheVariablesItsConditionsNeed()
    {
        var game = new GameRun().Do("press NewGameButton", "wait 2");
        var vars = VariableAct.diff;
        // Worked values for the skip: food above 5 becomes 6, hens below 2 becomes 1, dogs equal 1
        // stays 1, and horses not equal 3 becomes 4. The named condition leaves sheep at 2, even
        // though it is set to 4 here first.
        vars.SetValue("sheep", new Yarn.Value(4));
        var barn = DialogueAct.Instance.nodes.Find(n => n.name == "Barn");
        // The loaded Barn node's conditions are replaced, so the skip has one condition of each
        // operator to satisfy, plus one condition given only by name.
        barn.conditions = new List<Condition>
        {
            new Condition("$food", 5, Ope.above), new Condition("$hens", 2, Ope.below), new Condition("$dogs", 1, Ope.equal),
            new Condition("$horses", 3, Ope.notequal), new Condition("sheep2to4"),
        };
        int opened = 0;
        // Every node opening raises OnNewNode, so counting the events shows whether the skip
        // opened Barn more than once.
        ControllerAct.diff.OnNewNode += n => opened++;
        DebugNodeTool.Instance.SkipToNode(barn);
        Assert.Equal(1, opened);                                        // the node is opened once
        Assert.Equal(new float[] { 6, 1, 1, 4, 2 }, new[] { "food", "hens", "dogs", "horses", "sheep" }.Select(v => GameRun.Var(v).AsNumber));
        Assert.Equal("Barn", ControllerAct.diff.CurrentNode.name);
        Assert.True(game.ReadUntil("Line: The hens will lay for all of us."));
    }

    [Fact]
    public void TheAutomaticTesterPlaysToAnEndingWritesItsLogAndRestarts()
    {
        var game = new GameRun(auto: true);
        string log = null;
        // The loop is capped at 60 rounds of four seconds each. If no log ever appears, log stays
        // null and the read below fails the test.
        for (int i = 0; i < 60 && log == null; i++)
        {
            // The tester picks and reads by itself; the yearly screen waits for a key and it has no hand for the battle's Ready.
            game.Do("wait 4", "key Space");
            if (Engine.AllGameObjects.Any(g => g.activeInHierarchy && g.name == "ReadyButton")) game.Do("press ReadyButton");
            // FirstOrDefault returns null until the tester has written its end log, and the file's
            // arrival ends the loop.
            log = Directory.GetFiles(game.DataDir, "Test_EndReached_*.txt").FirstOrDefault();
        }
        var text = File.ReadAllText(log);
        foreach (var part in new[] { "Opening node 1, Start", "Canvas changed from DayCanvas to BarnCanvas", "Taking action", "Year 2", "Successfully reached an end!" })
            Assert.Contains(part, text);
        game.Do("wait 5");
        Assert.Equal("Start", ControllerAct.diff.CurrentNode.name);     // the reloaded scene plays again
    }

    [Fact]
    public void WithItsInputOffTheTesterStillWritesItsLogAtAnEnding()
    {
        // The story has a single node whose last line ends in "~", so reading it through reaches
        // an ending at once.
        var game = new GameRun("title: Start\ntags: DayCanvas\ncolorID: 0\n---\nThe fields are quiet.\nThe farm falls silent.~\n===\n", auto: true);
        Object.FindObjectOfType<AutoTester>().autoInput = false;        // a player plays while the tester logs
        game.Do("wait 4", "press NewGameButton");
        Assert.True(game.ReadUntil("Line: The fields are quiet."));
        game.Do("wait 1", "key Space", "wait 2");
        // Single expects exactly one end log in this run's data folder.
        var text = File.ReadAllText(Directory.GetFiles(game.DataDir, "Test_EndReached_*.txt").Single());
        Assert.Contains("Opening node 1, Start", text);
        Assert.Contains("Successfully reached an end!", text);
    }

    [Fact]
    public void TesterKeysStepThroughTheNodes()
    {
        var game = new GameRun(auto: true).Do("wait 4");
        var nodes = DialogueAct.Instance.nodes;
        // Settle is static host state. It is shortened here so each tester key takes effect
        // quickly, and the finally block restores it even when an assertion throws.
        Host.Settle = 0.05f;
        try
        {
            game.Do("key N");
            Assert.Equal(nodes[0].name, ControllerAct.diff.CurrentNode.name);
            game.Do("key N");
            Assert.Equal(nodes[1].name, ControllerAct.diff.CurrentNode.name);
            game.Do("key P");
            Assert.Equal(nodes[0].name, ControllerAct.diff.CurrentNode.name);
            game.Do("key P");
            // Pressing P on the first node wraps around to the last node in the list.
            Assert.Equal(nodes[^1].name, ControllerAct.diff.CurrentNode.name);
        }
        finally { Host.Settle = 1f; }
    }

    [Fact]
    public void OtherScreensShowWhatTheyAreGiven()
    {
        var game = new GameRun();
        Assert.DoesNotContain(Engine.AllGameObjects, g => g.name == "MobileControls");   // desktop: mobile-only objects go
        var slides = new[] { "TitleSlideA", "TitleSlideB" }.Select(n => Engine.AllGameObjects.First(g => g.name == n).GetComponent<UnityEngine.UI.Image>());
        var before = slides.Select(i => i.sprite?.name).ToList();
        game.Do("wait 12");
        Assert.NotEqual(before, slides.Select(i => i.sprite?.name).ToList());          // the title slideshow moves on
        var show = Object.FindObjectOfType<BackgroundChange>();                         // one given no sprites leaves the game running
        // The private _sprites field is emptied while the object is inactive, so reactivating it
        // starts the slideshow with nothing to show.
        SceneBuilder.Set(show, "_sprites", new Sprite[0]).gameObject.SetActive(false);
        // This runs on a task with a ten-second limit, so a hang fails the assertion instead of
        // blocking the test run.
        Assert.True(System.Threading.Tasks.Task.Run(() => { show.gameObject.SetActive(true); game.Do("wait 1"); }).Wait(10000));

        game.Do("press NewGameButton", "wait 2");
        // One gain and one loss are shown, and each is expected in its first slot with its sign.
        ConsequenceController.Instance.ShowPositive("napoleon", 1);
        ConsequenceController.Instance.ShowNegative("hens", -2);
        game.Do("wait 1");
        Assert.True(game.Saw("PlusSlot1Value: +1") && game.Saw("MinusSlot1Value: -2"));
        Object.FindObjectOfType<ObjectiveAct>().InitObjectives(new List<Objective> { new Objective { description = "Feed the hens" } });
        game.Do("wait 1");
        Assert.True(game.Saw("Objective1Text: Feed the hens"));
    }
}
