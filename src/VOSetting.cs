/*
 * Syncs a UI Toggle with an audio level, treating any level above zero as on and writing 1 or 0
 * back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VOSetting : MonoBehaviour
{
    public string variable;
    public Toggle toggle;

    private void Start()
    {
        toggle.isOn = AudioController.Instance.GetLevel(variable) > 0.0f;
    }

    public void Toggle(bool ison)
    {
        // The tap sound plays before the level changes, on both on and off.
        AudioController.Instance.PlaySound("tap");
        if (ison)
        {
            AudioController.Instance.SetLevel(variable, 1.0f, true);
        }
        else
        {
            AudioController.Instance.SetLevel(variable, 0.0f, true);
        }
    }
}
