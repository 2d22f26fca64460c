/// <summary>
/// Row of a battle spot, read as its row number (0 is the front row).
/// </summary>
public enum BattleSpotRow
{
    First = 0,
    Second = 1,
    Third = 2,
    Fourth = 3
}
