/*
 * Keeps one persistent component that starts the Steam client on Awake, pumps its callbacks every
 * frame in Update, and shuts it down when the application quits. Achievement calls reach Steam
 * only while SteamClient reports IsValid, so after a failed start they just log the name.
 * ClearAchievements walks a fixed list of achievement names and clears each one that is currently
 * set.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class DorvodorSteamworks : Singleton<DorvodorSteamworks>
{
    public const int STEAMWORKS_APP_ID = 0;

    public static bool Initalized { get; private set; } = false;

    void Awake()
    {
        // Only the first instance is kept across scene loads; DontDestroyOnLoad is skipped when
        // InstanceAlreadyExists returns true.
        if(!InstanceAlreadyExists())
        {
            DontDestroyOnLoad(this.gameObject);
        }

        if (!Initalized)
        {
            try
            {
                // A failed Init is caught and its message logged. SteamClient then stays not
                // valid, and the achievement methods check IsValid before touching it.
                Steamworks.SteamClient.Init((uint)STEAMWORKS_APP_ID);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return;
            }
        }
    }

    void Update()
    {
        Steamworks.SteamClient.RunCallbacks(); // Executed every frame
    }

    /// <summary>
    /// Triggers only achievements not yet set, so calling it again for an unlocked one does nothing
    /// beyond the log line.
    /// </summary>
    public void UnlockAchievement(string name)
    {
        Debug.Log("Unlock achievement: " + name);
        if (Steamworks.SteamClient.IsValid)
        {
            Steamworks.Data.Achievement achievement = new(name);
            if (!achievement.State)
            {
                achievement.Trigger();
            }
        }
    }

    public void ClearAchievements()
    {
        List<string> achievements = new List<string>();
        achievements.Add("DATABASE_ACHIEVEMENT_1_0");
        achievements.Add("PIGGY_ACHIEVEMENT_1_1");
        achievements.Add("TRAIN_ACHIEVEMENT_1_2");
        achievements.Add("WOODBLOCK_1_ACHIEVEMENT_1_3");
        achievements.Add("WOODBLOCK_2_ACHIEVEMENT_1_4");
        achievements.Add("MONKEYS_ACHIEVEMENT_1_5");
        achievements.Add("POPUP_ACHIEVEMENT_1_6");
        achievements.Add("PUPPET_ACHIEVEMENT_1_7");
        achievements.Add("FROG_ACHIEVEMENT_1_8");
        achievements.Add("MICROFICHE_ACHIEVEMENT_1_9");
        achievements.Add("TOY_ENDING_ACHIEVEMENT_1_10");
        achievements.Add("POPUP_ENDING_ACHIEVEMENT_1_11");
        achievements.Add("BAD_ENDING_ACHIEVEMENT_1_12");
        achievements.Add("TRUE_ENDING_ACHIEVEMENT_1_13");
        achievements.Add("DATABASE_SECRET_ACHIEVEMENT_1_14");
        achievements.Add("PATIENCE_SECRET_ACHIEVEMENT_1_15");
        achievements.Add("TRAIN_SECRET_ACHIEVEMENT_1_16");
        achievements.Add("WOODBLOCK_SECRET_ACHIEVEMENT_1_17");
        achievements.Add("INTERACT_ACHIEVEMENT_1_18");
        achievements.Add("BOOKS_ACHIEVEMENT_1_19");

        // Each name goes through ClearAchievement, so the IsValid and state checks apply per
        // achievement.
        foreach(string a in achievements)
        {
            ClearAchievement(a);
        }
    }
    
    /// <summary>
    /// Mirrors UnlockAchievement: it clears an achievement only when it is currently set.
    /// </summary>
    public void ClearAchievement(string name)
    {
        Debug.Log("Clear achievement: " + name);
        if (Steamworks.SteamClient.IsValid)
        {
            Steamworks.Data.Achievement achievement = new(name);
            if (achievement.State)
            {
                achievement.Clear();
            }
        }
    }

    public string GetSteamUserName()
    {
        return SteamClient.Name;
    }

    void OnApplicationQuit()
    {
        // Shuts down the client that Awake started.
        Steamworks.SteamClient.Shutdown();
    }

}
