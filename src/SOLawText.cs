/*
 * Asset holding three sprite arrays for day, night and highlighted law text.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Law Text")]
public class SOLawText : ScriptableObject
{
    [Header("Day Laws Sprites")]
    public Sprite[] daySprites;
    [Header("Night Laws Sprites")]
    public Sprite[] nightSprites;
    [Header("Highlight Laws Sprites")]
    public Sprite[] highlightSprite;
}
