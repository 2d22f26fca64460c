/// <summary>
/// Saved value of one story variable, stored as a whole number.
/// </summary>
[System.Serializable]
public class VariableSave
{
    public string name;
    public int value;

    public VariableSave(string name, int value)
    {
        this.name = name;
        this.value = value;
    }
}
