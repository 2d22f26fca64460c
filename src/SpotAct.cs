using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Yarn;

/// <summary>
/// This class controls the behaviour of elements in the observer screen.
/// </summary>
public class SpotAct : MonoBehaviour
{
#region INSPECTOR_DECLARATIONS
    [Header("Player Feedback Settings")]
    [SerializeField]
    protected bool _hasFeedbackComponents;

    [SerializeField]
    protected bool _isStaticComponent;

    [SerializeField]
    protected Image _firstDisplayImage;
    [SerializeField]
    protected Image _secondDisplayImage;

    [SerializeField]
    private ParticleSystem[] _positiveFeedbackParticles;
    [SerializeField]
    private ParticleSystem[] _negativeFeedbackParticles;

    [SerializeField]
    protected bool _handbook;

    [SerializeField]
    protected string _handbookHoverText;

    [SerializeField]
    protected bool _handbookShowOnlyWhenDiscovered;

    public bool IsDisplayingFeedback;
#endregion

#region SUBCLASS_AND_ENUMERATIONS
#endregion

#region OWN_VARIABLES_AND_COMPONENTS

    /// <summary>
    /// The ID the spot.
    /// </summary>
    public int id = -1;                         // The ID it the spot

    /// <summary>
    /// If the spot is interactable.
    /// </summary>
    public bool isInteractable = true;          // If the spot is interactable

    /// <summary>
    /// If the spot is a static component
    /// that requires an additional image component.
    /// </summary>
    public bool IsStaticComponent => _isStaticComponent;
#endregion

#region REFERENCES
    public SOAudioOption optionScriptable;
    public SOSprite spriteScriptable;

    public Vector2 currentPosition;
    public float currentDist;

    public string variable;                 // Variable containing the value the spot controls
    public Individuals individual;          // Individual the spot controls
    public Highlight highlight;             // Hightligh of current spot
    /// <summary>
    /// If the object is a handbook item.
    /// </summary>
    public bool IsHandbook => _handbook;

    /// <summary>
    /// If the handbook item should only show the text when it is discovered by the player / is in the used handbooks index.
    /// </summary>
    public bool ShowHandbookWhenDiscovered => _handbookShowOnlyWhenDiscovered;

    public bool showWithoutAction;
    protected SpotAct slaveSpot;            // Referecence to lower SpotAct if present
    private List<SpotAct> affectedSpots = new List<SpotAct>();      // Affected spots by interaction with current one
    
    /// <summary>
    /// The image component that displays the feedback.
    /// </summary>
    public Image displayImage => _firstDisplayImage;
#endregion

#region EVENT RESPONSES

    /// <summary>
    /// If the instance has a master it will displace
    /// itself from a local position relative to the instance to any
    /// other position.
    /// 
    /// NOTE: The overriders of this method must use a base instance
    /// to preserve this method's functionalities.
    /// </summary>
    /// <param name="slave">The local slave that references the master instance.</param>
    public virtual void SetMaster(SpotAct slave)
    {
        // Records this spot's own anchored position before the slave is attached, so Init can
        // later move both together.
        currentPosition = GetComponent<RectTransform>().anchoredPosition;
        slaveSpot = slave;
    }
    
    /// <summary>
    /// If the master instance is present, the master will
    /// activate the slave instance animation.
    /// </summary>
	public void ActivateSlave()
    {
        // Throws if no slave was set through SetMaster.
        slaveSpot.InteractableAnimation();
    }

    /// <summary>
    /// Based on a yarn value it will operate a desirable routine.
    /// </summary>
    /// <param name="newvalue">The value that defines the mechanism.</param>
    public virtual void SetValue(Value newvalue)
    {
    }

    /// <summary>
    /// Sets a predefined index and instance id reference that
    /// will perform a routine when referencing a yarn value.
    /// <br/>
    /// prevents unallowed changes of highlights in past decisions.
    /// </summary>
    /// <param name="index">A predefined index that will perform a mechanism  when read in yarn.</param>
    /// <param name="pass_id">A highlight instance requirement to perform another mechanism.</param>
    public virtual void SetHighlightValue(int index, int pass_id)
    {
    }
#endregion

    /// <summary>
    /// Normal init
    /// </summary>
    public virtual void Init(string name, Vector2 position, Sprite sprite)
    {
        currentPosition = position;
        if (slaveSpot != null)
        {
            // Keeps the slave on top of its master at the same anchored position.
            slaveSpot.GetComponent<RectTransform>().anchoredPosition = position;
        }
    }
    
    /// <summary>
    /// Show the spot text
    /// </summary>
    /// <returns>
    /// The spot text.
    /// </returns>
    public virtual string GetSpot()
    {
        return "";
    }

