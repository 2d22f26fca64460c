/*
 * Shows one ending from an SOEnd as a thumbnail on the end screen, with a vignette opened by
 * tapping. On enable it takes the EndScreen from its grandparent and checks whether the ending's
 * node appears in the name of the met game-over. A met ending shows its image and title, coloured
 * red if it is the ending just reached and grey otherwise. A locked one is tinted, shows a
 * question mark, and gives its vignette only the description text. OnInteract opens and closes the
 * vignette.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     Manage Vignette on death page
/// </summary>
public class DeathVignette : MonoBehaviour
{
  /// <summary>
  ///     Color for background
  /// </summary>
  [SerializeField]
  public Color redColBack;

  [SerializeField]
  public Color greyColBack, whiteColBack, hiddenImg;
  private EndScreen endSc;
  [SerializeField]
  public SOEnd endScriptable;
  [SerializeField]
  public GameObject vignette;
  [SerializeField]
  public Image vignetteImg;
  public Text vignetteTxt;
  public Text vignetteTitle;
  [SerializeField]
  public Image thumbBackground;
  public Image thumbImg;
  public Text thumbQuestion;
  private bool isVisible;
  private bool isVignetteShown;

  private void OnEnable()
  {
    // Relies on the hierarchy: EndScreen must sit on this object's grandparent.
    endSc     = transform.parent.parent.GetComponent<EndScreen>();
    EventTrigger events = GetComponent<EventTrigger>();

    // Contains is a substring test on the name, so a node name found inside a longer name also
    // counts as met.
    isVisible = endSc.gameoverMet.name.Contains(endScriptable.node);

    thumbImg.sprite = endScriptable.deathImg;
    isVignetteShown = false;

    if (isVisible)
    {
        // Only the ending just reached writes the shared Title text and Death image.
        if(endSc.currentNodeName == endScriptable.node) {
            thumbBackground.color = redColBack;
            transform.parent.parent.Find("Title").GetComponentInChildren<Text>().text = Util.GetLoc(endScriptable.lockey);
            Image death = transform.parent.parent.Find("Death").GetComponent<Image>();
            death.sprite = 
                ScreenOrientation.Instance.isLandscape ? 
                endScriptable.deathImg : 
                endScriptable.deathImgPortrait;

            if (!ScreenOrientation.Instance.isLandscape)
            {
                // Portrait mode enlarges the death image 1.3 times in x and y.
                death.rectTransform.localScale = new Vector3(1.3f, 1.3f, 1);
            }
        } else {
            thumbBackground.color = greyColBack;
        }
      vignetteImg.sprite = endScriptable.deathImg;
      vignetteImg.enabled = true;
      vignetteTitle.text = Util.GetLoc(endScriptable.lockey);
      vignetteTitle.enabled = true;
      vignetteTxt.enabled = false;
      thumbQuestion.enabled = false;
      thumbImg.color = Color.white;
      // The vignette always starts closed.
      vignette.SetActive(false);
    }
    else
    {
      thumbQuestion.enabled = true;
      vignetteImg.enabled = false;
      thumbImg.color = hiddenImg;
      vignetteTitle.enabled = false;
      // Locked endings hide the title but show the text under the key lockey + "_description".
      vignetteTxt.text = Util.GetLoc(endScriptable.lockey + "_description");
      vignette.SetActive(false);
    }
  }

  /// <summary>
  ///     Ask to show the vignette
  /// </summary>
  public void OnInteract()
  {
    // Each call flips the vignette and fades the thumbnail between white and grey (red for the
    // ending just reached).
    if (!isVignetteShown)
    {
      thumbBackground.DOColor(whiteColBack, 0.5f);
      vignette.SetActive(true);
      isVignetteShown = true;
    }
    else
    {
      thumbBackground.DOColor(endSc.currentNodeName == endScriptable.node ? redColBack : greyColBack, 0.5f);
      vignette.SetActive(false);
      isVignetteShown = false;
    }
  }
}
