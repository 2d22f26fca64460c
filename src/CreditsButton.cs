/// <summary>
/// A ButtonAct with no behaviour of its own; it acts exactly as its base.
/// </summary>
public class CreditsButton : ButtonAct
{
}
