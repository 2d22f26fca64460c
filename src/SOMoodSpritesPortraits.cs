using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a name with its small portrait.
/// </summary>
[System.Serializable]
public struct MiniPortrait
{
    public string Name;
    public Sprite Portrait;

    public MiniPortrait(string n, Sprite s)
    {
        Name = n;
        Portrait = s;
    }
}

[CreateAssetMenu(menuName = "Scriptable/MiniPortraits")]
public class SOPortraits : ScriptableObject
{
    public List<MiniPortrait> Portraits;
}
