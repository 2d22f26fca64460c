// J4 dialogue lines and J6 story progression, played through the host with the tests' own stories.
using System.Linq;
using UnityEngine;
using Xunit;

public class DialogueTests
{
    const string Spy = "title: EndSpyAdvance\ntags: DayCanvas revisit\ncolorID: 0\n---\nTime passes on the farm.\n===\n";

    static string Node(string title, string tags, string body) => $"title: {title}\ntags: {tags}\ncolorID: 0\n---\n{body}\n===\n";

    static GameRun Play(params string[] nodes) => new GameRun(string.Concat(nodes) + Spy).Do("press NewGameButton");

    static TextAct Box => (TextAct)SceneBuilder.Get(ControllerAct.diff, "scText");

    static Node Current => ControllerAct.diff.CurrentNode;

    /// <summary>Reads on to the line, lets it settle, and tells which name shows: "Left Napoleon", "Centre Major" or "" for the narrator.</summary>
    static string Read(GameRun game, string line)
    {
        Assert.True(game.ReadUntil("Line: " + line));
        game.Do("wait 1");
        foreach (var side in new[] { "Left", "Right", "Centre" })
        {
            var name = (TMPro.TMP_Text)SceneBuilder.Get(Box, "_" + side.ToLower() + "NameText");
            if (name.enabled) return side + " " + name.text;
        }
        return "";
    }

    [Fact]
    public void SpeakerLinesShowTheirNameOnASideAndTheNarratorNone()
    {
        var game = Play(Node("Start", "DayCanvas", "napoleon: One.\nnapoleon_angry: Two.\nbella: Three.\nnapoleon: Four.\nmajor: Five.\nSix narrated."));
        var first = Read(game, "One.");
        var other = first.StartsWith("Left") ? "Right" : "Left";
        Assert.EndsWith(" Napoleon", first);
        Assert.Equal(first, Read(game, "Two."));                 // the same speaker keeps its side
        Assert.Equal(other + " Bella", Read(game, "Three."));    // a new one takes the other side, both shown
        Assert.Equal(TextAct.States.shownBoth, Box.state);
        Assert.Equal(first, Read(game, "Four."));
        Assert.Equal("Centre Major", Read(game, "Five."));        // "major" always speaks from the centre
        Assert.Equal(TextAct.States.showCentre, Box.state);
        Assert.False(game.Saw("♪ Start_1"));
        Assert.Equal("", Read(game, "Six narrated."));
        Assert.Equal(TextAct.States.shownNoImage, Box.state);
        Assert.True(((UnityEngine.UI.Image)SceneBuilder.Get(Box, "_narratorIndicator")).enabled);
        Assert.True(game.Saw("♪ narrator_text") && game.Saw("♪ Start_1"));    // the node's voice-over plays for the narrator
        // A reaction plays when the speaker changes: napoleon, bella, napoleon, major (a pig's clips).
        Assert.Equal(3, game.Out.Count(l => l.StartsWith("♪ pig_")));
        Assert.Equal(1, game.Out.Count(l => l.StartsWith("♪ horse_")));
    }

    [Fact]
    public void SuffixesAndEmptyLinesSkipTheKey()
    {
        var game = Play(Node("Start", "DayCanvas", "rosa: Seven.&\nEight.\n\nEmpty Text\nhens: Nine.*\nTen."));
        Assert.True(game.ReadUntil("Line: Seven."));
        game.Do("wait 3");
        Assert.True(game.Saw("Line: Eight."));                   // "&" goes on by itself
        Assert.False(game.Saw("Line: Nine."));                   // a plain line waits for the key
        game.Do("key Space", "wait 3");
        Assert.Contains("Line: ", game.Out);                     // "Empty Text" hides the box and goes on
        Assert.False(game.Saw("Empty Text"));
        Assert.True(game.Saw("Line: Nine."));
        game.Do("key Space", "wait 2");
        Assert.False(game.Saw("Line: Ten."));                    // "*" waits for the battle's step, not the key
        ControllerAct.diff.BattleNextStateReady = true;
        Assert.True(game.WaitFor("Line: Ten.", 3));
    }

    [Fact]
    public void OnlyAClickInTheLowerPartGoesOn()
    {
        var game = Play(Node("Start", "DayCanvas", "napoleon: One.\nnapoleon: Two."));
        Assert.True(game.ReadUntil("Line: One."));
        game.Do("wait 1", "click 900 760", "wait 1");            // above 65% of 1080
        Assert.False(game.Saw("Line: Two."));
        game.Do("click 900 640");
        Assert.True(game.WaitFor("Line: Two.", 3));
    }

