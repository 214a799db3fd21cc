/*
 * Drives key rebinding on the remap screen through the Move row, whose action id is 1, and reads
 * the player's keyboard map back through Rewired. Keyboard fetches the default keyboard map on
 * every use. Unbind deletes the element map holding a key, and Keys lists the keys bound to one
 * pole of an action.
 */
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MenuRemapJobs : MenuTest
{
    static ControllerMap Keyboard => PlayerInputController.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");

    /// <summary>
    /// First throws if no element map holds the key.
    /// </summary>
    static void Unbind(KeyCode key) => Keyboard.DeleteElementMap(Keyboard.AllMaps.First(m => m.keyCode == key).id);

    static KeyCode[] Keys(int action, Pole pole) => Keyboard.ElementMapsWithAction(action).Where(m => m.axisContribution == pole).Select(m => m.keyCode).ToArray();

    static string Label(UnityEngine.UI.Button button) => button.GetComponent<TextMeshProUGUI>().text;

    void OpenRemap()
    {
        OpenOptions();
        Options.InputButton();
        InputOptions.RemapButton();
        Engine.Frame();
    }

    [Fact]
    public void ClickedBindingListensSwapsTheConflictAndSavesOnceOnLeaving()
    {
        GameScene();
        Unbind(KeyCode.S);
        OpenRemap();
        Assert.Equal(("W", "Not Set"), (Label(MoveRow.PositiveAxisButton), Label(MoveRow.NegativeAxisButton)));

        Engine.ClickUI(MoveRow.PositiveAxisButton.gameObject);
        // Five and a half seconds with no key pressed end the listening and restore the old label
        // and the button.
        Engine.Run(5.5f);
        Assert.Equal("W", Label(MoveRow.PositiveAxisButton));
        Assert.True(MoveRow.PositiveAxisButton.enabled);

        Engine.ClickUI(MoveRow.PositiveAxisButton.gameObject);
        Engine.Run(0.15f);
        Assert.Equal("Listening...", Label(MoveRow.PositiveAxisButton));
        // While listening, the button shows a prompt and is disabled against another click.
        Assert.False(MoveRow.PositiveAxisButton.enabled);
        Tap(KeyCode.D);
        Engine.Run(0.2f);

        Assert.Equal("D", Label(MoveRow.PositiveAxisButton));
        Assert.True(MoveRow.PositiveAxisButton.enabled);
        Assert.Equal(new[] { KeyCode.D }, Keys(1, Pole.Positive));
        // W, Move's old forward key, ends up on action 0's positive pole.
        Assert.Equal(new[] { KeyCode.W }, Keys(0, Pole.Positive));

        Engine.ClickUI(MoveRow.NegativeAxisButton.gameObject);
        Engine.Run(0.15f);
        Tap(KeyCode.A);
        Engine.Run(0.2f);
        Assert.Equal("A", Label(MoveRow.NegativeAxisButton));
        Assert.Equal(new[] { KeyCode.A }, Keys(1, Pole.Negative));
        // The old backward key had been unbound, so action 0's negative pole stays empty.
        Assert.Empty(Keys(0, Pole.Negative));

        Remap.GoToPreviousScreen();
        Assert.Contains("\"element\":\"D\"", PlayerPrefs.GetString("Rewired.Player0.Maps"));
        PlayerPrefs.DeleteAll();
        Menus.PauseGame(false);
        // Leaving the screen wrote the maps. After PlayerPrefs is cleared, unpausing does not
        // write them again.
        Assert.False(PlayerPrefs.HasKey("Rewired.Player0.Maps"));
    }

    [Fact]
    public void ResetInputsLoadsDefaultMapsAndRedrawsLabels()
    {
        GameScene();
        OpenRemap();
        Unbind(KeyCode.W);
        Remap.UpdateButtonVisuals();
        Assert.Equal("Not Set", Label(MoveRow.PositiveAxisButton));

        Engine.ClickUI(Remap.GetComponentInChildren<ResetInputsButton>().gameObject);
        // Resetting reloads the default maps and redraws the labels within the same click.
        Assert.Equal("W", Label(MoveRow.PositiveAxisButton));
        Assert.Equal(new[] { KeyCode.W }, Keys(1, Pole.Positive));
    }
}
