/*
 * Lists screen resolutions with width/height above 1.2, one entry per size, and applies the chosen
 * one. Start builds toShow and shownResol in step, so a dropdown index is also a shownResol index.
 * resolid tracks the applied entry, which ApplyResol skips. ToggleFullscreen keeps the current
 * size and changes only the mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Setting for Resolution
/// </summary>
public class ResolutionSetting : MonoBehaviour
{
  public Toggle        fullscreenToggle;
  public TMP_Dropdown  dropResol;
  private Resolution[] resol;
  private List<Resolution> shownResol = new List<Resolution>();
  private int              resolid = -1;


  private void Start()
  {
    fullscreenToggle.isOn = Screen.fullScreen;
    dropResol.ClearOptions();
    resol     = new Resolution[0];
    resol = Screen.resolutions;

    // Reversed, so entries appear in the opposite of Screen.resolutions' order.
    Array.Reverse(resol);
    List<string> toShow = new List<string>();
    shownResol.Clear();
    for (int i = 0; i < resol.Length; i++)
    {
      Resolution re = resol[i];
      // Float division: 1920x1080 gives 1.78 and is kept; 1080x1080 gives 1.0 and is dropped.
      if ((float) re.width / re.height > 1.2f)
      {
        string txt = re.width + " x " + re.height;
        // A size offered at several refresh rates is listed once, with its first rate seen.
        if (!toShow.Contains(txt))
        {
          toShow.Add(re.width + " x " + re.height);
          shownResol.Add(re);
          if (re.width == Screen.width && re.height == Screen.height)
          {
            resolid = toShow.Count - 1;
          }
        }
      }
    }

    dropResol.AddOptions(toShow);
    // resolid stays -1 when the current screen size is not among the listed entries.
    dropResol.value = resolid;
  }

  public void ApplyResol()
  {
    AudioController.Instance.PlaySound("tap");
    // Applies only a choice different from the current one, and only within the list bounds.
    if (dropResol.value != resolid && dropResol.value >= 0 && dropResol.value < shownResol.Count)
    {
      Resolution re = shownResol[dropResol.value];
      resolid = dropResol.value;

      // A refresh rate of 0 uses the overload that takes no rate.
      if (re.refreshRate != 0)
      {
        Screen.SetResolution(re.width, re.height, fullscreenToggle.isOn, re.refreshRate);
      }
      else
      {
        Screen.SetResolution(re.width, re.height, fullscreenToggle.isOn);
      }
    }
  }

  private IEnumerator ResetUI()
  {
    yield return new WaitForSeconds(1);
    Canvas.ForceUpdateCanvases();
  }

  public void ToggleFullscreen(bool ison)
  {
    AudioController.Instance.PlaySound("tap");
    Screen.SetResolution(Screen.width, Screen.height, ison);
  }
}
