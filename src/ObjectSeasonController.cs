using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the season's art of its SOSeasonSet on the Image of this object.
/// </summary>
public class ObjectSeasonController : MonoBehaviour
{
    [SerializeField] private SOSeasonSet _seasonSet;

    public void SpringSet()
    {
        SetSprite(_seasonSet.SpringSprite);
    }

    public void SummerSet()
    {
        SetSprite(_seasonSet.SummerSprite);
    }

    public void AutumnSet()
    {
        SetSprite(_seasonSet.AutumnSprite);
    }

    public void WinterSet()
    {
        SetSprite(_seasonSet.WinterSprite);
    }

    /// <summary>
    /// A season object shows the first sprite of the season's list.
    /// </summary>
    private void SetSprite(Sprite[] sprites)
    {
        GetComponent<Image>().sprite = sprites[0];
    }
}
