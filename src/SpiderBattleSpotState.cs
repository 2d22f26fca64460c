/// <summary>
/// Role of a spot on the spider web battle field.
/// </summary>
public enum SpiderBattleSpotState
{
    Idle,
    Healer,
    Attack,
    Human,
    Defence
}
