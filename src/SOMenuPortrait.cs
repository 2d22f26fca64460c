/*
 * Asset holding a character's variable name and display name. It also holds separate sprites for
 * healthy, injured, critical, dead and gone states, covering character images, frames with their
 * bottom parts, backgrounds and magnifier backgrounds.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/MenuPortrait")]
public class SOMenuPortrait : ScriptableObject
{
    public string variableName;
    public string displayName;

    public Sprite aliveHealthyCharacterSprite;
    public Sprite aliveInjuredCharacterSprite;
    public Sprite aliveCriticalCharacterSprite;
    public Sprite deadCharacterSprite;

    public Sprite aliveFrame;
    public Sprite aliveBottomPartFrame;
    public Sprite injuredFrame;
    public Sprite injuredBottomPartFrame;
    public Sprite deadFrame;
    public Sprite deadBottomPartFrame;

    public Sprite bgHealthySprite;
    public Sprite bgInjuredSprite;
    public Sprite bgCriticalSprite;
    public Sprite bgDeadSprite;
    public Sprite bdGoneSprite;

    [Space]
    public Sprite magnifierBgCritical;
    public Sprite magnifierBgInjured;
    public Sprite magnifierBgHealthy;

    /// <summary>
    /// Not shown in the Inspector; both values start at zero.
    /// </summary>
    [HideInInspector]
    public int pageNumber;
    [HideInInspector]
    public int indexNumber;
}
