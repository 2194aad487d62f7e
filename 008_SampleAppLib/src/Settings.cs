/*
 * Holds app-wide settings. VR mode, quality mode and the first-run flag persist in PlayerPrefs,
 * while locale, age gate, JSON URL and current video live only in memory.
 */
using UnityEngine;

public static class Settings {
    private const string _VRMode = "VRMode";
    private const string _AlreadySetup = "Setup";
    private const string _QualityMode = "QualityMode";

    public static VideoData CurrentVideo = null;

    private static string _locale = "en";

    public enum VRModeType {
        None = 0,
        Cardboard = 1,
        MagicWindow = 2,
        GearVR = 3
    }

    public enum QualityModeType {
        NotSet = 0,
        Fail = 1,
        LowQuality = 2,
        HighQuality = 3
    }

    private static bool _ageGated = false;

    private static string _jsonUrl;

    #region PlayerPrefs values

    /// <summary>
    /// Enums are stored as their integer values, so setting MagicWindow stores 2. An unset key
    /// reads as 0, which is NotSet here and None for VRMode.
    /// </summary>
    public static QualityModeType QualityMode {
        get { return (QualityModeType)PlayerPrefs.GetInt(_QualityMode, 0); }
        set { PlayerPrefs.SetInt(_QualityMode, (int)value); }
    }

    public static VRModeType VRMode {
        get { return (VRModeType)PlayerPrefs.GetInt(_VRMode, 0); }
        set { PlayerPrefs.SetInt(_VRMode, (int)value); }
    }

    public static bool HadFirstRun {
        // The flag is stored as 1 or 0, and any other stored value reads as false.
        get { return PlayerPrefs.GetInt(_AlreadySetup, 0) == 1; }
        set { PlayerPrefs.SetInt(_AlreadySetup, value ? 1 : 0); }
    }

    #endregion

    #region Debug

    public static string Locale {
        get { return _locale;}
        // Setting the locale, or the age gate below, immediately asks the matching manager
        // singleton to refresh.
        set {
            _locale = value;
            LocalizationManager.Instance.UpdateLocalization();
        }
    }

    public static bool AgeGated {
        get { return _ageGated; }
        set { 
            _ageGated = value;
            AgeGateManager.Instance.UpdateGate();
        }
    }
    
    public static string JsonUrl {
        get { return _jsonUrl; }
        set { _jsonUrl = value; }
    }
    #endregion
}
