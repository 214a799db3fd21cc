/*
 * Stores build settings as a ScriptableObject asset, created from the asset menu entry below. The
 * public fields are what Unity serializes and shows in the inspector; the static properties give
 * runtime code access to them through the shared Instance, reading and writing that one asset's
 * fields. The post-build fields hold output naming and checklist data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BuildManager", menuName = "Dorvodor/BuildManager", order = 1)]
 public class BuildManager : ScriptableObjectSingleton<BuildManager>
{
    #region PublicBuildVariables
    public static string gameVersion { get { return Instance._gameVersion; } set { Instance._gameVersion = value;}}
    /// <summary>
    /// Exposes the list itself, so callers can still add or remove versions although there is no
    /// setter.
    /// </summary>
    public static List<string> compatibleGameVersions { get { return Instance._compatibleGameVersions; } }
    public static bool developmentBuild { get { return Instance._developmentBuild; } set { Instance._developmentBuild = value;}}
    public static bool developmentMode { get { return Instance._developmentMode; } set { Instance._developmentMode = value; } }
    public static bool trailerMode { get { return Instance._trailerMode; } set { Instance._trailerMode = value; } }
    public static bool isReleased { get { return Instance._released; } set { Instance._released = value; } }
    public static bool isDemo { get { return Instance._demo; } set { Instance._demo = value; } }
    /// <summary>
    /// Read-only at runtime; the platform can only be changed through the serialized field.
    /// </summary>
    public static BuildPlatform buildPlatform { get { return Instance._buildPlatform; } }
    #endregion

    #region PrivateBuildVariables
    //The private variables are used for serialization, while the static ones provide information during runtime.
    public string _gameVersion;
    public List<string> _compatibleGameVersions;
    [Tooltip("Allows toggling Development Mode while in game.")]
    public bool _developmentBuild;
    [Tooltip("Allows debug hotkeys. If Development Build is true, this can be toggled in game with F1.")]
    public bool _developmentMode;
    [Tooltip("Only enable this if the game build will be (or has been) publicly released on platforms.")]
    public bool _released;
    [Tooltip("Enable for demo functionality.")]
    public bool _demo;
    public bool _trailerMode;
    public BuildPlatform _buildPlatform;
    #endregion

    #region PostBuildVariables

    /// <summary>
    /// Hidden from the default inspector but, being public, still serialized with the asset.
    /// </summary>
    [HideInInspector]
    public string buildZipPath;
    /// <summary>
    /// Initial values used when a new asset is created from the menu.
    /// </summary>
    public string buildParentPath = "Builds";
    public string filename = "DorvodorTheAdventurer2";
    public string buildNameTag = "PlayTest";
    [HideInInspector]
    public string buildCheckList;
    [HideInInspector]
    public int buildCheckListHeight;
    [HideInInspector]
    public bool editCheckList;
    #endregion
}
