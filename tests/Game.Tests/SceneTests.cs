// J7 scene and season changes, J8 variables on screen: canvases, transitions, farm rebuilds, camera effect, year, value spots, humans.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A story is generated in which each node links to the next. Step reads the transition taken
/// between two nodes: it resets the Point marker, records the highest alpha of the CrossFade and
/// Fade images on every frame, and compares where Point ended up with the known points. Other tests
/// call ControllerAct.InitNode directly with probe nodes and read or replace private fields through
/// SceneBuilder.Get and Set. Waits of a few seconds let transitions finish before sprites are
/// checked.
/// </summary>
public class SceneTests
{
    // Each node jumps to the next; the tags pick the canvas (and season) of each pair under test.
    static readonly (string node, string tag)[] Walk =
    {
        ("Start", "max DayCanvas_spring"), ("NodeWinter", "DayCanvas_winter"), ("NodeNight", "NightCanvas"),
        ("NodeHouse", "FarmhouseCanvas"), ("NodeDay", "DayCanvas"), ("NodeBarn", "BarnCanvas"),
        ("NodeOrchard", "OrchardCanvas"), ("NodeBattle", "BattleCanvas"),
    };

    /// <summary>
    /// Only the first node lacks jumpOnly=1 and sets $pigs to 0, and the last node has no link. For
    /// i=1 this gives "title: NodeWinter", then "tags: jumpOnly=1 DayCanvas_winter", "At
    /// NodeWinter." and "[[NodeNight]]".
    /// </summary>
    static string WalkStory() => string.Concat(Walk.Select((w, i) =>
        $"title: {w.node}\ntags: {(i > 0 ? "jumpOnly=1 " : "")}{w.tag}\ncolorID: 0\n---\n" + (i == 0 ? "<<set $pigs to 0>>\n" : "") +
        $"At {w.node}.\n" + (i + 1 < Walk.Length ? $"[[{Walk[i + 1].node}]]\n" : "") + "===\n"));

    static GameObject Named(string name) => Engine.AllGameObjects.First(g => g.name == name);
    /// <summary>
    /// curSetting is private to the controller and holds the canvas that is shown.
    /// </summary>
    static GameObject Setting() => (GameObject)SceneBuilder.Get(ControllerAct.diff, "curSetting");
    static GameObject Active(string name) => Setting().GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;

    /// <summary>Goes on to the next line and tells which transition ran on the way: the point's target, or the fades seen.</summary>
    static string Step(GameRun game, string line)
    {
        // Point starts at zero, so if it ends on a named point, the transition moved it there
        // during this step.
        var point = Named("Point").transform;
        point.localPosition = Vector3.zero;
        Image cross = Named("CrossFade").GetComponent<Image>(), fade = Named("Fade").GetComponent<Image>();
        float crossMax = 0, fadeMax = 0;
        // The peak alpha is what counts, because the fades are gone by the time the line is shown.
        Action spy = () => { crossMax = Math.Max(crossMax, cross.color.a); fadeMax = Math.Max(fadeMax, fade.color.a); };
        Engine.OnFrame += spy;
        // The finally block unhooks the frame spy even when the line never appears, so it cannot
        // keep running in later frames.
        try { Assert.True(game.ReadUntil("Line: " + line)); }
        finally { Engine.OnFrame -= spy; }
        // A movement of the point wins over the fades. "cross" also needs the CrossFade image to
        // show the Screenshot sprite, and anything else above 0.9 on Fade is "fade".
        foreach (var p in new[] { "BarnPoint", "FarmhousePoint", "DoorPoint" })
            if (point.localPosition == Named(p).transform.localPosition) return p;
        return crossMax > 0.9f && cross.sprite.name == "Screenshot" ? "cross" : fadeMax > 0.9f ? "fade" : "none";
    }

    [Fact]
    public void EachPairOfCanvasesHasItsTransitionAndBattlesAreNotSaved()
    {
        var game = new GameRun(WalkStory()).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: At Start."));
        // expected[i-1] is the transition into Walk[i]. For example, Night to House goes to
        // FarmhousePoint, and Barn to Orchard fades.
        var expected = new[] { "cross", "cross", "FarmhousePoint", "DoorPoint", "BarnPoint", "fade", "fade" };
        for (int i = 1; i < Walk.Length; i++)
        {
            Assert.Equal((Walk[i].node, expected[i - 1]), (Walk[i].node, Step(game, "At " + Walk[i].node + ".")));
            // The setting is named after the part of the tag before the season suffix.
            Assert.Equal(Walk[i].tag.Split('_')[0], Setting().name);
            Assert.Single(ControllerAct.diff.settings, s => s.activeSelf);
        }
        SaveData saved = null;
        SaveSystem.Load<SaveData>("GameState", (data, found) => saved = data, false);
        // The save holds NodeOrchard although the run stands at NodeBattle, because a battle node
        // does not overwrite the saved game.
        Assert.Equal("NodeOrchard", saved.currentNode.name);
    }