    /// <summary>
    /// Remove the affected spot list with their effects.
    /// </summary>
    public virtual void ResetSpot()
    {
        // Every affected spot hides its effect before the list is replaced, so no preview stays on
        // screen.
        foreach (SpotAct spot in affectedSpots)
        {
            spot.HideEffect();
        }
        affectedSpots = new List<SpotAct>();
    }
    
    /// <summary>
    /// Show the affected spot list with their effects.
    /// </summary>
    public virtual void OnSpot()
    {
        if (highlight == null || highlight.consequences == null || highlight.consequences.Count == 0)
        {
            return;
        }

        // Hide consequences of previous item
        for (int i = 0; i < affectedSpots.Count; ++i)
        {
            affectedSpots[i].HideEffect();
        }
        affectedSpots.Clear();

        // Show consequences of current one
        foreach (var consequence in highlight.consequences)
        {
            // When the variable has no registered observers, the fallback below picks only the
            // first visible active spot holding that variable.
            var vars = VariableAct.diff.GetObserver(consequence.var);
            if (vars == null)
            {
                vars = new List<SpotAct>();

                // Hack because flatScreenPosition doesn't work with general - get Decide objects for display
                var decisions = ControllerAct.diff.scDisplay.activeSpots;

                for (int i = 0; i < decisions.Count; i++)
                {
                    var current = decisions[i];

                    bool isOpaque = false;
                    if (current.displayImage != null)
                    {
                        // A display image with zero alpha counts as hidden and is skipped; a spot
                        // with no display image is never chosen.
                        isOpaque = current.displayImage.color.a > 0f;
                    }

                    if (current.variable == consequence.var && isOpaque)
                    {
                        vars.Add(current);
                        break;
                    }
                }
            }
            
            if (vars != null && vars.Count > 0)
            {
                for (int i = 0; i < vars.Count; ++i)
                {
                    affectedSpots.Add(vars[i]);
                    vars[i].ShowEffect(consequence.val);
                }
            }
        }
    }

    /// <summary>
    /// Display the spot effect over other spots in the observer.
    /// </summary>
    public virtual void ShowEffect(float value)
    {
    }

    /// <summary>
    /// Hide the spot effect over other spots in the observer.
    /// </summary>
    public virtual void HideEffect()
    {
    }
    
    /// <summary>
    /// Change spot visuals
    /// </summary>
	public virtual void SwitchGraphics(Sprite sprite)
    {
    }

    /// <summary>
    /// Set relevant physics and also hide effect and actor portrait
    /// </summary>
    public virtual void InteractableSpot()
    {
        foreach (SpotAct spot in affectedSpots)
        {
            spot.HideEffect();
        }
        affectedSpots = new List<SpotAct>();

    }

    /// <summary>
    /// Same as InteractableSpot but with small visuals change
    /// </summary>
    public virtual void SelectedInteractableSpot()
    {
    }

    /// <summary>
    /// Launch animation when spot gets interactable
    /// </summary>
    public virtual void InteractableAnimation()
    {
    }

    /// <summary>
    /// Launch movement and animation to get back to previous position
    /// </summary>
    public virtual void ResetCharacter(bool justanimation = false)
    {
    }

    /// <summary>
    /// Launch particle system and fadeout element.
    /// </summary>
    public virtual void DisplayFeedback(float value)
    {
        // Information-only spots with a negative id never show feedback.
        if (id < 0)
            return;

        if (!_hasFeedbackComponents)
            return;

        // Spots that are already faded out, or have no image, show no feedback.
        if (_firstDisplayImage == null || _firstDisplayImage.color.a == 0)
            return;

        IsDisplayingFeedback = true;
        StartCoroutine(DisplayFeedbackRoutine());

        IEnumerator DisplayFeedbackRoutine()
        {
            if (value > 0)
            {
                for (int i = 0; i < _positiveFeedbackParticles.Length; ++i)
                {
                    _positiveFeedbackParticles[i].Play();
                }
            }
            else if(value < 0)
            {
                for (int i = 0; i < _negativeFeedbackParticles.Length; ++i)
                {
                    _negativeFeedbackParticles[i].Play();
                }
            }

            // A zero value plays no particles and ends here.
            if (value == 0)
            {
                IsDisplayingFeedback = false;
                yield break;
            }

            // Particles play for 2 s before the fade; static components keep their image visible.
            yield return new WaitForSeconds(2);

            if (_firstDisplayImage != null && !_isStaticComponent)
            {
                _firstDisplayImage.DOFade(0, 0.5f);
            }
            IsDisplayingFeedback = false;
        }
    }
}
