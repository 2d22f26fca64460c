// The battle setting canvases as inactive prefabs: "BattleCanvas" (spider web battle) and "GridBattleCanvas" (grid battle), with their animal prefabs.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>Story variables the battles read and write (VariableAct's battle tags are "counter" and "humanCount").</summary>
    const string BattleStageVar = "battleStage", HumanCountVar = "humanCount", AnimalsAttackVar = "animalsAttack";

    static void BuildBattleCanvas()
    {
        var specs = new Dictionary<string, SOBattleAnimals>();
        foreach (var n in new[] { "napoleon", "bella", "rosa", "rex" })
            specs[n] = Asset<SOBattleAnimals>(n + "_battle", ("AnimalName", n),
                ("HealthySprite", Blank(n + "_healthy")), ("InjuredSprite", Blank(n + "_injured")),
                ("CritialHealthSprite", Blank(n + "_critical")), ("HealthyInjuredSprite", Blank(n + "_healthy_hit")),
                ("InjuredInjuredSprite", Blank(n + "_injured_hit")), ("CriticalInjuredSprite", Blank(n + "_critical_hit")),
                ("RowAnimalDamage", new[] { 2, 1, 1, 1 }));
        BuildSpiderBattle(specs);
        BuildGridBattle(specs);
    }

    /// <summary>
    /// The spider web: the humans' spot (top) links to the front row A and the fence F (row 0); B, C, D are row 1, E row 2.
    /// E, the last spot, is never given an animal at setup. Tutorial placement: napoleon on A, bella on C, rosa on D.
    /// </summary>
    static void BuildSpiderBattle(Dictionary<string, SOBattleAnimals> specs)
    {
        var web = BattleSetting<SpiderwebBattleBackground>(ControllerAct.BATTLE_CANVAS_NAME);
        var t = web.transform;
        var animals = new Dictionary<string, GameObject>();
        foreach (var n in new[] { "napoleon", "bella", "rosa" }) animals[n] = WebAnimal(specs[n]);

        SpiderBattleSpot Spot(string name, float x, float y, int row, GameObject tutorialAnimal)
        {
            var go = Obj("Spot" + name, t, x, y, 160, 160, typeof(Image), typeof(BoxCollider2D));
            go.GetComponent<Image>().sprite = Blank("web_spot");
            var spot = go.AddComponent<SpiderBattleSpot>();
            Set(spot, "_connectedSpots", new List<SpiderBattleSpot>());
            Set(spot, "_battleSpotID", Asset<SOBattleSpot>("Spot" + name, ("ID", name[0] - 'A' + 1)));
            Set(spot, "_animalHolder", Rect(Obj("Holder", go.transform, 0, 0, 120, 120)));
            var threat = Add<Image>("Threat", go.transform, 0, 0, 160, 160);
            threat.sprite = Blank("web_threat");
            threat.color = new Color(1, 0, 0, 0);
            Set(spot, "_placeImage", threat);
            Set(spot, "_spotRowNumber", row);
            Set(spot, "_tutorialAnimal", tutorialAnimal);
            return spot;
        }

        // The humans' spot starts the damage walk; it is not a battle spot, holds no collider and never changes state.
        var humans = Obj("HumanSpot", t, 960, 960, 240, 100, typeof(Image));
        humans.GetComponent<Image>().sprite = Blank("humans");
        var h = humans.AddComponent<SpiderBattleSpot>();
        Set(h, "_connectedSpots", new List<SpiderBattleSpot>());
        Set(h, "_spotState", SpiderBattleSpotState.Human);
        h.IsInteractable = false;

        var a = Spot("A", 660, 760, 0, animals["napoleon"]);
        var f = Spot("F", 1260, 760, 0, null);
        var b = Spot("B", 420, 540, 1, null);
        var c = Spot("C", 960, 540, 1, animals["bella"]);
        var d = Spot("D", 1500, 540, 1, animals["rosa"]);
        var e = Spot("E", 960, 320, 2, null);

        // F is the fence: a defence building with its health in $fence; it turns into a plain spot once broken.
        Set(f, "_isDefenceBuldingSpot", true);
        f.IsInteractable = false;
        f.DefenceVariableString = "fence";
        Set(f, "_defenceBuildingImage", Add<Image>("Fence", f.transform, 0, 0, 160, 160));
        Set(f, "_defenceSprites", new[] { Blank("fence_weak"), Blank("fence_damaged"), Blank("fence_whole") });

        void Link(SpiderBattleSpot p, SpiderBattleSpot q)
        {
            ((List<SpiderBattleSpot>)Get(p, "_connectedSpots")).Add(q);
            ((List<SpiderBattleSpot>)Get(q, "_connectedSpots")).Add(p);
            Vector2 pp = Rect(p.gameObject).anchoredPosition, pq = Rect(q.gameObject).anchoredPosition;
            var line = Obj("Link" + p.name.Replace("Spot", "") + q.name.Replace("Spot", ""), t, (pp.x + pq.x) / 2, (pp.y + pq.y) / 2,
                Mathf.Abs(pp.x - pq.x) + 10, Mathf.Abs(pp.y - pq.y) + 10, typeof(Image));
            line.GetComponent<Image>().sprite = Blank("web_link");
            var link = line.AddComponent<SpiderConnectionStateChecl>();
            Set(link, "_firstSpot", p);
            Set(link, "_secondSpot", q);
        }
        Link(h, a); Link(h, f);
        Link(a, b); Link(a, c); Link(f, c); Link(f, d);
        Link(b, e); Link(c, e); Link(d, e);

        var markers = new GameObject[5];
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i] = Obj("Human" + (i + 1), t, 760 + 100 * i, 1040, 60, 60, typeof(Image));
            markers[i].GetComponent<Image>().sprite = Blank("human");
        }

        // Shown when the canvas first opens; any key or click hides it.
        var tutorial = Obj("Tutorial", t, 960, 640, 900, 160, typeof(Image));
        Add<TextMeshProUGUI>("TutorialText", tutorial.transform, 0, 0, 880, 140).text =
            "The humans attack the spots next to them and walk through empty ones. Drag an animal to another spot, then press Ready.";

        var (counter, counterText, ready) = BattleControls(t, web.ReadyButtonPressed);
        Set(web, "_attackHumanSpot", h);
        Set(web, "_battleSpots", new[] { a, f, b, c, d, e });
        Set(web, "_animals", new[] { animals["napoleon"], animals["bella"], animals["rosa"] });
        Set(web, "_readyButton", ready);
        Set(web, "_counterObject", counter);
        Set(web, "_counterText", counterText);
        Set(web, "_battleStage", BattleStageVar);
        Set(web, "_animalsAttack", AnimalsAttackVar);
        Set(web, "_humanCount", HumanCountVar);
        Set(web, "_humanBattleCounter", markers);
        Set(web, "_tutorial", tutorial);
    }

    /// <summary>A spider web animal prefab: its image, a shadow behind and the hit overlay, with a collider to be dragged.</summary>
    static GameObject WebAnimal(SOBattleAnimals spec)
    {
        var go = Obj(spec.AnimalName, Prefabs, 0, 0, 120, 120, typeof(Image), typeof(BoxCollider2D));
        var animal = go.AddComponent<SpiderBattleAnimal>();
        Set(animal, "_animalSpec", spec);
        Set(animal, "_animalImg", go.GetComponent<Image>());
        var shadow = Add<Image>("Shadow", go.transform, 0, 0, 120, 120);
        shadow.sprite = Blank("animal_shadow");
        Set(animal, "_bgImg", shadow);
        Set(animal, "_dmgAnimalImg", Add<Image>("Hit", go.transform, 0, 0, 120, 120));
        return go;
    }

    /// <summary>
    /// The grid: posts 1-3 are the front row (y 700), 4-6 the second row (y 420), x 560 / 960 / 1360.
    /// Post6, the last, is never given an animal at setup.
    /// </summary>
    static void BuildGridBattle(Dictionary<string, SOBattleAnimals> specs)
    {
        var grid = BattleSetting<BattleBackgroundSetup>("GridBattleCanvas");
        var t = grid.transform;
        var states = new[] { BattleSpotState.Attack, BattleSpotState.Strategist, BattleSpotState.Attack,
                             BattleSpotState.Healer, BattleSpotState.Idle, BattleSpotState.Healer };
        var spots = new BattleSpot[states.Length];
        for (int i = 0; i < spots.Length; i++)
        {
            var go = Obj("Post" + (i + 1), t, 560 + 400 * (i % 3), i < 3 ? 700 : 420, 180, 180, typeof(Image), typeof(BoxCollider2D));
            go.GetComponent<Image>().sprite = Blank("grid_post");
            var spot = spots[i] = go.AddComponent<BattleSpot>();
            Set(spot, "_battleSpotID", Asset<SOBattleSpot>("Post" + (i + 1), ("ID", i + 1)));
            Set(spot, "_animalHolder", Rect(Obj("Holder", go.transform, 0, 0, 140, 140)));
            Set(spot, "_spotState", states[i]);
            Set(spot, "_spotRow", i < 3 ? BattleSpotRow.First : BattleSpotRow.Second);
            Set(spot, "_damageImage", go.GetComponent<Image>());
            Set(spot, "_stateText", Add<TextMeshProUGUI>("PostState", go.transform, 0, -105, 260, 24));
            Set(spot, "_animalNameText", Add<TextMeshProUGUI>("PostAnimal", go.transform, 0, -130, 260, 24));
            Set(spot, "_animalHealthText", Add<TextMeshProUGUI>("PostHealth", go.transform, 0, -155, 260, 24));
        }

        var (counter, counterText, ready) = BattleControls(t, grid.ReadyButtonPressed);
        Set(grid, "_battleSpots", spots);
        Set(grid, "_animals", new[] { GridAnimal(specs["napoleon"]), GridAnimal(specs["bella"]), GridAnimal(specs["rex"]) });
        Set(grid, "_healthPerHuman", 10f);
        Set(grid, "_humanHealthText", Add<TextMeshProUGUI>("HumansAlive", t, 960, 960, 600, 60));
        Set(grid, "_readyButton", ready);
        Set(grid, "_counterObject", counter);
        Set(grid, "_counterText", counterText);
        Set(grid, "_battleStage", BattleStageVar);
        Set(grid, "_humanCount", HumanCountVar);
        Set(grid, "_animalsAttack", AnimalsAttackVar);
    }

    /// <summary>A grid animal prefab; its name is set here too, as BattleSpot's debug text reads it before BattleAnimal.Start.</summary>
    static GameObject GridAnimal(SOBattleAnimals spec)
    {
        var go = Obj(spec.AnimalName, Prefabs, 0, 0, 140, 140, typeof(Image), typeof(BoxCollider2D));
        var animal = go.AddComponent<BattleAnimal>();
        Set(animal, "_animalSpec", spec);
        animal.Name = spec.AnimalName;
        return go;
    }

    /// <summary>An inactive battle canvas prefab, added to the setting prefabs, with the battle component on its root.</summary>
    static T BattleSetting<T>(string name) where T : BackgroundAct
    {
        var canvas = Obj(name, Prefabs, 0, 0, 1920, 1080, typeof(Image));
        canvas.SetActive(false);
        canvas.GetComponent<Image>().sprite = Blank(name);
        SettingPrefabs.Add(canvas);
        return canvas.AddComponent<T>();
    }

    /// <summary>The counter (top right), the Ready button (bottom right, wired to the battle) and the battle text box.</summary>
    static (GameObject counter, TextMeshProUGUI counterText, GameObject ready) BattleControls(Transform canvas, UnityAction onReady)
    {
        var counter = Add<TextMeshProUGUI>("Counter", canvas, 1750, 980, 200, 100);
        counter.gameObject.SetActive(false);
        var ready = Obj("ReadyButton", canvas, 1750, 120, 240, 100, typeof(Image), typeof(Button));
        ready.GetComponent<Image>().sprite = Blank("button_ready");
        ready.GetComponent<Button>().onClick.AddListener(onReady);
        Add<TextMeshProUGUI>("ReadyLabel", ready.transform, 0, 0, 240, 100).text = "Ready";
        ready.SetActive(false);

        // TextBattle: the lines of a battle node; TextAct's Awake also reads the three portrait slots, which stay empty here.
        var box = Obj("BattleTextBox", canvas, 960, -300, 1400, 220, typeof(Image));
        var text = box.AddComponent<TextBattle>();
        text.mainText = Add<TextMeshProUGUI>("BattleLine", box.transform, 0, 0, 1300, 180);
        var nameBg = Add<Image>("BattleNameBg", box.transform, -550, 130, 300, 60);
        Set(text, "_leftNameBg", nameBg);
        Set(text, "_leftNameText", Add<TextMeshProUGUI>("BattleName", nameBg.transform, 0, 0, 300, 60));
        text.leftImage = text.rightImage = text.centreImage = Add<Image>("BattlePortrait", box.transform, 0, 0, 0, 0);
        text.shownY = 130;
        text.hiddenY = -300;
        return (counter.gameObject, counter, ready);
    }
}
