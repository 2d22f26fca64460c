// J5 Highlights: options become highlights on their targets' spots, hover previews, picks, feedback, links, the handbook door.
using System.Linq;
using UnityEngine;
using Xunit;

public class HighlightTests
{
    const string EndSpy = @"title: EndSpyAdvance
tags: DayCanvas revisit
colorID: 0
---
Time passes on the farm.
===
";

    const string Yard = EndSpy + @"title: Start
tags: max DayCanvas
colorID: 0
---
<<set $sheep to 5>>
The yard is busy.
-> rosa,$year>3(rosa+): Praise
-> sheep(sheep+): [[Shear|Start]]
-> windmill(windmill+): [[Repair|Start]]
-> napoleon(napoleon-,bella+): [[Argue|End]]
===
title: End
tags: jumpOnly=1
colorID: 0
---
Done.
===
";

    static BackgroundAct Display => ControllerAct.diff.scDisplay;

    /// <summary>The offered spots (id > -1) by their variable, with the verb they show.</summary>
    static string Offered() => string.Join(" ", Display.activeSpots.Where(s => s.id > -1)
        .Select(s => s.variable.Split('_')[0] + ":" + s.highlight?.verb).OrderBy(s => s));

    static SpotAct Spot(string variable) => Display.GetComponentsInChildren<SpotAct>().First(s => s.variable == variable);

    /// <summary>A new game read up to the node's last line, then on until its highlights are shown.</summary>
    static GameRun Start(string story = null, string lastLine = "Line: The wind turns over the fields.")
    {
        var game = new GameRun(story).Do("press NewGameButton");
        Assert.True(game.ReadUntil(lastLine));
        Next(game);
        return game;
    }

    static void Next(GameRun game)
    {
        for (int i = 0; i < 5 && !Display.interactionActive; i++) game.Do("key Space");
        Assert.True(Display.interactionActive);
    }

