// The menus and screens: settings, handbook, population, achievements (book, notification, yearly), end screen, confirmation box, debug chapters and small effects.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    // Story nodes (ending node, localisation key) of the endings the end screen shows.
    static readonly (string node, string key)[] Endings =
        { ("Ending", "end_farm_mine"), ("EndRebellion", "end_rebellion"), ("EndCabalVictory", "end_cabal_victory") };

    /// <summary>
    /// These are 18 sprite field names on SOMenuPortrait. MenuPortrait fills each one with
    /// Blank("&lt;name&gt;_&lt;field&gt;").
    /// </summary>
    static readonly string[] PortraitSprites =
    {
        "aliveHealthyCharacterSprite", "aliveInjuredCharacterSprite", "aliveCriticalCharacterSprite", "deadCharacterSprite",
        "aliveFrame", "aliveBottomPartFrame", "injuredFrame", "injuredBottomPartFrame", "deadFrame", "deadBottomPartFrame",
        "bgHealthySprite", "bgInjuredSprite", "bgCriticalSprite", "bgDeadSprite", "bdGoneSprite",
        "magnifierBgCritical", "magnifierBgInjured", "magnifierBgHealthy",
    };

    /// <summary>
    /// Needs Game, Cast and VisualUpdate, plus the "Effects" and "TitleScreen" objects under Ui, so
    /// it must run after BuildCore.
    /// </summary>
    static void BuildMenus()
    {
        // The achievement controller wakes before the book, whose slots ask it what was met. Both need
        // VariableAct, so they live in the game part, on only once a game starts.
        var achievements = Obj("AchievementController", Game).AddComponent<AchievementController>();
        Set(achievements, "_event", VisualUpdate);
        Set(achievements, "_achievements", AchievementData());
        // Three stamp colours: red, blue and green.
        achievements._stampColors = new List<Color> { new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f), new Color(0.2f, 0.6f, 0.2f) };

        var menuGo = Obj("Menu", Game, 960, 540, 1920, 1080);
        // Menu, AchievementBook, PortraitsController and MenuController all share the one
        // full-screen Menu object.
        var menu = menuGo.AddComponent<Menu>();
        var book = menuGo.AddComponent<AchievementBook>();
        var portraits = menuGo.AddComponent<PortraitsController>();
        menuGo.AddComponent<MenuController>();
        var m = menuGo.transform;
        // An 80×80 settings button with no label, near the top-right corner.
        Btn("SettingsButton", m, 880, 480, menu.ShowSettingsMenu, null, 80, 80);

        Set(menu, "_settingsPanel", SettingsPanel(m, menu));

        var handbook = Panel("HandbookPanel", m, menu, "handbook");
        Set(menu, "_handbookPanel", handbook);

        var population = Panel("PopulationPanel", m, menu, "ui_population");
        Set(menu, "_populationPanel", population);
        // Both lists follow Cast order. With 7 cast members the slots sit at x = -720, -480 … 720,
        // spaced 240 apart and centred.
        portraits.portraitsPopulationImages = Cast.Select(c => MenuPortrait(c.name)).ToList();
        Set(portraits, "_slots", Cast.Select((c, i) => PortraitSlot(c.name, population.transform, -720 + i * 240, 0)).ToList());
        // Each Stat is a legacy Text carrying GetStat, named by its key.
        Stat("characters", population.transform, 560, 400);
        Stat("charactersMax", population.transform, 640, 400);

        var achievementPanel = Panel("AchievementsPanel", m, menu, "ui_achievements");
        Set(menu, "_achievementsPanel", achievementPanel);
        BookPages(book, achievementPanel.transform);

        // The magnifier text is set 20 units in from each side of its 400×300 box.
        var magnifier = Obj("AchieveMagnifier", m, 0, 0, 400, 300).AddComponent<AchieveMagnifier>();
        magnifier.text = Add<TextMeshProUGUI>("AchieveMagnifierText", magnifier.transform, 0, 0, 360, 200);

        Notification();
        YearlyDisplay();
        Consequences();
        Objectives();
        BuildEndScreen();
        // TitleEffects looks up "TitleScreen" by name, so BuildTitle must already have run.
        TitleEffects();
        Add<MobileOnly>("MobileControls", Ui, 960, 60, 400, 80);
        ConfirmBox();
    }

    // ---------------- settings ----------------

    static GameObject SettingsPanel(Transform menuT, Menu menu)
    {
        var panel = Panel("SettingsPanel", menuT, menu, "ui_settings");
        var p = panel.transform;
        // All settings controls sit under this child so the chapter menu can be named as the other
        // objects beside it.
        var options = Obj("SettingsOptions", p, 0, 0, 1400, 900).transform;
        var rows = new[] { "ui_music", "ui_sfx", "ui_voices", "ui_rumble", "ui_language", "ui_resolution", "ui_fullscreen", "ui_brightness" };
        // Labels go down from y = 300 in steps of 80, ending at -260 for the eighth row. Row(i)
        // gives the same y, so each control lines up with its label.
        for (int i = 0; i < rows.Length; i++) Label(rows[i], options, -300, 300 - i * 80);
        float Row(int i) => 300 - i * 80;

        var music = Music("MusicSlider", "music", options, Row(0));
        var sfx = Music("SfxSlider", "sfx", options, Row(1));

        var voice = Obj("VoiceToggle", options, 200, Row(2), 80, 60).AddComponent<Toggle>();
        // The voice toggle starts on. Its listener is only added further down, so nothing runs
        // now.
        Set(voice, "m_IsOn", true);
        var vo = voice.gameObject.AddComponent<VOSetting>();
        vo.variable = "vo";
        vo.toggle = voice;
        voice.onValueChanged.AddListener(vo.Toggle);

        var rumbleToggle = Obj("RumbleToggle", options, 200, Row(3), 80, 60).AddComponent<Toggle>();
        var rumble = rumbleToggle.gameObject.AddComponent<RumbleSetting>();
        rumble.toggle = rumbleToggle;
        rumbleToggle.onValueChanged.AddListener(rumble.Toggle);

        var lang = Obj("LanguageDropdown", options, 200, Row(4), 300, 60).AddComponent<TMP_Dropdown>();
        var langSetting = lang.gameObject.AddComponent<LanguageSetting>();
        langSetting.dropLang = lang;
        lang.onValueChanged.AddListener(langSetting.ApplyLang);

        var resol = Obj("ResolutionDropdown", options, 200, Row(5), 300, 60).AddComponent<TMP_Dropdown>();
        var full = Obj("FullscreenToggle", options, 200, Row(6), 80, 60).AddComponent<Toggle>();
        var resolution = resol.gameObject.AddComponent<ResolutionSetting>();
        resolution.dropResol = resol;
        resolution.fullscreenToggle = full;
        // The resolution dropdown ignores the chosen index and just calls ApplyResol.
        resol.onValueChanged.AddListener(_ => resolution.ApplyResol());
        full.onValueChanged.AddListener(resolution.ToggleFullscreen);

        var brightness = Obj("BrightnessSlider", options, 200, Row(7), 300, 40).AddComponent<Slider>();
        var brightSetting = brightness.gameObject.AddComponent<BrightnessSetting>();
        brightSetting.slider = brightness;
        // Find returns null if BuildEffects has not made "Effects", and the GetComponent call
        // would then throw.
        var effect = Ui.Find("Effects").GetComponent<CameffectAct>();
        // One slider change runs three listeners in this order: store the setting, set the
        // brightness, then FixBrightness.
        brightness.onValueChanged.AddListener(brightSetting.SetValue);
        brightness.onValueChanged.AddListener(effect.SetBrightness);
        brightness.onValueChanged.AddListener(effect.FixBrightness);

        // The bottom row holds reset, quit, credits and chapters at x = -450, -150, 150 and 450,
        // all at y = -380.
        Push<ResetButton>("ResetButton", options, -450, -380, "ui_reset");
        Push<QuitButton>("QuitButton", options, -150, -380, "ui_quit");
        Push<CreditsButton>("CreditsButton", options, 150, -380, "ui_credits");

        // The right-hand column opens the other three panels.
        Btn("HandbookButton", options, 600, 200, menu.ShowHandbook, "handbook");
        Btn("PopulationButton", options, 600, 100, menu.ShowPopulation, "ui_population");
        Btn("AchievementsButton", options, 600, 0, menu.ShowAchievements, "ui_achievements");

        // The debug chapter menu: a button per section, made from the prefab on first show.
        var jump = panel.AddComponent<DebugNodesJump>();
        // The chapters holder is the same size as the options and starts hidden.
        var chapters = Obj("Chapters", p, 0, 0, 1400, 900);
        chapters.SetActive(false);
        // The prefab is parented under the inactive Prefabs holder, so the template itself never
        // shows.
        var chapterButton = Obj("ChapterButton", Prefabs, 960, 540, 240, 60, typeof(Button));
        Add<TextMeshProUGUI>("ChapterLabel", chapterButton.transform, 0, 0, 240, 60);
        Btn("ChaptersButton", options, 450, -380, jump.ShowDebugOptions, "ui_chapters");
        Btn("ChaptersBack", chapters.transform, 620, 300, jump.HideDebug, "ui_back").gameObject.AddComponent<BackButton>();
        Set(jump, "_buttonPrefab", chapterButton);
        Set(jump, "_buttonChapterParent", chapters.GetComponent<RectTransform>());
        Set(jump, "_otherMenuObjects", new[] { options.gameObject });
        Set(jump, "_chaptersHolder", chapters);
        // Five sections, each listing one node with the same name as the section.
        Set(jump, "_sections", new[] { "Start", "Barn", "Farmhouse", "Winter", "Ending" }
            .Select(n => new SectionNodes(n, new List<string> { n })).ToList());
        return panel;
    }

    /// <summary>
    /// Each slider stores its value under the given variable name through MusicSetting.
    /// </summary>
    static MusicSetting Music(string name, string variable, Transform parent, float y)
    {
        var slider = Obj(name, parent, 200, y, 300, 40).AddComponent<Slider>();
        var setting = slider.gameObject.AddComponent<MusicSetting>();
        setting.variable = variable;
        setting.slider = slider;
        slider.onValueChanged.AddListener(setting.SetValue);
        return setting;
    }

    /// <summary>
    /// The button is built with no click action, then wired to the ButtonAct of type T.
    /// </summary>
    static T Push<T>(string name, Transform parent, float x, float y, string label) where T : ButtonAct
    {
        var button = Btn(name, parent, x, y, null, label);
        var act = button.gameObject.AddComponent<T>();
        act.button = button;
        button.onClick.AddListener(act.PushButton);
        return act;
    }

    /// <summary>An inactive menu panel with its title and its back button (closes the menu).</summary>
    static GameObject Panel(string name, Transform parent, Menu menu, string titleKey)
    {
        var panel = Obj(name, parent, 0, 0, 1400, 900);
        panel.SetActive(false);
        // The panel title sits at the top centre, y = 400.
        Label(titleKey, panel.transform, 0, 400).GetComponent<AutoLoc>().upperclass = true;
        // The back button's name is taken from the panel's name, e.g. "HandbookPanel" becomes
        // "HandbookBack".
        var back = Btn(name.Replace("Panel", "Back"), panel.transform, 620, 400, menu.HideMenu, "ui_back");
        back.gameObject.AddComponent<BackButton>();
        // The AutoLoc is on the label child that Btn made for "ui_back". Passing true also finds
        // it while the panel is inactive.
        back.GetComponentInChildren<AutoLoc>(true).lowerclass = true;
        return panel;
    }

    static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick, string labelKey = null, float w = 240, float h = 70)
    {
        // Obj is given an Image type, which the Button needs as its graphic. A label child is
        // added only when a key is given.
        var button = Obj(name, parent, x, y, w, h, typeof(Image)).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        if (labelKey != null) Label(labelKey, button.transform);
        return button;
    }

    static Text Stat(string name, Transform parent, float x, float y)
    {
        // A small 80×50 legacy Text.
        var text = Add<Text>(name, parent, x, y, 80, 50);
        text.gameObject.AddComponent<GetStat>();
        return text;
    }

    // ---------------- population ----------------

    static SOMenuPortrait MenuPortrait(string name)
    {
        // The display name capitalises the first letter, e.g. "bella" becomes "Bella". An empty
        // name would throw at name[0].
        var portrait = Asset<SOMenuPortrait>(name + "Portrait", ("variableName", name),
            ("displayName", char.ToUpper(name[0]) + name.Substring(1)));
        foreach (var field in PortraitSprites) Set(portrait, field, Blank(name + "_" + field));
        return portrait;
    }

    static PortraitsController.PortraitSlot PortraitSlot(string name, Transform parent, float x, float y)
    {
        // The slot's own Image is its background. The character, frame and name sit inside its
        // 200×300 rect.
        var slot = Obj(name + "Slot", parent, x, y, 200, 300, typeof(Image));
        return new PortraitsController.PortraitSlot
        {
            background = slot.GetComponent<Image>(),
            character = Add<Image>(name + "Character", slot.transform, 0, 20, 180, 220),
            frame = Add<Image>(name + "Frame", slot.transform, 0, 0, 200, 300),
            label = Add<TextMeshProUGUI>(name + "Name", slot.transform, 0, -130, 200, 40),
        };
    }

    // ---------------- achievements ----------------

    static List<SOAchiement> AchievementData()
    {
        var above = Ope.above;
        return new List<SOAchiement>
        {
            Achievement("destiny_napoleon_favour", "I", 0, new AchievementCondition("napoleon", 3, above)),
            Achievement("destiny_tired_horse", "II", 0, new AchievementCondition("bella", 3, Ope.below)),
            Achievement("destiny_sheared_flock", "III", 0, new AchievementCondition("sheep", 3, above)),
            Achievement("ach_rebellion", "01", 1, new AchievementCondition("year", 0, above)),
            Achievement("ach_pigs_rise", "02", 1, new AchievementCondition("pigs", 3, above)),
            Achievement("ach_full_nests", "03", 1, new AchievementCondition("hens", 3, above)),
            Achievement("ach_first_winter", "04", 2, new AchievementCondition("year", 1, above)),
            Achievement("ach_strong_horses", "05", 2, new AchievementCondition("horses", 3, above)),
            Achievement("ach_guard_dogs", "06", 2, new AchievementCondition("dogs", 3, above), new AchievementCondition("horses", 3, Ope.notequal)),
        };
    }

    /// <summary>SOAchiement has only its copy constructor, so the asset is made by copying a blank one, as ListLink copies.</summary>
    static SOAchiement Achievement(string name, string number, int year, params AchievementCondition[] conditions)
    {
        // GetUninitializedObject makes the instance without running any constructor, so every
        // field holds its default.
        var blank = (SOAchiement)RuntimeHelpers.GetUninitializedObject(typeof(SOAchiement));
        return new SOAchiement(blank)
        {
            name = name, number = number, availableAchievementYear = year, conditions = conditions, achievedSprite = Blank("stamp_" + name),
        };
    }

    /// <summary>A slot: frame image, stamp, title and number; book slots show their description on hover.</summary>
    static AchievementSlot Slot(string name, Transform parent, float x, float y, bool hover)
    {
        // A 220×220 frame whose Image is the slot's frame image. The stamp, title and number are
        // children.
        var go = Obj(name, parent, x, y, 220, 220, typeof(Image));
        var slot = go.AddComponent<AchievementSlot>();
        Set(slot, "_frameImage", go.GetComponent<Image>());
        Set(slot, "_achievementImage", Add<Image>(name + "Stamp", go.transform, 0, 20, 120, 120));
        Set(slot, "_achievementTitle", Add<TextMeshProUGUI>(name + "Title", go.transform, 0, -80, 220, 40));
        Set(slot, "_indexNumberText", Add<TextMeshProUGUI>(name + "Number", go.transform, -90, 90, 40, 40));
        // Only slots asked to react to hover get an EventTrigger with enter and exit entries.
        if (hover)
        {
            var trigger = go.AddComponent<EventTrigger>();
            trigger.triggers.Add(Entry(EventTriggerType.PointerEnter, slot.EnterFrame));
            trigger.triggers.Add(Entry(EventTriggerType.PointerExit, slot.ExitFrame));
        }
        return slot;
    }

    static EventTrigger.Entry Entry(EventTriggerType type, UnityAction call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // The event data is dropped, so any parameterless action can serve as the callback.
        entry.callback.AddListener(_ => call());
        return entry;
    }

    static void BookPages(AchievementBook book, Transform panel)
    {
        // The same slots serve both orientations: only one is used at a time.
        var years = Enumerable.Range(1, 4).Select(i => Slot("AchSlot" + i, panel, -540 + i * 240, 150, true).gameObject).ToArray();
        var destinies = Enumerable.Range(1, 3).Select(i => Slot("DestinySlot" + i, panel, -480 + i * 240, -180, true).gameObject).ToArray();
        Set(book, "_landscapeAchievementPositions", years);
        Set(book, "_portraitAchievementPositions", years);
        Set(book, "_landscapeDestiniesPositions", destinies);
        Set(book, "_portraitDestiniesPositions", destinies);
        // The book takes arrays, and each is given a single text.
        Set(book, "_yearDisplay", new[] { Add<TextMeshProUGUI>("BookYear", panel, 0, 300, 300, 50) });
        Set(book, "_yearDestiniesDisplay", new[] { Add<TextMeshProUGUI>("BookDestinies", panel, 0, -40, 300, 50) });
        Btn("PreviousPageButton", panel, -620, 150, () => book.ShowPreviousPage(), null, 80, 80);
        Btn("NextPageButton", panel, 620, 150, () => book.ShowNextPage(), null, 80, 80);
        // The destinies button sits beside the destiny row.
        Btn("DestiniesButton", panel, 620, -180, book.ShowNextDestiniesPage, "ui_destinies");
        Stat("achievements", panel, 480, 300);
        Stat("achievementsMax", panel, 560, 300);
        Stat("destinies", panel, 480, -40);
        Stat("destiniesMax", panel, 560, -40);
    }

    static void Notification()
    {
        // The notification is built at its hide position, y = 1250, so it starts out of view.
        var go = Obj("AchievementNotification", Game, 1650, 1250, 480, 220, typeof(Image));
        var note = go.AddComponent<AchievementNotification>();
        Set(note, "_achievementSlot", Slot("NotificationSlot", go.transform, -120, 0, false));
        Set(note, "_achievementTitle", Add<TextMeshProUGUI>("NotificationTitle", go.transform, 110, 30, 240, 50));
        Set(note, "_achievementIndex", Add<TextMeshProUGUI>("NotificationNumber", go.transform, 110, -30, 240, 50));
        Set(note, "_objectTransform", go.GetComponent<RectTransform>());
        // The notification slides between y = 1250 and y = 940. It takes 0.5 s in and 0.5 s out
        // and is held for 2 s.
        Set(note, "_hidePosition", new Vector3(1650, 1250, 0));
        Set(note, "_showPosition", new Vector3(1650, 940, 0));
        Set(note, "_entryTime", 0.5f);
        Set(note, "_exitTime", 0.5f);
        Set(note, "_showAchievementTime", 2f);
    }

    static void YearlyDisplay()
    {
        // Like the notification, this is built where it hides (y = 1700) and is shown at the
        // centre (960, 540).
        var go = Obj("YearlyAchievements", Game, 960, 1700, 1400, 700, typeof(Image));
        var display = go.AddComponent<AchievementYearlyDisplay>();
        // Four slots at x = -450, -150, 150 and 450, shared by both orientations.
        var slots = Enumerable.Range(1, 4).Select(i => Slot("YearSlot" + i, go.transform, -750 + i * 300, -50, false).gameObject).ToArray();
        Set(display, "_yearText", new[] { Add<TextMeshProUGUI>("YearlyTitle", go.transform, 0, 280, 500, 60) });
        Set(display, "_landscapeAchievementPositions", slots);
        Set(display, "_portraitAchievementPositions", slots);
        Set(display, "_hidePosition", new Vector3(960, 1700, 0));
        Set(display, "_showPosition", new Vector3(960, 540, 0));
    }

    // ---------------- consequences, objectives ----------------

    static void Consequences()
    {
        // 7 cast names plus 5 stocks give 12 mini portraits, each using the sprite "<name>_mini".
        var names = Cast.Select(c => c.name).Concat(new[] { "horses", "pigs", "hens", "sheep", "dogs" });
        var minis = Asset<SOPortraits>("MiniPortraits",
            ("Portraits", names.Select(n => new MiniPortrait(n, Blank(n + "_mini"))).ToList()));
        var go = Obj("ConsequencePanel", Game, 960, 960, 900, 200);
        var ctrl = go.AddComponent<ConsequenceController>();
        // Each call makes three 100×100 slots spaced 110 apart. The plus row lands at x = -270,
        // -160, -50 and the minus row at 150, 260, 370. Each arrow sits just to the left of its
        // row.
        GameObject[] Row(string prefix, float x) => Enumerable.Range(1, 3).Select(i =>
        {
            var slot = Obj(prefix + i, go.transform, x + i * 110, 0, 100, 100);
            var display = slot.AddComponent<ConsequenceDisplay>();
            Set(display, "_portraits", minis);
            Set(display, "_portrait", Add<Image>(prefix + i + "Portrait", slot.transform, 0, 10, 80, 80));
            Set(display, "_value", Add<TextMeshProUGUI>(prefix + i + "Value", slot.transform, 0, -40, 80, 30));
            return slot;
        }).ToArray();
        Set(ctrl, "_portraits", minis);
        Set(ctrl, "_upArrow", Add<Image>("UpArrow", go.transform, -400, 0, 60, 80));
        Set(ctrl, "_positiveGameObjects", Row("PlusSlot", -380));
        Set(ctrl, "_downArrow", Add<Image>("DownArrow", go.transform, 20, 0, 60, 80));
        Set(ctrl, "_negativeGameObjects", Row("MinusSlot", 40));
    }

    static void Objectives()
    {
        // Three rows, each an image on the left and text on the right, at y = 70, -10 and -90.
        var act = Add<ObjectiveAct>("Objectives", Game, 200, 700, 360, 300);
        act.images = new List<Image>();
        act.texts = new List<TMP_Text>();
        for (int i = 1; i <= 3; i++)
        {
            act.images.Add(Add<Image>("Objective" + i + "Image", act.transform, -140, 150 - i * 80, 60, 60));
            act.texts.Add(Add<TextMeshProUGUI>("Objective" + i + "Text", act.transform, 40, 150 - i * 80, 280, 60));
        }
    }

    // ---------------- end screen ----------------

    static void BuildEndScreen()
    {
        // Beside TitleScreen (Show hides it); it hides itself in Awake, so it starts active.
        var go = Obj("EndScreen", Ui, 960, 540, 1920, 1080);
        var end = go.AddComponent<EndScreen>();
        var t = go.transform;
        // One death screen per entry in Endings, so 3.
        end.deathNumber = Endings.Length;
        end.deathscreen = Obj("Death", t, 0, 100, 1200, 600, typeof(Image));
        end.title = Obj("Title", t, 0, 450, 1000, 100);
        Add<Text>("EndTitleText", end.title.transform, 0, 0, 1000, 100);
        // Each ending becomes an SOEnd named after its node, with "end_<node>" sprites for
        // landscape and portrait.
        var ends = Endings.Select(e => Asset<SOEnd>(e.node, ("node", e.node), ("lockey", e.key),
            ("deathImg", Blank("end_" + e.node)), ("deathImgPortrait", Blank("end_" + e.node + "_portrait")))).ToList();
        // Landscape spreads the thumbs across, 400 apart. Portrait stacks them 120 apart and
        // starts hidden.
        end.thumbLandscape = Thumbs("ThumbsLandscape", t, ends, 400, 0);
        end.thumbPortrait = Thumbs("ThumbsPortrait", t, ends, 0, 120);
        end.thumbPortrait.SetActive(false);
        Btn("EndBookButton", t, -600, -470, end.ShowBook, "handbook");
        Btn("EndPeopleButton", t, -200, -470, end.ShowPeople, "ui_population");
        Btn("EndAchievementsButton", t, 200, -470, end.ShowAchieve, "ui_achievements");
        Btn("RestartButton", t, 600, -470, end.Restart, "ui_restart");
        Stat("ends", t, 700, 450);
        Stat("endsMax", t, 780, 450);
        // Added last, the cover is the EndScreen's last child, so it draws over its siblings.
        end.Background = Add<Image>("EndCover", t, 0, 0, 1920, 1080);
    }

    /// <summary>A row (or column) of ending thumbnails; each DeathVignette sits two levels under the EndScreen.</summary>
    static GameObject Thumbs(string name, Transform endScreen, List<SOEnd> ends, float dx, float dy)
    {
        var row = Obj(name, endScreen, 0, -250, 1600, 300);
        for (int i = 0; i < ends.Count; i++)
        {
            var n = ends[i].node;
            // The index is centred on the middle thumb. With 3 endings and dx = 400, the thumbs
            // sit at x = -400, 0 and 400.
            var thumb = Btn("EndThumb_" + n, row.transform, (i - 1) * dx, -(i - 1) * dy, null, null, 300, 100);
            var v = thumb.gameObject.AddComponent<DeathVignette>();
            thumb.onClick.AddListener(v.OnInteract);
            v.endScriptable = ends[i];
            v.redColBack = new Color(0.8f, 0.1f, 0.1f);
            v.greyColBack = new Color(0.5f, 0.5f, 0.5f);
            v.whiteColBack = Color.white;
            v.hiddenImg = new Color(0.1f, 0.1f, 0.1f, 0.8f);
            v.thumbBackground = thumb.GetComponent<Image>();
            v.thumbImg = Add<Image>(n + "ThumbImage", thumb.transform, 0, 0, 280, 90);
            v.thumbQuestion = Add<Text>(n + "Question", thumb.transform, 0, 0, 60, 60);
            v.thumbQuestion.text = "?";
            // The vignette's offset cancels its thumb's own offset. In the row's space every
            // vignette sits at (0, 550), whichever thumb opens it.
            v.vignette = Obj(n + "Vignette", thumb.transform, -(i - 1) * dx, 550 + (i - 1) * dy, 800, 400, typeof(Image));
            v.vignetteImg = v.vignette.GetComponent<Image>();
            v.vignetteTitle = Add<Text>(n + "VignetteTitle", v.vignette.transform, 0, 160, 700, 50);
            v.vignetteTxt = Add<Text>(n + "VignetteText", v.vignette.transform, 0, -150, 700, 80);
        }
        return row;
    }

    // ---------------- title effects, confirmation box ----------------

    static void TitleEffects()
    {
        // This needs the TitleScreen that BuildTitle made.
        var title = Ui.Find("TitleScreen");
        var slides = Add<BackgroundChange>("TitleSlideshow", title, 0, 0, 1920, 1080);
        var first = Add<Image>("TitleSlideA", slides.transform, 0, 0, 1920, 1080);
        var second = Add<Image>("TitleSlideB", slides.transform, 0, 0, 1920, 1080);
        // Spring is shown first. The slideshow then goes through summer, autumn, winter and back
        // to spring, each held 5 s with a 1 s fade.
        second.sprite = Blank("title_spring");
        Set(slides, "_firstImage", first);
        Set(slides, "_secondImage", second);
        Set(slides, "_sprites", new[] { "summer", "autumn", "winter", "spring" }.Select(s => Blank("title_" + s)).ToArray());
        Set(slides, "_timeShown", 5f);
        Set(slides, "_fadeTime", 1f);
        var mascot = Add<Image>("TitleMascot", title, -600, -250, 300, 300);
        mascot.sprite = Blank("title_pig");
        // The mascot alternates with its blink sprite.
        mascot.gameObject.AddComponent<AlternAnimation>().alternateSprite = Blank("title_pig_blink");
    }

    /// <summary>Its own root: the first box keeps itself across loads and a later copy destroys itself in Awake.</summary>
    static void ConfirmBox()
    {
        // A null parent makes it a root, and it stays inactive while its fields are set.
        var go = Obj("ConfirmationBox", null, 960, 540, 900, 400, typeof(Image));
        go.SetActive(false);
        var box = go.AddComponent<ConfirmationBox>();
        box.label = Add<TextMeshProUGUI>("ConfirmLabel", go.transform, 0, 80, 800, 120);
        var yes = Btn("ConfirmYes", go.transform, -200, -120, box.LeftButton);
        var no = Btn("ConfirmNo", go.transform, 200, -120, box.RightButton);
        box.left = Add<TextMeshProUGUI>("ConfirmYesLabel", yes.transform, 0, 0, 240, 70);
        box.right = Add<TextMeshProUGUI>("ConfirmNoLabel", no.transform, 0, 0, 240, 70);
        // Turning it on only now means its Awake runs with the label and both buttons already
        // assigned.
        go.SetActive(true);
    }
}
