/*
 * Central audio hub that stays alive across scenes as a single instance. It applies saved volume
 * levels to mixer groups and runs a looping music coroutine that picks event or seasonal tracks
 * while avoiding the last three played. It also queues per-node voice lines and spreads one-shot
 * effects over pools of sources. OnEnable loads clips from Resources and waits for
 * ControllerAct.diff; once that exists, each node change reaches CheckNode, which may start or end
 * event music. Music and voice queues each run in one coroutine that is restarted on every
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to enable; any later instance destroys its own GameObject in
    /// OnEnable.
    /// </summary>
    public static AudioController Instance;
    iOSHapticFeedback scHaptic;

    [SerializeField]
    DialogueAct _act;
    [Space]
    [Header("AUDIO")]
    [SerializeField] AudioMixer _audioMixer;
    [Space]
    [Header("Snapshots")]
    [SerializeField] AudioMixerSnapshot[] _snapshot;
    [Header("Audio Source References")]
    [SerializeField] AudioSource _ambientAudioSource;
    [SerializeField] AudioSource _bgAudioSource;
    /// <summary>
    /// Pool of effect sources used round-robin by both PlaySound overloads; lastSfxId indexes it,
    /// so the list needs at least one entry.
    /// </summary>
    [SerializeField] List<AudioSource> _sfxAudioSource;
    [SerializeField] AudioSource _uiAudioSource;
    [SerializeField] AudioSource _voAudioSource;
    [SerializeField] List<AudioSource> _interactionAudioSource;

    /// <summary>
    /// Overwritten during OnEnable by InitLevel("vibration"), which reads 0 when no preference is
    /// saved, so vibration starts off on a fresh install.
    /// </summary>
    bool hasVibration = true;

    #region LEVEL

    /// <summary>
    /// Keys handled are "ambient", "music", "sfx", "vo" and "vibration"; any other key is still
    /// saved to PlayerPrefs but changes nothing. Volume values are linear, 0 to 1, and converted to
    /// decibels for the mixer parameters.
    /// </summary>
    public void SetLevel (string variable, float value, bool withplayerprefs = true) {
        if (withplayerprefs) {
            PlayerPrefs.SetFloat (variable, value);
        }

        switch (variable) {
            case "ambient":
                _audioMixer.SetFloat ("ambientVolume", LinearToDecibel (value));
                break;
            case "music":
                _audioMixer.SetFloat ("musicVolume", LinearToDecibel (value));
                break;
            case "sfx":
                _audioMixer.SetFloat ("sfxVolume", LinearToDecibel (value));
                break;
            case "vo":
                _audioMixer.SetFloat ("voVolume", LinearToDecibel (value));
                break;
            case "vibration":
                // Any positive value turns haptics on, so this level acts as a boolean.
                hasVibration = value > 0;
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// A saved value always wins; without one, music and sfx default to 0.5, vo to 1, and vibration
    /// and every other key to 0.
    /// </summary>
    public float GetLevel (string variable) {
        if (PlayerPrefs.HasKey (variable)) {
            return PlayerPrefs.GetFloat (variable);
        } else {
            switch (variable) {
                case "sfx":
                case "music":
                    return 0.5f;
                case "vibration":
                    return 0;
                case "vo":
                    return 1;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Example: 1 gives 0 dB and 0.5 gives about -6.02 dB; 0 would make Log10 return negative
    /// infinity, so it maps to -144 dB instead.
    /// </summary>
    float LinearToDecibel (float linear) {
        if (linear != 0)
            return 20.0f * Mathf.Log10 (linear);
        else
            return -144.0f;
    }

    /// <summary>
    /// Re-applies the stored or default level and, because SetLevel writes PlayerPrefs by default,
    /// persists the default on first run.
    /// </summary>
    void InitLevel (string variable) {
        SetLevel (variable, GetLevel (variable));
    }
    #endregion

    #region MUSIC

    #endregion


    #region SFXs

    /// <summary>
    /// Round-robin cursors into _sfxAudioSource and _interactionAudioSource; each only moves when
    /// the source it points at is busy.
    /// </summary>
    int lastSfxId;
    int lastInterId;

    /// <summary>
    /// Node whose voice clips are queued; PlayVO compares against it to tell a new node from a
    /// repeat call.
    /// </summary>
    string _currentNodeName = "";

    void OnEnable () {
        // Keeps a single instance: a later one removes its whole GameObject before touching any
        // shared state.
        if (Instance != null) {
            Destroy (this.gameObject);
            return;
        }
        DontDestroyOnLoad (this);
        Instance = this;

        // iOSHapticFeedback has to be on the same GameObject, since PlayFeedback and PlaySound
        // call Trigger on it whenever vibration is on.
        scHaptic = GetComponent<iOSHapticFeedback> ();
        InitLevel ("music");
        InitLevel ("sfx");
        InitLevel ("vo");
        InitLevel ("vibration");

        // Music clips come from a Resources folder named "music" and replace whatever _allmusic
        // held from the Inspector; voice clips come from "vo".
        var _clips = Resources.LoadAll ("music", typeof (AudioClip)).Cast<AudioClip> ().ToArray ();
        _allmusic = new List<AudioClip> (_clips);
        var _vo = Resources.LoadAll ("vo", typeof (AudioClip)).Cast<AudioClip> ().ToArray ();
        _voClips = new List<AudioClip> (_vo);
        _voQueClips = new List<AudioClip> ();

        // Music waits for the dialogue controller, while PlayBeasts fills the voice source until
        // it appears.
        StartCoroutine (WaitForController ());

        // Started by string name so WaitForController can stop it by the same name;
        // StopCoroutine(string) only works for coroutines started this way.
        StartCoroutine ("PlayBeasts");
    }

    System.Collections.IEnumerator WaitForController () {
        // Polls once per frame until the controller exists.
        while (ControllerAct.diff == null) {
            yield return 0;
        }

        // Cuts the intro lyrics short, fades the voice source out over 0.7 s, then stops it and
        // restores full volume over 1.5 s so later voice lines are audible.
        StopCoroutine ("PlayBeasts");
        _voAudioSource.DOFade (0, .7f).OnComplete (() => {
            _voAudioSource.Stop ();
            _voAudioSource.DOFade (1, 1.5f);
        });

        // From here on every new dialogue node goes through CheckNode.
        ControllerAct.diff.OnNewNode += CheckNode;
        // PilotClips writes "curmus" on each track, so a later session resumes the same music
        // request.
        if (PlayerPrefs.HasKey ("curmus")) {
            PlayMusic (PlayerPrefs.GetString ("curmus"));
        } else {
            // With no saved request, music starts after 5 s with PlayMusic("none") unless
            // something already started it in the meantime.
            yield return new WaitForSeconds (5);
            if (!isPlayingMusic) {
                PlayMusic ("none");
            }
        }
    }

    public List<AudioClip> beastsLyrics;
    public List<AudioClip> beastsSadLyrics;

    /// <summary>
    /// Plays up to four lyric clips at startup, driven by a launch counter saved as "nohappiness".
    /// The first launch uses the happy list, later launches use the sad list, and once the counter
    /// exceeds 4 nothing plays.
    /// </summary>
    IEnumerator PlayBeasts () {
        yield return new WaitForSeconds (.5f);
        int ocurrency = PlayerPrefs.GetInt ("nohappiness");

        bool sad = ocurrency > 0;
        if (ocurrency > 4) {
            yield break;
        }
        PlayerPrefs.SetInt ("nohappiness", ocurrency + 1);
        print (ocurrency);

        // Later launches skip the first clips: counter 0 to 2 starts at index 0, 3 starts at 1,
        // and 4 starts at 2, so both lists need four entries. Example: counter 3 plays sad clips
        // 1, 2 and 3.
        for (int i = Mathf.Clamp (ocurrency - 2, 0, 4); i < 4; i++) {
            var clip = sad?beastsSadLyrics[i]: beastsLyrics[i];
            _voAudioSource.clip = clip;
            _voAudioSource.Play ();
            // Waits the clip's length plus a 1.2 s gap before the next one.
            yield return new WaitForSeconds (clip.length + 1.2f);
        }

    }

    /// <summary>
    /// Called for each new node once WaitForController subscribes it.
    /// </summary>
    void CheckNode (Node node) {
        // Prefix match: an event named "cave_2" matches node "cave".
        var eventMusic = musicEvents.Find (it => it.name.StartsWith (node.name));

        if (eventMusic != null) {
            PlayMusic (node.name);
        } else if (!string.IsNullOrEmpty (untilNode)) {
            if (ControllerAct.diff.curBackground.Contains (untilNode)) {
                untilNode = "";
                // PlayMusic("none") restarts the loop; unless a music event name starts with
                // "none", selection falls through to seasonal tracks.
                PlayMusic ("none");
                return;
            }

            if (untilNode.StartsWith (node.name)) {
                untilNode = "";
                PlayMusic ("none");
            }

        }
    }

    /// <summary>
    /// Direct haptic trigger for callers without an SFXEvent; it is ignored while vibration is off.
    /// </summary>
    public void PlayFeedback (iOSHapticFeedback.iOSFeedbackType type) {
        if (hasVibration) scHaptic.Trigger (type);
    }
    /// <summary>
    /// End marker copied from the last chosen MusicEvent.until; CheckNode clears it and switches
    /// back to general music once it is reached.
    /// </summary>
    string untilNode = "";
    /// <summary>
    /// Restarts PilotClips by name so only one music loop runs; an empty string skips event lookup
    /// and goes straight to seasonal tracks.
    /// </summary>
    public void PlayMusic (string specific = "") {
        StopCoroutine ("PilotClips");
        StartCoroutine ("PilotClips", specific);
    }

    bool isPlayingMusic;
    /// <summary>
    /// Last three clips played, oldest first; both event and seasonal choices exclude them.
    /// </summary>
    List<AudioClip> cacheMusic = new List<AudioClip>();

    /// <summary>
    /// Never ends on its own: each pass picks a track, plays it through, then pauses 0.5 s plus
    /// Util.Rand(10, 20) before picking again with the same request.
    /// </summary>
    IEnumerator PilotClips (string specific) {
        while (true) {
            isPlayingMusic = true;
            // Persisted so WaitForController can resume it next session.
            PlayerPrefs.SetString ("curmus", specific);
            _bgAudioSource.DOFade (0, .5f);
            AudioClip currentMusic = null;
            if (!string.IsNullOrEmpty (specific)) {
                // Every event whose name starts with the request qualifies, minus recently played
                // clips; if all are recent, the seasonal pool is used instead.
                var li = musicEvents.FindAll (it => it.name.StartsWith (specific));
                li.RemoveAll (it => cacheMusic.Contains (it.clip));
                if (li.Count > 0) {
                    var clip = Util.PickRandom (li);

                    currentMusic = clip.clip;
                    // Only set when an event track is picked, so a seasonal track keeps the
                    // previous end marker.
                    untilNode = clip.until;
                }
            }

            if (currentMusic == null) {
                // Defaults to Spring before the controller exists.
                Season season = ControllerAct.diff == null ? Season.Spring : ControllerAct.diff.CurrentSeason;
                // From year 4 on, Spring becomes Winter and Summer becomes Autumn, while Autumn
                // and Winter stay. Clips match when their name starts with the season's enum name.
                if (VariableAct.diff.GetValue("year").AsNumber > 3) {
                    season = season == Season.Spring ? Season.Winter : season == Season.Summer? Season.Autumn : season;
                }
                var matchSeason = _allmusic.FindAll (it => it.name.StartsWith (season.ToString ()));
                matchSeason.RemoveAll (it => cacheMusic.Contains (it));
                if (matchSeason.Count > 0) {
                    currentMusic = Util.PickRandom (matchSeason);
                }
            }

            if (currentMusic != null) {
                // Keeps the cache at three entries: adding a fourth drops the oldest.
                cacheMusic.Add (currentMusic);
                if (cacheMusic.Count > 3) {
                    cacheMusic.RemoveAt (0);
                }
                _bgAudioSource.clip = currentMusic;
                _bgAudioSource.Play ();
                _bgAudioSource.DOFade (1, .5f);
                // If no clip qualified, this wait is skipped and only the pause below runs before
                // retrying.
                yield return new WaitForSeconds (currentMusic.length);
            }

            yield return new WaitForSeconds (.5f + Util.Rand (10, 20));
        }

    }

    /// <summary>
    /// Moves to the next source only when the current one is busy; with three sources and cursor 2
    /// busy, it wraps to 0. PlayOneShot layers on that source even if it is also playing.
    /// </summary>
    public void PlaySound (AudioClip clip) {
        var source = _sfxAudioSource[lastSfxId];
        var next = 0;
        if (source.isPlaying) {
            next = lastSfxId < _sfxAudioSource.Count - 1 ? lastSfxId + 1 : 0;
            source = _sfxAudioSource[next];
            lastSfxId = next;
        }
        source.PlayOneShot (clip);
    }

    /// <summary>
    /// Looks up the named SFXEvent and plays one random clip from it through the same pool; an
    /// unknown name does nothing.
    /// </summary>
    public void PlaySound (string name) {

        var soundEvent = sfxEvents.Find (it => it.name == name);
        if (soundEvent == null) {
            return;
        }
        // Haptics fire, with vibration on, even if no clip plays afterwards. Entries set to None
        // skip the haptic.
        if (hasVibration && soundEvent.haptic != iOSHapticFeedback.iOSFeedbackType.None) {
            scHaptic.Trigger (soundEvent.haptic);
        }
        var source = _sfxAudioSource[lastSfxId];
        var next = 0;
        if (source.isPlaying) {
            next = lastSfxId < _sfxAudioSource.Count - 1 ? lastSfxId + 1 : 0;
            source = _sfxAudioSource[next];
            lastSfxId = next;
        }
        source.PlayOneShot (Util.PickRandom (soundEvent.clips));
    }

    public List<SFXEvent> sfxEvents;

    #endregion

    #region VOCES

    [Header ("Scriptable Input")]
    [SerializeField] SOAudioInput _audioInput;
    bool _isLastSequence = true;

    private int _voIndex = 0;
    private SOAudioOption _lastOption;
    private SOAudioSequence _lastSequence;


    /// <summary>
    /// Play character voice actors
    /// </summary>
    public void PlayVO (string nodeName) {
        // A new node name resets the queue to clips named "<node>_…", kept in the order _voClips
        // holds them, and starts at index 0. Calling again with the same node advances one line.
        if (_currentNodeName != nodeName) {
            _voIndex = 0;
            _voQueClips.Clear ();
            _voAudioSource.Stop ();
            _currentNodeName = nodeName;
            var toFind = nodeName + "_";
            var matchNames = _voClips.FindAll (it => it.name.StartsWith (toFind));

            if (matchNames.Count == 0) {
                return;
            }
            for (int i = 0; i < matchNames.Count; i++) {
                _voQueClips.Add (matchNames[i]);
            }
        } else {
            _voIndex += 1;
        }

        if (_voQueClips.Count == 0) { return; }

        // Any running queue coroutine is stopped first, so only the latest request plays.
        if (_voRoutine == null) {
            _voRoutine = PlayVO ();
            StartCoroutine (_voRoutine);
        } else {
            StopCoroutine (_voRoutine);
            _voRoutine = null;

            _voRoutine = PlayVO ();
            StartCoroutine (_voRoutine);
        }
    }

    [SerializeField] List<AudioClip> _allmusic;
    private List<AudioClip> _voClips;
    private List<AudioClip> _voQueClips;
    private System.Collections.IEnumerator _voRoutine;

    /// <summary>
    /// Play clips on queue
    /// </summary>
    IEnumerator PlayVO () {

        // Lets the current line finish instead of cutting it off.
        if (_voAudioSource.isPlaying) {
            while (_voAudioSource.isPlaying) {
                yield return 0;
            }
        }

        if (_voQueClips.Count > 0) {
            // Running past the last queued clip plays nothing.
            if (_voIndex >= _voQueClips.Count) {
                yield break;
            }

            // Plays only the clip at _voIndex; the next line needs another PlayVO call for the
            // same node.
            var startClip = _voQueClips[_voIndex];
            _voAudioSource.PlayOneShot (startClip);
            yield return 0;
            while (_voAudioSource.isPlaying) {
                yield return 0;
            }
        }

        yield return 0;
    }

    #endregion

    #region AMBIENCE 

    /// <summary>
    /// Crossfades through silence: a 2 s fade out, then the new clip starts and fades in over 2 s.
    /// </summary>
    public void PlayAmbient (AudioClip clip) {
        _ambientAudioSource.DOFade (0, 2).OnComplete (() => {
            DoPlayAmbient (clip);
        });
    }

    void DoPlayAmbient (AudioClip clip) {
        _ambientAudioSource.Stop ();
        // Starts at a random point at least 2 s before the end.
        var t = Util.Rand (0, clip.length - 2);
        _ambientAudioSource.clip = clip;
        _ambientAudioSource.time = t;
        _ambientAudioSource.Play ();
        _ambientAudioSource.DOFade (1, 2);
    }

    #endregion


    #region REACTIONS 
    /// <summary>
    /// Picks a random clip from the person's vo list, narrowed to names containing mood when any
    /// match, otherwise drawn from the whole list.
    /// </summary>
    public void PlayReaction (Individuals person, string mood = "") {
        if (person == null)
            return;

        var clips = person.vo;

        if (!string.IsNullOrEmpty (mood)) {
            var moodClips = clips.FindAll (it => it.name.Contains (mood));
            if (moodClips.Count > 0) {
                clips = moodClips;
            }
        }
        if (clips.Count == 0) {
            return;
        }

        var toPlay = Util.PickRandom (clips);
        _voAudioSource.PlayOneShot (toPlay);
    }

    #endregion

    #region INTERACTIONS 

    [Header ("Interactable Animals Reactions")]
    [SerializeField] List<AudioClip> _interactionsAudios;

    public void PlayInteraction (string interactionName) {

        // Substring match on clip names; the pick plays through the interaction pool with the same
        // round-robin rule as PlaySound.
        var li = _interactionsAudios.FindAll (it => it.name.Contains (interactionName));
        if (li.Count == 0) {
            return;
        }
        var source = _interactionAudioSource[lastInterId];
        var next = 0;
        if (source.isPlaying) {
            next = lastInterId < _interactionAudioSource.Count - 1 ? lastInterId + 1 : 0;
            source = _interactionAudioSource[next];
            lastInterId = next;
        }

        source.PlayOneShot (Util.PickRandom (li));
    }

    #endregion

    /// <summary>
    /// CheckNode and PilotClips search this list by name prefix.
    /// </summary>
    public List<MusicEvent> musicEvents;
}
