/// <summary>
/// Pause menu singleton: its surviving instance starts hidden and opens on the main pause screen
/// each time.
/// </summary>
public class PauseMenu : MenuSingleton<PauseMenu>
{
    public override void Awake ()
    {
        base.Awake ();

        if ( InstanceAlreadyExists () )
        {
            return;
        }

        OnMenuOpened += Event_OnPauseMenuOpened;

        gameObject.SetActive ( false );
    }

    void Event_OnPauseMenuOpened()
    {
        ShowMenuScreen<MainPauseScreen> ();
    }
}
