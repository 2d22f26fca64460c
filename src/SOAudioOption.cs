/*
 * Asset for one option's audio: a label, a background clip, an ordered array of voice clips, and
 * single effect and ambient clips.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Audio/Option")]
public class SOAudioOption : ScriptableObject
{
    [Header("Story State")]
    public string name;

    [Header("Background Clip")]
    public AudioClip bgClip;

    [Header("VO Clips - in order")]
    public AudioClip[] voClip;

    [Header("SFX Clip")]
    public AudioClip sfxClip;

    [Header("Ambient Clip")]
    public AudioClip ambientClip;
}
