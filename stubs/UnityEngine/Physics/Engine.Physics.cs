// The stand-in's physics hooks: each fixed step moves the bodies and sends trigger messages; Reset forgets physics, screen and quality state.
namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static partial void StepPhysics() { Physics.Step(Time.fixedDeltaTime); }

        static partial void ResetPhysics()
        {
            Physics.Reset();
            Screen.Reset();
            QualitySettings.Reset();
        }
    }
}
