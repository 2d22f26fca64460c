/// <summary>
/// Saved value of one story variable: its number, its text and its type, so a fraction, a text or a
/// true/false value loads as it was.
/// </summary>
[System.Serializable]
public class VariableSave
{
    public string name;
    public float value;
    public string text;
    public Yarn.Value.Type type;

    public VariableSave(string name, Yarn.Value value)
    {
        this.name = name;
        this.value = value.AsNumber;
        text = value.AsString;
        type = value.type;
    }
}
