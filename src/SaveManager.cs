/*
 * Persists one SaveData object as JSON in the persistent data folder, and keeps the previous file
 * as save_old.sav. Awake sets the folder and paths. Load then reads the main file, falls back to
 * the backup, and finally falls back to fresh data through LoadBackupData and ClearSaveData.
 * Callers change Data and then call Save, which copies the current file to the backup before
 * overwriting it and can fade an icon in and out meanwhile. SetupSaveForLoop resets the per-run
 * progress fields and leaves other variables as they are.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SaveManager : Singleton<SaveManager>
{
    public bool DebugStartingPuzzleSolved;
    public bool DebugSecretTapesUnlocked;

    public const string demoPath = "/Demo";

    public string DebugStartingPuzzle = "";

    private string saveFolder;
    private string savePath;
    private string backupSavePath;

    public float AutoSaveIconFadeTime = .25f;
    public float AutoSaveMinVisibleTime = 1.5f;

    public Image AutoSaveIcon;

    public SaveData Data { get; private set; }    

    void Awake()
    {
        // A duplicate destroys itself and stops here, so only the surviving instance loads data
        // and is kept across scene loads.
        if (InstanceAlreadyExists(true)) { return; }

        DontDestroyOnLoad(gameObject);

        // Demo builds use a Demo subfolder, so demo and full-game saves never share a file.
        if (BuildManager.isDemo)
        {
            saveFolder = Application.persistentDataPath + demoPath;
        } else
        {
            saveFolder = Application.persistentDataPath;
        }

        savePath = saveFolder + "/save.sav";
        backupSavePath = saveFolder + "/save_old.sav";

        // The paths must be set before Load, which reads both of them.
        Load();




        // Debug overrides run after Load, so they replace the loaded values; they reach disk only
        // at the next Save.
        if (!string.IsNullOrEmpty(DebugStartingPuzzle))
        {
            Debug.LogError("Starting puzzle is set! Remove before building!");
            Data.CurrentPuzzle = DebugStartingPuzzle;
            Data.CurrentPuzzleSolved = DebugStartingPuzzleSolved;
        }

        if(DebugSecretTapesUnlocked)
        {
            Debug.LogError("Secret tape debug enabled! Disable before build!");
            Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.SecretTapesUnlocked, 5);
        }

    }

    [ContextMenu("Clear Save Data")]
    public void ClearSaveDataDebug()
    {
        // The paths are reset to the root folder, so this menu action writes the full-game save
        // even in a demo build, and it shows no icon.
        saveFolder = Application.persistentDataPath;
        savePath = saveFolder + "/save.sav";
        backupSavePath = saveFolder + "/save_old.sav";

        Data = new SaveData();
        Save(false);
    }

    public void ClearSaveData()
    {
        // Only the in-memory data is reset; nothing is written until Save is called, because
        // SetupSaveForLoop defaults to not saving.
        Data = new SaveData();
        SetupSaveForLoop();
    }

    public void SetupSaveForLoop(bool save = false)
    {
        // Clears the current puzzle state and the listed flags; variables not set here keep their
        // values and carry into the next loop.
        Data.CurrentPuzzle = "";
        Data.CurrentPuzzleSolved = false;
        Data.CurrentPuzzleSolvedTapeIndex = 0;
        Data.PreviousPuzzleSolvedTapeIndex = 0;

        Data.ClearSolvedPuzzles();

        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.HasScalpel, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.HasHammer, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.LastPuzzleWasPiggy, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.SolvedActivityBlock, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.DisableWoolyTape, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.ReleaseWoolyTape, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.DisplayCaseBroken, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.LockPiggyBank, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.LockTrainSet, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.TVCentered, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.CompletedFrog, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.TerrariumOpened, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.LockTrainSetForPlaythrough, false);
        Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.BrokenPiggyBank, false);

        if (save) Save();
    }
    public void Save(bool displayIcon = true)
    {
        // The icon coroutine only starts here and runs over later frames, so the file write below
        // finishes before the icon has faded in.
        if (displayIcon) StartCoroutine(AutoSaveIconRoutine());

        if (!Directory.Exists(saveFolder))
        {
            Directory.CreateDirectory(saveFolder);
        }

        // The existing file becomes the backup before it is overwritten, keeping one older copy; a
        // zero-length file is not copied, so it cannot replace a good backup.
        if(File.Exists(savePath))
        {
            if(new FileInfo(savePath).Length == 0)
            {
                Debug.LogError("Save file is empty! Skipping backup...");
            }
            else
            {
                File.Copy(savePath, backupSavePath, true);
            }
        }

        // JSON is pretty-printed only in the editor; builds write the compact form.
        string save = JsonUtility.ToJson(Data, Application.isEditor);
        Debug.Log("Saving Data to\n" + savePath + "\n" + save);

        // StreamWriter replaces the file's contents, and disposing it flushes the text to disk.
        using (StreamWriter outputFile = new StreamWriter(savePath))
        {
            outputFile.Write(save);
        }
    }

    IEnumerator AutoSaveIconRoutine()
    {
        AutoSaveIcon.gameObject.SetActive(true);


        // Both fades use unscaled time, so they still run when Time.timeScale is zero. Color.Lerp
        // clamps its factor, so alpha lands exactly on 1 or 0 and each loop ends; with a 0.25 fade
        // time, alpha is 0.5 after 0.125 seconds.
        Color clearColor = new Color(1f, 1f, 1f, 0f);
        float percentage = 0;
        //Fade in
        while (AutoSaveIcon.color.a < 1)
        {
            yield return null;
            percentage += Time.unscaledDeltaTime;

            AutoSaveIcon.color = Color.Lerp(clearColor, Color.white, percentage / AutoSaveIconFadeTime);
        }

        // The icon stays fully visible for AutoSaveMinVisibleTime real seconds before fading out.
        yield return new WaitForSecondsRealtime(AutoSaveMinVisibleTime);

        percentage = 0;
        //Fade out
        while (AutoSaveIcon.color.a > 0)
        {
            yield return null;
            percentage += Time.unscaledDeltaTime;

            AutoSaveIcon.color = Color.Lerp(Color.white, clearColor, percentage / AutoSaveIconFadeTime);
        }

        AutoSaveIcon.gameObject.SetActive(false);

        yield break;
    }

    void Load()
    {
        //If no save file exists, make a new one
        if(!File.Exists(savePath) && !File.Exists(backupSavePath))
        {
            Data = new SaveData();
            SetupSaveForLoop();
        }
        else 
        {

            // The main file is preferred; the backup is read only when save.sav is missing.
            string path = savePath;

            if(!File.Exists(savePath))
            {
                if (File.Exists(backupSavePath))
                {
                    Debug.LogError("No save.sav file found, Loading backup save");
                    path = backupSavePath;
                }
                else
                {
                    Data = new SaveData();
                    SetupSaveForLoop();
                    return;
                }
            }

            using (StreamReader inputFile = new StreamReader(path))
            {
                string save = inputFile.ReadToEnd();
                Debug.Log($"Loaded save data: \n" + path + "\n" + save);

                // An empty file and a JSON parse exception both pass the failed path to
                // LoadBackupData, which decides whether a backup is still worth trying.
                if(string.IsNullOrEmpty(save))
                {
                    LoadBackupData(path);
                    return;
                }

                try
                {
                    Data = JsonUtility.FromJson<SaveData>(save);
                }
                catch
                {
                    LoadBackupData(path);
                }
            }
        }
    }

    /// <summary>
    /// The backup is tried only when the failed file was the main save. If the backup itself
    /// failed, or no backup exists, Data is replaced with fresh loop-ready data through
    /// ClearSaveData, and that data is not written to disk here.
    /// </summary>
    void LoadBackupData(string path)
    {
        Debug.LogError("Error loading save data! Loading old save...");

        //If loading save but there's a backup existing
        if(path == savePath && File.Exists(backupSavePath))
        {
            using (StreamReader inputFile = new StreamReader(backupSavePath))
            {
                string save = inputFile.ReadToEnd();

                if (string.IsNullOrEmpty(save))
                {
                    Debug.LogError("Error loading backup data. Creating new save data...");
                    ClearSaveData();
                    return;
                }

                try
                {
                    Data = JsonUtility.FromJson<SaveData>(save);
                } catch
                {
                    Debug.LogError("Backup save data was invalid! Creating new save... Save String: " + save);
                    ClearSaveData();
                }
            }
        }
        else
        {
            Debug.LogError("Error loading save data, but no backup exists. Creating new save data...");

            ClearSaveData();
        }

    }
}
