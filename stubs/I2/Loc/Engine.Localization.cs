// Stand-in engine's reset hook for I2 Localization: forgets the loaded table and the current language.
namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static partial void ResetLocalization() { I2.Loc.LocalizationManager.Forget(); }
    }
}
