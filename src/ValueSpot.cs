/*
 * Shows a numeric dialogue variable as a sprite, taken either from a per-season set or from a day
 * or night law set, and animates changes to that value. VisualUpdate reads the variable and seeds
 * the baseline _changeValue on its first run. It then either applies the value through SetValue or
 * passes it to DisplayFeedback, which waits, flashes a second image and then commits the value.
 * ShowEffect and HideEffect preview a pending change with a looping movement coroutine and the
 * sprite for the projected value, then restore the object. Spots flagged as handbook skip almost
 * all of this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ValueSpot : SpotAct
{
    #region Inspector

    [SerializeField] private SOSeasonSet _seasonSet;
    [SerializeField] private SOEvent     _updateEvent;

    [Space]
    [SerializeField]
    private SOCurve _feedbackCurve;
    [SerializeField]
    private SOFloat _feedbackSpeedFloat;
    [SerializeField]
    private RectTransform _objectTransform;
    
    [Header("LawSpots")]
    [SerializeField]
    private bool _showTextBox;
    [SerializeField]
    private bool _nightScene;
    [SerializeField]
    private int _lawIndex;
    [SerializeField]
    private SOLawText _lawSprites;
    
    [Header("Secondary Check")]
    [SerializeField]
    private bool _secondaryCheck;
    [SerializeField]
    private string _secondaryCheckVariable;
    [SerializeField]
    private Image _wallTextImage;
    
    #endregion

    [Space]
    public Image      image;
    public List<string> texts;

    /// <summary>
    /// Last value read or applied. SetValue clamps it to the sprite range, and -1 means below
    /// range.
    /// </summary>
    private int currentValue;
    /// <summary>
    /// Baseline for measuring a change. DisplayFeedback compares currentValue against it, and
    /// SetValue moves it to the applied value.
    /// </summary>
    private int _changeValue;

    /// <summary>
    /// Stays true until the first VisualUpdate, which uses the value it reads as the baseline so
    /// that no feedback plays at start.
    /// </summary>
    private bool _initialSetup = true;

    private IEnumerator _feedbackRoutine;
    private IEnumerator _reduceRoutine;
    
    private Vector3 _originalPosition;
    private bool _playingFeedback;

    /// <summary>
    /// Value at which DoAnimSprite starts cycling sprites. Zero or less disables the cycling.
    /// </summary>
    public int AnimRange;

    private void OnEnable()
    {
        if(_handbook) return;

        if (!_initialSetup)
        {
            // Syncs the baseline with the variable, so changes made while the object was disabled
            // appear in VisualUpdate with no change feedback.
            _changeValue = Mathf.RoundToInt(VariableAct.diff.GetValue(variable).AsNumber);
        }

        if (_updateEvent)
        {
            // Subscribes to updates here and unsubscribes in OnDisable, so a disabled spot
            // receives no updates.
            _updateEvent.OnUpdate += VisualUpdate;
        }

        if (_objectTransform != null)
        {
            _originalPosition = _objectTransform.localPosition;
        }

        // Resets the pair of display images so that only the first one is visible before the value
        // is drawn.
        _firstDisplayImage.DOFade(1, 0.2f);
        _secondDisplayImage.DOFade(0, 0.2f);
        
        VisualUpdate();
    }

    private void OnDisable()
    {
        if (_updateEvent)
        {
            _updateEvent.OnUpdate -= VisualUpdate;
        }
    }

    private void Awake()
    {
        if(_handbook) return;
        
        if (_objectTransform != null)
        {
            _originalPosition = _objectTransform.localPosition;
        }
    }

    public void VisualUpdate()
    {
        if(_handbook) return;

        // Stops here until the controller exists, because the sprite lookup depends on it.
        if (ControllerAct.diff == null) return;

        Yarn.Value val = VariableAct.diff.GetValue(variable);
        currentValue = Mathf.RoundToInt(val.AsNumber);
        
        if (_initialSetup)
        {
            _initialSetup = false;
            _changeValue  = currentValue;
        }

        // A negative secondary variable hides the object and its wall text and shows the value as
        // -1. Any other value shows them again and continues with normal handling.
        if (_secondaryCheck)
        {
            Yarn.Value checkValue = VariableAct.diff.GetValue(_secondaryCheckVariable);
            if (checkValue.AsNumber < 0)
            {
                val = new Yarn.Value(-1);
                if (_objectTransform != null) _objectTransform.gameObject.SetActive(false);
                _wallTextImage.enabled = false;
                
                SetValue(val);
                return;
            }
            else
            {
                if (_objectTransform != null) _objectTransform.gameObject.SetActive(true);
                _wallTextImage.enabled = true;
            }   
        }
        
        // Only static components with both display images go through the delayed flash; all others
        // get the value applied at once.
        if (_hasFeedbackComponents && _isStaticComponent 
                                   && _firstDisplayImage != null 
                                   && _secondDisplayImage != null)
        {
            DisplayFeedback(currentValue);   
        }
        else
        {
            SetValue(val);            
        }
    }

    public override void SetMaster(SpotAct slave)
    {
        // Registers this spot as an observer of its variable before handing over to the base, and
        // after that it is always shown without an action.
        VariableAct.diff.SetObserver(this, variable, VariableAct.diff.GetValue(variable));
        
        base.SetMaster(slave);
        showWithoutAction = true;
    }

    public override string GetSpot()
    {
        // Handbook Version:
        if(_handbook)
        {
            return Util.GetLoc("handbook");
        }
        
        // The law text box is shown only for values of zero or more.
        if (_showTextBox && currentValue >= 0)
        {
            string lawText = ControllerAct.diff.RetrieveLaw(_lawIndex, currentValue);
            ControllerAct.diff.ShowTextBox("squealer", lawText);
        }

        // The label comes from a localization key built from the variable name plus "_" and the
        // value, so a value of 2 uses the key ending in "_2" and a negative value uses "_broken".
        // A missing key falls through to an empty string.
        if (showWithoutAction && id == -1)
        {
            if (currentValue < 0)
            {
                if (Util.HasLoc(variable + "_broken"))
                {
                    return Util.GetLoc(variable + "_broken");
                }
            }
            else
            {
                if (Util.HasLoc(variable + "_" + currentValue))
                {
                    return Util.GetLoc(variable + "_" + currentValue);
                }
            }   
        }
        else if(highlight != null)
        {
            return highlight.verb;
        }
        
        return "";
    }

    IEnumerator DoAnimSprite()
    {
        // Cycles from AnimRange to the last summer sprite every 0.5 s for as long as the value
        // equals AnimRange. With AnimRange 3 and five sprites it shows 3, 4, 3, 4 and so on, and
        // it ends at once when the value is higher than AnimRange.
        while (currentValue == AnimRange)
        {
            for (int i = AnimRange; i < _seasonSet.SummerSprite.Length; i++)
            {
                SeasonSetSprite(i);
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
    
    public override void SetValue(Yarn.Value newvalue)
    {
        if (_handbook) return;
        
        if (_seasonSet != null)
        {
            // Clamps to the range from -1 to the last summer index. With four sprites, 7 becomes 3
            // and -5 becomes -1.
            currentValue = Mathf.Clamp(Mathf.RoundToInt(newvalue.AsNumber), -1, _seasonSet.SummerSprite.Length - 1);
            
            SeasonSetSprite(currentValue);

            if (AnimRange > 0 && currentValue > AnimRange - 1)
            {
                // Stops the coroutine by name before starting it again, so only one sprite loop
                // runs.
                StopCoroutine("DoAnimSprite");
                StartCoroutine("DoAnimSprite");
            }
            else
            {
                StopCoroutine("DoAnimSprite");
            }
        }

        if (_lawSprites != null)
        {
            // When a law set is assigned it clamps the value again and is applied last, so it
            // decides the final sprite.
            currentValue = Mathf.Clamp(Mathf.RoundToInt(newvalue.AsNumber), -1, _lawSprites.daySprites.Length - 1);
            SeasonSetSprite(currentValue);
        }
        // Moves the baseline to the applied value, so the next change is measured from here.
        _changeValue = currentValue; 

        if (slaveSpot)
        {
            slaveSpot.SetValue(newvalue);
        }
    }

    public override void SetHighlightValue(int index, int pass_id)
    {
        if (_handbook) return;
    }

    public override void ShowEffect(float value)
    {
        if (_handbook) return;

        // Stops a running wobble and eases back to the rest position before another one starts.
        if (_feedbackRoutine != null)
        {
            StopCoroutine(_feedbackRoutine);
            _feedbackRoutine = null;
            _objectTransform.DOComplete();
            _objectTransform.DOLocalMove(_originalPosition, 0.1f);
        }
        
        // A negative preview shakes the object sideways and a positive one bobs it vertically. A
        // value of zero starts neither.
        if (value < 0 && _objectTransform != null 
                      && _feedbackCurve != null 
                      && _feedbackSpeedFloat != null)
        {
            _feedbackRoutine = NegativeDisplay();
        }
        else if (value > 0 && _objectTransform != null
                           && _feedbackCurve != null
                           && _feedbackSpeedFloat != null)
        {
            _feedbackRoutine = PositiveDisplay();
        }

        // Coroutines cannot start on an inactive object, so the wobble starts only while the
        // object is active in the hierarchy.
        if (_feedbackRoutine != null && gameObject.activeInHierarchy)
        {
            _playingFeedback = true;
            StartCoroutine(_feedbackRoutine);
        }
        
        if (_seasonSet != null)
        {
            // Previews the sprite for the projected value. With a current value of 2 and a change
            // of -3, the clamp gives -1, which shows the minus sprite.
            int updatedValue = Mathf.Clamp(currentValue + Mathf.RoundToInt(value), -1, _seasonSet.SummerSprite.Length - 1);
            SeasonSetSprite(updatedValue);
        }
      
        base.ShowEffect(value);
    }

    public override void HideEffect()
    {
        if (_handbook) return;

        // Restores the sprite for the actual value after a preview.
        SeasonSetSprite(currentValue);
        
        if (_feedbackRoutine != null)
        {
            _playingFeedback = false;
            StopCoroutine(_feedbackRoutine);
            _feedbackRoutine = null;
            _objectTransform.DOComplete();
            _objectTransform.DOLocalMove(_originalPosition, 0.1f);
        }

        base.HideEffect();
    }

    private void SeasonSetSprite(int index)
    {
        if (_handbook) return;
        
        if (ControllerAct.diff == null) return;

        if (_seasonSet != null)
        {
            // The index is clamped against the summer array. An index of -1 uses the season's
            // minus sprite when one is assigned and otherwise uses sprite 0. The length check
            // skips seasons whose arrays are shorter than the clamped index.
            int i = Mathf.Clamp(index, 0, _seasonSet.SummerSprite.Length - 1);
            
            if (ControllerAct.diff.CurrentSeason == Season.Summer)
            {
                if (i < _seasonSet.SummerSprite.Length) image.sprite = _seasonSet.SummerMinusSprite != null && index == -1 ? _seasonSet.SummerMinusSprite : _seasonSet.SummerSprite[i];
            }
            else if (ControllerAct.diff.CurrentSeason == Season.Spring)
            {
                if (i < _seasonSet.SpringSprite.Length)  image.sprite = _seasonSet.SpringMinusSprite != null && index == -1 ? _seasonSet.SpringMinusSprite : _seasonSet.SpringSprite[i];
            }
            else if(ControllerAct.diff.CurrentSeason == Season.Autumn)
            {
                if (i < _seasonSet.AutumnSprite.Length)  image.sprite = _seasonSet.AutumnMinusSprite != null && index == -1 ? _seasonSet.AutumnMinusSprite : _seasonSet.AutumnSprite[i];
            }
            else if(ControllerAct.diff.CurrentSeason == Season.Winter)
            {
                if (i < _seasonSet.WinterSprite.Length)  image.sprite = _seasonSet.WinterMinusSprite != null && index == -1 ? _seasonSet.WinterMinusSprite : _seasonSet.WinterSprite[i];
            }
        }

        if (_lawSprites != null)
        {
            // A negative value shows the last law sprite.
            if (index < 0)
            {
                index = _lawSprites.daySprites.Length - 1;
            }

            if (_nightScene)
            {
                // Night and day arrays use the same index, so the night array must be at least as
                // long as the day array.
                image.sprite = _lawSprites.nightSprites[index];
            }
            else
            {
                image.sprite = _lawSprites.daySprites[index];
            }
            return;
        }

    }

    public override void InteractableSpot()
    {
        base.InteractableSpot();

        SetHighlightValue(currentValue, id);
        
        // Closes the law text box that GetSpot may have opened.
        if (_showTextBox) ControllerAct.diff.HideTextBox();
    }

    public override void DisplayFeedback(float value)
    {
        if (_handbook) return;

        // Coroutines need an active object, so inactive spots keep their old sprite and baseline
        // until the next update.
        if (!_hasFeedbackComponents || !gameObject.activeInHierarchy) return;
    
            // The change is measured against the baseline. With a baseline of 2 and a new value of
            // 4, the change is 2 and the positive flash plays.
            int change = currentValue - _changeValue;
            
            // With no change there is nothing to animate, so the value is applied directly.
            if (change == 0)
            {
                SetValue(new Yarn.Value(currentValue));
                return;
            }

          
            // Waits 0.4 s and runs the base feedback. It then puts the new sprite on the hidden
            // second image, flashes it, and commits the value.
            IEnumerator ReduceValue()
            {
                yield return new WaitForSeconds(0.4f);
                base.DisplayFeedback(change);
                
                if (_isStaticComponent && _firstDisplayImage != null && _secondDisplayImage != null)
                {
                    Color hiddenColor = _secondDisplayImage.color;
                    hiddenColor.a = 0;
                    _secondDisplayImage.color = hiddenColor;
                    
                    if (_seasonSet != null)
                    {
                        Sprite[] array = null;
                
                        if (ControllerAct.diff.CurrentSeason == Season.Spring)
                        {
                            array = _seasonSet.SpringSprite;
                        }
                        else if (ControllerAct.diff.CurrentSeason == Season.Summer)
                        {
                            array = _seasonSet.SummerSprite;
                        }
                        else if(ControllerAct.diff.CurrentSeason == Season.Autumn)
                        {
                            array = _seasonSet.AutumnSprite;
                        }
                        else if(ControllerAct.diff.CurrentSeason == Season.Winter)
                        {
                            array = _seasonSet.WinterSprite;
                        }
                
                        // Because the lower clamp bound is 0, i drops below zero only when the
                        // season's array is empty, and the last summer sprite is used instead.
                        int i = Mathf.Clamp(currentValue, 0, array.Length - 1);
                        // Negative 

                        if (i < 0)
                        {
                            _secondDisplayImage.sprite = _seasonSet.SummerSprite[_seasonSet.SummerSprite.Length-1];
                        }
                        else
                        {
                            _secondDisplayImage.sprite = array[i];
                        }
                    }
                    
                    // For a rise, the second image fades in and out twice over about 0.6 s, over
                    // the first image.
                    if (change > 0)
                    {
                        _secondDisplayImage.DOFade(1, 0.2f);
                        yield return new WaitForSeconds(0.2f);
                        _secondDisplayImage.DOFade(0, 0.2f);
                        yield return new WaitForSeconds(0.2f);
                        _secondDisplayImage.DOFade(1, 0.2f);
                        yield return new WaitForSeconds(0.2f);
                        _secondDisplayImage.DOFade(0, 0.2f);
                    }
                    else // negative feedback
                    {
                        // For a drop, the new sprite stays shown while the old image blinks out,
                        // in and out, and then the two images swap back.
                        if (change < 0)
                        {
                            _secondDisplayImage.DOFade(1, 0.2f);
                            _firstDisplayImage.DOFade(0, 0.2f);
                            yield return new WaitForSeconds(0.2f);
                            _firstDisplayImage.DOFade(1, 0.2f);
                            yield return new WaitForSeconds(0.2f); 
                            _firstDisplayImage.DOFade(0, 0.2f);
                            yield return new WaitForSeconds(0.2f);                            
                            _firstDisplayImage.DOFade(1, 0.2f);
                            _secondDisplayImage.DOFade(0, 0.2f);
                        }
                    }
                    
                    // Committing the value moves the baseline, so a later DisplayFeedback measures
                    // from the new value.
                    SetValue(new Yarn.Value(currentValue));
                }
            }
            // An update before the baseline moves restarts the feedback instead of running a second one.
            if (_reduceRoutine != null) StopCoroutine(_reduceRoutine);
            _reduceRoutine = ReduceValue();
            StartCoroutine(_reduceRoutine);
        
    }

    IEnumerator PositiveDisplay()
    {
        float t = 0;
        
        // Finishes any running tween and snaps to the rest position before the loop starts.
        _objectTransform.DOComplete();
        _objectTransform.DOLocalMove(_originalPosition, 0.01f);
        
        while (true) // Constant feedback
        {
            float x = 0;
            // Bobs vertically along the curve's y track. t advances by the frame time times the
            // speed each 0.1 s step and wraps past 1. At 60 fps with a speed of 6, t grows by
            // about 0.1 per step, so one cycle lasts about 1 s.
            float y = _feedbackCurve.yAxisMov.Evaluate(t);
            
            Vector3 pos = new Vector3(_originalPosition.x + x, _originalPosition.y + y);
            
            _objectTransform.DOLocalMove(pos, 0.1f);
            
            yield return new WaitForSeconds(0.1f);
            
            t += Time.deltaTime * _feedbackSpeedFloat.value;

            if (t > 1)
            {
                t = 0;
            }
        }
       
    }
    
    IEnumerator NegativeDisplay()
    {
        // move left and right, for example
        
        float t = 0;
        
        _objectTransform.DOComplete();
        _objectTransform.DOLocalMove(_originalPosition, 0.01f);
        
        // Loops until ShowEffect or HideEffect stops the coroutine. It uses the same timing as
        // PositiveDisplay but moves sideways along the curve's x track.
        while (true) // Constant feedback
        {
            float x = _feedbackCurve.xAxisMov.Evaluate(t);
            
            
            Vector3 pos = new Vector3(_originalPosition.x + x, _originalPosition.y);
            
            _objectTransform.DOLocalMove(pos, 0.1f);
            
            yield return new WaitForSeconds(0.1f);
            
            t += Time.deltaTime * _feedbackSpeedFloat.value;

            if (t > 1)
            {
                t = 0;
            }
        }
        
    }
    
    
}
