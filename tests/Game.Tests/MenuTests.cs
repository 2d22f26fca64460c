// J11 menus, J12 settings and J14 localisation, through the host's scene as the program starts it.
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives a full run through GameRun. It opens the settings with Escape, presses or sets
/// controls by their object name, and then checks four things: which panels are active in
/// Engine.AllGameObjects, the labels the run printed, the values in PlayerPrefs and the audio
/// mixer, which it reads by reflection. The tests of stored settings start a second, and sometimes
/// a third, GameRun on the first run's DataDir, so PlayerPrefs and saves carry over between runs.
/// Host.Settle is static, so the one test that lowers it puts it back in a finally block.
/// </summary>
public class MenuTests
{
    [Fact]
    public void EscapeOpensTheSettingsAndClosingResumes()
    {
        // Playing leaves InGame true, so the Escape below pauses a game that is in play rather
        // than a title screen.
        var game = Playing();
        int hidden = 0;
        // The counter must end at exactly one: only the closing Escape hides the menu.
        Menu.diff.OnHideMenu += () => hidden++;

        game.Do("key Escape");
        Assert.True(game.Saw("ui_settings: SETTINGS") && game.Saw("ui_back: back"));   // AutoLoc upper and lower
        Assert.False(ControllerAct.diff.InGame);
        // The number of story lines is taken before two Space presses. If the count stays the same
        // afterwards, the open menu kept the keys from reaching the dialogue.
        int lines = game.Out.Count(l => l.StartsWith("Line:"));
        game.Do("key Space", "key Space");
        Assert.Equal(lines, game.Out.Count(l => l.StartsWith("Line:")));              // paused

        game.Do("key Escape");
        Assert.Equal(1, hidden);
        Assert.True(ControllerAct.diff.InGame);
        // Reaching a later line shows that Space drives the dialogue again once the menu is
        // closed.
        Assert.True(game.ReadUntil("Line: The farm shall belong to those who work it."));
    }

    [Fact]
    public void PanelsSwitchAndTheirBackButtonsResume()
    {
        // The handbook panel replaces the settings panel rather than stacking over it.
        var game = Playing().Do("key Escape", "press HandbookButton");
        Assert.True(Active("HandbookPanel") && !Active("SettingsPanel"));
        game.Do("press HandbookBack");
        Assert.False(Active("HandbookPanel"));
        // HandbookBack goes straight back to the game, not back to the settings.
        Assert.True(ControllerAct.diff.InGame);

        game.Do("key Escape", "press AchievementsButton");
        Assert.True(game.Saw("ui_achievements: ACHIEVEMENTS") && Active("AchievementsPanel") && !Active("SettingsPanel"));
        game.Do("key Escape");                                   // Escape over another panel shows the settings
        Assert.True(Active("SettingsPanel") && !Active("AchievementsPanel"));
        Assert.False(ControllerAct.diff.InGame);
        game.Do("press SettingsBack");
        Assert.True(ControllerAct.diff.InGame);
    }

    [Fact]
    public void PopulationShowsMetCharactersByHealth()
    {
        var game = Playing();                                            // Major is met
        // Each character is marked as met through its "Visited" flag and given a health value. The
        // asserts below map 0 to dead, 1 to critical, 3 to injured and 5 to healthy.
        foreach (var (name, health) in new[] { ("napoleon", 0), ("hugo", 1), ("bella", 3), ("rosa", 5) })
        {
            VariableAct.diff.SetValue(name + "Visited", new Yarn.Value(true));
            VariableAct.diff.SetValue(name, new Yarn.Value(health));
        }
        VariableAct.diff.SetValue("rex", new Yarn.Value(5));            // not met: health is not shown
        game.Do("key Escape", "press PopulationButton");

        Assert.Equal("napoleon_deadCharacterSprite", Sprite("napoleonCharacter"));
        Assert.Equal("hugo_aliveCriticalCharacterSprite", Sprite("hugoCharacter"));
        Assert.Equal("bella_aliveInjuredCharacterSprite", Sprite("bellaCharacter"));
        Assert.Equal(("rosa_aliveHealthyCharacterSprite", "rosa_bgHealthySprite"), (Sprite("rosaCharacter"), Sprite("rosaSlot")));
        // An unmet character keeps the gone slot sprite, and its character image is switched off,
        // not merely given a blank sprite.
        Assert.Equal(("rex_bdGoneSprite", false), (Sprite("rexSlot"), Find("rexCharacter").GetComponent<Image>().enabled));
        Assert.True(game.Saw("rosaName: Rosa") && !game.Saw("rexName: Rex"));
        Assert.True(game.Saw("characters: 5") && game.Saw("charactersMax: / 7"));
    }

