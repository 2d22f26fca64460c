/// <summary>
/// Comparison a condition applies to a story variable.
/// </summary>
public enum Ope
{
    none,
    above,
    below,
    equal,
    notequal,
    active,
    between
}
