/*
 * Binds a slider to one AudioController level named by variable. Drags call SetLevel with false as
 * third argument, and OnDisable sends the last value once with the default argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicSetting : MonoBehaviour
{
    public string variable;
    /// <summary>
    /// -1 means no value is waiting to be sent in OnDisable.
    /// </summary>
    private float storeValue = -1f;
    public Slider slider;

    void Start()
    {
        slider.value = AudioController.Instance.GetLevel(variable);
        storeValue   = slider.value;
    }

    public void SetValue(float value)
    {
        storeValue = value;
        AudioController.Instance.SetLevel(variable, storeValue, false);
    }

    void OnDisable()
    {
        if (storeValue > -1f)
        {
            AudioController.Instance.SetLevel(variable, storeValue);
            storeValue = -1f;
        }
    }

}
