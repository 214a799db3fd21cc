/// <summary>
/// Title-screen menu singleton: its surviving instance starts hidden and opens on the options
/// screen each time.
/// </summary>
public class TitleMenu : MenuSingleton<TitleMenu>
{
    public override void Awake()
    {
        base.Awake();

        if (InstanceAlreadyExists())
        {
            return;
        }

        OnMenuOpened += Event_OnTitleMenuOpened;

        gameObject.SetActive(false);
    }

    void Event_OnTitleMenuOpened()
    {
        ShowMenuScreen<OptionsScreen>();
    }
}
