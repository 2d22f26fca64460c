// J13 Audio: the opening song, music by season, year and story events, sound events, voices and ambient, as printed (♪ clip).
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
    static string Node(string title, string tags, string body) => $"title: {title}\ntags: {tags}\ncolorID: 0\n---\n{body}\n===\n";
    static readonly string Head = Node("EndSpyAdvance", "DayCanvas revisit", "Time passes.");

    static int Count(GameRun game, string clip, int from = 0) => game.Out.Skip(from).Count(l => l == "♪ " + clip);

    [Fact]
    public void OpeningSongStopsAtNewGameThenSeasonMusicVoicesSoundsAndAmbientPlay()
    {
        var game = new GameRun();
        Assert.True(game.Saw("♪ lyrics_1"));                      // the first launch sings the normal lines
        game.Do("press NewGameButton", "wait 6");
        Assert.False(game.Saw("♪ lyrics_2"));                     // the song stops once the game starts
        Assert.Equal(1, Count(game, "Spring_theme"));             // no saved track: the season's music after 5 s
        Assert.Equal("none", PlayerPrefs.GetString("curmus"));
        Assert.True(game.ReadUntil("Line: The wind turns over the fields."));
        Assert.True(game.Saw("♪ pig_happy"));                     // Major's and Napoleon's reaction
        Assert.True(game.Saw("♪ Start_1"));                       // the narrator's VO for the node
        Assert.True(game.Saw("♪ dialogboxup") && game.Saw("♪ narrator_text") && game.Saw("♪ timepass"));
        Assert.True(game.Saw("♪ ambient_farm"));                  // from the day canvas's camera effect,
        Assert.InRange(PlayerPrefs.GetFloat("ambient"), 0.2f, 0.32f);   // at a level following its weight
    }

    [Fact]
    public void OpeningSongFollowsTheLaunchCountAndEndsAfterFour()
    {
        string dir = null;
        string[] Sung() { var run = new GameRun(dataDir: dir).Do("wait 12"); dir = run.DataDir; return run.Out.Where(l => l.StartsWith("♪ lyrics")).ToArray(); }
        Assert.Equal(new[] { "♪ lyrics_1", "♪ lyrics_2", "♪ lyrics_3", "♪ lyrics_4" }, Sung());
        Assert.Equal(1, PlayerPrefs.GetInt("nohappiness"));
        Assert.Equal(new[] { "♪ lyrics_sad_1", "♪ lyrics_sad_2", "♪ lyrics_sad_3", "♪ lyrics_sad_4" }, Sung());
        Assert.Equal(4, Sung().Length);                           // the third launch: all four sad lines again
        Assert.Equal(new[] { "♪ lyrics_sad_2", "♪ lyrics_sad_3", "♪ lyrics_sad_4" }, Sung());
        Assert.Equal(new[] { "♪ lyrics_sad_3", "♪ lyrics_sad_4" }, Sung());
        Assert.Empty(Sung());
        Assert.Equal(5, PlayerPrefs.GetInt("nohappiness"));
    }

    static readonly string MusicStory = Head + Node("Start", "max DayCanvas_summer", "<<set $year to 4>>\nThe sun burns the fields.\n[[Winter]]") +
        Node("Winter", "DayCanvas_winter jumpOnly=1", "Snow falls.\n[[Thaw]]") +
        Node("Thaw", "DayCanvas_spring jumpOnly=1", "The snow melts.\n[[Ending]]") + Node("Ending", "NightCanvas jumpOnly=1", "The farm sleeps.");

    [Fact]
    public void MusicFollowsYearSeasonAndEventsUntilItsEndAndTheSavedTrackResumes()
    {
        var first = new GameRun(MusicStory).Do("press NewGameButton", "wait 6");
        Assert.True(first.Saw("♪ Autumn_theme"));                 // after year 3 summer plays autumn music
        Assert.False(first.Saw("♪ Summer_theme"));
        Assert.True(first.ReadUntil("Line: The snow melts."));
        Assert.True(first.Saw("♪ Battle_theme"));                 // the "Winter" node's event track
        Assert.Equal("Winter", PlayerPrefs.GetString("curmus"));

        var second = new GameRun(MusicStory, dataDir: first.DataDir);
        int from = second.Out.Count;
        second.Do("press ContinueButton");
        Assert.Equal(1, Count(second, "Battle_theme", from));      // resumed at once, without the 5 s wait
        Assert.True(second.ReadUntil("Line: The farm sleeps."));
        Assert.Equal(1, Count(second, "Winter_theme", from));      // "until Ending": back to the season, spring after year 3 is winter
        Assert.Equal("none", PlayerPrefs.GetString("curmus"));
    }

    static readonly string VoiceStory = Head +
        Node("Start", "max DayCanvas_spring", "napoleon_angry: No more dreams.\nrosa_sad: No eggs today.\nOne.\nTwo.\nThree.\n[[Winter]]") +
        Node("Winter", "DayCanvas_winter jumpOnly=1", "Snow falls.");

    [Fact]
    public void ReactionsPickByMoodAndNarratorVoicesQueuePerNode()
    {
        var game = new GameRun(VoiceStory).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: Snow falls."));
        Assert.True(game.Saw("♪ pig_angry"));                     // the angry one of Napoleon's clips
        Assert.False(game.Saw("♪ pig_happy"));
        Assert.True(game.Saw("♪ hen_happy"));                     // no "sad" clip: any of Rosa's
        Assert.Equal(new[] { "♪ Start_1", "♪ Start_2", "♪ Winter_1" },
            game.Out.Where(l => l.StartsWith("♪ Start_") || l.StartsWith("♪ Winter_1")).ToArray());   // a third line has none left
    }

    static readonly string FarmhouseStory = Head + Node("Start", "max BarnCanvas", "The barn is warm.\n[[House]]") +
        Node("House", "FarmhouseCanvas jumpOnly=1", "The farmhouse is quiet.\n-> door(bella+): [[Leave|EndSpyAdvance]]");

    [Fact]
    public void SoundEventsRoundRobinWithHapticsByTheVibrationSettingAndSpotsPlayTheirSound()
    {
        var game = new GameRun(FarmhouseStory).Do("press NewGameButton");
        Assert.True(game.ReadUntil("Line: The farmhouse is quiet."));
        game.Do("wait 3", "key Space", "wait 1", "move 950 230", "wait 1", "click 950 230");
        Assert.True(game.Saw("♪ book_open"));                     // the handbook spot's select sound
        game.Do("press HandbookBack", "move 1450 410", "wait 1", "click 1450 410");
        Assert.True(game.Saw("♪ door_open"));

        var audio = AudioController.Instance;
        var haptic = audio.GetComponent<iOSHapticFeedback>();
        var sources = (System.Collections.Generic.List<AudioSource>)SceneBuilder.Get(audio, "_sfxAudioSource");
        game.Do("wait 2");
        audio.PlaySound("stamp");
        Assert.Equal(iOSHapticFeedback.iOSFeedbackType.None, haptic.LastFeedback);   // vibration is off by default
        int first = (int)SceneBuilder.Get(audio, "lastSfxId");
        var used = Enumerable.Range(0, 3).Select(_ => { audio.PlaySound("stamp"); return (int)SceneBuilder.Get(audio, "lastSfxId"); });
        Assert.Equal(new[] { (first + 1) % 3, (first + 2) % 3, first }, used.ToArray());   // a busy source hands on to the next, wrapping
        Assert.All(sources, s => Assert.True(s.isPlaying));
        int from = game.Out.Count;
        audio.PlaySound("nosuchevent");
        Assert.Equal(from, game.Out.Count);

        game.Do("key Escape", "set RumbleToggle true", "key Escape");
        Assert.Equal(1f, PlayerPrefs.GetFloat("vibration"));
        audio.PlaySound("tap");
        Assert.Equal(iOSHapticFeedback.iOSFeedbackType.None, haptic.LastFeedback);   // an event without haptic
        audio.PlaySound("stamp");
        Assert.Equal(iOSHapticFeedback.iOSFeedbackType.Trigger, haptic.LastFeedback);
    }
}
