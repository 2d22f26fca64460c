/*
 * Asset grouping, for each of the four seasons, an array of sprites, a material and one extra
 * sprite, with each set under its own Inspector header. No field has a default, so every season's
 * entries must be assigned in the Inspector.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/SeasonSet")]
public class SOSeasonSet : ScriptableObject
{

    [Header("Summer")]
    public Sprite[] SummerSprite;
    [Header("Summer Material")]
    public Material SummerMaterial;
    public Sprite SummerMinusSprite;

    [Header("Spring")]
    public Sprite[] SpringSprite;
    [Header("Spring Material")]
    public Material SpringMaterial;
    public Sprite SpringMinusSprite;

    [Header("Winter")]
    public Sprite[] WinterSprite;
    [Header("Winter Material")]
    public Material WinterMaterial;
    public Sprite WinterMinusSprite;

    [Header("Autumn")]
    public Sprite[] AutumnSprite;
    [Header("Autumn Material")]
    public Material AutumnMaterial;
    public Sprite AutumnMinusSprite;

}
