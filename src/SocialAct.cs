/*
 * Reports Steam achievements through a static instance, sending each key at most once per session.
 * It freezes game time while the Steam overlay or the application is paused and restores it on
 * return. Steam callbacks are registered on enable only when SteamManager is already initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

public class SocialAct : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake becomes the shared instance; later ones leave it unchanged.
    /// </summary>
    public static SocialAct diff;

    protected Callback<GameOverlayActivated_t>
        m_GameOverlayActivated;

    protected Callback<UserAchievementStored_t>
        m_UserAchievementStored;

    /// <summary>
    /// Keys are added before the Steam call, so a repeat call with the same key returns at once.
    /// </summary>
    private List<string> seenAchieve = new List<string>();

    void Awake()
    {
        if (diff == null)
        {
            diff = this;
        }
    }

    public void ReportAchievement(string key)
    {
        print("Report achievement " + key);
        if (seenAchieve.Contains(key))
            return;

        seenAchieve.Add(key);
        try
        {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Steammanager not initialised");
                return;
            }
            // SetAchievement marks the achievement locally; StoreStats then pushes stats to Steam.
            SteamUserStats.SetAchievement(key);
            StoreStats();

 
        } catch(System.Exception e)
        {
            Debug.Log(e.Message);
        }
        
    }

    private void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }

    public static void StoreStats()
    {
        SteamUserStats.StoreStats();
    }

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);


        }
    }

    /// <summary>
    /// A nonzero m_bActive means the overlay opened, so time scale drops to 0; closing restores it
    /// to 1.
    /// </summary>
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam Overlay has been activated");
            Time.timeScale = 0f;
        }
        else
        {
            Debug.Log("Steam Overlay has been closed");
            Time.timeScale = 1;
        }
    }


    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {

    }

}
