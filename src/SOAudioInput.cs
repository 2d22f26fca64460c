/*
 * Asset holding an array of click audio clips.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Audio/Input")]
public class SOAudioInput : ScriptableObject
{
    public AudioClip[] clickClip;
}
