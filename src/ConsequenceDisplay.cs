using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the consequence panel: the small portrait of the character a choice changes and by
/// how much.
/// </summary>
public class ConsequenceDisplay : MonoBehaviour
{
    [SerializeField] private SOPortraits _portraits;
    [SerializeField] private Image _portrait;
    [SerializeField] private TMP_Text _value;

    public void ShowPortrait(string name, float value)
    {
        _portrait.sprite = _portraits.Portraits.Find(it => it.Name == name).Portrait;
        _portrait.enabled = true;
        // A gain is shown with its sign, e.g. "+1"; a loss already carries its minus.
        _value.text = value > 0 ? "+" + value : value.ToString();
        _value.enabled = true;
    }

    public void HidePortrait()
    {
        _portrait.enabled = false;
        _value.enabled = false;
    }
}
