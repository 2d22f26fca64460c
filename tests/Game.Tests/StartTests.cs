// J2 New game and J3 Continue, through the host's scene as the program starts it.
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameSetsTheDefaultsAndPlaysTheFirstNode()
    {
        // Each GameRun starts the program afresh through its host scene, and later runs can point
        // at an earlier run's data directory to find its save.
        var game = new GameRun();
        Assert.True(game.Saw("ui_newgame: New game"));
        Assert.False(ControllerAct.diff);                     // the game waits behind the title screen
        game.Do("press NewGameButton");
        Assert.True(ControllerAct.diff.InGame);
        // A new game always begins at the Start node.
        Assert.Equal("Start", ControllerAct.diff.CurrentNode.name);
        // The default pig count of 3 is later used to show that a rejected save was not loaded.
        Assert.Equal(3, GameRun.Var("pigs").AsNumber);
        Assert.True(game.ReadUntil("Line: The farm shall belong to those who work it."));
        // The speaker's name may be shown on either side, so either one passes.
        Assert.True(game.Saw("NameRight: Napoleon") || game.Saw("NameLeft: Napoleon"));
    }

    [Fact]
    public void ContinueResumesTheSavedNodeAndVariables()
    {
        var first = new GameRun().Do("press NewGameButton");
        first.ReadUntil("Line: Empty");
        first.Do("move 380 350", "wait 1", "click 380 350", "wait 3");   // Cheer: napoleon+ and pigs+
        Assert.True(first.ReadUntil("Line: The hens will lay for all of us."));
        Assert.Equal("Barn", ControllerAct.diff.CurrentNode.name);

        // Reusing the first run's data directory lets this run find the save that run left behind.
        var second = new GameRun(dataDir: first.DataDir);
        Assert.True(second.Saw("ui_continue: Continue"));
        second.Do("press ContinueButton");
        Assert.Equal("Barn", ControllerAct.diff.CurrentNode.name);
        Assert.Equal(4, GameRun.Var("napoleon").AsNumber);
        // The visited flag of an earlier node must survive the reload, not just the current node.
        Assert.True(DialogueAct.Instance.nodes.First(n => n.name == "Start").visited);
        Assert.True(second.ReadUntil("Line: The hens will lay for all of us."));
        Assert.False(second.Saw("YearlyTitle"));                        // the restored year is not a new one
    }

    [Fact]
    public void ASaveOfAnotherVersionStartsFresh()
    {
        var first = new GameRun().Do("press NewGameButton", "wait 2");
        VariableAct.diff.SetValue("pigs", new Yarn.Value(1));
        // The saved build version then differs from the running one, so Continue must reject this
        // save.
        Set(ControllerAct.diff, "_testBuildVersion", 0.5f);
        GameSave.SaveGame();

        var second = new GameRun(dataDir: first.DataDir).Do("press ContinueButton");
        // The rejected save is deleted, not kept.
        Assert.False(GameSave.SaveExists);
        // Pigs is back at 3, not the saved 1.
        Assert.Equal(3, GameRun.Var("pigs").AsNumber);
        Assert.Equal("Start", ControllerAct.diff.CurrentNode.name);
    }

    static void Set(object target, string field, object value) => SceneBuilder.Set(target, field, value);
}
