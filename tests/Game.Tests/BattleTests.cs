// J15 grid battle and J16 spider web battle, played through the host with drags; then the damage and swap rules.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    const string Head = "title: EndSpyAdvance\ntags: DayCanvas revisit\ncolorID: 0\n---\nTime passes.\n===\ntitle: Start\ntags: max DayCanvas_spring\ncolorID: 0\n---\n";

    /// <summary>A story whose first node sets the values and jumps to the node named (the sample's battle nodes follow).</summary>
    static string Story(string sets, string jump)
    {
        string sample = File.ReadAllText(Path.Combine(GameRun.Repo, "data", "story.yarn"));
        int from = sample.IndexOf("title: SpiderBattleStart");
        return Head + sets + "Go.\n[[" + jump + "]]\n===\n" + sample.Substring(from);
    }

    /// <summary>A battle of its own on that canvas: the values, then the battle, two moves and a line per step (animals + 1).</summary>
    static GameRun Battle(string canvas, string sets)
    {
        var game = new GameRun(Story(sets + "<<set $humanCount to 5>>\n", "Web") +
            "title: Web\ntags: " + canvas + " jumpOnly=1\ncolorID: 0\n---\n<<set $counter to 2>>\nDrag.*\nOne.*\nTwo.*\nThree.*\nDone.\n[[After]]\n===\n" +
            "title: After\ntags: DayCanvas jumpOnly=1\ncolorID: 0\n---\nOver.\n===\n");
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("Counter: 2"));
        return game;
    }

    static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);
    static string On(string spot) => Find<SpiderBattleSpot>("Spot" + spot).SpawnAnimal?.GetComponent<SpiderBattleAnimal>().Name;
    static string OnPost(int post) => Find<BattleSpot>("Post" + post)._spawnAnimal?.GetComponent<BattleAnimal>().Name;
    static float V(string name) => GameRun.Var(name).AsNumber;
    static bool Active(string name) => Engine.AllGameObjects.Any(g => g.activeInHierarchy && g.name == name);

    [Fact]
    public void SpiderBattlePlaysFromTheStory()
    {
        var game = new GameRun(Story("", "SpiderBattleStart")).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Counter: 2"));
        Assert.Equal(new[] { "napoleon", null, null, "bella", "rosa", null }, new[] { "A", "F", "B", "C", "D", "E" }.Select(On));
        Assert.Equal(1, V("tutorialBattle"));
        game.Do("drag 660 760 420 540");                            // napoleon A -> B: A empties, so B and C are in reach
        Assert.True(game.Saw("Counter: 1"));
        Assert.Equal("napoleon", On("B"));
        Assert.Equal(1, Find<Image>("LinkAB").color.a);            // links from a human-held end light up
        Assert.Equal(0, Find<Image>("LinkDE").color.a);
        game.Do("press ReadyButton", "wait 8");
        Assert.True(game.Saw("BattleLine: The humans fall back down the hill."));
        Assert.Equal((1, 3, 2, 2), (V("napoleon"), V("bella"), V("rosa"), V("fence")));   // row 1 takes 2, the fence at row 0 takes 3
        Assert.Equal((3, 4), (V("humanCount"), V("battleStage")));  // napoleon and bella strike for 1 each; rosa, unreached, heals
        Assert.True(Active("Human3") && !Active("Human4"));
        Assert.Equal("napoleon_critical", Find<SpiderBattleAnimal>("napoleon(Clone)").GetComponent<Image>().sprite.name);
        Assert.True(game.ReadUntil("Line: The web held."));
        Assert.Equal(2, V("napoleon"));                              // the health floor when the battle is left
    }

    [Fact]
    public void GridBattlePlaysFromTheStory()
    {
        var game = new GameRun(Story("", "GridBattleStart")).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Counter: 2"));
        Assert.Equal(new[] { null, "napoleon", null, "rex", "bella", null }, Enumerable.Range(1, 6).Select(OnPost));
        game.Do("drag 960 700 1360 420");                            // napoleon to the empty Post6
        Assert.Equal((null, "napoleon", 1f), (OnPost(2), OnPost(6), Find<BattleBackgroundSetup>("GridBattleCanvas").Counter));
        game.Do("drag 560 420 560 700", "wait 8");                  // rex to Post1: the counter reaches 0 and the damage step runs
        Assert.True(game.Saw("HumansAlive: Humans Alive: 4"));      // 50 health - 14 = 36, so 4 humans
        Assert.True(game.Saw("BattleLine: The humans fall back from the gate."));
        Assert.Equal((4, 4), (V("humanCount"), V("battleStage")));
        Assert.Equal((1, 0, 2), (V("rexState"), V("bellaState"), V("napoleonState")));   // by post: attack, idle, healer
    }

    [Fact]
    public void SpiderDamageFollowsRowsAndDefencesAndKills()
    {
        var game = Battle("BattleCanvas", "<<set $fence to 3>>\n");   // napoleon (3) on A, row 0, and the fence are in reach
        game.Do("press ReadyButton", "wait 3");
        Assert.Equal((0, 2, -1), (V("fence"), V("napoleon"), V("napoleonState")));   // 3 - 3: both broken; the dead keep the floor
        var fence = Find<SpiderBattleSpot>("SpotF");
        Assert.True(fence.IsInteractable && !fence.DefenceSpot && !Find<Image>("Fence").enabled);
        Assert.Null(On("A"));
        Assert.DoesNotContain(Object.FindObjectsOfType<SpiderBattleAnimal>(), a => a.Name == "napoleon");
        Assert.Equal((3, 2, 2), (V("humanCount"), V("bellaState"), V("rosaState")));  // the dead strike with A's row damage 2

        game = Battle("BattleCanvas", "<<set $fence to 5>>\n<<set $napoleon to 0>>\n<<set $bella to 5>>\n");  // the dead are not placed
        Assert.Null(On("A"));
        game.Do("drag 960 540 960 320", "press ReadyButton", "wait 3");   // bella C -> E: the humans walk through A and B
        Assert.Equal((4, 2, 4), (V("bella"), V("fence"), V("humanCount")));   // row 2 takes 1, the fence 3; bella strikes for 1
        Assert.Equal(3, V("rosa"));                                      // D is out of reach
    }

    [Fact]
    public void LaterSpiderBattlesPlaceOnlyTheLivingOnPlainSpots()
    {
        Battle("BattleCanvas", "<<set $tutorialBattle to 1>>\n<<set $fence to 5>>\n<<set $rosa to 0>>\n");
        Assert.Equal(new[] { "napoleon", "bella", null, null }, new[] { "A", "B", "C", "D" }.Select(On));   // by seed, not the tutorial's
        Assert.Equal((null, null), (On("E"), On("F")));                    // neither the last spot nor the fence
        Assert.DoesNotContain(Object.FindObjectsOfType<SpiderBattleAnimal>(), a => a.Name == "rosa");
    }

    [Fact]
    public void SpiderSwapsFollowTheReplaceRules()
    {
        var game = Battle("BattleCanvas", "<<set $fence to 5>>\n<<set $rosa to 2>>\n");
        var web = Find<SpiderwebBattleBackground>("BattleCanvas");
        Assert.True(Find<SpiderBattleAnimal>("rosa(Clone)").alreadyreplaced);   // rosa (2) is injured: she stays put
        game.Do("drag 1500 540 420 540",                                  // rosa cannot be picked up
                "drag 660 760 1500 540",                                  // nor replaced
                "drag 660 760 1260 760",                                  // the fence is not a spot to move to
                "drag 660 760 660 760",                                   // a drop on its own spot
                "drag 660 760 100 100");                                  // a drop off the web
        Assert.Equal(("napoleon", "rosa", 2f), (On("A"), On("D"), web.Counter));
        Assert.Equal(new Vector3(660, 760, 0), Find<SpiderBattleAnimal>("napoleon(Clone)").transform.position);
        game.Do("drag 660 760 960 540");                                  // a healthy animal swaps places
        Assert.Equal(("bella", "napoleon", 1f), (On("A"), On("C"), web.Counter));
        game.Do("drag 960 540 420 540");
        Assert.Equal(0, web.Counter);                                     // at zero the damage step runs, as Ready does
        Assert.False(web.StrategyState);
    }

    [Fact]
    public void GridSwapsAndRemovesTheDead()
    {
        var game = Battle("GridBattleCanvas", "<<set $napoleon to 0>>\n");
        var grid = Find<BattleBackgroundSetup>("GridBattleCanvas");
        Assert.Equal(new[] { "bella", "napoleon", "rex", null, null, null }, Enumerable.Range(1, 6).Select(OnPost));
        game.Do("drag 960 700 960 700", "drag 960 700 100 100");        // napoleon back to Post2 both times
        Assert.Equal(("napoleon", 2f), (OnPost(2), grid.Counter));
        game.Do("drag 1360 700 960 700");                                 // rex swaps with napoleon, onto the strategist's post
        Assert.Equal(("rex", "napoleon", 1f), (OnPost(2), OnPost(3), grid.Counter));
        game.Do("press ReadyButton", "wait 3");
        Assert.Null(OnPost(3));                                           // 0 health: dead and off the board
        Assert.DoesNotContain(Object.FindObjectsOfType<BattleAnimal>(), a => a.Name == "napoleon");
        Assert.Equal((-1, 3, 1), (V("napoleonState"), V("rexState"), V("bellaState")));   // dead, strategist, attack
        Assert.Equal((0, 4, 5), (V("napoleon"), V("battleStage"), V("humanCount")));
        Assert.True(game.WaitFor("BattleLine: Done."));                  // a step for each animal, dead or alive, then stage 4
    }
}
