/*
 * Asset carrying a single integer ID, created from the Scriptable/Spot menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Spot")]
public class SOBattleSpot : ScriptableObject
{
    public int ID;
}
