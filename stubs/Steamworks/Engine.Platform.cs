// The Steamworks stand-in's part of Engine.Reset: signs out and forgets the achievements.
namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static partial void ResetPlatform()
        {
            Steamworks.SteamClient.Shutdown();
            Steamworks.SteamClient.Achievements.Clear();
        }
    }
}