    [Fact]
    public void LevelDefaultsDecibelsAndRumble()
    {
        // The new data folder has no stored prefs, so the values read here are the defaults.
        var game = new GameRun().Do("press NewGameButton", "key Escape");
        Assert.Equal((0.5f, 0.5f), (Find("MusicSlider").GetComponent<Slider>().value, Find("SfxSlider").GetComponent<Slider>().value));
        Assert.True(Find("VoiceToggle").GetComponent<Toggle>().isOn);
        Assert.False(Find("RumbleToggle").GetComponent<Toggle>().isOn);
        // A slider at 0.5 becomes 20·log10(0.5) ≈ -6.0206 dB, checked to 3 decimals. A voice
        // toggle that is on maps to 0 dB.
        Assert.Equal(-6.0206f, Mixer("musicVolume"), 3);
        Assert.Equal(0f, Mixer("voVolume"));

        // "set" acts like a drag. The mixer follows at once, but the value is only written to
        // PlayerPrefs when the menu closes.
        game.Do("set MusicSlider 0");
        // A slider at zero gives the floor of -144 dB rather than the logarithm of zero.
        Assert.Equal(-144f, Mixer("musicVolume"));                      // set while dragging,
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("music"));               // stored on close
        game.Do("key Escape");
        Assert.Equal(0f, PlayerPrefs.GetFloat("music"));

