/*
 * Wall that can be smashed only after its cover poster is torn down and while a hammer is held.
 * Initialization wires a click to the smash and the poster's tear-down to a clickability refresh.
 * A smash hides the clickable object and plays the sound.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

public class BreakableWall : Resettable {
    public ClickableObject clickableObject;
    public WallPoster coverPoster;
    public EventReference smashWallSfx;

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }
        clickableObject.OnClickUpEvent += BreakWall;
        coverPoster.OnTearDownEvent += UpdateClickable;
        return true;
    }

    public override void OnHeldItemChanged(HoldableObject item) {
        UpdateClickable(item);
    }

    private void UpdateClickable() {
        UpdateClickable(PlayerInputController.Instance.HeldObject);
    }

    

    private void UpdateClickable(HoldableObject item) {
        if (item != null && item is Hammer && coverPoster.tornDown) {
            clickableObject.SetClickable(true);
        }
        else {
            clickableObject.SetClickable(false);
        }
    }

    private void BreakWall(GameObject go) {
        // The poster is checked again at click time, so a click on a covered wall does nothing.
        if (!coverPoster.tornDown)
            return;
        clickableObject.gameObject.SetActive(false);
        AudioManager.PlaySFX(smashWallSfx, null, transform);
    }
}
