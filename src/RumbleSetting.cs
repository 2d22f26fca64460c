using UnityEngine;
using UnityEngine.UI;

public class RumbleSetting : MonoBehaviour
{
  public Toggle toggle;

  void Start()
  {

  }

  public void Toggle(bool ison)
  {

  }
}
