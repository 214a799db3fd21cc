using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class WorldPlayerJobs : WorldTest
{
    // Job 1: Rewired movement axes move the character controller; sprint, slow movement, crouch.
    [Fact]
    public void WalkSprintSlowCrouchAndFallWhileMovementIsOff()
    {
        Scene();
        Player.ToggleMovement(true);
        Hold(KeyCode.W, 1f);
        Assert.Equal(15f, Player.transform.position.z, 1);

        Engine.PressKey(KeyCode.LeftShift);
        Hold(KeyCode.W, 1f);
        Assert.Equal(15f + 26.25f, Player.transform.position.z, 1);
        Player.ToggleSlowMovement(true);
        Hold(KeyCode.D, 1f);
        Engine.ReleaseKey(KeyCode.LeftShift);
        Assert.Equal(5f, Player.transform.position.x, 1);

        Hold(KeyCode.LeftControl, 0.5f);
        Assert.Equal(-0.2f, Eye.transform.localPosition.y, 3);
        Engine.Run(0.5f);
        Assert.Equal(0.6f, Eye.transform.localPosition.y, 3);
        Player.CameraCrouchTransform = null;
        Hold(KeyCode.LeftControl, 0.5f);
        Assert.Equal(0.6f, Eye.transform.localPosition.y, 3);
        Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Exception);

        // Movement off: keys do nothing, but SimpleMove still lets the player fall to the floor.
        Player.ToggleMovement(false);
        Player.transform.position = new Vector3(0f, 4f, 0f);
        Hold(KeyCode.W, 1.5f);
        Assert.Equal(0f, Player.transform.position.z);
        Assert.InRange(Player.transform.position.y, 0f, 0.2f);
    }

    // Job 2 and B1: mouse look scaled by sensitivity / dampner, pitch clamp, invert, camera toggle, ending look.
    [Fact]
    public void LookTurnsBodyAndPitchesCameraWithinLimits()
    {
        Scene();
        CursorManager.mouseSensitivity = 0.5f;
        Player.ToggleMovement(true);
        Engine.MoveMouse(100f, 40f);
        Engine.Frame();
        Assert.Equal(5f, Player.transform.eulerAngles.y, 2);
        Assert.Equal(-2f, Player.xRotation, 3);

        Player.InvertLook = true;
        Engine.MoveMouse(0f, 4000f);
        Engine.Frame();
        Assert.Equal(90f, Player.xRotation);
        Player.InvertLook = false;

        // Looking 10 degrees up, the camera is handed back (as at the end of a cutscene) without a snap.
        Engine.MoveMouse(0f, 2000f);
        Engine.Frame();
        Player.ToggleCamera(false);
        Engine.MoveMouse(300f, 300f);
        Engine.Frame();
        Assert.Equal(5f, Player.transform.eulerAngles.y, 2);
        Player.ToggleCamera(true);
        Engine.Frame();
        Assert.Equal(350f, Eye.transform.eulerAngles.x, 2);

        // The ending's look stays within EndCamClamp of where it started.
        Player.ToggleMovement(false);
        Player.endingLookEnabled = true;
        Engine.MoveMouse(-2000f, -2000f);
        Engine.Frame();
        Assert.Equal(35f, Eye.transform.localEulerAngles.x, 2);
        Assert.Equal(315f, Eye.transform.localEulerAngles.y, 2);
    }

    // Job 3: hover enter/exit, press and release through Rewired action 4, the 0.1 s lockout, reach, CanClick.
    [Fact]
    public void ClickingAWorldObjectSendsDownAndUpOnce()
    {
        Scene();
        var box = Clickable("Box", new Vector3(0f, 0.6f, 3f));
        int downs = 0, ups = 0;
        box.OnClickDownEvent += _ => downs++;
        box.OnClickUpEvent += _ => ups++;
        ClickableObject seen = null;
        Player.onMouse1Up = c => seen = c;
        Engine.Frame();
        Assert.True(CursorIsClick());

        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Assert.Equal((1, 1), (downs, ups));
        Assert.Same(box, seen);

        // Out of reach straight ahead, but within the longer reach looking down.
        box.transform.position = new Vector3(0f, 0.6f, 5.5f);
        Engine.Run(0.2f);
        Assert.False(CursorIsClick());
        Floor.size = new Vector3(2f, 1f, 2f);
        box.transform.position = new Vector3(0f, 0.6f - 2.75f, 4.76f);
        box.transform.localScale = Vector3.one * 0.3f;
        Player.ToggleMovement(true);
        Engine.MoveMouse(0f, -600f);
        Engine.Frame();
        Centre();
        Engine.Frame();
        Assert.True(CursorIsClick());
        Click();
        Assert.Equal((2, 2), (downs, ups));

        // A clickable that can't be clicked counts as nothing under the cursor.
        box.CanClick = false;
        Engine.Frame();
        Assert.False(CursorIsClick());
        Click();
        Assert.Equal((2, 2), (downs, ups));
    }

    // Job 4: a click on a holdable puts it in the hand.
    [Fact]
    public void ClickingAHoldablePutsItInTheHand()
    {
        Scene();
        var cup = Holdable<HoldableObject>("Cup", new Vector3(0f, 0.6f, 2f), h => h.HoldPosition = new Vector3(0f, 0f, 0.1f));
        var handle = Child<Transform>(cup.transform, "Handle");
        int shots = 0;
        cup.onPickUpOneShot = () => shots++;
        HoldableObject changed = null;
        Player.OnHeldItemChanged += h => changed = h;
        Engine.Frame();
        Click();
        Assert.Same(cup, Player.HeldObject);
        Assert.Same(cup, changed);
        Assert.True(cup.HeldObjRigidbody.isKinematic);
        Assert.False(cup.GetComponent<BoxCollider>().enabled);
        Assert.Equal(LayerMask.NameToLayer("HeldObjectInHand"), handle.gameObject.layer);
        Assert.Same(Player.HeldObjectHoldTransform, cup.transform.parent);
        Assert.Equal(new Vector3(0f, 0f, 0.1f), cup.transform.localPosition);
        Assert.Equal(1, Played("Hold"));
        Assert.Equal(1, shots);
        Assert.Null(cup.onPickUpOneShot);

        // Hands full, pick-up turned off, holding turned off, or the camera zooming: the click is refused.
        var book = Holdable<HoldableObject>("Book", new Vector3(1f, 0.6f, 2f));
        book.Event_OnClick(book.gameObject);
        Assert.Same(cup, Player.HeldObject);
        Player.DropHeldObject(false, false);
        book.canPickUp = false;
        book.Event_OnClick(book.gameObject);
        Assert.Null(Player.HeldObject);
        Player.CanHoldObjects = false;
        Assert.False(Player.PutHoldableObjectIntoPlayersHand(book));
        Player.CanHoldObjects = true;
        book.canPickUp = true;
        Rig.ZoomIn(Child<Transform>(null, "Zoom", new Vector3(0f, 0.6f, 1f)));
        book.Event_OnClick(book.gameObject);
        Assert.Null(Player.HeldObject);
        Assert.True(Logged("Cannot pick up item while zooming"));
    }

    // Job 5 and B2: releasing the click over a surface or over nothing drops the held item; holdRelease keeps it once.
    [Fact]
    public void ReleasingOverASurfaceOrNothingDropsTheItem()
    {
        Scene();
        var shelf = Child<Transform>(null, "Shelf");
        var cup = Holdable<HoldableObject>("Cup", new Vector3(0f, 0.6f, 2f), h => { h.transform.SetParent(shelf); h.ThrowPosOffset = Vector3.up * 0.1f; });
        HoldableObject changed = cup;
        Player.OnHeldItemChanged += h => changed = h;
        Player.ToggleMovement(true);
        Engine.Frame();
        Click();
        Assert.Same(cup, Player.HeldObject);

        // Over nothing: dropped at the drop point with physics back on and thrown forward and up.
        Click();
        Assert.Null(Player.HeldObject);
        Assert.Null(changed);
        Assert.Same(shelf, cup.transform.parent);
        Assert.Equal(LayerMask.NameToLayer("HeldObject"), cup.gameObject.layer);
        Assert.False(cup.HeldObjRigidbody.isKinematic);
        Assert.Equal(3f, cup.HeldObjRigidbody.velocity.z, 3);
        Assert.True(cup.GetComponent<BoxCollider>().enabled);
        Assert.Equal(1, Played("Drop"));

        // Over a wall closer than the drop point: dropped one unit back out of the wall, even after a
        // holdRelease pick-up has had its first release.
        Player.PutHoldableObjectIntoPlayersHand(cup);
        cup.holdRelease = true;
        Make<BoxCollider>("Wall", w => w.transform.position = new Vector3(0f, 0.6f, 1.5f));
        Click();
        Assert.Same(cup, Player.HeldObject);
        Assert.False(cup.holdRelease);
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Assert.Null(Player.HeldObject);
        Assert.True(Logged("Wall was in the way of throw position"));
        Near(new Vector3(0f, 0.7f, 0f), cup.transform.position);
    }

    // Job 6: releasing the right button uses the held item.
    [Fact]
    public void RightClickUsesTheHeldItem()
    {
        Scene();
        var cup = Holdable<HoldableObject>("Cup", new Vector3(0f, 0.6f, 2f));
        int uses = 0;
        cup.onUse = () => uses++;
        var used = new System.Collections.Generic.List<HoldableObject>();
        Player.onMouse2Down = h => used.Add(h);
        Engine.PressMouse(1);
        Engine.Frame();
        Engine.ReleaseMouse(1);
        Engine.Frame();
        Player.PutHoldableObjectIntoPlayersHand(cup);
        Engine.Run(0.2f);
        Engine.PressMouse(1);
        Engine.Frame();
        Engine.ReleaseMouse(1);
        Engine.Frame();
        Assert.Equal(1, uses);
        Assert.Equal(new HoldableObject[] { null, cup }, used);
    }

    // Job 7: a click on an interactable zooms the camera in; the Back button zooms it out again.
    [Fact]
    public void ClickingAnInteractableZoomsInAndBackZoomsOut()
    {
        Scene();
        var side = Clickable("Side", new Vector3(1f, 0.6f, 3f));
        var tv = Make<InteractableObject>("TV", i =>
        {
            i.InteractClickable = Clickable("Screen", new Vector3(0f, 0.6f, 3f));
            i.AdditionalInteractClickables = new[] { side };
            i.CameraZoomTransform = Child<Transform>(i.transform, "Zoom", new Vector3(0f, 0.6f, 2f));
            i.CameraZoomTransform.rotation = Quaternion.Euler(20f, 0f, 0f);
        });
        Make<InteractableObject>("Shelf", i => { i.InteractClickable = Clickable("Books", new Vector3(5f, 0f, 5f)); i.AdditionalInteractClickables = new ClickableObject[1]; });
        Make<ItemManager>();
        Assert.True(Logged("AdditionalInteractClickable is null"));
        var events = new System.Collections.Generic.List<string>();
        tv.onZoomInStart = _ => events.Add("in");
        tv.onZoomInEnd = _ => events.Add("in end");
        tv.onZoomOutStart = _ => events.Add("out");
        tv.onZoomOutEnd = _ => events.Add("out end");
        Player.OnInteractableChanged += i => events.Add(i == null ? "none" : i.name);
        Player.ToggleMovement(true);
        Engine.MoveMouse(0f, 200f);
        Engine.Frame();
        Centre();
        Click();

        // While zooming: the view is taken, a click on the TV is ignored and another zoom's end action waits.
        Assert.True(Rig.CameraIsZooming);
        Assert.Null(Eye.transform.parent);
        Assert.False(Player.movementEnabled || Player.CanHoldObjects || Player.CanDropObjects);
        Assert.False(side.gameObject.activeSelf);
        Assert.Same(tv, Player.CurrentInteractable);
        tv.Event_OnClick(tv.gameObject);
        Assert.False(Logged("Camera already doing a zoom"));
        int queued = 0;
        Assert.Null(Rig.ZoomIn(tv.CameraZoomTransform, () => queued++));
        Engine.Run(2.1f);
        Assert.True(Rig.CameraZoomedIn);
        Near(new Vector3(0f, 0.6f, 2f), Eye.transform.position);
        Assert.Equal(20f, Eye.transform.eulerAngles.x, 2);
        Assert.Equal(1, queued);
        Assert.True(Cursor.visible);
        Assert.True(Rig.BackButton.gameObject.activeSelf);

        Engine.ClickUI(Rig.BackButton.gameObject);
        Engine.Run(2.1f);
        Assert.False(Rig.CameraZoomedIn);
        Assert.Same(Player.transform, Eye.transform.parent);
        Near(new Vector3(0f, 0.6f, 0f), Eye.transform.localPosition);
        Assert.Equal(-10f, Player.xRotation, 2);
        Assert.True(Player.movementEnabled && Player.CanHoldObjects && Player.CanDropObjects);
        Assert.True(side.gameObject.activeSelf && tv.InteractClickable.gameObject.activeSelf);
        Assert.False(Cursor.visible || Rig.BackButton.gameObject.activeSelf);
        Assert.Equal(new[] { "TV", "in", "in end", "none", "out", "out end" }, events);

        // Disabled while zoomed in (as a solved puzzle does), it stays unclickable after the zoom out.
        Click();
        Engine.Run(2.1f);
        tv.DisableClickable(true);
        Engine.ClickUI(Rig.BackButton.gameObject);
        Engine.Run(2.1f);
        Assert.False(Rig.CameraZoomedIn || tv.InteractClickable.gameObject.activeSelf || side.gameObject.activeSelf);
    }
}
