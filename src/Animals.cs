/// <summary>
/// Nature of an individual; each name is also its stock variable ($horses, $pigs...).
/// </summary>
public enum Animals
{
    none,
    horses,
    pigs,
    hens,
    sheep,
    dogs
}
