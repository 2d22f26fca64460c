/*
 * Asset pairing two animation curves for x and y movement over a normalised 0–1 time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable/Curve")]
public class SOCurve : ScriptableObject
{
    [Tooltip("X-Axis Movement alongside time (0-1 time frame)")]
    public AnimationCurve xAxisMov;
    [Tooltip("Y-Axis Movement alongside time (0-1 time frame)")]
    public AnimationCurve yAxisMov;
}
