// The setting canvases (Day, Night, Barn, Orchard, Farmhouse) as the inactive prefabs ControllerAct.SetUpCanvases instantiates.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>The setting canvas prefabs, for ControllerAct._landscapeCanvases and _portraitCanvases.</summary>
    public static List<GameObject> SettingPrefabs;

    /// <summary>
    /// Built once in BuildCanvases and given to every farm canvas as its miniCharacterPrefab.
    /// </summary>
    static GameObject _miniPrefab;
    /// <summary>
    /// One entry per nature, holding its generic figure plus a special figure for each cast member
    /// of that nature; Character picks sprites from it.
    /// </summary>
    static List<Minis> _minis;
    /// <summary>
    /// Windmill art has four sprites per season and bubbles have six.
    /// </summary>
    static SOSeasonSet _windmillSet, _bubbleSet;
    static SOLawText _lawSprites;

    /// <summary>
    /// Resets SettingPrefabs, then builds the shared assets before any canvas. Farm, Gathering,
    /// Character, Value and Bubbles read _minis, the season sets, the law sprites and the mini
    /// prefab, so these must exist first.
    /// </summary>
    static void BuildCanvases()
    {
        SettingPrefabs = new List<GameObject>();
        // Adds an entry only when no object of that name exists, so existing entries are kept and
        // none are duplicated.
        foreach (var o in new[] { "handbook", "door", "windmill", "law1" })
            if (!Objects.Exists(it => it.name == o)) Objects.Add(new InteractableObjects { name = o });

        // Figure sprites per nature: generic ones, and one special set per named character.
        _minis = new List<Minis>();
        // Two cast members of nature dogs give one Minis with sprites [Figure("dogs")] and both of
        // their named figures in specialSprites; cast members with nature none get nothing.
        foreach (var ind in Cast)
        {
            if (ind.nature == Animals.none) continue;
            var m = _minis.Find(it => it.animal == ind.nature);
            if (m == null)
            {
                m = new Minis { animal = ind.nature, specialSprites = new List<SOSprite>(), sprites = new List<SOSprite> { Figure(ind.nature.ToString()) } };
                _minis.Add(m);
            }
            m.specialSprites.Add(Figure(ind.name));
        }
        _windmillSet = SeasonSet("windmill", 4);
        _bubbleSet = SeasonSet("bubble", 6);
        // Law art: two day sprites and two night sprites, with an empty highlight array.
        _lawSprites = Asset<SOLawText>("LawSprites",
            ("daySprites", new[] { Blank("law1_day_0"), Blank("law1_day_1") }),
            ("nightSprites", new[] { Blank("law1_night_0"), Blank("law1_night_1") }),
            ("highlightSprite", new Sprite[0]));

        // FarmBack.miniCharacterPrefab: outside the canvases, active under the inactive Prefabs root.
        _miniPrefab = Obj("Mini", Prefabs, 0, 0, 100, 100, typeof(Image), typeof(MovingSpot));
        // The mini prefab gets particle feedback, like a gathering character.
        Feedback(_miniPrefab.GetComponent<MovingSpot>(), true);

        // Each tuple is a spawn area marker: a character or nature name and its position on the
        // canvas.
        Farm(ControllerAct.DAY_CANVAS_NAME, false,
            ("napoleon", 380, 420), ("horses", 610, 300), ("hens", 840, 520), ("pigs", 1070, 360), ("sheep", 1300, 540), ("dogs", 1530, 320));
        // The night farm passes the night flag to its law spot and has no windmill or humans
        // icons.
        Farm(ControllerAct.NIGHT_CANVAS_NAME, true,
            ("napoleon", 500, 400), ("dogs", 900, 520), ("sheep", 1300, 340));
        Gathering(ControllerAct.BARN_CANVAS_NAME,
            ("napoleon", 450, 420), ("bella", 850, 320), ("hens", 1250, 500), ("sheep", 1600, 360));
        Gathering(ControllerAct.ORCHARD_CANVAS_NAME,
            ("hugo", 450, 360), ("rosa", 850, 520), ("dogs", 1250, 340), ("horses", 1600, 500));
        // Only the farmhouse resets its canvas and carries the handbook and door switches, both
        // made on the master and the slave.
        var house = Gathering(ControllerAct.FARMHOUSE_CANVAS_NAME, ("napoleon", 500, 420));
        Set(house, "_resetCanvas", true);
        Pair(house.transform, house.slave.transform, p => Switch("handbook", p, 950, 300, true));
        Pair(house.transform, house.slave.transform, p => Switch("door", p, 1450, 480, false));
    }

    /// <summary>A canvas with its magnifier (holding the slave copy), bubbles, background component and text box.</summary>
    static T Setting<T>(string name) where T : BackgroundAct
    {
        var canvas = Obj(name, Prefabs, 0, 0, 1920, 1080);
        canvas.SetActive(false);
        SettingPrefabs.Add(canvas);
        // The magnifier wakes before the background's OnEnable calls it.
        var magnifier = Magnifier(canvas.transform, out var slave);
        Bubbles(canvas.transform);
        var back = Obj("Background", canvas.transform, 0, 0, 1920, 1080, typeof(Image)).AddComponent<T>();
        back.GetComponent<Image>().sprite = Blank(name);
        // Farm and Gathering read back.slave to place every paired spot inside the magnifier's
        // detail view.
        back.slave = slave;
        back.scMagnifier = magnifier;
        TextBox(canvas.transform);
        return back;
    }

    /// <summary>
    /// Builds a FarmBack with season art, season particles, hidden spawn area markers and the law
    /// spot; the day farm also gets the windmill and the humans icons.
    /// </summary>
    static void Farm(string name, bool night, params (string area, float x, float y)[] areas)
    {
        var back = Setting<FarmBack>(name);
        var bt = back.transform;
        var st = back.slave.transform;
        var season = back.gameObject.AddComponent<ObjectSeasonController>();
        // A one-sprite-per-season set named after the canvas, such as its spring sprite
        // name_spring_0.
        Set(season, "_seasonSet", SeasonSet(name, 1));
        Set(back, "_seasonObjects", new[] { season });
        var particles = Obj("Particles", bt, 960, 1000, 1920, 100).AddComponent<ParticlesSeasonSet>();
        foreach (var s in new[] { "spring", "summer", "autumn", "winter" })
        {
            // Each season field gets a one-element array holding a particle object tagged
            // Environment.
            var ps = Obj(s + "Particles", particles.transform, 0, 0, 1920, 100, typeof(ParticleSystem));
            ps.tag = "Environment";
            Set(particles, "_" + s + "Particles", new[] { ps });
        }
        Set(back, "_particlesSeasonSet", particles);
        // The one visual-update asset (shared/GAPS.md): a rebuilt farm refreshes the spots and checks that listen to it.
        Set(back, "_seasonUpdateEvent", VisualUpdate);

        // Spawn areas: marker name = character or nature, x scale = radius (1: spawns on the marker).
        back.defaultSpotsParent = Obj("Areas", bt, 0, 0, 1920, 1080).transform;
        // Markers are plain objects at the listed positions; the container is deactivated right
        // after, so they never show.
        foreach (var (area, x, y) in areas) Obj(area, back.defaultSpotsParent, x, y, 10, 10);
        back.defaultSpotsParent.gameObject.SetActive(false);

        // The law is paired onto the master and the slave, with the night flag passed through and
        // its text box shown.
        Pair(bt, st, p => Value("law1", p, 150, 600, null, _lawSprites, night, true));
        if (!night)
        {
            Pair(bt, st, p => Value("windmill", p, 1760, 560, _windmillSet, null, false, false));
            // The humans icons are made only on the master, not on the slave copy.
            Humans(bt);
        }
        // Master and slave each get their own Spawn parent.
        Set(back, "_spawnParent", Obj("Spawn", bt, 0, 0, 1920, 1080).transform);
        Set(back, "_slaveSpawnParent", Obj("Spawn", st, 0, 0, 1920, 1080).transform);
        back.miniCharacterPrefab = _miniPrefab;
        back.minis = _minis;
    }

    /// <summary>
    /// Each figure is built twice through Pair, once under the background and once under its slave.
    /// </summary>
    static GatheringBack Gathering(string name, params (string variable, float x, float y)[] figures)
    {
        var back = Setting<GatheringBack>(name);
        foreach (var (variable, x, y) in figures)
            Pair(back.transform, back.slave.transform, p => Character(variable, p, x, y));
        return back;
    }

    /// <summary>Makes the same spot on the background and on its slave copy, so both keep the same child order.</summary>
    static void Pair(Transform master, Transform slave, Action<Transform> make)
    {
        make(master);
        make(slave);
    }

    static RectTransform Rect(GameObject go) => go.GetComponent<RectTransform>();

    /// <summary>Feedback on the spot's own image, with particles or none.</summary>
    static void Feedback(SpotAct spot, bool particles)
    {
        // Every spot gets feedback switched on, with its own Image as the first display image.
        Set(spot, "_hasFeedbackComponents", true);
        Set(spot, "_firstDisplayImage", spot.GetComponent<Image>());
        // Without particles the feedback arrays stay empty, not null.
        var plus = new ParticleSystem[0];
        var minus = new ParticleSystem[0];
        if (particles)
        {
            // Plus and Minus sit 60 units above the spot's centre.
            plus = new[] { Add<ParticleSystem>("Plus", spot.transform, 0, 60, 10, 10) };
            minus = new[] { Add<ParticleSystem>("Minus", spot.transform, 0, 60, 10, 10) };
            // A figure (MovingSpot) previews a hovered choice's consequence on particles of its own.
            Set(spot, "_positiveParticles", Add<ParticleSystem>("PlusPreview", spot.transform, 0, 60, 10, 10));
            Set(spot, "_negativeParticles", Add<ParticleSystem>("MinusPreview", spot.transform, 0, 60, 10, 10));
        }
        Set(spot, "_positiveFeedbackParticles", plus);
        Set(spot, "_negativeFeedbackParticles", minus);
    }

    /// <summary>
    /// One sprite per health state, named after the figure: "dogs" gives dogs_healthy, dogs_injured
    /// and dogs_critical.
    /// </summary>
    static SOSprite Figure(string name)
    {
        return Asset<SOSprite>(name, ("name", name),
            ("healthySprites", new[] { Blank(name + "_healthy") }),
            ("injuredSprites", new[] { Blank(name + "_injured") }),
            ("criticalSprites", new[] { Blank(name + "_critical") }));
    }

    /// <summary>
    /// SeasonSet("windmill", 4) makes windmill_spring_0 to windmill_spring_3, and likewise for
    /// summer, autumn and winter: 16 sprites.
    /// </summary>
    static SOSeasonSet SeasonSet(string name, int count)
    {
        Sprite[] Sprites(string season)
        {
            var s = new Sprite[count];
            for (int i = 0; i < count; i++) s[i] = Blank(name + "_" + season + "_" + i);
            return s;
        }
        return Asset<SOSeasonSet>(name,
            ("SpringSprite", Sprites("spring")), ("SummerSprite", Sprites("summer")),
            ("AutumnSprite", Sprites("autumn")), ("WinterSprite", Sprites("winter")));
    }

    /// <summary>A character (MovingSpot) placed in a gathering canvas; variable = name or nature.</summary>
    static void Character(string variable, Transform parent, float x, float y)
    {
        var go = Obj(variable, parent, x, y, 100, 100, typeof(Image), typeof(MovingSpot));
        var spot = go.GetComponent<MovingSpot>();
        spot.variable = variable;
        // Every Minis is checked. A special figure with the same name wins; otherwise the generic
        // one is used when the nature name matches. A later match overwrites an earlier one, so
        // "napoleon" gets its own figure and "dogs" gets the generic dogs figure.
        foreach (var m in _minis)
        {
            var sprite = m.specialSprites.Find(it => it.name == variable);
            if (sprite == null && m.animal.ToString() == variable) sprite = m.sprites[0];
            if (sprite != null) spot.spriteScriptable = sprite;
        }
        // With no match, the image keeps no sprite and spriteScriptable stays unset.
        if (spot.spriteScriptable != null) go.GetComponent<Image>().sprite = spot.spriteScriptable.healthySprites[0];
        Feedback(spot, true);
    }

    /// <summary>A ValueSpot: art from a season set or law sprites by the variable's value; laws show their text box.</summary>
    static void Value(string variable, Transform parent, float x, float y, SOSeasonSet set, SOLawText law, bool night, bool textBox)
    {
        var go = Obj(variable, parent, x, y, 120, 120, typeof(Image), typeof(ValueSpot));
        var spot = go.GetComponent<ValueSpot>();
        spot.variable = variable;
        spot.image = go.GetComponent<Image>();
        spot.texts = new List<string>();
        // Value spots give feedback without particles.
        Feedback(spot, false);
        Set(spot, "_isStaticComponent", true);
        // A second image child, named after the variable plus Flash, overlays the first at the
        // same size.
        Set(spot, "_secondDisplayImage", Add<Image>(variable + "Flash", go.transform, 0, 0, 120, 120));
        Set(spot, "_updateEvent", VisualUpdate);
        // Callers pass either a season set (windmill) or law sprites (law1), leaving the other
        // null.
        Set(spot, "_seasonSet", set);
        Set(spot, "_lawSprites", law);
        Set(spot, "_nightScene", night);
        Set(spot, "_showTextBox", textBox);
    }

    /// <summary>An object spot (SwitchSpot) whose variable is its name; the handbook one opens the handbook.</summary>
    static void Switch(string name, Transform parent, float x, float y, bool handbook)
    {
        var go = Obj(name, parent, x, y, 120, 160, typeof(Image), typeof(SwitchSpot));
        go.GetComponent<Image>().sprite = Blank(name);
        var spot = go.GetComponent<SwitchSpot>();
        spot.variable = name;
        // The select sound depends on the handbook flag: book_open for the handbook, door_open
        // otherwise.
        spot.onSelect = Clip(handbook ? "sfx/book_open" : "sfx/door_open");
        // Mood art: default interact, hover and select sprites, an empty normalToInteract array
        // and one angry mood, all named after the object.
        Set(spot, "_moodSprites", Asset<SOMoodSpritesInteractables>(name + "Moods",
            ("_defaultInteractSprite", Blank(name + "_interact")),
            ("_defaultHoverSprite", Blank(name + "_hover")),
            ("_defaultSelectSprite", Blank(name + "_selected")),
            ("normalToInteract", new Sprite[0]),
            ("moodSprites", new[] { new MoodSprites("angry", Blank(name + "_angry_interact"), Blank(name + "_angry_hover"), Blank(name + "_angry_selected")) })));
        Set(spot, "_handbook", handbook);
        Feedback(spot, false);
        Set(spot, "_isStaticComponent", true);
    }

    /// <summary>The humans left on the farm: up to 11 icons shown by humanCount.</summary>
    static void Humans(Transform parent)
    {
        var go = Obj("humans", parent, 1400, 980, 600, 60);
        var icons = new List<GameObject>();
        // Eleven icons sit 50 units apart, from x -250 to 250 around the container's centre;
        // HumansSpot gets the list after they exist.
        for (int i = 0; i < 11; i++)
        {
            var icon = Obj("human", go.transform, -250 + i * 50, 0, 40, 40, typeof(Image));
            icon.GetComponent<Image>().sprite = Blank("human");
            icons.Add(icon);
        }
        var spot = go.AddComponent<HumansSpot>();
        Set(spot, "_updateEvent", VisualUpdate);
        Set(spot, "humans", icons);
    }

    /// <summary>The magnifier at the canvas origin (its anchored position is the screen point); the slave copy sits in its detail view.</summary>
    static MagnifierAct Magnifier(Transform canvas, out SlaveAct slave)
    {
        var go = Obj("Magnifier", canvas, 0, 320, 100, 100);
        // Glass has zero size; Detail, a full 1920 by 1080 area under it, holds the slave copy of
        // the canvas.
        var glass = Rect(Obj("Glass", go.transform, 0, 0, 0, 0));
        var detail = Rect(Obj("Detail", glass, 0, 0, 1920, 1080));
        slave = Obj("Slave", detail, 0, 0, 1920, 1080).AddComponent<SlaveAct>();
        var label = Obj("Label", go.transform, 0, 100, 300, 60, typeof(Image));
        var text = Add<TextMeshProUGUI>("MagnifierText", label.transform, 0, 0, 300, 60);
        // The visibility controller is given the text object as its label.
        Set(label.AddComponent<MagnifierTextVisibilityController>(), "_label", text.gameObject);

        var mag = go.AddComponent<MagnifierAct>();
        mag.glass = glass;
        mag.detail = detail;
        mag.aroundGlass = Rect(Obj("Ring", go.transform, 0, 0, 30, 30, typeof(Image)));
        mag.insideFill = Add<Image>("Fill", go.transform, 0, 0, 216, 216);
        mag.action = Rect(label);
        mag.actionText = text;
        mag.actionColor = Color.white;
        mag.informationColor = Color.white;
        // Separate label sprites for interactable and information-only targets.
        Set(mag, "_interactableTextSprite", Blank("label_action"));
        Set(mag, "_nonInteractableTextSprite", Blank("label_info"));
        mag.portrait = Rect(Obj("MagnifierPortrait", go.transform, -25, -100, 120, 120, typeof(Image)));
        mag.arrowTrans = Rect(Obj("MagnifierArrow", go.transform, 0, -20, 40, 40, typeof(Image)));
        mag.greenArrow = Blank("arrow_green");
        mag.redArrow = Blank("arrow_red");
        // The dot and image lists start empty.
        mag.dots = new List<Transform>();
        mag.images = new List<Transform>();
        return mag;
    }

    /// <summary>The "bubbles" sibling of the magnifier: one BubbleAct per consequence variable (cast names, natures, value objects).</summary>
    static void Bubbles(Transform canvas)
    {
        var holder = Obj("bubbles", canvas, 0, 0, 1920, 1080).transform;
        var names = new List<string>();
        // Each cast member adds its name and nature once; duplicates and "none" are skipped, then
        // windmill and law1 are appended.
        foreach (var ind in Cast)
            foreach (var n in new[] { ind.name, ind.nature.ToString() })
                if (n != "none" && !names.Contains(n)) names.Add(n);
        names.Add("windmill");
        names.Add("law1");
        for (int i = 0; i < names.Count; i++)
        {
            // Bubbles sit in one row at y 880, 125 units apart from x 140: the tenth name lands at
            // 140 + 9 × 125 = 1265.
            var bubble = Add<BubbleAct>(names[i], holder, 140 + i * 125, 880, 100, 100);
            bubble.lineTrans = Rect(Obj("BubbleLine", bubble.transform, 0, -60, 24, 80, typeof(Image)));
            bubble.portrait = Add<Image>("BubblePortrait", bubble.transform, 0, 0, 80, 80);
            bubble.portrait.sprite = Blank(names[i]);
            bubble.background = Add<Image>("BubbleBack", bubble.transform, 0, 0, 100, 100);
            bubble.arrowTrans = Rect(Obj("BubbleArrow", bubble.transform, 45, 0, 30, 30, typeof(Image)));
            bubble.greenArrow = Blank("arrow_green");
            bubble.redArrow = Blank("arrow_red");
            bubble.valueSprites = _bubbleSet;
        }
    }

    /// <summary>The canvas's text box (TextAct registers itself with ControllerAct when enabled) and its portraits.</summary>
    static void TextBox(Transform canvas)
    {
        // Portraits is a zero-size holder at x 960, separate from the box, so portrait positions
        // are relative to it rather than to the text box.
        var portraits = Obj("Portraits", canvas, 960, 0, 0, 0).transform;
        var box = Add<TextAct>("TextBox", canvas, 960, -300, 1400, 240);
        box.mainText = Add<TextMeshProUGUI>("Line", box.transform, 0, 0, 1300, 200);
        box.leftImage = Add<Image>("PortraitLeft", portraits, -1300, -400, 400, 500);
        box.rightImage = Add<Image>("PortraitRight", portraits, 1300, -400, 400, 500);
        box.centreImage = Add<Image>("PortraitCentre", portraits, 0, -400, 400, 500);
        // All three portraits start with the portrait_none sprite.
        foreach (var image in new[] { box.leftImage, box.rightImage, box.centreImage }) image.sprite = Blank("portrait_none");
        // Field names are built from the side: "Left" sets _leftNameBg and _leftNameText.
        foreach (var (side, x) in new[] { ("Left", -550f), ("Right", 550f), ("Centre", 0f) })
        {
            var bg = Add<Image>("Name" + side + "Bg", box.transform, x, 140, 300, 60);
            Set(box, "_" + side.ToLower() + "NameBg", bg);
            Set(box, "_" + side.ToLower() + "NameText", Add<TextMeshProUGUI>("Name" + side, bg.transform, 0, 0, 300, 60));
        }
        Set(box, "_narratorIndicator", Add<Image>("NarratorMark", box.transform, 0, -100, 200, 20));
        Set(box, "_narratorFontColor", Color.white);
        // Box y is 180 shown and -300 hidden; side portraits sit at x 620 shown and 1300 hidden;
        // portrait y is 420 shown and -400 hidden.
        box.firstX = 620;
        box.secondX = 620;
        box.hiddenX = 1300;
        box.showPortY = 420;
        box.hidePortY = -400;
        box.showCentreY = 420;
        box.hideCentreY = -400;
        box.shownY = 180;
        box.hiddenY = -300;
    }
}
