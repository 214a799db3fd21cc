/*
 * Runs the registered example scenes from the title screen. It checks the version log line, starts
 * a new game, and checks that the save file on disk records it. It then steps frames, recording
 * each scene change, until the Game scene allows movement. Finally it holds W to check that the
 * player walks and that nothing was logged as an error.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start (example/): its scenes, built as registered, run the new-game path from the title.</summary>
public class ExampleTests : EngineTest
{
    [Fact]
    public void NewGameFromTheTitlePlaysTheIntroScenesToAPlayerWhoWalks()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-US"); // a player's machine has a named culture
        try
        {
            Scenes.Register();
            SceneManager.LoadScene("Title");
            Engine.Run(1f);
            Assert.Contains(Engine.Log, l => l.message == "DORVODOR THE ADVENTURER VERSION " + Application.version);

            Program.Do("click StartGameClickable");
            Program.Do("wait 5");
            Program.Do("key Mouse0"); // the letter waits for a click
            Assert.True(SaveManager.Instance.Data.GameStarted);
            // The save lands in this test's temporary DataPath.
            Assert.Contains("\"GameStarted\":true", File.ReadAllText(Path.Combine(DataPath, "save.sav")));

            var scenes = new List<string> { Engine.ActiveScene };
            // Capped at 3600 frames, so a stuck intro fails the scene-list assert instead of
            // looping forever.
            for (int frame = 0; frame < 60 * 60 && !(Engine.ActiveScene == "Game" && PlayerInputController.Instance.movementEnabled); frame++)
            {
                Engine.Frame();
                if (scenes[^1] != Engine.ActiveScene) scenes.Add(Engine.ActiveScene);
            }
            Assert.Equal(new[] { "Title", "Attic_Intro", "Cutscene", "Game" }, scenes);
            Assert.Contains(Engine.Log, l => l.message == "Play cutscene: LibraryIntro");

            Vector3 before = PlayerInputController.Instance.transform.position;
            Program.Do("hold W 1");
            // Holding W for 1 must move the player more than one unit forward along z.
            Assert.True(PlayerInputController.Instance.transform.position.z > before.z + 1f);
            Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Error || l.type == LogType.Exception);
        }
        finally
        {
            // Restores the culture even when an assert throws.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
