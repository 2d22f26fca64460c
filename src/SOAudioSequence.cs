/*
 * Asset for one story state's audio: a label, a flag saying whether it has options, ordered option
 * assets, a mixer snapshot, one background clip, and arrays of voice, effect and ambient clips.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Scriptable/Audio/Sequence")]
public class SOAudioSequence : ScriptableObject
{
    [Header("Story State")]
    public string name;

    public bool hasOptions;

    [Header("References to options - In Order")]
    public SOAudioOption[] optionReferences;

    [Header("Snapshot Used")]
    public AudioMixerSnapshot snapshot;

    [Header("Background Clip")]
    public AudioClip bgClip;

    [Header("VO Clips - in order")]
    public AudioClip[] voClip;

    [Header("SFX Clip")]
    public AudioClip[] sfxClip;

    [Header("Ambient Clip")]
    public AudioClip[] ambientClip;
}
