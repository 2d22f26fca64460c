/*
 * Defines a named mood with interact, hover and selected sprites. It also defines an asset that
 * holds default sprites, an extra sprite array and the list of moods that SwitchSpot searches by
 * name.
 */
using UnityEngine;

[System.Serializable]
public struct MoodSprites
{
    public string moodName;

    public Sprite moodInteractSprite;
    public Sprite moodHoverSprite;
    public Sprite moodSelectedSprite;

    public MoodSprites(string name, Sprite interact, Sprite hover, Sprite selected)
    {
        moodName = name;

        moodInteractSprite = interact;
        moodHoverSprite = hover;
        moodSelectedSprite = selected;
    }
}

[CreateAssetMenu(menuName = "Scriptable/MoodSprites")]
public class SOMoodSpritesInteractables : ScriptableObject
{
    public Sprite _defaultInteractSprite;
    public Sprite _defaultHoverSprite;
    public Sprite _defaultSelectSprite;

    public Sprite[] normalToInteract;

    public MoodSprites[] moodSprites;
}
