/// <summary>
/// Kind of an objective shown on the objectives screen.
/// </summary>
public enum ObjectiveType
{
    main,
    side
}
