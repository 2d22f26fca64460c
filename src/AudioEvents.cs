using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class MusicEvent
{
    public string name; //for the SendMessage
    public AudioClip clip; //track
    public string until; //like narrative cutscene, stays until disabled

    public MusicEvent(string n, AudioClip c)
    {
        name = n;
        clip = c;
    }

    public MusicEvent()
    {
    }
}

/// <summary>
/// haptic defaults to None, so an event plays no haptic unless one is set.
/// </summary>
[Serializable]
public class SFXEvent
{
    public string name; //for the SendMessage
    public List<AudioClip> clips; //randomly selects one (just 1 for now)
    public iOSHapticFeedback.iOSFeedbackType haptic = iOSHapticFeedback.iOSFeedbackType.None;
}
