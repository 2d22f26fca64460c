/*
 * Drives a marker RectTransform that jumps to one of several target points and pulses its scale
 * there. It shrinks to the selected size, holds, and settles at scale 1. It then grows back to the
 * unselected size, either with a tween or at once. Each public transition cancels any running
 * sequence before starting a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class PointTransition : MonoBehaviour
{
    [Header("References / Settings")]
    [SerializeField]
    private RectTransform _pointPosition;

    [SerializeField]
    private float _unselectedSize = 900.0f;
    [SerializeField]
    private float _selectedSize = 50.0f;

    [Header("Farm Points")]
    [SerializeField]
    private RectTransform _barnPoint;
    [SerializeField]
    private RectTransform _farmhousePoint;
    [Header("Farmhouse Points")]
    [SerializeField]
    private RectTransform _farmhouseDoorPoint;

    /// <summary>
    /// Sizes become uniform x/y scales with z kept at 1; the marker starts at the unselected scale
    /// (900 by default).
    /// </summary>
    private Vector3 _selectedScale, _unselectedScale;

    void Awake()
    {
        _selectedScale = new Vector3(_selectedSize,_selectedSize,1.0f);
        _unselectedScale = new Vector3(_unselectedSize,_unselectedSize,1.0f);
        _pointPosition.localScale = _unselectedScale;
    }

        
    /// <summary>
    /// The marker takes the target's localPosition directly, so both are assumed to share a
    /// coordinate space.
    /// </summary>
    public void BarnPointTransition()
    {
        _pointPosition.localPosition = _barnPoint.localPosition;
        // StopAllCoroutines ends an earlier sequence, but its tweens keep running until
        // ReturnToNormal's DOComplete snaps them to their end values.
        StopAllCoroutines();
        StartCoroutine(ReturnToNormal(true));
    }

    public void FarmhouseTransition()
    {
        _pointPosition.localPosition = _farmhousePoint.localPosition;
        StopAllCoroutines();
        StartCoroutine(ReturnToNormal(true));
    }

    public void FarmhouseDoorTransition()
    {
        _pointPosition.localPosition = _farmhouseDoorPoint.localPosition;
        StopAllCoroutines();
        StartCoroutine(ReturnToNormal(false));
    }

    /// <summary>
    /// Timeline: 0.5 s shrink to 50, hold until 1 s, 0.25 s tween to scale 1, then at 1.25 s either
    /// a 2 s grow back to 900 or an instant snap.
    /// </summary>
    IEnumerator ReturnToNormal(bool smooth)
    {
        _pointPosition.DOComplete();
        _pointPosition.DOScale(_selectedScale,0.5f).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(1.0f);
        _pointPosition.DOScale(Vector3.one,0.25f);

        yield return new WaitForSeconds(0.25f);
        _pointPosition.DOComplete();
        if(smooth) {
            _pointPosition.DOScale(_unselectedScale,2.0f).SetEase(Ease.OutCirc);
        } else {
            _pointPosition.localScale = _unselectedScale;
        }
        
    }
}
