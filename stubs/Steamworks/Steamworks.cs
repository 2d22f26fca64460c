// Stand-in for Steamworks.NET (Steamworks): achievements are recorded and printed; callbacks registered with Callback<T>.Create are raised by StoreStats and the host's overlay hook.
using System.Collections.Generic;

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct UserAchievementStored_t
    {
        public string m_rgchAchievementName;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<DispatchDelegate> handlers = new List<DispatchDelegate>();

        Callback() { }

        public static Callback<T> Create(DispatchDelegate func)
        {
            handlers.Add(func);
            return new Callback<T>();
        }

        // Raises the callback to every registered handler (as Steam does from RunCallbacks).
        internal static void Raise(T param)
        {
            foreach (DispatchDelegate h in handlers.ToArray()) h(param);
        }
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        static readonly List<string> unstored = new List<string>();

        public static bool SetAchievement(string name)
        {
            if (achieved.Add(name))
            {
                unstored.Add(name);
                UnityEngine.Engine.Print("steam: achievement " + name);
            }
            return true;
        }

        // Sends the newly set achievements: each raises UserAchievementStored_t.
        public static bool StoreStats()
        {
            string[] sent = unstored.ToArray();
            unstored.Clear();
            foreach (string name in sent) Callback<UserAchievementStored_t>.Raise(new UserAchievementStored_t { m_rgchAchievementName = name });
            return true;
        }
    }

    public static class SteamFriends
    {
        // Host/test hook: the Steam overlay opens (true) or closes (false).
        public static void HostSetOverlay(bool active)
        {
            Callback<GameOverlayActivated_t>.Raise(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
        }
    }
}
