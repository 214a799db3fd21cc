/*
 * Root pause screen with resume, options and a confirmed quit to title. Its single confirmation
 * term is registered with an English default, and QuitButton falls back to that text when the
 * lookup gives back the key unchanged.
 */
using I2.Loc;
using UnityEngine;

public class MainPauseScreen : MenuScreen, ILocalizationTermFinder
{
    const string QUIT_TITLE_KEY = "Confirm_QuitToTitle";
    const string QUIT_TITLE_TEXT = "Are you sure you want to return to the title? Any progress made since the last tape will be lost.";

    public void AddLocalizationTerms()
    {
        string tableName = "UI";

        DorvodorLocalization.AddLocalizationTerm(QUIT_TITLE_KEY, tableName, QUIT_TITLE_TEXT);
    }

    private void OnDisable()
    {
        // Closes any confirmation window when the screen is disabled, so no prompt is left open
        // after leaving.
        Singleton<ConfirmationWindow>.Instance.CloseConfirmationWindowButton();
    }

    public void OptionsButton()
    {
        MenuSingleton<PauseMenu>.Instance.ShowMenuScreen<OptionsScreen>();
    }

    public void QuitButton()
    {
        string quitText = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", QUIT_TITLE_KEY, true);

        // A result equal to the key is treated as untranslated and replaced with the English text.
        if(quitText == QUIT_TITLE_KEY)
        {
            quitText = QUIT_TITLE_TEXT;
        }

        Singleton<ConfirmationWindow>.Instance.OpenConfirmationWindow(quitText, QuitToTitle);
    }

    void QuitToTitle()
    {
        // Unpausing first restores timeScale to 1 and hides the pause menu before the camera cuts
        // to black, audio stops and the title scene loads.
        Singleton<MenuManager>.Instance.PauseGame(false);
        Singleton<PlayerCamera>.Instance.CutToBlack();
        AudioManager.StopAllAudio();
        Singleton<SceneLoadManager>.Instance.GoToTitle();
    }

    public void ResumeButton()
    {
        Singleton<MenuManager>.Instance.PauseGame(false);
    }
}
