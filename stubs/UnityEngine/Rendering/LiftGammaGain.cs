// Stand-in for URP's LiftGammaGain override (UnityEngine.Rendering.Universal): only its active flag is used.
namespace UnityEngine.Rendering.Universal
{
    public class LiftGammaGain : VolumeComponent { }
}
