// The scene's data (cast, variables, events) and its singletons: controller, variables, dialogue, audio, effects, title screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Yarn.Unity;

public static partial class SceneBuilder
{
    /// <summary>Inactive holder of the prefabs the game instantiates.</summary>
    public static Transform Prefabs;
    /// <summary>
    /// These references are filled by BuildCore and its helpers and read by later builders.
    /// BuildMenus reads Game, and BuildEffects wires its transitions into Controller, so the order
    /// of the build calls matters.
    /// </summary>
    public static ControllerAct Controller;
    public static VariableAct Variables;
    public static DialogueAct Dialogue;
    public static GameLoad Title;
    /// <summary>The game proper (controller, setting canvases, year label): off on the title screen, turned on by New game or Continue.</summary>
    public static Transform Game;
    /// <summary>
    /// Holds the AudioController object built by BuildAudio. Like Dialogue, it is a root of its own
    /// and starts inactive.
    /// </summary>
    static GameObject AudioRoot;

    /// <summary>
    /// Each entry becomes one Individuals in Cast (BuildData) and one tracked variable starting at
    /// 3 (BuildCore). Its nature chooses which reaction clips it gets.
    /// </summary>
    static readonly (string name, Animals nature)[] CastList =
    {
        ("major", Animals.none), ("napoleon", Animals.pigs), ("hugo", Animals.pigs), ("bella", Animals.horses),
        ("rosa", Animals.hens), ("wool", Animals.sheep), ("rex", Animals.dogs),
    };

    /// <summary>
    /// Resources.Load returns null for a missing path. Only the cast's vo lists filter those nulls
    /// out; the other lists built with Clip keep them.
    /// </summary>
    static AudioClip Clip(string path) => Resources.Load<AudioClip>(path);

    /// <summary>
    /// Fills Cast and Objects, which BuildCore later gives to the controller, so this must run
    /// first.
    /// </summary>
    static void BuildData()
    {
        var prefabs = new GameObject("Prefabs");
        // The holder is made inactive so anything parented under it stays inactive and its
        // components don't run.
        prefabs.SetActive(false);
        Prefabs = prefabs.transform;
        VisualUpdate = Asset<SOEvent>("VisualUpdate");
        Cast = new List<Individuals>();
        foreach (var (name, nature) in CastList)
        {
            // Its reaction clips, one per mood its nature has: AudioController.PlayReaction picks by mood.
            var kind = nature.ToString().TrimEnd('s').Replace("none", "pig");
            // Only napoleon and major are marked unique. The vo list holds from zero to two clips,
            // depending on which files exist. The side list always has six sprites, named like
            // "rosa_happy_open".
            Cast.Add(new Individuals(name)
            {
                nature = nature,
                uniqueCharacter = name == "napoleon" || name == "major",
                vo = new[] { "happy", "angry" }.Select(m => Clip("reactions/" + kind + "_" + m)).Where(c => c != null).ToList(),
                side = new[] { "neutral_closed", "neutral_open", "happy_closed", "happy_open", "angry_closed", "sad_closed" }
                    .Select(m => Blank(name + "_" + m)).ToList(),
            });
        }
        // Two interactable objects, known only by name.
        Objects = new[] { "handbook", "door" }.Select(n => new InteractableObjects { name = n }).ToList();
    }

