/*
 * Asset with a label and three sprite arrays for healthy, injured and critical states.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Sprite")]
public class SOSprite : ScriptableObject
{
    public string name;

    public Sprite[] healthySprites;
    public Sprite[] injuredSprites;
    public Sprite[] criticalSprites;
}
