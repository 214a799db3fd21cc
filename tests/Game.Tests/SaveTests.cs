/*
 * These tests check how SaveManager keeps progress on disk. Saving writes save.sav and moves the
 * previous file to save_old.sav. On load, an empty or unreadable primary file falls back to the
 * backup, and fresh data is used if both are unreadable. Other tests cover the per-loop reset of
 * variables, the demo build's folder and the achievements that count distinct books and props.
 * Each test gets its manager from NewSaveManager, and a restart is simulated by resetting the
 * engine and setting the data path again.
 */
using System.IO;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SaveTests : EngineTest
{
    /// <summary>
    /// Every test builds its manager through this helper, so each one has an AutoSaveIcon image
    /// assigned in setup.
    /// </summary>
    SaveManager NewSaveManager() => Make<SaveManager>(setup: s => s.AutoSaveIcon = Make<Image>("AutoSaveIcon"));

    [Fact]
    public void SaveWritesJsonKeepsBackupAndLoadsBack()
    {
        SaveManager save = NewSaveManager();
        Assert.False(save.Data.GameStarted);
        Assert.False(save.Data.GetBool(SaveVariables.HasHammer));

        save.Data.GameStarted = true;
        save.Data.AddWatchedTape("Tape1");
        // This first save is rotated to save_old.sav by the second save, so the backup holds the
        // state from before HasHammer was set.
        save.Save();
        save.Data.SetVariable(SaveVariables.HasHammer, true);
        save.Save();

        Assert.Contains("\"GameStarted\":true", File.ReadAllText(Path.Combine(DataPath, "save.sav")));
        // The backup must not record HasHammer as True, which shows it is the earlier save and not
        // a copy of the latest one.
        Assert.DoesNotContain("HasHammer\",\"value\":\"True", File.ReadAllText(Path.Combine(DataPath, "save_old.sav")));

        // Resetting the engine drops all objects. The data path must be set again so the new
        // manager reads the same files, as a restart would.
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        SaveManager loaded = NewSaveManager();
        Assert.True(loaded.Data.GameStarted);
        Assert.Equal(new[] { "Tape1" }, loaded.Data.WatchedTapes);
        Assert.True(loaded.Data.GetBool(SaveVariables.HasHammer));
    }

    [Fact]
    public void EmptyOrBrokenSaveFallsBackToBackup()
    {
        // An empty primary file counts as unusable, so CurrentPuzzle "Frog" can only have come
        // from the backup.
        File.WriteAllText(Path.Combine(DataPath, "save.sav"), "");
        File.WriteAllText(Path.Combine(DataPath, "save_old.sav"), "{\"CurrentPuzzle\":\"Frog\"}");
        Assert.Equal("Frog", NewSaveManager().Data.CurrentPuzzle);

        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        File.WriteAllText(Path.Combine(DataPath, "save.sav"), "{not json");
        File.WriteAllText(Path.Combine(DataPath, "save_old.sav"), "{also not json");
        SaveData fresh = NewSaveManager().Data;
        // When both files fail to parse, the manager falls back to default data, whose
        // CurrentPuzzle is the empty string, and logs a warning.
        Assert.Equal("", fresh.CurrentPuzzle);
        Assert.Contains(Engine.Log, l => l.message.StartsWith("Backup save data was invalid"));
    }

    [Fact]
    public void SetupSaveForLoopResetsOnlyLoopVariables()
    {
        SaveData data = NewSaveManager().Data;
        data.CurrentPuzzle = "Frog";
        data.AddSolvedPuzzle("Frog");
        data.SetVariable(SaveVariables.HasScalpel, true);
        data.SetVariable("Kept", 3);

        // The loop reset clears the current puzzle, solved puzzles and HasScalpel, but keeps the
        // variable named "Kept".
        SaveManager.Instance.SetupSaveForLoop();

        Assert.Equal("", data.CurrentPuzzle);
        Assert.False(data.PuzzleIsSolved("Frog"));
        Assert.False(data.GetBool(SaveVariables.HasScalpel));
        Assert.Equal(3, data.GetInt("Kept"));
        // A lookup of a missing name returns the given default. The next lines show that
        // GetVariable with a default does not add the name to the variables list.
        Assert.Equal(5, data.GetInt("Missing", 5));
        data.GetVariable("NotAdded", false);
        Assert.DoesNotContain(data.variables, v => v.name == "NotAdded");
    }

    [Fact]
    public void DemoBuildKeepsSavesInItsOwnFolder()
    {
        // With isDemo set, the save goes to a Demo subfolder and no save.sav is written to the
        // root of the data path.
        BuildManager.isDemo = true;
        NewSaveManager().Save(false);
        Assert.True(File.Exists(Path.Combine(DataPath, "Demo", "save.sav")));
        Assert.False(File.Exists(Path.Combine(DataPath, "save.sav")));
    }

    [Fact]
    public void BooksAndPropsCountDistinctNamesTowardsAchievements()
    {
        SaveData data = NewSaveManager().Data;
        Make<DorvodorSteamworks>();
        // Each pass picks up one new name and repeats Book0, so 44 pickups leave 22 distinct
        // books. The books achievement is set after those 22, while 28 distinct props leave the
        // interact achievement unset.
        for (int i = 0; i < 22; i++) { data.PickUpBook("Book" + i); data.PickUpBook("Book0"); }
        Assert.Equal(22, data.booksPickedUp.Count);
        Assert.True(new Steamworks.Data.Achievement("BOOKS_ACHIEVEMENT_1_19").State);
        for (int i = 0; i < 28; i++) data.InteractWithProp("Prop" + i);
        Assert.False(new Steamworks.Data.Achievement("INTERACT_ACHIEVEMENT_1_18").State);
    }
}