    /// <summary>
    /// Needs Root, CanvasParent, StoryFiles and the Cast/Objects from BuildData. It ends by calling
    /// BuildEffects and BuildTitle, which rely on Controller and Game already being set.
    /// </summary>
    static void BuildCore()
    {
        // Managers sits directly under Root, not under Game, so VariableAct and the others run
        // while the title screen is showing.
        var managers = Obj("Managers", Root.transform);
        managers.AddComponent<ScreenOrientation>();
        managers.AddComponent<SocialAct>();
        managers.AddComponent<DebugNodeTool>();
        Variables = managers.AddComponent<VariableAct>();
        Game = Obj("Game", Root.transform).transform;
        // Everything built under Game stays dormant until a game starts.
        Game.gameObject.SetActive(false);
        var manager = Obj("GameManager", Game);
        // The defaults are 6 named variables plus 5 stocks and 7 cast members, 18 in all. Food
        // starts at 5, windmill at 2, and every stock and character at 3.
        var defaults = new List<SOTrackVariable> { Variable("year", 0), Variable("handbook", 0), Variable("food", 5),
            Variable("windmill", 2), Variable("law1", 0), Variable("humanCount", 5) };
        foreach (var stock in new[] { "horses", "pigs", "hens", "sheep", "dogs" }) defaults.Add(Variable(stock, 3));
        foreach (var (name, _) in CastList) defaults.Add(Variable(name, 3));
        Set(Variables, "_maxHealth", 5f);
        Set(Variables, "_defaultVariables", defaults.ToArray());
        // Each of the five stocks gets MaxValues(9, 0, true, false), and food gets MaxValues(9, 1,
        // false, false).
        Set(Variables, "_variableMaxValues", new[] { "horses", "pigs", "hens", "sheep", "dogs" }
            .Select(n => new MaxValues(n, 9, 0, true, false)).Append(new MaxValues("food", 9, 1, false, false)).ToArray());
        // The same VisualUpdate asset is also given to the achievement controller in BuildMenus,
        // so both share one event.
        Set(Variables, "_visualUpdateEvent", VisualUpdate);
        Set(Variables, "_atRiskEvent", Asset<SOEvent>("AtRisk"));
        Set(Variables, "_riskVariableName", "atrisk");
        Set(Variables, "_counterTag", "counter");
        Set(Variables, "_humanCountTag", "humanCount");
        Variables._revisitTag = "revisit";

        // The controller sits on GameManager under the inactive Game, so it only wakes once Game
        // is turned on.
        Controller = manager.AddComponent<ControllerAct>();
        Set(Controller, "_testBuildVersion", 1f);
        Set(Controller, "settingSplitChar", '_');
        Controller.individuals = Cast;
        Controller.interactableObjects = Objects;
        Set(Controller, "_canvasParentObject", CanvasParent);
        Set(Controller, "_lawReference", Asset<SOLaws>("Laws"));


        // Dialogue and audio keep themselves across scene loads, so they are roots of their own.
        var dialogue = new GameObject("Dialogue");
        // While the object is inactive, its components don't get Awake. This lets every field
        // below be set before DialogueAct and DialogueRunner first run.
        dialogue.SetActive(false);
        Dialogue = dialogue.AddComponent<DialogueAct>();
        Set(Dialogue, "_onStartResetText", true);
        Dialogue.nodes = new List<Node>();
        var runner = dialogue.AddComponent<DialogueRunner>();
        // Each story file is read from disk into a TextAsset named after its file name, e.g. a
        // path ending in "Start.yarn" gives the name "Start.yarn".
        runner.sourceText = StoryFiles.Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(f) }).ToArray();
        runner.dialogueUI = Dialogue;
        // Yarn variables are stored through the same VariableAct that holds the defaults above.
        runner.variableStorage = Variables;
        // BuildAudio hands Dialogue to the AudioController, so it has to come after Dialogue is
        // assigned.
        BuildAudio();

        BuildEffects();
        BuildTitle();
    }

    /// <summary>A text filled from the localisation table by the game's AutoLoc, the key being its name.</summary>
    public static TextMeshProUGUI Label(string key, Transform parent, float x = 0, float y = 0)
    {
        // The label is 300 by 60. AutoLoc is added right after, so the key only has to be the
        // object's name.
        var text = Obj(key, parent, x, y, 300, 60).AddComponent<TextMeshProUGUI>();
        text.gameObject.AddComponent<AutoLoc>();
        return text;
    }

    /// <summary>
    /// Every tracked variable is a number, named and valued as given.
    /// </summary>
    static SOTrackVariable Variable(string name, float value) =>
        Asset<SOTrackVariable>(name, ("name", name), ("value", value), ("type", Yarn.Value.Type.Number));

    static void BuildAudio()
    {
        var audio = AudioRoot = new GameObject("AudioController");
        // The object starts inactive, so AudioController's Awake is delayed until it is turned on
        // with all of its fields set.
        audio.SetActive(false);
        audio.AddComponent<iOSHapticFeedback>();
        var ctrl = audio.AddComponent<AudioController>();
        // Each call makes a child object with one AudioSource, named for its channel.
        AudioSource Source(string name) => Obj(name, audio.transform).AddComponent<AudioSource>();
        Set(ctrl, "_act", Dialogue);
        // The mixer is a fresh empty instance, and the snapshot array is empty.
        Set(ctrl, "_audioMixer", ScriptableObject.CreateInstance<AudioMixer>());
        Set(ctrl, "_snapshot", new AudioMixerSnapshot[0]);
        Set(ctrl, "_ambientAudioSource", Source("Ambient"));
        Set(ctrl, "_bgAudioSource", Source("Music"));
        Set(ctrl, "_sfxAudioSource", new List<AudioSource> { Source("Sfx1"), Source("Sfx2"), Source("Sfx3") });
        Set(ctrl, "_uiAudioSource", Source("UiSound"));
        Set(ctrl, "_voAudioSource", Source("Voice"));
        Set(ctrl, "_interactionAudioSource", new List<AudioSource> { Source("Interaction1"), Source("Interaction2") });
        Set(ctrl, "_audioInput", Asset<SOAudioInput>("Input", ("clickClip", new[] { Clip("sfx/tap") })));
        Set(ctrl, "_interactionsAudios", new List<AudioClip> { Clip("reactions/pig_angry"), Clip("reactions/dog_angry") });
        // Four clips per list, "song/lyrics_1" to "song/lyrics_4" and the sad set. Missing files
        // stay as null entries.
        ctrl.beastsLyrics = Enumerable.Range(1, 4).Select(i => Clip("song/lyrics_" + i)).ToList();
        ctrl.beastsSadLyrics = Enumerable.Range(1, 4).Select(i => Clip("song/lyrics_sad_" + i)).ToList();
        ctrl.musicEvents = new List<MusicEvent> { new MusicEvent("Winter", Clip("music/Battle_theme")) { until = "Ending" } };
        // Six events, each with the single clip "sfx/<name>". Only "stamp" gets a Trigger haptic;
        // the others get None.
        ctrl.sfxEvents = new[] { "tap", "hover", "stamp", "timepass", "dialogboxup", "narrator_text" }
            .Select(n => new SFXEvent { name = n, clips = new List<AudioClip> { Clip("sfx/" + n) },
                haptic = n == "stamp" ? iOSHapticFeedback.iOSFeedbackType.Trigger : iOSHapticFeedback.iOSFeedbackType.None }).ToList();
    }

    static void BuildEffects()
    {
        // A full 1920×1080 layer centred at (960, 540) under Ui. BuildMenus later finds it by the
        // name "Effects".
        var fx = Obj("Effects", Ui, 960, 540, 1920, 1080);
        var effect = fx.AddComponent<CameffectAct>();
        // The brightness Volume gets its own profile with a LiftGammaGain override. The
        // post-process Volume gets no profile here.
        var lightProfile = ScriptableObject.CreateInstance<VolumeProfile>();
        lightProfile.Add<LiftGammaGain>();
        effect.brightness = Obj("Brightness", fx.transform).AddComponent<Volume>();
        effect.brightness.sharedProfile = lightProfile;
        effect.volume = Obj("PostProcess", fx.transform).AddComponent<Volume>();
        // A flat curve: the value is 1 at both ends.
        var curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        // Each camera effect shares the flat curve, gets one fresh empty profile, and loads its
        // ambient loop from "sfx/".
        SOCamEffect Effect(string name, string ambient) => Asset<SOCamEffect>(name, ("curve", curve),
            ("profiles", new List<VolumeProfile> { ScriptableObject.CreateInstance<VolumeProfile>() }), ("ambient", Clip("sfx/" + ambient)));
        effect.profiles = new List<SOCamEffect>
        {
            Effect("DayCanvas_spring", "ambient_farm"), Effect("DayCanvas_summer", "ambient_farm"),
            Effect("DayCanvas_autumn", "ambient_farm"), Effect("DayCanvas_winter", "ambient_farm"),
            Effect("NightCanvas", "ambient_night"), Effect("BarnCanvas", "ambient_farm"), Effect("FarmhouseCanvas", "ambient_night"),
        };

        var transitions = fx.AddComponent<TransitionsController>();
        // The cross-fade and fade layers each cover the full 1920×1080 with an Image.
        var cross = Obj("CrossFade", fx.transform, 0, 0, 1920, 1080, typeof(Image)).AddComponent<CanvasCrossFadeTransition>();
        var fade = Obj("Fade", fx.transform, 0, 0, 1920, 1080, typeof(Image)).AddComponent<CanvasFade>();
        // The fade time is stored in an SOFloat asset holding 0.35.
        Set(fade, "_fadeTime", Asset<SOFloat>("FadeTime", ("value", 0.35f)));
        var point = Obj("PointTransition", fx.transform).AddComponent<PointTransition>();
        // The barn, farmhouse and door points are fixed offsets under PointTransition, e.g. the
        // barn at (500, 100).
        Set(point, "_pointPosition", Obj("Point", point.transform).GetComponent<RectTransform>());
        Set(point, "_barnPoint", Obj("BarnPoint", point.transform, 500, 100).GetComponent<RectTransform>());
        Set(point, "_farmhousePoint", Obj("FarmhousePoint", point.transform, -400, 120).GetComponent<RectTransform>());
        Set(point, "_farmhouseDoorPoint", Obj("DoorPoint", point.transform, 0, -200).GetComponent<RectTransform>());
        Set(transitions, "_pointTransition", point);
        Set(transitions, "_crossFade", cross);
        Set(transitions, "_classicFade", fade);
        // This needs Controller, which BuildCore assigns before calling BuildEffects.
        Set(Controller, "_transitionsController", transitions);
        fx.AddComponent<CameraRenderTexture>();

        // The year label is parented to Game, not to the Effects layer, so it is hidden on the
        // title screen.
        var year = Obj("Year", Game, 1700, 1000, 200, 60).AddComponent<YearLabel>();
        year.title = Label("ui_year", year.transform, -60, 0);
        year.numbers = Obj("YearNumber", year.transform, 60, 0).AddComponent<TextMeshProUGUI>();
    }

    static void BuildTitle()
    {
        var title = Obj("TitleScreen", Ui, 960, 540, 1920, 1080);
        // The title screen fills the UI, and its GameLoad drives the two buttons below.
        Title = title.AddComponent<GameLoad>();
        var newGame = Obj("NewGameButton", title.transform, 0, -100, 300, 80).AddComponent<Button>();
        newGame.onClick.AddListener(Title.LoadNewGame);
        var continueGame = Obj("ContinueButton", title.transform, 0, -200, 300, 80).AddComponent<Button>();
        continueGame.onClick.AddListener(Title.LoadGame);
        Label("ui_newgame", newGame.transform);
        Label("ui_continue", continueGame.transform);
        Set(Title, "_titleScreen", title);
        Set(Title, "_continueButton", continueGame.gameObject);
        Set(Title, "_game", Game.gameObject);
        // The automatic tester reloads the scene on any logged error, so it is in the scene only for an --auto run.
        if (!AutoTest) return;
        // The tester plays by itself and is given the title's GameLoad.
        var tester = Obj("AutoTester", Root.transform).AddComponent<AutoTester>();
        tester.autoInput = true;
        tester.gameload = Title;
    }
}
