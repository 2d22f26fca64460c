/*
 * Drives a character image on a UI canvas whose look depends on health. Init reads the spot's
 * health from the story variable it is named after and hides the object when that value is zero or
 * below. Health picks the sprite set: critical for 1, injured for 2 or 3, healthy for 4 and up.
 * InteractableAnimation fades the image in and cycles the chosen set, while ResetCharacter fades
 * it out, stops everything and also forwards to any slave spot. ShowEffect and HideEffect start
 * and stop looping particle bursts, using the positive or negative particles according to the sign
 * of the value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn;
using UnityEngine.UI;

public class MovingSpot : SpotAct
{
    [SerializeField]
    private ParticleSystem _positiveParticles;
    [SerializeField]
    private ParticleSystem _negativeParticles;

    private Image image;
    private RectTransform trans;

    IEnumerator _animRoutine;
    IEnumerator _feedbackRoutine;
    /// <summary>
    /// This is read once in Init and not refreshed in this class. Non-integer values such as 1.5 or
    /// 3.5 fall in no band, so no animation starts.
    /// </summary>
    float _hp;

    /// <summary>
    /// The image starts fully transparent so the first fade-in begins from nothing. Init uses the
    /// cached transform, so Awake must run before it.
    /// </summary>
    void Awake()
    {
        image = GetComponent<Image>();
        trans = image.rectTransform;

        var c = image.color;
        c.a = 0f;
        image.color = c;
    }

    public override void Init(string name, Vector2 position, Sprite sprite)
    {
        variable = name;
        trans.anchoredPosition = position;

        if (sprite == null)
        {
            image.enabled = false;
        }
        else
        {
            image.sprite = sprite;
            image.SetNativeSize();
        }

        base.Init(name, position, sprite);

        _hp = VariableAct.diff.GetValue(variable).AsNumber;

        // Zero or negative health deactivates the object, and ShowEffect, InteractableAnimation
        // and ResetCharacter then return before touching this image.
        if (_hp <= 0)
            gameObject.SetActive(false);
    }

    public override string GetSpot()
    {
        if (highlight != null)
        {
            return highlight.verb;
        }

        return "";
    }

    public override void SetMaster(SpotAct slave)
    {
        base.SetMaster(slave);
        // This object and the slave both get the same name plus an underscore and six random
        // digits, e.g. "Spot" becomes "Spot_402817".
        transform.name = slave.name = transform.name + "_" +
            Util.RandInt(0, 9) +
            Util.RandInt(0, 9) +
            Util.RandInt(0, 9) +
            Util.RandInt(0, 9) +
            Util.RandInt(0, 9) +
            Util.RandInt(0, 9);
    }

    public override void ShowEffect(float value)
    {
        // StartCoroutine needs an active object, so an inactive spot skips the effect entirely,
        // including the base call.
        if (_positiveParticles == null || _negativeParticles == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (value > 0)
        {
            // Only one feedback loop runs at a time: while one is active, a later value of either
            // sign starts nothing until HideEffect clears the routine. A value of zero starts
            // none.
            if (_feedbackRoutine == null)
            {
                _feedbackRoutine = ShowPosFeedback();
                StartCoroutine(_feedbackRoutine);
            }
        }
        else if (value < 0)
        {
            if (_feedbackRoutine == null)
            {
                _feedbackRoutine = ShowNegFeedback();
                StartCoroutine(_feedbackRoutine);
            }
        }

        base.ShowEffect(value);
    }

    public override void HideEffect()
    {
        // If either particle system is missing, the base HideEffect is skipped as well.
        if (_positiveParticles == null || _negativeParticles == null)
        {
            return;
        }
        if (_feedbackRoutine != null)
        {
            StopCoroutine(_feedbackRoutine);
            _feedbackRoutine = null;
        }

        _positiveParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        _negativeParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        _positiveParticles.Clear(true);
        _negativeParticles.Clear(true);

        base.HideEffect();
    }

    public override void InteractableAnimation()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(FadeIn(true));

        if (_animRoutine != null)
        {
            StopCoroutine(_animRoutine);
            _animRoutine = null;
        }

        // Animation runs only when the band for the current health has more than one sprite; a
        // band with a single sprite keeps whatever sprite is already shown.
        if (spriteScriptable != null)
        {
            if (_hp == 1)
            {
                if (spriteScriptable.criticalSprites.Length > 1)
                {
                    _animRoutine = Animate();
                    StartCoroutine(_animRoutine);
                }
            }

            if (_hp == 2 || _hp == 3)
            {
                if (spriteScriptable.injuredSprites.Length > 1)
                {
                    _animRoutine = Animate();
                    StartCoroutine(_animRoutine);
                }
            }

            if (_hp >= 4)
            {
                if (spriteScriptable.healthySprites.Length > 1)
                {
                    _animRoutine = Animate();
                    StartCoroutine(_animRoutine);
                }
            }
        }
        else
        {
            Debug.Log("Not enough sprites to animate character!");
        }
    }

    public override void ResetCharacter(bool justanimation = false)
    {
        // The slave spot is reset first, even when this object is inactive.
        if (slaveSpot != null)
        {
            slaveSpot.ResetCharacter(justanimation);
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // With justanimation set, the current alpha is kept and only the animation and effects
        // stop.
        if (!justanimation)
            StartCoroutine(FadeIn(false));

        if (_animRoutine != null)
        {
            StopCoroutine(_animRoutine);
            _animRoutine = null;
        }

        HideEffect();
    }
    IEnumerator Animate()
    {
        int spriteIndex = 0;

        // The length is fixed when the coroutine starts; e.g. three healthy sprites show indices
        // 0, 1, 2, 0 and so on, changing every half second.
        int NumberOfSprites = 0;

        if (_hp == 1)
            NumberOfSprites = spriteScriptable.criticalSprites.Length;
        if (_hp == 2 || _hp == 3)
            NumberOfSprites = spriteScriptable.injuredSprites.Length;
        if (_hp >= 4)
            NumberOfSprites = spriteScriptable.healthySprites.Length;

        while (true)
        {
            if (_hp == 1)
            {
                image.sprite = spriteScriptable.criticalSprites[spriteIndex];
            }
            if (_hp == 2 || _hp == 3)
            {
                image.sprite = spriteScriptable.injuredSprites[spriteIndex];
            }
            if (_hp >= 4)
            {
                image.sprite = spriteScriptable.healthySprites[spriteIndex];
            }

            if (++spriteIndex >= NumberOfSprites) spriteIndex = 0;

            yield return new WaitForSeconds(0.5f);
        }


    }

    IEnumerator FadeIn(bool visible)
    {
        yield return null;

        float t = 0;
        var c = image.color;

        if (visible && c.a != 1)
        {
            // Alpha ramps up from 0, or down from 1, whatever the starting alpha, at 1.5 per
            // second, so a fade takes about 0.67 seconds. t can overshoot 1 on the last frame, and
            // the final assignment corrects that.
            while (t < 1)
            {

                // interrupt fade in
                if (IsDisplayingFeedback)
                {
                    // Leaving here skips the final alpha assignment, so the image stays at its
                    // partial alpha while feedback shows.
                    yield break;
                }

                t += Time.deltaTime * 1.5f;
                c.a = visible ? t : 1f - t;
                image.color = c;
                yield return null;
            }
        }
        else if (!visible && c.a != 0)
        {
            while (t < 1)
            {

                // interrupt fade in
                if (IsDisplayingFeedback)
                {
                    yield break;
                }

                t += Time.deltaTime * 1.5f;
                c.a = visible ? t : 1f - t;
                image.color = c;
                yield return null;
            }
        }

        c.a = visible ? 1f : 0f;
        image.color = c;
    }

    #region Feedback

    IEnumerator ShowPosFeedback()
    {
        float time = 2f;

        // The burst replays every two seconds plus one frame until HideEffect stops the routine.
        for (; ; )
        {
            _positiveParticles.Play();
            yield return new WaitForSeconds(time);
            yield return 0;
        }
    }

    IEnumerator ShowNegFeedback()
    {
        float time = 2f;

        for (; ; )
        {
            _negativeParticles.Play();
            yield return new WaitForSeconds(time);
            yield return 0;
        }
    }

    #endregion
}