        // LastFeedback holds the last haptic type that was fired, so None means that the stamp
        // sound fired no vibration.
        var haptic = AudioController.Instance.GetComponent<iOSHapticFeedback>();
        AudioController.Instance.PlaySound("stamp");
        Assert.Equal(iOSHapticFeedback.iOSFeedbackType.None, haptic.LastFeedback);   // vibration is off by default
        // Escape reopens the settings, which were closed above, before the rumble is turned on.
        game.Do("key Escape", "set RumbleToggle true");
        AudioController.Instance.PlaySound("stamp");
        Assert.Equal(iOSHapticFeedback.iOSFeedbackType.Trigger, haptic.LastFeedback);
    }

    [Fact]
    public void SettingsLastAcrossRunsEvenAfterQuit()
    {
        // The first run changes every setting and then quits through the menu.
        var first = new GameRun().Do("press NewGameButton", "key Escape", "set MusicSlider 0.2", "set SfxSlider 0.8",
            "set VoiceToggle false", "set RumbleToggle true", "set ResolutionDropdown 1", "set FullscreenToggle false",
            "set BrightnessSlider 0.7", "set LanguageDropdown 1", "press QuitButton");
        Assert.True(Engine.QuitRequested);
        Engine.ApplicationQuit();                                        // as the program does when its loop ends

        // The same DataDir gives the second run the first run's prefs and save, which is why
        // Continue is available.
        var second = new GameRun(dataDir: first.DataDir).Do("press ContinueButton", "key Escape");
        Assert.Equal(0.2f, Find("MusicSlider").GetComponent<Slider>().value);
        Assert.Equal(0.8f, Find("SfxSlider").GetComponent<Slider>().value);
        // A music slider at 0.2 becomes 20·log10(0.2) ≈ -13.98 dB.
        Assert.Equal(20 * Mathf.Log10(0.2f), Mixer("musicVolume"), 3);
        Assert.False(Find("VoiceToggle").GetComponent<Toggle>().isOn);
        Assert.True(Find("RumbleToggle").GetComponent<Toggle>().isOn);
        // Resolution index 1 stands for 1600×900 in a window, as the fullscreen toggle was
        // cleared.
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(1, Find("ResolutionDropdown").GetComponent<TMP_Dropdown>().value);
        Assert.Equal(0.7f, CameffectAct.diff.brightness.weight);
        Assert.Equal(1, Find("LanguageDropdown").GetComponent<TMP_Dropdown>().value);
        Assert.True(second.Saw("ui_newgame: Nouvelle partie") && second.Saw("ui_settings: PARAMÈTRES"));
    }

    [Fact]
    public void AResolutionChoiceCanGoBackToTheStartingSize()
    {
        // Index 0 brings the screen back to 1920×1080 after index 1 was chosen.
        new GameRun().Do("press NewGameButton", "key Escape", "set ResolutionDropdown 1", "set ResolutionDropdown 0");
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
    }

    [Fact]
    public void ResetAsksFirstCancelKeepsConfirmClearsForANewGame()
    {
        var game = new GameRun().Do("press NewGameButton", "key Escape", "press ResetButton");
        Assert.True(game.Saw("ConfirmLabel: Erase the saved game and start again?") && game.Saw("ConfirmNoLabel: Cancel"));
        // Settle is shared by every run, so the finally block returns it to 1 even when an assert
        // fails.
        Host.Settle = 0.1f;                                              // presses quicker than the box slides
        try
        {
            // from marks where the output stood, so only the taps from the presses below are
            // counted.
            int from = game.Out.Count;
            // Two presses on Cancel produce only two taps. The second press lands after the box
            // has already answered.
            game.Do("press ConfirmNo", "press ConfirmNo", "wait 1");
            Assert.Equal(2, game.Out.Skip(from).Count(l => l == "♪ tap"));   // one answer: the reset's tap and the box's
            Assert.True(SaveSystem.HasFile("GameState"));
            Assert.True(Active("SettingsPanel") && !Active("ConfirmationBox"));

            game.Do("press ResetButton", "press ConfirmYes");
            // A press on Yes while the box is still sliding in is ignored, so the save survives
            // it.
            Assert.True(SaveSystem.HasFile("GameState"));                // no answer while it slides in
            from = game.Out.Count;
            // The wait lets the box finish sliding. The first Yes then counts, and the second is
            // ignored like the extra Cancel.
            game.Do("wait 1", "press ConfirmYes", "press ConfirmYes", "wait 1");
            Assert.Equal(2, game.Out.Skip(from).Count(l => l == "♪ tap"));
        }
        finally { Host.Settle = 1f; }
        Assert.False(SaveSystem.HasFile("GameState"));
        // The controller object is gone, which converts to false, because the reset reloaded the
        // title scene.
        Assert.False(ControllerAct.diff);                                // back on the title screen
        Assert.False(Active("ContinueButton"));
        game.Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: Comrades, I had a dream last night."));
        Assert.Equal(1, GameRun.Var("year").AsNumber);                  // the story's <<set>> reaches the reloaded scene
    }

    [Fact]
    public void TheLanguageSwitchesLastsAndFallsBack()
    {
        var first = new GameRun();
        // A known key returns its table text and HasLoc reports true. An unknown key falls back to
        // the key itself.
        Assert.Equal(("Music", true), (Util.GetLoc("ui_music"), Util.HasLoc("ui_music")));
        Assert.Equal(("no_such_key", false), (Util.GetLoc("no_such_key"), Util.HasLoc("no_such_key")));   // the key itself
        // The reset box is opened only to show a text that is drawn after the switch to French.
        first.Do("press NewGameButton", "key Escape", "set LanguageDropdown 1", "press ResetButton");
        Assert.True(first.Saw("ConfirmLabel: Effacer la partie et recommencer ?"));   // at once for texts shown afterwards
        Assert.Equal("fr", PlayerPrefs.GetString("lang"));

        // GameRun clears the cached table, so this run reads the stored "fr" again from
        // PlayerPrefs.
        var second = new GameRun(dataDir: first.DataDir);
        Assert.True(second.Saw("ui_newgame: Nouvelle partie"));
        second.Do("press NewGameButton", "key Escape", "set LanguageDropdown 0", "set LanguageDropdown 1");
        Assert.Equal(("fr", "Musique"), (PlayerPrefs.GetString("lang"), Util.GetLoc("ui_music")));   // the last choice wins
        // A language that the table lacks is stored directly, to test the fallback in the next
        // run.
        PlayerPrefs.SetString("lang", "de");                             // a language the table lacks

        // The third run falls back to English, and the dropdown shows index 0.
        var third = new GameRun(dataDir: first.DataDir).Do("press NewGameButton", "key Escape");
        Assert.True(third.Saw("ui_newgame: New game") && third.Saw("ui_music: Music"));
        var languages = Find("LanguageDropdown").GetComponent<TMP_Dropdown>();
        Assert.Equal((0, "English"), (languages.value, languages.options[0].text));
    }

    /// <summary>A new game at its first line, the year's achievements dismissed: the game takes input.</summary>
    static GameRun Playing()
    {
        var game = new GameRun().Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: Comrades, I had a dream last night."));
        game.Do("key Space");
        Assert.True(ControllerAct.diff.InGame);
        return game;
    }

    /// <summary>
    /// First throws when no object has the name. Active returns false instead, and Sprite returns
    /// null for an image that has no sprite.
    /// </summary>
    static GameObject Find(string name) => Engine.AllGameObjects.First(g => g.name == name);
    static bool Active(string name) => Engine.AllGameObjects.Any(g => g.name == name && g.activeInHierarchy);
    static string Sprite(string name) => Find(name).GetComponent<Image>().sprite?.name;

    static float Mixer(string parameter)
    {
        // The mixer is private in AudioController. The assert on GetFloat fails the test if the
        // parameter is not exposed.
        var mixer = (AudioMixer)typeof(AudioController).GetField("_audioMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AudioController.Instance);
        Assert.True(mixer.GetFloat(parameter, out float value));
        return value;
    }
}
