using UnityEngine;

/// <summary>
/// Owns the mouse cursor: whether it is shown and free to move, which cursor is current, and the
/// look sensitivity.
/// </summary>
public class CursorManager : Singleton<CursorManager>
{
    /// <summary>
    /// Multiplier on the look axes. Saved as "Mouse Sensitivity" in 0..1, with 0.5 as default.
    /// </summary>
    public static float mouseSensitivity = 0.5f;

    public Texture2D NormalCursor;
    public Texture2D ClickCursor;

    private bool cursorVisible;

    public void SetCursorVisible(bool visible)
    {
        cursorVisible = visible;
        UpdateVisibility();
    }

    /// <summary>
    /// Trailer mode hides the cursor, but the lock still follows the requested state, so clicking
    /// keeps working.
    /// </summary>
    public void UpdateVisibility()
    {
        bool visible = false;

        if (BuildManager.trailerMode)
            visible = false;
        else
            visible = cursorVisible;

        Cursor.visible = visible;
        Cursor.lockState = cursorVisible ? CursorLockMode.None : CursorLockMode.Locked;
    }

    public void SetNormalCursor()
    {
        Cursor.SetCursor(NormalCursor, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Null gives the default click cursor.
    /// </summary>
    public void SetClickCursor(Texture2D cursor)
    {
        Cursor.SetCursor(cursor != null ? cursor : ClickCursor, Vector2.zero, CursorMode.Auto);
    }

    public void SetCursorSensitivity(float sensitivity)
    {
        mouseSensitivity = sensitivity;
    }
}
