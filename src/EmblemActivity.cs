/*
 * Base for emblem puzzles: Setup initialises it, SetClickable toggles only the interact collider
 * here, and subclasses raise onCheckSolution with the activity, a solution and whether it is met.
 */
using System;

public class EmblemActivity : InteractableObject
{
    public Action<EmblemActivity, EmblemActivitySolution, bool> onCheckSolution;

    public override bool Initialize()
    {
        if (!base.Initialize())
        {
            return false;
        }

        return true;
    }

    public virtual void Setup()
    {
        Initialize();
    }

    public virtual void SetClickable(bool enablePieces, bool enableInteractCollider)
    {
        InteractClickable.SetClickable(enableInteractCollider);
    }
}
