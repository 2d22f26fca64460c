using UnityEngine;
using UnityEngine.UI;

public class RumbleSetting : MonoBehaviour
{
  public Toggle toggle;

  void Start()
  {
    // On when the stored vibration level is above zero.
    toggle.isOn = AudioController.Instance.GetLevel("vibration") > 0.0f;
  }

  public void Toggle(bool ison)
  {
    AudioController.Instance.PlaySound("tap");
    AudioController.Instance.SetLevel("vibration", ison ? 1.0f : 0.0f, true);
  }
}
