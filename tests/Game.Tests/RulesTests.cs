// The rules the jobs rest on: option, consequence, condition and node tag parsing; variable clamping; saves.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Parsing tests build Highlight, Condition and Node straight from strings, with no game running.
/// The clamping test and the save test start a GameRun, because they need VariableAct.diff, the
/// current node and the save system.
/// </summary>
public class RulesTests
{
    [Fact]
    public void OptionTextBecomesAHighlight()
    {
        // The target and mood come before the comma, and conditions follow up to the parenthesis.
        // The consequences are inside the parenthesis, and the link text comes after the colon.
        var high = new Highlight("napoleon_happy,$year>1(napoleon+,pigs--): [[Cheer|Barn]]");
        Assert.Equal(("napoleon", "happy", "Cheer", "Barn"), (high.target, high.mood, high.verb, high.link));
        // The target itself counts as the first condition, ahead of "$year".
        Assert.Equal(new[] { "napoleon", "$year" }, high.conditions.Select(c => c.var));
        Assert.Equal(Ope.above, high.conditions[1].operation);
        // A doubled sign counts twice, so "pigs--" becomes -2.
        Assert.Equal(new[] { ("napoleon", 1f), ("pigs", -2f) }, high.consequences.Select(c => (c.var, c.val)));
        // Text with no colon is not an option, so its conditions stay null.
        Assert.Null(new Highlight("no colon here").conditions);
    }

    [Fact]
    public void ConditionsReadTheirOperator()
    {
        // "2to4" becomes a between test, with 2 as val and 4 as secondval on "trust".
        var between = new Condition("trust2to4");
        Assert.Equal((Ope.between, 2f, 4f, "trust"), (between.operation, between.val, between.secondval, between.var));
        var equal = new Condition("$pigs=3");
        Assert.Equal((Ope.equal, 3f), (equal.operation, equal.val));
        // A bare name with no operator tests whether the variable is active.
        Assert.Equal(Ope.active, new Condition("door").operation);
    }

    [Fact]
    public void NodeTagsSetWeightsAndConditions()
    {
        // "++4" gives weight 4 and sets accelerate to 1. "!Start" becomes "Start" not equal to 1.
        var node = new Node("story.yarn", "Barn", "++4 !Start $pigs>3 $hens<2");
        Assert.Equal((4, 1), (node.weight, node.accelerate));
        Assert.Equal(new[] { ("Start", Ope.notequal, 1f), ("$pigs", Ope.above, 3f), ("$hens", Ope.below, 2f) },
            node.conditions.Select(c => (c.var, c.operation, c.val)));
        // "max" gives weight -1, "min" gives -10000, and a plain number is taken as the weight.
        Assert.Equal(-1, new Node("f", "n", "max").weight);
        Assert.Equal(-10000, new Node("f", "n", "min").weight);
        Assert.Equal(-3, new Node("f", "n", "-3").weight);
    }

    [Fact]
    public void VariablesAreClampedByTheirRules()
    {
        var game = new GameRun().Do("press NewGameButton");
        var vars = VariableAct.diff;
        int year = 0;
        vars.OnNewYear += y => year = y;

        vars.SetValue("napoleon", new Yarn.Value(8));
        // "$napoleon" and "napoleon" read the same variable.
        Assert.Equal(5, GameRun.Var("$napoleon").AsNumber);   // a character is capped at its health
        vars.SetValue("$pigs", new Yarn.Value(-3));
        Assert.Equal(0, GameRun.Var("pigs").AsNumber);        // checked rule: zero or below stores 0
        vars.SetValue("food", new Yarn.Value(12));
        // The food rule keeps values between 1 and 9, and AddValue goes through the same rule.
        Assert.Equal(9, GameRun.Var("food").AsNumber);
        vars.SetValue("food", new Yarn.Value(-1));
        Assert.Equal(1, GameRun.Var("food").AsNumber);
        vars.AddValue("food", 2);
        Assert.Equal(3, GameRun.Var("food").AsNumber);
        // The year 2.6 is rounded, and OnNewYear receives 3.
        vars.SetValue("year", new Yarn.Value(2.6f));
        Assert.Equal(3, year);
        // Between includes its bounds, since food at 3 passes a test from 1 to 3.
        Assert.True(vars.TestValue("food", 1, Ope.between, 3));
        Assert.False(vars.TestValue("food", 3, Ope.notequal));
    }

    [Fact]
    public void SavesRoundTripAndResetKeepsTheRecords()
    {
        var game = new GameRun().Do("press NewGameButton", "wait 2");
        VariableAct.diff.SetValue("hens", new Yarn.Value(4));
        GameSave.SaveGame();
        SaveSystem.Save("MetDeaths", new MetEnds { name = { "Ending" } }, true);
        SaveSystem.Save("MetAchievements", new MetAchievement { name = { "first" } }, true);

        SaveData saved = null;
        // The callback receives a found flag, and saved stays null when there is no GameState.
        SaveSystem.Load<SaveData>("GameState", (data, found) => saved = found ? data : null, false);
        Assert.Equal(ControllerAct.diff.CurrentNode.name, saved.currentNode.name);
        Assert.Equal(ControllerAct.diff.CurrentNode.conditions.Count, saved.currentNode.conditions.Count);
        Assert.Equal(ControllerAct.diff.CurrentSeason, saved.season);
        Assert.Contains(saved.variables, v => v.name == "$hens" && v.value == 4);
        Assert.Equal(DialogueAct.Instance.nodes.Count, saved.allNodes.Count);

        // Reset deletes the game state only. The records of met endings and met achievements stay.
        SaveSystem.Reset();
        Assert.False(SaveSystem.HasFile("GameState"));
        MetEnds ends = null;
        SaveSystem.Load<MetEnds>("MetDeaths", (data, found) => ends = data, false);
        Assert.Equal(new[] { "Ending" }, ends.name);
        Assert.True(SaveSystem.HasFile("MetAchievements"));
    }
}