    [Fact]
    public void ASeasonTagRebuildsTheFarmAndItsCameraEffect()
    {
        var game = new GameRun(WalkStory()).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: At Start."));
        Assert.Equal("DayCanvas_spring_0", Active("Background").GetComponent<Image>().sprite.name);
        Assert.Equal("cross", Step(game, "At NodeWinter."));
        game.Do("wait 2");
        Assert.Equal(Season.Winter, ControllerAct.diff.CurrentSeason);
        Assert.Equal("DayCanvas_winter_0", Active("Background").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { "winterParticles" }, Setting().GetComponentsInChildren<ParticleSystem>().Select(p => p.name).Where(n => n.EndsWith("Particles")));
        Assert.Equal("windmill_winter_2", Active("windmill").GetComponent<Image>().sprite.name);
        // The figures are spawned again, once each, and the pigs (now 0) no longer show.
        var figures = Setting().GetComponentsInChildren<MovingSpot>().Select(f => f.variable).ToList();
        // Each variable is spawned twice. pigs, set to 0 at Start, has no figures.
        Assert.Equal(new[] { "dogs", "dogs", "hens", "hens", "horses", "horses", "napoleon", "napoleon", "sheep", "sheep" }, figures.OrderBy(f => f));
        Assert.Equal("DayCanvas_winter", SceneBuilder.Get(CameffectAct.diff, "_currentCanvas"));
        Assert.Contains(CameffectAct.diff.volume.profile, CameffectAct.diff.profiles.First(p => p.name == "DayCanvas_winter").profiles);

        Assert.Equal("cross", Step(game, "At NodeNight."));
        game.Do("wait 2");
        Assert.Equal("NightCanvas_winter_0", Active("Background").GetComponent<Image>().sprite.name);
        Assert.Equal("NightCanvas", SceneBuilder.Get(CameffectAct.diff, "_currentCanvas"));
        Assert.Equal("♪ ambient_night", game.Out.Last(l => l.StartsWith("♪ ambient")));

        // Back to the current profile, past a canvas without one or on a plain redraw: the effect comes back on.
        foreach (var tags in new[] { "OrchardCanvas", "NightCanvas", "DayCanvas_summer", "DayCanvas" })
        {
            // OrchardCanvas has no profile, so the effect goes off. Each of the other tags must
            // turn it back on.
            ControllerAct.diff.InitNode(new Node("story.yarn", "Probe", tags));
            game.Do("wait 2");
            Assert.Equal((tags, tags != "OrchardCanvas"), (tags, (bool)SceneBuilder.Get(CameffectAct.diff, "hasEffect")));
        }
    }

    [Fact]
    public void InitNodeReadsTheCanvasAndSeasonRules()
    {
        var game = new GameRun(WalkStory()).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: At Start."));
        var ctrl = ControllerAct.diff;
        // Init returns InitNode's result, which tells whether anything changed, after the
        // transition has had time to run.
        bool Init(string tags)
        {
            bool changed = ctrl.InitNode(new Node("story.yarn", "Probe", tags));
            game.Do("wait 2");
            return changed;
        }
        Assert.False(Init("DayCanvas_spring"));                       // same canvas and season: nothing to do
        // Tags that hold only a condition name no setting, so nothing changes.
        Assert.False(Init("$pigs<3"));                                 // no setting: the last background stays
        Assert.True(Init("Nowhere_winter NightCanvas BarnCanvas"));    // an unknown canvas is skipped, the first setting wins
        Assert.Equal("NightCanvas", Setting().name);
        Assert.True(Init("DayCanvas_autumn"));
        Assert.True(Init("DayCanvas_rainy"));                          // an unknown season text is spring
        // curBackground keeps the raw tag even when its season text was not recognised.
        Assert.Equal((Season.Spring, "DayCanvas_rainy"), (ctrl.CurrentSeason, ctrl.curBackground));
        Assert.True(Init("DayCanvas_autumn"));
        Assert.True(Init("DayCanvas"));                                // the plain day canvas out of spring: summer, redrawn
        Assert.Equal(Season.Summer, ctrl.CurrentSeason);
        Assert.Equal("DayCanvas_summer_0", Active("Background").GetComponent<Image>().sprite.name);
        // Starting with false shows that InitNode itself sets the flag for a node tagged revisit.
        var revisit = new Node("story.yarn", "Again", "revisit") { toRevisit = false };
        ctrl.InitNode(revisit);
        Assert.True(revisit.toRevisit);
    }

