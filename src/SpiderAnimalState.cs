/// <summary>
/// Health state of an animal in the spider web battle.
/// </summary>
public enum SpiderAnimalState
{
    Healthy,
    Injured,
    Critical
}
