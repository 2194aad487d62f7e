/*
 * Runs one configured action when its Button is clicked, chosen by the action field and
 * parameterized by Value or ObjValue. The actions cover VR mode selection with analytics, scene
 * loads, completing the first run, showing or hiding an object, and starting a video. There are
 * also debug actions for reset, unlocking, locale, age gate, stack traces and reloading data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 
[RequireComponent(typeof(Button))]
public class UIButton : MonoBehaviour {
    void Start() {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnPress);
    }

    /// <summary>
    /// When this is set, SetVRMode sends the experience-choose event instead of the toggle event.
    /// </summary>
    public bool BigButton = false;

    public enum ButtonAction {
        SetVRMode,
        GotoNextScene,
        FirstRunComplete,
        DbgReset,
        DisableGameObject,
        EnableGameObject,
        ToggleGameObject,
        GotoVideoScene,
        StartVideo,
        DbgAgeGated,
        DbgLanguage,
        DbgUnlockAll,
        DbgLoadJson,
        DbgLoadMenu,
        DbgStacktrace
    }

    public ButtonAction action;
    public string Value;
    public GameObject ObjValue;

    void OnPress() {
        switch(action) {
            case ButtonAction.SetVRMode:
                // Value must be an enum member name such as "Cardboard". The mode is saved before
                // the analytics branch reads it back, and None and GearVR send no event.
                Settings.VRMode = (Settings.VRModeType)Enum.Parse(typeof(Settings.VRModeType), Value);
                switch (Settings.VRMode) {
                    case Settings.VRModeType.None:
                        break;
                    case Settings.VRModeType.Cardboard:
                        if (BigButton)
                            RalvevikAnalyticsManager.sendExperienceChooseEvent(Settings.VRMode);
                        else
                            RalvevikAnalyticsManager.sendToggleExperienceCardboardEvent();
                        break;
                    case Settings.VRModeType.MagicWindow:
                        if (BigButton)
                            RalvevikAnalyticsManager.sendExperienceChooseEvent(Settings.VRMode);
                        else
                            RalvevikAnalyticsManager.sendToggleExperienceMagicWindowEvent();
                        break;
                    case Settings.VRModeType.GearVR:
                        break;
                    default:
                        break;
                }
                break;
            case ButtonAction.GotoNextScene:
                Application.LoadLevel("videoplayback");
                break;
            case ButtonAction.GotoVideoScene:
                Application.LoadLevel("videoplayback");
                break;
            case ButtonAction.FirstRunComplete:
                Settings.HadFirstRun = true;
                break;
            // State is wiped in this order: the UINav singleton is destroyed, first run and
            // current video are cleared, and all PlayerPrefs are deleted. Then None is written for
            // VR mode, the asset cache is cleaned, and the persistent data folder is deleted
            // recursively before quitting and loading "unloadscene".
            case ButtonAction.DbgReset:
                DestroyImmediate(UINav.Instance);
                Settings.HadFirstRun = false;
                Settings.CurrentVideo = null;
                PlayerPrefs.DeleteAll();
                Settings.VRMode = Settings.VRModeType.None;
                Caching.CleanCache();
                System.IO.Directory.Delete(Application.persistentDataPath, true);
                Application.Quit();
                Application.LoadLevel("unloadscene");
                break;
            case ButtonAction.DbgAgeGated:
                // Value must parse as "true" or "false", ignoring case, or bool.Parse throws.
                Settings.AgeGated = bool.Parse(Value);
                break;
            case ButtonAction.DbgUnlockAll:
                foreach (VideoData data in DataProvider.Instance.Videos) {
                    data.UnlockCollectible();
                }
                break;
            case ButtonAction.DbgLanguage:
                Settings.Locale = Value;
                break;
            case ButtonAction.DisableGameObject:
                ObjValue.SetActive(false);
                break;
            case ButtonAction.EnableGameObject:
                ObjValue.SetActive(true);
                break;
            case ButtonAction.ToggleGameObject:
                // The toggle reads activeInHierarchy, so an object hidden only by an inactive
                // parent is set active rather than toggled off.
                ObjValue.SetActive(!ObjValue.activeInHierarchy);
                break;
            case ButtonAction.DbgLoadMenu:
                Application.LoadLevel("ralvevikmenu");
                break;
            case ButtonAction.DbgStacktrace:
                ShowLog.showStackTrace = !ShowLog.showStackTrace;
                break;
            case ButtonAction.DbgLoadJson:
                // Stores the new URL, marks the provider as not loaded and stops its coroutines.
                // Load is then restarted on the provider itself, so it does not depend on this
                // button staying alive.
                Settings.JsonUrl = Value;
                DataProvider.Instance.loaded = false;
                DataProvider.Instance.StopAllCoroutines();
                DataProvider.Instance.StartCoroutine(DataProvider.Instance.Load());
                break;
            case ButtonAction.StartVideo:
                // Uses the first VideoManager found in the scene, and the coroutine runs on this
                // button.
                StartCoroutine(FindObjectOfType<VideoManager>().StartVideo());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    void Update() {
        
    }
}