    [Fact]
    public void VariablesDriveTheYearValueSpotsLawTextAndHumans()
    {
        // The story sets the year, the windmill, the first law and the human count before its only
        // line.
        var game = new GameRun("title: Start\ntags: max DayCanvas_spring\ncolorID: 0\n---\n<<set $year to 2>>\n<<set $windmill to 3>>\n" +
            "<<set $law1 to 1>>\n<<set $humanCount to 2>>\nThe farm changes.\n-> napoleon(napoleon+): [[Cheer|Start]]\n===\n");
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: The farm changes."));
        Assert.Equal(5, GameRun.Var("food").AsNumber);                 // a default the story leaves alone
        Assert.True(game.Saw("YearNumber: 2") && game.Saw("ui_year: Year"));
        game.Do("key Space", "key Space", "key Space", "wait 1");      // the yearly achievements show first
        Assert.Equal("windmill_spring_3", Active("windmill").GetComponent<Image>().sprite.name);
        Assert.Equal("law1_day_1", Active("law1").GetComponent<Image>().sprite.name);
        // The asserts expect a human count of 2 to show four images.
        Assert.Equal(4, Active("humans").GetComponentsInChildren<Image>().Length);
        game.Do("move 150 530");                                        // hovering the law shows its text
        Assert.True(game.WaitFor("Line: Every animal shares the work, when asked.", 8));

        VariableAct.diff.SetValue("law1", new Yarn.Value(0));
        game.Do("wait 2");
        Assert.Equal("law1_day_0", Active("law1").GetComponent<Image>().sprite.name);
        VariableAct.diff.Kill("law1");                                  // broken: the last sprite
        VariableAct.diff.SetValue("humanCount", new Yarn.Value(6));     // a count out of the table hides them all
        game.Do("wait 2");
        Assert.Equal("law1_day_1", Active("law1").GetComponent<Image>().sprite.name);
        Assert.Empty(Active("humans").GetComponentsInChildren<Image>());
    }

    [Fact]
    public void AClampedSetReachesTheSpotsObservingTheVariable()
    {
        var game = new GameRun("title: Start\ntags: max DayCanvas_spring\ncolorID: 0\n---\n<<set $windmill to 7>>\nThe wind rises.\n===\n");
        // The rules are replaced before New Game, so the story's <<set $windmill to 7>> is clamped
        // to this maximum of 3.
        SceneBuilder.Set(VariableAct.diff, "_variableMaxValues", new[] { new MaxValues("windmill", 3, 0, false, false) });
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: The wind rises."));
        Assert.Equal(3, GameRun.Var("windmill").AsNumber);
        Assert.Equal("windmill_spring_3", Active("windmill").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ClampsByNatureAndByPartOfTheNameSkipTheVisualUpdate()
    {
        var game = new GameRun().Do("press NewGameButton");
        var vars = VariableAct.diff;
        int updates = 0;
        Action count = () => updates++;
        // The counter shows whether a set reaches the visual update.
        SceneBuilder.VisualUpdate.OnUpdate += count;
        vars.SetValue("hens", new Yarn.Value(8));                       // a nature is a character: capped at 5, not its rule's 9
        vars.SetValue("foodStore", new Yarn.Value(20));                 // the "food" rule holds any name containing it
        // The two sets above are clamped, and the count stays at zero.
        Assert.Equal((5, 9, 0), ((int)GameRun.Var("hens").AsNumber, (int)GameRun.Var("foodStore").AsNumber, updates));
        vars.SetValue("hens", new Yarn.Value(4));
        // A value already inside its limits, hens at 4, fires exactly one update.
        Assert.Equal(1, updates);
        SceneBuilder.VisualUpdate.OnUpdate -= count;
    }
}
