using UnityEngine;

/// <summary>
/// One test of a named story variable against a threshold, combined through the chosen operation.
/// </summary>
[System.Serializable]
public struct AchievementCondition
{
    public string variableName;
    public float value;
    public Ope operation;

    public AchievementCondition(string name, float v, Ope op)
    {
        variableName = name;
        value = v;
        operation = op;
    }
}

[CreateAssetMenu(menuName = "Scriptable/Achiement")]
public class SOAchiement : ScriptableObject
{
    public string number;

    [HideInInspector]
    public int index;

    public int availableAchievementYear = 0;

    public AchievementCondition[] conditions;

    public Sprite achievedSprite;

    public bool seenNotification;

    /// <summary>
    /// Copies the identity, year gate, conditions and sprite but not the notification flag, and
    /// the conditions array is shared rather than duplicated.
    /// </summary>
    public SOAchiement(SOAchiement reference)
    {
        name = reference.name;
        index = reference.index;
        availableAchievementYear = reference.availableAchievementYear;

        number = reference.number;
        conditions = reference.conditions;

        achievedSprite = reference.achievedSprite;
    }
}
