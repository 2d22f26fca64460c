/// <summary>
/// Role of a spot on the battle field.
/// </summary>
public enum BattleSpotState
{
    Idle,
    Attack,
    Healer,
    Strategist
}