    [Fact]
    public void AJumpCompletesTheNodeAndTheEndPicksTheNextByTags()
    {
        var game = Play(Node("Start", "DayCanvas", "Start line.\n[[Second]]"), Node("Second", "NightCanvas", "Second line."),
            Node("Next", "max $pigs>2", "Next line."));
        Assert.True(game.ReadUntil("Line: Second line."));
        Assert.Equal("Second", Current.name);
        Assert.True(DialogueAct.Instance.nodes.First(n => n.name == "Start").visited);
        Assert.Equal(1, GameRun.Var("Start").AsNumber);           // what "!Start" tags test
        Assert.Equal("NightCanvas", ControllerAct.diff.curBackground);
        Assert.True(game.ReadUntil("Line: Next line."));
        Assert.Equal("Next", Current.name);
    }

    [Fact]
    public void PicksFollowConditionsWeightsAndVisits()
    {
        var game = Play(Node("Start", "DayCanvas", "<<set $pigs to 5>>\n<<set $horses to 1>>\nStart line."),
            Node("AnyNode", "max $any>4", "Any line."), Node("AllNode", "max $all>2", "All line."), Node("Never", "max !Start", "Never line."),
            Node("Weighted", "+5", "Weighted line."), Node("Light", "min", "Light line."));
        // max wins; $any: the pigs are above 4; $all fails on the horses, the first; !Start once Start ran; +5 beats min;
        // then Light and EndSpyAdvance both weigh 0: no pick, EndSpyAdvance.
        Assert.True(game.ReadUntil("Line: Time passes"));
        Assert.Equal(new[] { "Start", "Any", "Weighted", "Time passes on the farm" }, Lines(game));
        game.Do("key Space", "wait 2");
        Assert.Equal("EndSpyAdvance", Current.name);              // the revisit tag keeps it pickable
        Assert.False(Current.visited);
        VariableAct.diff.SetValue("horses", new Yarn.Value(3));
        Assert.True(game.ReadUntil("Line: All line."));           // all five above 2 now
    }

    static string[] Lines(GameRun game) =>
        game.Out.Where(l => l.StartsWith("Line: ") && l != "Line: ").Select(l => l.Substring(6).Replace(" line.", "").TrimEnd('.')).ToArray();

    [Fact]
    public void OnlyNodesOfTheSameFileAndASoleMinNodeArePicked()
    {
        var game = new GameRun(Node("Start", "DayCanvas", "Start line.") + Node("Light", "min", "Light line.") + Spy);
        var runner = DialogueAct.Instance.GetComponent<Yarn.Unity.DialogueRunner>();
        runner.sourceText = runner.sourceText.Append(new TextAsset("{ \"title\": \"Elsewhere\", \"tags\": \"max A\" }") { name = "other.json" }).ToArray();
        game.Do("press NewGameButton");
        foreach (var n in DialogueAct.Instance.nodes.Where(n => n.name == "EndSpyAdvance")) n.textFileName = "other.json";
        // Elsewhere (max, and a one-character tag that is dropped) is of another file; Light (min) is then the
        // sole candidate; after it nothing is valid: EndSpyAdvance, from any file.
        Assert.True(game.ReadUntil("Line: Time passes"));
        Assert.Equal(new[] { "Start", "Light", "Time passes on the farm" }, Lines(game));
    }

    [Fact]
    public void ALinkSetByAPickWinsOnce()
    {
        var game = Play(Node("Start", "DayCanvas", "Pick one.\n-> napoleon_happy(napoleon+): [[Cheer|Linked]]"),
            Node("Near", "max", "Near line."), Node("Linked", "min", "Linked line."));
        Assert.True(game.ReadUntil("Line: Pick one."));
        game.Do("wait 1", "key Space", "move 380 350", "wait 1", "click 380 350", "wait 3");
        Assert.Equal(4, GameRun.Var("napoleon").AsNumber);
        Assert.True(game.ReadUntil("Line: Linked line."));
        Assert.False(game.Saw("Near line."));
        Assert.True(game.ReadUntil("Line: Near line."));           // the link is used once
        Assert.Equal(new[] { "Pick one", "Linked", "Near" }, Lines(game));
    }

    [Fact]
    public void TheNodeThatJustRanIsNotDrawnWhileAnotherCompetes()
    {
        var game = Play(Node("Start", "DayCanvas", "Start line."), Node("Rone", "revisit +5", "Rone line."), Node("Rtwo", "revisit +5", "Rtwo line."));
        for (int i = 0; i < 8; i++) game.Do("key Space", "wait 1");
        var lines = Lines(game);
        Assert.True(lines.Length > 6);
        for (int i = 1; i < lines.Length; i++) Assert.NotEqual(lines[i - 1], lines[i]);
    }
}
