/*
 * Holds the slider value from Start or SetValue in storeValue, with -1 as the unset mark restored
 * on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrightnessSetting : MonoBehaviour {
    public Slider slider;
    float storeValue = -1;
	// Use this for initialization
	void Start () {
        storeValue = slider.value;
    }

    public void SetValue(float value) {
        storeValue = value;
    }
    
    void OnDisable() {
        if (storeValue >-1f) {
            storeValue = -1f;
        }
    }
}
