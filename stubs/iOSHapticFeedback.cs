// Stand-in for the iOSHapticFeedback plugin (a device): Trigger only records the last feedback asked for.
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType { None, Trigger }

    public iOSFeedbackType LastFeedback { get; private set; } = iOSFeedbackType.None;

    public void Trigger(iOSFeedbackType type)
    {
        LastFeedback = type;
    }
}
