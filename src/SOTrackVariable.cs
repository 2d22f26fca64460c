/*
 * Asset describing a variable by its name, a float value and a Yarn value type.
 */
using UnityEngine;
using Yarn;

[CreateAssetMenu(menuName = "Scriptable/Variable")]
public class SOTrackVariable : ScriptableObject
{
    public new string name;
    public float value;
    public Value.Type type;
}
