// Stand-in for the SteamManager helper script of Steamworks.NET: Steam is always initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
