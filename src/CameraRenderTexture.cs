using UnityEngine;

/// <summary>
/// Takes a picture of the screen for the cross fade between canvases.
/// </summary>
public class CameraRenderTexture : MonoBehaviour
{
    private static CameraRenderTexture _instance;

    public static CameraRenderTexture Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CameraRenderTexture>();
            }
            return _instance;
        }
    }

    public static Sprite ScreenSprite;

    /// <summary>
    /// Nothing is rendered here, so the picture is a blank texture of the screen's size.
    /// </summary>
    public void TakeScreenshot()
    {
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        ScreenSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        ScreenSprite.name = "Screenshot";
    }
}
