/*
 * Asset naming an interaction and holding its array of audio clips.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Audio/Interaction")]
public class SOAudioInteraction : ScriptableObject
{
    [Header("Interaction Sounds")]
    public string name;

    [Header("Interaction Clips")]
    public AudioClip[] interactionClips;
}
