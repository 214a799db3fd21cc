using System;
using UnityEngine;

/// <summary>
/// Sits on a clickable collider. PlayerInputController raycasts to it and forwards hover, press and
/// release; listeners get the clicked GameObject.
/// </summary>
public class ClickableObject : MonoBehaviour
{
    public event Action<GameObject> OnClickDownEvent;
    public event Action<GameObject> OnClickUpEvent;

    /// <summary>
    /// PlayerInputController treats a clickable that cannot be clicked as if nothing were hit.
    /// </summary>
    public bool CanClick = true;

    /// <summary>
    /// While set, SetClickable leaves the clickable as it is, so it is set after the SetClickable
    /// call whose state it should hold.
    /// </summary>
    [HideInInspector]
    public bool DisableClick;

    /// <summary>
    /// The colliders on this object. A HoldableObject's main collider is one of them, so
    /// ToggleCollider also switches the holdable's physics collider.
    /// </summary>
    private Collider[] colliders;
    private bool cursorOver;

    private void Awake()
    {
        Initialize();
    }

    public virtual void Initialize()
    {
        colliders = GetComponents<Collider>();
    }

    /// <summary>
    /// With disableClick only CanClick changes. Otherwise a clickable turned off under the cursor
    /// also gives the normal cursor back at once.
    /// </summary>
    public void SetClickable(bool state, bool disableClick = false)
    {
        if (DisableClick)
        {
            return;
        }

        CanClick = state;

        if (!disableClick && !state && cursorOver)
        {
            CursorExit();
        }
    }

    /// <summary>
    /// Clicks the object from code: a press, then a release.
    /// </summary>
    public void onClick()
    {
        MouseDownInput();
        MouseUpInput();
    }

    public void MouseDownInput()
    {
        OnClickDownEvent?.Invoke(gameObject);
    }

    public void MouseUpInput()
    {
        OnClickUpEvent?.Invoke(gameObject);
    }

    public void CursorEnter()
    {
        cursorOver = true;
        Singleton<CursorManager>.Instance.SetClickCursor(null);
    }

    public void CursorExit()
    {
        cursorOver = false;
        Singleton<CursorManager>.Instance.SetNormalCursor();
    }

    /// <summary>
    /// Also works before Awake, for a clickable under an object that has not been active yet
    /// (e.g. a frog organ set that starts hidden).
    /// </summary>
    public void ToggleCollider(bool enabled)
    {
        colliders ??= GetComponents<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = enabled;
        }
    }

    /// <summary>
    /// Replaces the colliders ToggleCollider switches, e.g. after a collider has been swapped.
    /// </summary>
    public void UpdateColliders(Collider[] colliders)
    {
        this.colliders = colliders;
    }
}
