// Stand-in for the Steamworks client (Facepunch.Steamworks): sign-in always succeeds as this machine's user, achievements live in memory for the process; nothing reaches Steam.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamClient
    {
        // Unlocked state of each achievement by name, shared by every Achievement value.
        internal static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();

        public static bool IsValid { get; private set; }

        public static string Name { get; private set; }

        // Signs in at once, whatever the app id; calling it again while signed in changes nothing.
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            IsValid = true;
            Name = Environment.UserName;
        }

        // There is no service to hear from, so there are no callbacks to deliver.
        public static void RunCallbacks()
        {
        }

        // Signs out; achievements stay as they are until Engine.Reset.
        public static void Shutdown()
        {
            IsValid = false;
            Name = null;
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        private readonly string name;

        public Achievement(string name)
        {
            this.name = name;
        }

        // Whether this achievement is unlocked.
        public bool State
        {
            get { return name != null && SteamClient.Achievements.TryGetValue(name, out bool unlocked) && unlocked; }
        }

        // Unlocks it; apply (storing the stats) has nothing further to do in memory.
        public bool Trigger(bool apply = true)
        {
            if (name == null)
                return false;
            SteamClient.Achievements[name] = true;
            return true;
        }

        public bool Clear()
        {
            if (name == null)
                return false;
            SteamClient.Achievements[name] = false;
            return true;
        }
    }
}
