/*
 * Drives a post-processing Volume from SOCamEffect profiles chosen by the current background, and
 * a separate brightness Volume whose weight is stored in PlayerPrefs. ChangeEffect starts
 * SwitchEffect, which fades _intensityScale out over about a second and builds a profile name from
 * ControllerAct.diff.curBackground, adding a season suffix for the day canvas. It then picks a
 * random matching SOCamEffect, swaps the particle instance, sets the volume profile and ambient
 * audio, and fades the scale back in over about five seconds. While hasEffect is set, Update eases
 * volume.weight toward a curve-shaped target and ties the ambient level to that weight.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Gère l'effet caméra. Set via SOCamEffect
/// </summary>
public class CameffectAct : MonoBehaviour
{
    /// <summary>
    /// LiftGammaGain override taken from the brightness volume's shared profile and switched on in
    /// Awake.
    /// </summary>
    LiftGammaGain lift;
    public Volume brightness;
    public Volume volume;
    public List<SOCamEffect> profiles;
    public static CameffectAct diff;


    /// <summary>
    /// Curve of the current SOCamEffect, sampled by Update at real time × 0.02, so one unit along
    /// the curve spans 50 seconds.
    /// </summary>
    private AnimationCurve _variation;
    /// <summary>
    /// Multiplier that SwitchEffect fades down to 0 and back up to 1; 1 is full strength.
    /// </summary>
    private float _intensityScale = 1f;
    /// <summary>
    /// Name of the SOCamEffect in use, or empty when there is none, so any background then counts
    /// as a change.
    /// </summary>
    private string _currentCanvas = "";

    bool hasEffect = false;


    private void Awake()
    {
        // Each Awake overwrites diff, so other code reaches the last instance that woke.
        diff = this;
        if (lift == null)
        {
            brightness.sharedProfile.TryGet<LiftGammaGain>(out lift);
        }
        lift.active = true;
        // Applies the saved weight; on first run GetBrightness stores 0, so the weight starts at
        // 0.
        SetBrightness(GetBrightness());
    }

    public void SetBrightness(float value)
    {
        // Changes only the live weight; FixBrightness is what persists a value.
        brightness.weight = value;
    }
    public void FixBrightness(float value)
    {
        // Persists without touching the weight, so callers use SetBrightness as well to see the
        // change.
        PlayerPrefs.SetFloat("brightness", value);
    }

    public float GetBrightness()
    {
        if (PlayerPrefs.HasKey("brightness"))
        {
            return PlayerPrefs.GetFloat("brightness");
        }
        else
        {
            // Writes the default of 0 so that later HasKey checks succeed.
            PlayerPrefs.SetFloat("brightness", 0f);
            return 0f;
        }
    }


    public void AccelerateSystem(){
        // The instance only exists after SwitchEffect spawned particles; without one there is
        // nothing to speed up.
        if (particleSystem == null){
            return;
        }

        // The coroutine is started by its name string, so renaming DoAccelerateSystem needs this
        // string changed too.
        StartCoroutine("DoAccelerateSystem");
    }

    private IEnumerator DoAccelerateSystem(){
        // MainModule is a struct that refers to the particle system, so the tween writes through
        // this copy reach the system.
        ParticleSystem.MainModule main = particleSystem.GetComponent<ParticleSystem>().main;
        // Speed rises to 3 over 0.4 s, the wait lets that finish, then it returns to 1 over 0.4 s:
        // a 0.8 s burst.
        DOTween.To(()=> main.simulationSpeed, x=> main.simulationSpeed = x, 3, 0.4f).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(0.4f);
        DOTween.To(()=> main.simulationSpeed, x=> main.simulationSpeed = x, 1, 0.4f).SetEase(Ease.InCubic);
    }

    public void ChangeEffect(Node curnode)
    {
        StartCoroutine(SwitchEffect());
    }

    /// <summary>
    /// Set to 1 or 0 by Activate; 0 makes Update ease the volume to nothing while keeping the
    /// profile.
    /// </summary>
    float onOff = 1;

    public void Activate(bool ison)
    {
        onOff = ison ? 1 : 0;
    }

    private void Update()
    {
        if (hasEffect)
        {
            // Lerp by Time.deltaTime closes a small share of the gap each frame (about 1.7% at 60
            // fps). Example: curve 1, scale 1, on → target 0.6.
            volume.weight = Mathf.Lerp(volume.weight, onOff * _intensityScale * 0.6f * _variation.Evaluate(Time.realtimeSinceStartup * 0.02f), Time.deltaTime);
            // Ambient level is 0.2 + 0.2 × weight, so 0.2 at weight 0 and 0.32 at weight 0.6.
            AudioController.Instance.SetLevel("ambient", (volume.weight * 0.2f) + 0.2f);
        }
    }

    /// <summary>
    /// Current particle instance parented to this object, replaced or destroyed by SwitchEffect.
    /// </summary>
    GameObject particleSystem;

    private IEnumerator SwitchEffect()
    {
        float t = 0;

        // Fade-out: the scale drops by elapsed time until t reaches 1, about one second.
        while (t < 1)
        {
            _intensityScale -= Time.deltaTime;
            t += Time.deltaTime;
            yield return 0;
        }
        // Clamped because the last frame can overshoot below 0.
        _intensityScale = 0;
        // Update stops driving the volume and ambient until an effect is chosen or kept.
        hasEffect = false;

        bool cleanup = false;

        string back = ControllerAct.diff.curBackground;
        // setting[0], the part before the first underscore, is the fallback prefix used further
        // down.
        string[] setting = back.Split('_');
        if (setting.Length == 0)
        {
            cleanup = true;
        }


        //Saison fix
        if (back == ControllerAct.DAY_CANVAS_NAME)
        {
            // The day canvas name gets a season suffix, e.g. "_winter" in winter, so each season
            // can have its own profile.
            switch (ControllerAct.diff.CurrentSeason)
            {
                case Season.Autumn:
                    back += "_autumn";
                    break;
                case Season.Winter:
                    back += "_winter";
                    break;
                case Season.Summer:
                    back += "_summer";
                    break;
                case Season.Spring:
                    back += "_spring";
                    break;
                default:
                    break;
            }
        }


        //On cherche le nom exact
        if (back.Equals(_currentCanvas))
        {
            // The same profile stays: the effect comes back on.
            hasEffect = true;
            // Snaps to full strength instead of fading in again.
            _intensityScale = 1f;
            yield break;
        }

        // Keeps every profile whose asset name equals the built name.
        var currentValues = profiles.FindAll(it => { return it.name.Equals(back); });

        //Si on ne le trouve pas, on prend le match anticipé
        if (currentValues.Count == 0)
        {
            // Fallback: any profile whose name contains the prefix; the prefix comes from the
            // background before the season suffix was added.
            currentValues = profiles.FindAll(it => { return it.name.Contains(setting[0]); });
        }

        if (currentValues.Count == 0)
        {
            cleanup = true;
        }

        if (cleanup)
        {
            // No profile is current now, so a later return to the last one picks it again.
            _currentCanvas = "";
            // The scale is already 0 and hasEffect false, so the volume and ambient level stay as
            // they are until the next switch.
            Destroy(particleSystem);
            yield break;
        }

        SOCamEffect current = Util.PickRandom(currentValues);

        bool previousPS = particleSystem != null;

        // Recorded first so a later call with the same background takes the early return above.
        _currentCanvas = current.name;

        string previousName = previousPS ? particleSystem.name : "none";

        if (current.particles != null)
        {
            // The instance is kept when its name equals the prefab's; otherwise the old one is
            // destroyed and the prefab instantiated under this transform.
            if (previousName != current.particles.name)
            {
                if (previousPS)
                {
                    Destroy(particleSystem);
                }
                particleSystem = Instantiate(current.particles, transform);
            }
        }
        else
        {
            // A profile without particles clears any existing instance.
            if (previousPS)
            {
                Destroy(particleSystem);
            }
        }




        hasEffect = true;
        _variation = current.curve;

        volume.profile = Util.PickRandom(current.profiles);
        //Deal avec le ambiant

        if (current.ambient != null)
        {
            // With no ambient clip in the profile, the previous ambient keeps playing.
            AudioController.Instance.PlayAmbient(current.ambient);
        }

        t = 0;
        while (t < 1)
        {
            // Fade-in at 0.2 per second, so 0 to 1 takes about five seconds.
            _intensityScale += Time.deltaTime * 0.2f;
            t += Time.deltaTime * 0.2f;
            yield return 0;
        }
        _intensityScale = 1f;

    }
}
