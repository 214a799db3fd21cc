/*
 * Backs the graphics options menu. Awake loads quality, VSync, fullscreen, target frame rate and
 * resolution from PlayerPrefs into menu toggles, and a toggle change only records a pending value.
 * Button_ApplyGraphicsSettings writes pending values to PlayerPrefs and pushes them to the engine,
 * while HideScreen reloads the saved values and drops anything not applied. Pending fields use -1
 * for no change, except fullscreen, which is compared with the live mode. The resolution list
 * lives in a static cache that GetCurrentResolution also reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A width and height pair with its display label. Struct value equality lets Distinct merge
/// resolutions that differ only in refresh rate.
/// </summary>
public struct ResolutionOption
{
    public int Width;
    public int Height;
    public string Name;

    public ResolutionOption(int width, int height)
    {
        Width = width;
        Height = height;
        Name = width + " x " + height;
    }
}

public class GraphicsScreen : MenuScreen, ILocalizationTermFinder
{
    /// <summary>
    /// Its six names serve as the quality toggle labels and localization terms, and a name's
    /// position is the index passed to QualitySettings.
    /// </summary>
    public enum QualityLevel
    {
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh,
        Ultra
    }

    private int setQualatyLevel = -1;
    private bool setFullscreen = true;
    private int setVsync = -1;
    private int setTargetFPS = -1;
    private int setResoluitionIndex = -1;

    /// <summary>
    /// Pending and saved frame rate values are indexes into this array, so index 1 means 60 fps.
    /// </summary>
    private int[] targetFPS = new int[]{30, 60, 144};
    

    public MenuToggle QualatyLevel;
    public MenuToggle VSync;
    public MenuToggle Fullscreen;
    public MenuToggle TargetFPS;
    public MenuToggle Resolution;



    public static List<ResolutionOption> cachedResolutions;

    public void AddLocalizationTerms()
    {
        string tableName = "UI";

        // Registers the quality names and the frame rate labels in the UI table, each using its
        // own text as the key.
        string[] qualityNames = System.Enum.GetNames(typeof(QualityLevel));
        for (int i = 0; i < qualityNames.Length; i++)
        {
            DorvodorLocalization.AddLocalizationTerm(qualityNames[i], tableName, qualityNames[i], false);
        }

        for (int i = 0; i < targetFPS.Length; i++)
        {
            DorvodorLocalization.AddLocalizationTerm(targetFPS[i].ToString(), tableName, targetFPS[i].ToString(), false);
        }

    }

    public override void Awake()
    {
        base.Awake();

        int level = PlayerPrefs.GetInt("QualityLevel", QualitySettings.GetQualityLevel());
        string[] qualityNames = System.Enum.GetNames(typeof(QualityLevel));

        // A stored index outside the six names falls back to the engine's current quality level.
        if(level < 0 || qualityNames == null || level >= qualityNames.Length)
        {
            Debug.LogError("Saved qualaty level is out of range, Setting to default value...");
            level = QualitySettings.GetQualityLevel();
        }

        QualatyLevel.InitalizeToggle(level, qualityNames);
        QualatyLevel.OnValueChanged += ChangedQualatyLevel;
        Debug.Log("Initalized Qualaty Level");

        int vSync = PlayerPrefs.GetInt("VSync", 1);
        // VSync is limited to 0 or 1 before it reaches the toggle.
        if(vSync < 0 || vSync > 1)
        {
            Debug.LogError("Saved vSync value is out of range, Setting to default value...");
            vSync = 1;
        }

        VSync.InitalizeToggle(vSync);
        VSync.OnValueChanged += ChangedVSync;
        Debug.Log("Initalized VSync");

        // Writing the default here means later reads find a stored key even on first launch.
        if(!PlayerPrefs.HasKey("Fullscreen"))
        {
            PlayerPrefs.SetInt("Fullscreen", 1);
        }
        int fullscreen = PlayerPrefs.GetInt("Fullscreen", 1);
        if(fullscreen < 0 || fullscreen > 1)
        {
            Debug.LogError("Saved fullscreen value is out of range, Setting to default value...");
            fullscreen = 1;
        }

        Fullscreen.InitalizeToggle(fullscreen);
        // Seeds the pending fullscreen value from the live mode, so apply sees no change until the
        // toggle moves.
        setFullscreen = Screen.fullScreen;
        Fullscreen.OnValueChanged += ChangedFullscreen;
        Debug.Log("Initalized Fullscreen");

        int targetFPSIndex = PlayerPrefs.GetInt("TargetFPS", 1);
        
        if(targetFPSIndex < 0 || targetFPSIndex >= targetFPS.Length)
        {
            Debug.LogError("Saved target fps value is out of range, Setting to default value...");
            targetFPSIndex = 1;
        }

        TargetFPS.InitalizeToggle(targetFPSIndex, targetFPS);
        TargetFPS.OnValueChanged += ChangedTargetFPS;
        Debug.Log("Initalized TargetFPS");

        // Clearing the static cache forces UpdateCachedResolution to rebuild the list and
        // initialize the toggle.
        cachedResolutions = null;
        UpdateCachedResolution();
        Resolution.OnValueChanged += ChangedResolution;
        Debug.Log("Initalized Resolution");


        Debug.Log("Initalized Graphics Screen");

    }

    private void ChangedQualatyLevel()
    {
        // Toggle handlers only record the choice, and nothing reaches the engine until apply.
        setQualatyLevel = QualatyLevel.GetValueAsInt();
    }
    private void ChangedVSync()
    {
        setVsync = VSync.GetValueAsInt();
    }
    private void ChangedFullscreen()
    {
        setFullscreen = Fullscreen.GetValueAsBool();
    }
    private void ChangedTargetFPS()
    {
        setTargetFPS = TargetFPS.GetValueAsInt();
    }
    private void ChangedResolution()
    {
        setResoluitionIndex = Resolution.GetValueAsInt();
    }

    public void UpdateCachedResolution(bool initalizeToggle = true)
    {
        // Collapses the display's modes to unique width and height pairs, so two 1920 x 1080 modes
        // at 60 and 144 Hz become one entry.
        List<ResolutionOption> options = Screen.resolutions
            .Select(item => new ResolutionOption(item.width, item.height))
            .Distinct()
            .ToList();

        ResolutionOption currentResolution = new ResolutionOption(Screen.currentResolution.width, Screen.currentResolution.height);

        // Find the index 
        int resolutionIndex = 0;
        // Index of the current resolution in the list, or 0 when it is not present.
        for(int i = 0; i < options.Count; i++)
        {
            if(options[i].Width == currentResolution.Width && options[i].Height == currentResolution.Height)
            {
                resolutionIndex = i;
            }
        }

        bool needsToUpdateCachedResolution = false;
        // Check if options are empty
        if(cachedResolutions == null || cachedResolutions.Count == 0)
        {
            needsToUpdateCachedResolution = true;
        }

        // Check if resolution count is different
        if(!needsToUpdateCachedResolution && options.Count != cachedResolutions.Count && options.Count != 0)
        {
            needsToUpdateCachedResolution = true;
        }

        // Check if resolution order is different
        if(!needsToUpdateCachedResolution) 
        {
            for (int i = 0; i < options.Count; i++)
            {
                if(options[i].Name != cachedResolutions[i].Name) 
                {
                    needsToUpdateCachedResolution = true;
                    break;
                }
            }
        }

        if(needsToUpdateCachedResolution)
        {
            cachedResolutions = options;
           
            // A missing saved index, or one too large for the list, is replaced by the current
            // resolution's index.
            if (PlayerPrefs.GetInt("Resolution", resolutionIndex) >= cachedResolutions.Count || !PlayerPrefs.HasKey("Resolution"))
            {
                // Set initial 
                PlayerPrefs.SetInt("Resolution", resolutionIndex);
            }

            string[] resolutions = new string[cachedResolutions.Count];
            for (int i = 0; i < cachedResolutions.Count; i++)
            {
                resolutions[i] = cachedResolutions[i].Name;
            }

            if(initalizeToggle)
            {
                // A saved index out of range selects the last entry in the list.
                int resolutionIndexFin = PlayerPrefs.GetInt("Resolution", resolutionIndex);
                if(resolutionIndexFin < 0 || resolutionIndexFin >= resolutions.Length)
                {
                    Debug.LogError("Saved resolution is larger than resolution list, setting to default...");
                    resolutionIndexFin = resolutions.Length-1;
                }
                Resolution.InitalizeToggle(resolutionIndexFin, resolutions);
            }

        }
    }

    public void Button_ApplyGraphicsSettings()
    {
        // Each block below applies only values the user changed since the last reset.
        if (setQualatyLevel != -1)
        {
            PlayerPrefs.SetInt("QualityLevel", setQualatyLevel);
            QualitySettings.SetQualityLevel(setQualatyLevel);
        }
        // This compares the pending choice with the live mode: setFullscreen holds the live mode
        // until the toggle changes, rather than -1.
        if (setFullscreen != Screen.fullScreen)
        {
            int fullscreenValue;
            if (setFullscreen)
            {
                fullscreenValue = 1;
            }
            else 
            {
                fullscreenValue = 0;
            }

            PlayerPrefs.SetInt("Fullscreen", fullscreenValue);
            // Rebuilds the cached list, and if the available modes changed, re-initializes the
            // resolution toggle from the saved index.
            UpdateCachedResolution();
        }
        if (setResoluitionIndex != -1)
        {
            PlayerPrefs.SetInt("Resolution", setResoluitionIndex);
        }

        // Screen.SetResolution has not been called yet, so the fullscreen comparison still sees
        // the pending change here. The saved index picks the entry from the cache.
        if (setResoluitionIndex != -1 || setFullscreen != Screen.fullScreen)
        {
            int index = PlayerPrefs.GetInt("Resolution");
            ResolutionOption resolution = cachedResolutions[index];
            Screen.SetResolution(resolution.Width, resolution.Height, setFullscreen);
            Singleton<CursorManager>.Instance.SetCursorSensitivity(PlayerPrefs.GetFloat("Mouse Sensitivity"));
        }

        Debug.Log(setTargetFPS);
        if (setTargetFPS != -1)
        {
            PlayerPrefs.SetInt("TargetFPS", setTargetFPS);
            // Maps the stored index to a rate: 0 gives 30, 1 gives 60 and 2 gives 144.
            Application.targetFrameRate = targetFPS[setTargetFPS];
        }
        if(setVsync != -1)
        {
            PlayerPrefs.SetInt("VSync", setVsync);
            QualitySettings.vSyncCount = setVsync;

        }
        PlayerPrefs.Save();

    }

    /// <summary>
    /// Pushes the saved VSync count and frame rate to the engine without touching the toggles. A
    /// saved index above the array falls back to 1, which is 60 fps.
    /// </summary>
    public override void SetSavedValues()
    {
        base.SetSavedValues();
        int vSync = PlayerPrefs.GetInt("VSync", 1);
        if(vSync > 1)
        {
            Debug.LogError("Saved vSync value is out of range, Setting to default value...");
            vSync = 1;
        }
        QualitySettings.vSyncCount = vSync;

        int targetFPSIndex = PlayerPrefs.GetInt("TargetFPS", 1);
        if(targetFPSIndex >= targetFPS.Length)
        {
            Debug.LogError("Saved target fps value is out of range, Setting to default value...");
            targetFPSIndex = 1;
        }
        Application.targetFrameRate = targetFPS[targetFPSIndex];
    }

    /// <summary>
    /// Reads the cached list, so UpdateCachedResolution must have run first.
    /// </summary>
    public static ResolutionOption GetCurrentResolution()
    {
        return cachedResolutions[PlayerPrefs.GetInt("Resolution")];
    }


    /// <summary>
    /// Resets every toggle to the saved values and clears the pending choices, so changes that were
    /// not applied are dropped when the screen closes.
    /// </summary>
    public override void HideScreen()
    {
        int level = PlayerPrefs.GetInt("QualityLevel", QualitySettings.GetQualityLevel());
        string[] qualityNames = System.Enum.GetNames(typeof(QualityLevel));

        if(level < 0 || level >= qualityNames.Length)
        {
            Debug.LogError("Saved qualaty level is out of range, Setting to default value...");
            level = QualitySettings.GetQualityLevel();
        }

        QualatyLevel.InitalizeToggle(level, qualityNames);

        int vSync = PlayerPrefs.GetInt("VSync", 1);
        if(vSync < 0 || vSync > 1)
        {
            Debug.LogError("Saved vSync value is out of range, Setting to default value...");
            vSync = 1;
        }

        VSync.InitalizeToggle(vSync);

        int fullscreen = PlayerPrefs.GetInt("Fullscreen", 1);
        if(fullscreen < 0 || fullscreen > 1)
        {
            Debug.LogError("Saved fullscreen value is out of range, Setting to default value...");
            fullscreen = 1;
        }

        Fullscreen.InitalizeToggle(fullscreen);

        int targetFPSIndex = PlayerPrefs.GetInt("TargetFPS", 1);
        if(targetFPSIndex < 0 || targetFPSIndex >= targetFPS.Length)
        {
            Debug.LogError("Saved target fps value is out of range, Setting to default value...");
            targetFPSIndex = 1;
        }

        TargetFPS.InitalizeToggle(targetFPSIndex, targetFPS);

        // Reuses the toggle's existing labels, so the resolution list is not rebuilt here.
        Resolution.InitalizeToggle(PlayerPrefs.GetInt("Resolution"), Resolution.valueNames);

        setQualatyLevel = -1;
        setTargetFPS = -1;
        setVsync = -1;
        setResoluitionIndex = -1;
        setFullscreen = Screen.fullScreen;

        base.HideScreen();
    }
}
