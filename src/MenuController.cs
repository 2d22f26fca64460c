using UnityEngine;

/// <summary>
/// Opens the end screen when the story reaches an ending.
/// </summary>
public class MenuController : MonoBehaviour
{
    private static MenuController _instance;

    public static MenuController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MenuController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// EndScreen hides itself in Awake and Show turns it back on, so it must start active.
    /// </summary>
    public void ShowEndScreen()
    {
        EndScreen.diff.Show();
    }
}
