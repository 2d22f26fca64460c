/*
 * Asset wrapping a single float value that defaults to 1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Float")]
public class SOFloat : ScriptableObject
{
    public float value = 1f;
}
