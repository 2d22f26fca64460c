/// <summary>
/// The four seasons of the farm year; music clip names start with the season's name.
/// </summary>
public enum Season
{
    Spring,
    Summer,
    Autumn,
    Winter
}
