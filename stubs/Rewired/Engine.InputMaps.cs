// The Rewired replacement's part of Engine.Reset: forgets the players, their maps and any listening InputMapper, so they reload from the defaults and PlayerPrefs.
namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static partial void ResetInputMaps()
        {
            Rewired.ReInput.Forget();
        }
    }
}
