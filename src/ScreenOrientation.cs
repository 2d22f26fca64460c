using UnityEngine;

/// <summary>
/// Tells the layout code which way the screen is held: portrait when it is taller than wide.
/// </summary>
public class ScreenOrientation : MonoBehaviour
{
    private static ScreenOrientation _instance;

    /// <summary>
    /// Lazily finds the scene instance; null when the scene has none.
    /// </summary>
    public static ScreenOrientation Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ScreenOrientation>();
            }
            return _instance;
        }
    }

    public bool PortraitMode
    {
        get { return Screen.height > Screen.width; }
    }

    public bool isLandscape
    {
        get { return !PortraitMode; }
    }
}