    [Fact]
    public void APickChangesTheVariablesAndFollowsItsLink()
    {
        var game = Start();
        game.Do("move 610 230", "wait 1");        // bella has no figure: her nature's (horses) spot
        Assert.True(game.Saw("MagnifierText: Doubt"));
        Assert.True((new Vector3(610, 230, 0) - Display.scMagnifier.transform.position).magnitude < 1);   // the glass follows the pointer
        Assert.Equal("arrow_red", Object.FindObjectsOfType<BubbleAct>().Single(b => b.name == "bella").arrowTrans.GetComponent<UnityEngine.UI.Image>().sprite.name);
        var horses = Spot("horses");
        game.Do("click 610 230", "wait 1");
        Assert.Equal(2, GameRun.Var("bella").AsNumber);
        Assert.True(horses.transform.Find("Minus").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(game.ReadUntil("Line: The hens will lay for all of us."));
        Assert.Equal("Barn", ControllerAct.diff.CurrentNode.name);
    }

    [Fact]
    public void ConditionsFilterAndTargetsFindTheirSpots()
    {
        var game = Start(Yard, "Line: The yard is busy.");
        // rosa's Praise fails $year>3; sheep is a nature (wool's spot), windmill an object, napoleon a name.
        Assert.Equal("napoleon:Argue sheep:Shear windmill:Repair", Offered());
        game.Do("move 1300 470", "wait 1");
        Assert.True(game.Saw("MagnifierText: Shear"));
        Assert.Equal("wool", Spot("sheep").individual.name);
    }

    [Fact]
    public void HoveringAChoicePreviewsItsConsequencesOnTheSpotsItChanges()
    {
        var game = Start(Yard, "Line: The yard is busy.");
        var windmill = Spot("windmill").GetComponent<UnityEngine.UI.Image>();
        game.Do("move 1760 490", "wait 1");
        Assert.Equal("windmill_spring_3", windmill.sprite.name);           // windmill+ previews one step up
        game.Do("move 380 350", "wait 1");                                  // Argue: napoleon-
        Assert.Equal("windmill_spring_2", windmill.sprite.name);
        Assert.True(Spot("napoleon").transform.Find("MinusPreview").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void AZeroFeedbackEndsAndAPickBeforeTheGlassOpensLeavesItOff()
    {
        var game = Start(Yard, "Line: The yard is busy.");
        var napoleon = Spot("napoleon");
        napoleon.DisplayFeedback(0);
        game.Do("wait 1");
        Assert.False(napoleon.IsDisplayingFeedback);

        game.Do("move 1300 470", "wait 1", "click 1300 470");              // Shear: Start again
        Assert.True(game.ReadUntil("Line: The yard is busy."));
        // Picks on the frame the highlights show, as the AutoTester does: before the 0.4 s opening ends.
        ControllerAct.diff.OnSelectOverride = spots => spots.Find(s => s.variable == "napoleon").id;
        Assert.True(game.ReadUntil("Line: Done."));
        var glass = Display.scMagnifier;
        Assert.False(glass.MagnifierActive || glass.insideFill.enabled || !Cursor.visible);
    }

    [Fact]
    public void TheShownCharacterJoinsTheActiveListNotTheCast()
    {
        Start(Yard, "Line: The yard is busy.");
        Assert.Equal(7, ControllerAct.diff.individuals.Count);
        // A character named by a consequence and not already shown gets an information spot (id -1) ...
        Assert.Equal(("bella", -1), (Spot("horses").individual?.name, Spot("horses").id));
        // ... but napoleon, shown for Argue, is not shown a second time on his nature's spot.
        Assert.Null(Spot("pigs").individual);
    }

    [Fact]
    public void APickIsNotOfferedAgainInTheSameNode()
    {
        var game = Start(Yard, "Line: The yard is busy.");
        game.Do("move 1300 470", "wait 1", "click 1300 470", "wait 4");
        Assert.Equal(5, GameRun.Var("sheep").AsNumber);                    // sheep+ at the cap stays 5
        Next(game);
        Assert.Equal("napoleon:Argue windmill:Repair", Offered());
        game.Do("move 1760 490", "wait 1", "click 1760 490", "wait 4");
        Assert.Equal(3, GameRun.Var("windmill").AsNumber);
        Assert.Equal("windmill_spring_3", Spot("windmill").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Next(game);
        Assert.Equal("napoleon:Argue", Offered());
        game.Do("move 380 350", "wait 1", "click 380 350", "wait 4");
        Assert.True(game.ReadUntil("Line: Done."));
    }

    [Fact]
    public void WithNoValidHighlightTheStoryGoesToEndSpyAdvance()
    {
        // Without the link, the pick by tags would take Later (the jump to Empty names the story file).
        var game = new GameRun(EndSpy + @"title: Start
tags: max DayCanvas
colorID: 0
---
[[Empty]]
===
title: Empty
tags: jumpOnly=1
colorID: 0
---
Nobody is about.
-> rosa,$year>3(rosa+): Praise
===
title: Later
tags: max DayCanvas
colorID: 0
---
Later.
===
").Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: Time passes on the farm.", 8));
        Assert.False(game.Saw("Later."));
        Assert.Equal("EndSpyAdvance", ControllerAct.diff.CurrentNode.name);
    }

    [Fact]
    public void InTheFarmhouseTheHandbookOpensTheDoor()
    {
        var game = Start(@"title: Start
tags: max FarmhouseCanvas
colorID: 0
---
The farmhouse is quiet.
-> door(door+): [[Leave|End]]
-> napoleon_angry(napoleon-): [[Argue|End]]
===
title: End
tags: jumpOnly=1
colorID: 0
---
Done.
===
", "Line: The farmhouse is quiet.");
        Assert.Equal("handbook: napoleon:Argue", Offered());               // the door waits for the handbook
        game.Do("move 950 230", "wait 1", "click 950 230", "wait 1");
        Assert.True(game.Saw("MagnifierText: Handbook") && game.Saw("handbook: HANDBOOK"));
        Assert.Equal(1, GameRun.Var("handbook").AsNumber);
        Assert.False(ControllerAct.diff.InGame);
        Assert.Equal("door:Leave napoleon:Argue", Offered());
        game.Do("press HandbookBack", "move 1450 410", "wait 1", "click 1450 410", "wait 1");
        Assert.True(ControllerAct.diff.InGame && game.Saw("MagnifierText: Leave"));
        Assert.True(Spot("door").IsDisplayingFeedback);
        Assert.True(game.ReadUntil("Line: Done."));
    }
}
