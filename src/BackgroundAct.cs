/*
 * Keeps a registry of SpotAct markers on a background, each paired by name with a spot under a
 * separate slave object, and decides which of them the magnifier can select. ActivateSpot marks
 * spots for an individual or an object and adds them to activeSpots. FeedbackSpot queues
 * FeedbackLoop entries, and the Deactivate and Remove methods reset spots. UpdateInteraction
 * tracks the active spot nearest the magnifier and returns its id on mouse release, or -1. The
 * magnifier, ControllerAct.diff and the "handbook" variable are shared with the rest of the game.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

using System;
using System.Linq;
using Yarn.Unity;
using UnityEngine.UI;

/// <summary>
/// Pairs a spot with the value to show on it; FeedbackSpot queues these in FeedbackDisplaySpots.
/// </summary>
[System.Serializable]
public struct FeedbackLoop
{
    public SpotAct spot;
    public float value;

    public FeedbackLoop(SpotAct spt, float v)
    {
        spot = spt;
        value = v;
    }
}

public class BackgroundAct : MonoBehaviour {
    [Header("Background Settings / References")]
    [SerializeField]
    protected GameObject _orientationParent; 

    #region public variables

    public SlaveAct slave;
    public MagnifierAct scMagnifier;

    public bool interactionActive;

    /// <summary>
    /// The spots the magnifier may pick in UpdateInteraction; a spot can be in allSpots without
    /// being here.
    /// </summary>
    public List<SpotAct> activeSpots = new List<SpotAct>();

    #endregion

    #region public/private methods  

    protected Transform slaveTrans;

    /// <summary>
    /// Every registered spot, active or not; all lookups by variable name search this list.
    /// </summary>
    protected List<SpotAct> allSpots = new List<SpotAct>();

    private List<FeedbackLoop> _feedbackDisplaySpots = new List<FeedbackLoop>();

    /// <summary>
    /// Exposes the queue that FeedbackSpot appends to; nothing in this class removes entries from
    /// it.
    /// </summary>
    public List<FeedbackLoop> FeedbackDisplaySpots    
    {
        get{return _feedbackDisplaySpots;}
        set{_feedbackDisplaySpots = value;}
    }
    

    /// <summary>
    /// Pairs spots by position: the i-th SpotAct under this object goes with the i-th under slave,
    /// and they are linked only when their names match. The slave needs at least as many SpotAct
    /// children, or the index runs past its array and throws. Every local spot joins allSpots once,
    /// whether linked or not.
    /// </summary>
    protected void SetMaster()
    {
        ControllerAct.diff.SetControl(this);
        slaveTrans = slave.transform;
        SpotAct[] scs = GetComponentsInChildren<SpotAct>();
        SpotAct[] scSlaves = slave.GetComponentsInChildren<SpotAct>();

        for (int i = 0; i < scs.Length; i++)
        {
            SpotAct sc = scs[i];
            SpotAct scSlave = scSlaves[i];
            if (sc.name.Equals(scSlave.name))
                sc.SetMaster(scSlave);
            if (!allSpots.Contains(sc))
                allSpots.Add(sc);
        }
    }
    //add a dynamic spot to talk about
    public void AddSpot(SpotAct master, SpotAct slave)
    {
        // Unlike SetMaster, this makes no name check and no duplicate check.
        master.SetMaster(slave);
        allSpots.Add(master);
    }

    /// <summary>
    /// True when any individual known to the controller has this string as its name or as its
    /// nature's name; false when the controller is missing.
    /// </summary>
    protected bool IsAnimal(string var)
    {
        if (ControllerAct.diff)
        {
            foreach (var individual in ControllerAct.diff.individuals)
            {
                if (individual.nature.ToString() == var || individual.name == var)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public virtual void ResetBackground()
    {

    }

    #region spot methods
    /// <summary>
    /// Looks up interactable spots by the individual's name first, and by its nature only when no
    /// named spot is free. Spots that are already active are skipped, so repeated activations for
    /// one name land on different spots until none remain. Nothing happens when no spot matches.
    /// </summary>
    public virtual void ActivateSpot(Individuals individual, int id, Highlight high, SOAudioOption option = null, bool withhalo = false)
    {
        if (individual == null)
        {
            return;
        }
        var sc = allSpots.FindAll(it => it.variable == individual.name && it.isInteractable);
        sc.RemoveAll(it => activeSpots.Contains(it));
        if (sc.Count > 0)
        {
            SetupSpotActive(sc, individual, id, high, option, withhalo); 
        }
        else
        {
            sc = allSpots.FindAll(it => it.variable == individual.nature.ToString() && it.isInteractable);
            sc.RemoveAll(it => activeSpots.Contains(it));
            if (sc.Count > 0)
            {
                SetupSpotActive(sc, individual, id, high, option, withhalo); 
            }
        }
    }

    private void SetupSpotActive(List<SpotAct> spots, Individuals individual, int id, Highlight high, SOAudioOption option = null, bool withhalo = false)
    {
        // Picks one candidate through Util.RandInt, so which of several matching spots lights up
        // varies from call to call.
        var spot = spots[Util.RandInt(0, spots.Count)];
        spot.individual = individual;
        spot.highlight = high;
        spot.id = id;
        spot.optionScriptable = option;
        spot.InteractableAnimation();
        spot.InteractableSpot();
        // Only a non-negative id makes the spot selectable; with a negative id the slave
        // counterpart is triggered instead, and the spot stays out of activeSpots.
        if (id > -1)
        {
           activeSpots.Add(spot); 
        }
        else
        {
            spot.ActivateSlave();
        }
    }

    /// <summary>
    /// Unlike the overload for individuals, this matches by name only, ignores isInteractable and
    /// always adds the chosen spot to activeSpots.
    /// </summary>
    public virtual void ActivateSpot(InteractableObjects interactableObject, int id, Highlight high, SOAudioOption option = null, bool withhalo = false)
    {
        if (interactableObject == null)
        {
            return;
        }
        var sc = allSpots.FindAll(it => it.variable == interactableObject.name);
        sc.RemoveAll(it => activeSpots.Contains(it));
        if (sc.Count > 0)
        {
            var spot = sc[Util.RandInt(0, sc.Count)];
            spot.highlight = high;
            spot.id = id;
            spot.optionScriptable = option;
            spot.InteractableAnimation();
            spot.InteractableSpot();
            activeSpots.Add(spot);            
        }
    }

    /// <summary>
    /// Queues feedback on the first matching spot whose display image is visible (alpha above
    /// zero), searching by name and then by nature. If no such spot is visible, nothing is queued.
    /// </summary>
    public virtual void FeedbackSpot(Individuals individual, float value)
    {
        if (individual == null)
        {
            return;
        }
        var sc = allSpots.FindAll(it => it.variable == individual.name && it.isInteractable);
        if (sc.Count > 0)
        {
            SpotAct target = null;
            for (int i = 0; i < sc.Count; i++)
            {
                //selects an element whose display image is visible;
                if (sc[i].displayImage != null && sc[i].displayImage.color.a > 0.0f)
                {
                    target = sc[i];
                    break;
                }
            }

            if (target != null && target.displayImage != null)
            {
                //target feedback so that it can trigger this effect once the display has finished. 
                _feedbackDisplaySpots.Add(new FeedbackLoop(target, value));
                return;
            }
        }

        // do the same with nature
        sc = allSpots.FindAll(it => it.variable == individual.nature.ToString() && it.isInteractable);
        if (sc.Count > 0)
        {
            SpotAct target = null;
            for (int i = 0; i < sc.Count; i++)
            {
                //selects an element whose display image is visible;
                if (sc[i].displayImage != null && sc[i].displayImage.color.a > 0.0f)
                {
                    target = sc[i];
                    break;
                }
            }

            if (target != null)
            {
                //target feedback so that it can trigger this effect once the display has finished.
                _feedbackDisplaySpots.Add(new FeedbackLoop(target, value));
            }
        }
    }

    public virtual void FeedbackSpot(InteractableObjects interactableObject, float value)
    {
        if (interactableObject == null) { return; }
        
        var sc = allSpots.FindAll(it => it.variable == interactableObject.name && it.isInteractable);
        
        if (sc.Count > 0)
        {
            // No visibility check is made here; any matching interactable spot may receive the
            // feedback.
            SpotAct target = sc[Util.RandInt(0, sc.Count)];
                
            //target feedback so that it can trigger this effect once the display has finished.
            _feedbackDisplaySpots.Add(new FeedbackLoop(target, value));
        }
    }

    /// <summary>
    /// Resets every spot with ResetCharacter(true) and empties activeSpots; RemoveSpots does the
    /// same with false and also hides the halo.
    /// </summary>
    public virtual void DeactivateSpots()
    {
        foreach (var it in allSpots)
        {
            it.id = -1;
            it.individual = null;
            it.highlight = null;
            it.optionScriptable = null;
            it.ResetCharacter(true);
            it.ResetSpot();
        }
        activeSpots = new List<SpotAct>();
    }

    public virtual void RemoveSpots()
    {
        if (_halo)
        {
            _halo.gameObject.SetActive(false);
        }
        foreach (var it in allSpots)
        {
            it.id = -1;
            it.individual = null;
            it.highlight = null;
            it.optionScriptable = null;
            it.ResetCharacter(false);
            it.ResetSpot();
        }
        activeSpots = new List<SpotAct>();
    }

    public virtual void RemoveSpot(string spot)
    {
        // The halo is hidden even when no spot has the given variable.
        if (_halo)
        {
            _halo.gameObject.SetActive(false);
        }

        foreach (var it in allSpots)
        {
            // Every spot with this variable is reset and taken out of the active list.
            if (it.variable == spot)
            {
                activeSpots.Remove(it);
                it.id = -1;
                it.individual = null;
                it.highlight = null;
                it.optionScriptable = null;
                it.ResetCharacter(false);
                it.ResetSpot();                
            }
        }
    }
    #endregion

    public virtual void HideInteraction()
    {
        interactionActive = false;
        scMagnifier.MagnifierActive = false;
        scMagnifier.SetUnactive(false, false);
    }

    public virtual void ShowInteraction()
    {
        interactionActive = true;
        foreach (var it in allSpots)
        {
            // Spots flagged showWithoutAction become selectable as soon as interaction is shown,
            // without any ActivateSpot call.
            if (it.showWithoutAction && !activeSpots.Contains(it))
            {
                activeSpots.Add(it);
            }
        }
        scMagnifier.SetActive(false);
    }

    /// <summary>
    /// Set after the entrance tween so that BackgroundSetup animates only its first call on this
    /// instance.
    /// </summary>
    private bool firstime;

    protected virtual void BackgroundSetup()
    {
        RectTransform backgroundRT = GetComponent<RectTransform>();
        if (!firstime)
        {
            // From() makes both tweens start at the offset values (y shifted by ydecal, scale 1 +
            // sizedecal) and end at the current layout, over duration seconds.
            backgroundRT.DOAnchorPosY(ydecal, duration, false).SetEase(Ease.OutSine).From();
            backgroundRT.DOScale(new Vector3(1 + sizedecal, 1 + sizedecal, 1), duration).SetEase(Ease.OutBack).From();
            firstime = true;
        }
    }

    public float ydecal;
    public float sizedecal;

    public int UpdateInteraction()
    {
        // The sample point sits 30 units above the glass position.
        Vector2 pos = scMagnifier.glassPosition + Vector2.up * 30;
        // Distances are compared squared, so distToSpot 2000 means a radius of about 44.7 units.
        // Leaving that radius releases the current spot and restores its interactable look.
        if (tempSpot != null && Vector2.SqrMagnitude(tempSpot.currentPosition - pos) > distToSpot)
        {
            _mobileSelected = false;
            scMagnifier.DeActivate(false);
            tempSpot.InteractableSpot();
            tempSpot = null;
        }

        bool handbook = VariableAct.diff.GetValue("handbook").AsNumber > 0.0f;
        // Spots flagged ShowHandbookWhenDiscovered qualify only once the "handbook" variable is
        // above zero; spots that are inactive in the hierarchy never qualify.
        var tps = activeSpots.FindAll(it => Vector2.SqrMagnitude(it.currentPosition - pos) < distToSpot && it.gameObject.activeInHierarchy && (!it.ShowHandbookWhenDiscovered||(it.ShowHandbookWhenDiscovered && handbook)));
        if (tps.Count == 0)
        {
            return -1;
        }
        // Nearest first; List.Sort is unstable, so spots at equal distance keep no fixed order.
        tps.Sort((p1, p2) => Vector2.SqrMagnitude(p1.currentPosition - pos).CompareTo(Vector2.SqrMagnitude(p2.currentPosition - pos)));
        var temp = tps[0];
        // A new nearest spot is taken over only while the magnifier is active; otherwise the
        // previous pick, or none, stays.
        if (temp != tempSpot && scMagnifier.IsActive)
        {
            if (tempSpot != null)
            {
                scMagnifier.DeActivate(false);
                tempSpot.InteractableSpot();
            }
            
            tempSpot = temp;
            scMagnifier.Activate(temp);
            temp.OnSpot();
            _mobileSelected = true;
        }

        if (tempSpot == null)
        {
            return -1;
        }

        // Selection happens when the left mouse button is released, not when it is pressed.
        if (Input.GetMouseButtonUp(0))
        {
            if (tempSpot.id > -1)
            {
                tempSpot.SelectedInteractableSpot();
                scMagnifier.SetUnactive(false, false);
                // A handbook spot with an id opens the handbook and returns -1 rather than its id.
                if (tempSpot.IsHandbook)
                {
                    interactionActive = false;
                    FindObjectOfType<Menu>().ShowHandbook();
                    tempSpot = null;
                }
                else
                {
                    // The id is read before tempSpot is cleared, so the next call starts with no
                    // current spot.
                    int selectedId = tempSpot.id;
                    tempSpot = null;
                    return selectedId;
                }
            }
            else if(tempSpot.IsHandbook & handbook)
            {
                interactionActive = false;
                tempSpot.SelectedInteractableSpot();
                scMagnifier.SetUnactive(false, false);
                tempSpot = null;
                FindObjectOfType<Menu>().ShowHandbook();
            }
        }

        // -1 means nothing was chosen in this call.
        return -1;
    }

    public float duration = 5.0f;

    public void ResetHighlightDisplay()
    {
        foreach (var it in activeSpots)
        {
            it.HideEffect();
        }
    }

    private bool _mobileSelected;

    public RectTransform _halo;
    
    /// <summary>
    /// Compared against squared distances, not plain distances.
    /// </summary>
    public float distToSpot = 2000f;

    private SpotAct tempSpot;
    #endregion
}
