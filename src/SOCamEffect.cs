/*
 * Asset bundling an animation curve, a list of render volume profiles, a particle prefab and two
 * audio clips.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Rendering;

[CreateAssetMenu(menuName = "Scriptable/CameraEffect")]
public class SOCamEffect : ScriptableObject
{
    public AnimationCurve curve;
    public List<VolumeProfile> profiles;
    public GameObject particles;
    public AudioClip ambient;
    public AudioClip audioeffect;
}
