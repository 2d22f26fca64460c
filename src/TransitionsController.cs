/*
 * Forwards transition requests to three serialized components: a point marker, a screenshot
 * cross-fade and a classic fade. Each public method passes the call through unchanged, so callers
 * need a reference to this controller only.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class TransitionsController : MonoBehaviour
{
    [SerializeField]
    private PointTransition _pointTransition;
    [SerializeField]
    private CanvasCrossFadeTransition _crossFade;
    [SerializeField]
    private CanvasFade _classicFade;

    public void CrossFadeTransition()
    {
        _crossFade.CrossFadeTransition();
    }

    public void BarnPointTransition()
    {
        _pointTransition.BarnPointTransition();
    }

    public void FarmhouseTransition()
    {
        _pointTransition.FarmhouseTransition();
    }


    public void FarmhouseDoorTransition()
    {
        _pointTransition.FarmhouseDoorTransition();
    }

    public void ClassicFade() {
        _classicFade.FadeTransition();
    }

    /// <summary>
    /// Waits 0.75 s before starting the fade-in, which adds its own 0.7 s delay.
    /// </summary>
    IEnumerator DelayedFadeIn() {
        yield return new WaitForSeconds(0.75f);
        _classicFade.FadeInTransition();
    }
}
