/// <summary>
/// Saved visited flag of one dialogue node, matched by name on load.
/// </summary>
[System.Serializable]
public class NodeSave
{
    public string name;
    public bool visited;

    public NodeSave(string name, bool visited)
    {
        this.name = name;
        this.visited = visited;
    }
}
