// Builders of the 360° video feature's scenes (008_SampleAppLib) as its bundle "ralvevik" holds them:
// "ralvevikmenu", "transitionscene", "videoplayback", "unloadscene", and the prefabs the menu spawns once.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZallaNo;

namespace Player.Scenes
{
    /// <summary>
    /// Nothing is built when Register runs; each scene or prefab is created only when Engine calls
    /// the builder stored under its key.
    /// </summary>
    public static class Ralvevik
    {
        /// <summary>
        /// Each call assigns the same seven keys again, so a later call replaces these entries
        /// rather than adding new ones.
        /// </summary>
        public static void Register()
        {
            Engine.SceneBuilders["ralvevikmenu"] = Menu;
            Engine.SceneBuilders["transitionscene"] = Transition;
            Engine.SceneBuilders["videoplayback"] = Playback;
            // The unload scene is a single root object whose only behaviour is UnloadTransition.
            Engine.SceneBuilders["unloadscene"] = () => new GameObject("UnloadTransition").AddComponent<UnloadTransition>();
            // Head is made through Obj, so it gets a RectTransform and sits under the VRSettings
            // root with its local values kept; its GameObject is what headObj receives.
            Engine.PrefabBuilders["prefabs/VRSettings.prefab"] = () =>
            {
                GameObject go = new GameObject("VRSettings");
                go.AddComponent<Cardboard>();
                go.AddComponent<VRSettings>().headObj = Obj("Head", go.transform);
                return go;
            };
            Engine.PrefabBuilders["prefabs/LocalizationManager.prefab"] = () =>
            {
                GameObject go = new GameObject("LocalizationManager");
                // The csv is read from the "ralvevik" bundle each time this prefab is built, not
                // at registration, so CyteraLoader must already have that bundle by then.
                go.AddComponent<LocalizationManager>().csv = CyteraLoader.GetBundle("ralvevik").LoadAsset<TextAsset>("localization.txt");
                return go;
            };
        }

        /// <summary>
        /// Every object made here gets a RectTransform, which replaces its plain Transform. It is
        /// parented with worldPositionStays false, so its local values are kept. Its active flag is
        /// set last, so callers passing false (the popup panel, the debug menu, the card template)
        /// get a hidden object from the start.
        /// </summary>
        static GameObject Obj(string name, Transform parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            // A null parent leaves the object at the scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A label whose text is its localisation key.</summary>
        static Text Label(string name, Transform parent, string key)
        {
            Text text = Obj(name, parent).AddComponent<Text>();
            // The key is stored before LocalizedLabel is added, so the text already holds the key
            // when that component is attached.
            text.text = key;
            text.gameObject.AddComponent<LocalizedLabel>();
            return text;
        }

        /// <summary>
        /// The button's own Image is its target graphic. A null key gives an icon-only button with
        /// no Label child. A null onClick adds no listener, which is the case for buttons whose
        /// behaviour comes from a UIButton attached through Act.
        /// </summary>
        static Button Btn(string name, Transform parent, string key, UnityAction onClick = null)
        {
            GameObject go = Obj(name, parent);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            if (key != null) Label("Label", go.transform, key);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static UIButton Act(Button button, UIButton.ButtonAction action, string value = null, GameObject obj = null)
        {
            // The UIButton sits on the same GameObject as the Button. value and obj stay null
            // unless given, and the component is returned so callers can set more, such as
            // BigButton.
            UIButton b = button.gameObject.AddComponent<UIButton>();
            b.action = action;
            b.Value = value;
            b.ObjValue = obj;
            return b;
        }

        /// <summary>
        /// Every page here is a plain UIPage. A null title means no Title child is created, as for
        /// CollectiblePage.
        /// </summary>
        static T Page<T>(string name, Transform parent, string title, bool canGoBack, bool backToApp = false, bool header = true) where T : UIPage
        {
            T page = Obj(name, parent).AddComponent<T>();
            page.CanGoBack = canGoBack;
            page.BackGoesToSWApp = backToApp;
            page.ShowHeader = header;
            if (title != null) Label("Title", page.transform, title);
            return page;
        }

        static void Menu()
        {
            // The loader object is created before the bundle is fetched.
            new GameObject("RalvevikLoader").AddComponent<RalvevikLoader>();
            AssetBundle bundle = CyteraLoader.GetBundle("ralvevik");
            LoadPrefabsOnStartup prefabs = new GameObject("PrefabLoader").AddComponent<LoadPrefabsOnStartup>();
            // These two paths are the same keys Register gives prefab builders for.
            prefabs.Prefabs = new List<GameObject> { bundle.LoadAsset<GameObject>("prefabs/VRSettings.prefab"), bundle.LoadAsset<GameObject>("prefabs/LocalizationManager.prefab") };
            // LatePrefabs is set to an empty list rather than left unassigned.
            prefabs.LatePrefabs = new List<GameObject>();
            GameObject camera = new GameObject("Main Camera");
            // The tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            GameObject canvas = new GameObject("UINav");
            canvas.AddComponent<Canvas>();
            UINav nav = canvas.AddComponent<UINav>();
            nav.Source = canvas.AddComponent<AudioSource>();
            Transform ui = canvas.transform;
            // Header holds both header buttons. BackButton calls nav.GoBack; OtherButton gets no
            // listener here.
            nav.Header = Obj("Header", ui);
            nav.BackButton = Btn("BackButton", nav.Header.transform, null, nav.GoBack);
            nav.OtherButton = Btn("OtherButton", nav.Header.transform, null);

            // The flags are canGoBack, backToApp and header. Start and Choose cannot go back, send
            // back to the app, and hide the header. Safety can go back and hides the header.
            // Videos sends back to the app and shows the header. The remaining pages go back and
            // show the header.
            UIPage start = Page<UIPage>("StartPage", ui, "start_title", false, true, false);
            UIPage choose = Page<UIPage>("ChoosePage", ui, "choose_title", false, true, false);
            UIPage safety = Page<UIPage>("SafetyPage", ui, "safety_title", true, false, false);
            UIPage videos = Page<UIPage>("VideosPage", ui, "videos_title", false, true);
            UIPage collectibles = Page<UIPage>("CollectiblesPage", ui, "collectibles_title", true);
            // With a null title, CollectiblePage gets no Title label.
            UIPage collectible = Page<UIPage>("CollectiblePage", ui, null, true);
            UIPage settings = Page<UIPage>("SettingsPage", ui, "settings_title", true);
            nav.GuidePageCardboard = Page<UIPage>("GuideCardboardPage", ui, "guide_cardboard", true);
            nav.GuidePageMagicWindow = Page<UIPage>("GuideMagicWindowPage", ui, "guide_magic_window", true);
            // The menu opens on Start. A first run goes on to Choose; both already-set-up cases go
            // to Videos.
            nav.CurrentPage = start;
            nav.DefaultPageFirstRun = choose;
            nav.DefaultPageAlreadySetup = videos;
            nav.DefaultPageAlreadySetupAndPassedSafety = videos;

            Btn("ContinueButton", start.transform, "continue", nav.GotoPostUpdatePage);
            // For each of the two modes this builds a big button on Choose and a toggle on
            // Settings. The label key is "cardboard" or "magic_window", and the UIButton value is
            // the mode name itself, e.g. "MagicWindow".
            foreach (string mode in new[] { "Cardboard", "MagicWindow" })
            {
                // One click here runs two handlers: the UIButton's SetVRMode with the mode, and
                // the listener that opens Safety.
                Act(Btn(mode + "Button", choose.transform, mode == "Cardboard" ? "cardboard" : "magic_window", () => nav.GotoPage(safety.gameObject)),
                    UIButton.ButtonAction.SetVRMode, mode).BigButton = true;
                Button toggle = Btn(mode + "Toggle", settings.transform, mode == "Cardboard" ? "cardboard" : "magic_window");
                Act(toggle, UIButton.ButtonAction.SetVRMode, mode);
                // SettingToggle carries the same mode string as the toggle's UIButton.
                toggle.gameObject.AddComponent<SettingToggle>().Value = mode;
            }
            // The OK button both opens Videos and carries the FirstRunComplete action.
            Act(Btn("SafetyOkButton", safety.transform, "ok", () => nav.GotoPage(videos.gameObject)), UIButton.ButtonAction.FirstRunComplete);

            VideoPanel panel = Obj("VideoPanel", videos.transform).AddComponent<VideoPanel>();
            Button videoButton = Btn("VideoButton", panel.transform, null);
            // The template VideoButton lives under the panel itself, with Title and State text
            // children the panel's copies can fill.
            panel.Prefab = videoButton.gameObject.AddComponent<VideoButton>();
            panel.Prefab.Title = Obj("Title", videoButton.transform).AddComponent<Text>();
            panel.Prefab.StateLabel = Obj("State", videoButton.transform).AddComponent<Text>();
            Btn("SettingsButton", videos.transform, "settings_title", () => nav.GotoPage(settings.gameObject));
            Btn("GuideButton", videos.transform, "guide_title", nav.GotoGuidePage);
            Popup popup = Obj("Popup", ui).AddComponent<Popup>();
            // The popup panel starts inactive. InfoButton's EnableGameObject action, given this
            // panel as its object value, is what turns it on.
            popup.Panel = Obj("PopupPanel", popup.transform, false);
            Label("Text", popup.Panel.transform, "info");
            // Cancel calls popup.ResultCancel directly.
            Btn("PopupCancel", popup.Panel.transform, "cancel", popup.ResultCancel);
            Button info = Btn("InfoButton", videos.transform, "info");
            Act(info, UIButton.ButtonAction.EnableGameObject, null, popup.Panel);
            // The header button is age gated, opens Collectibles on click, and is handed to the
            // Videos page as its head button.
            UIHeaderButton head = Obj("CollectiblesHeader", videos.transform).AddComponent<UIHeaderButton>();
            head.Image = new Sprite();
            head.AgeGated = true;
            head.Action = new Button.ButtonClickedEvent();
            head.Action.AddListener(() => nav.GotoPage(collectibles.gameObject));
            videos.HeadButton = head;
            // Only the info button is listed to be disabled by the age gate.
            new GameObject("AgeGateManager").AddComponent<AgeGateManager>().DisableOnGate = new List<GameObject> { info.gameObject };

            GameObject grid = Obj("Grid", collectibles.transform);
            // GridLayoutFixer is given the GridLayoutGroup on the same Grid object.
            grid.AddComponent<GridLayoutFixer>().group = grid.AddComponent<GridLayoutGroup>();
            CollectiblePanel details = collectible.gameObject.AddComponent<CollectiblePanel>();
            details.Name = Obj("Name", collectible.transform).AddComponent<Text>();
            details.ButtonGrid = grid.transform;
            Button collectibleButton = Btn("CollectibleButton", grid.transform, null);
            // The collectible button is a template kept inactive inside the grid, so it never
            // shows as an entry itself. Its GotoCollectirbleButton points back to the details
            // panel.
            collectibleButton.gameObject.SetActive(false);
            details.ButtonPrefab = collectibleButton.gameObject.AddComponent<GotoCollectirbleButton>();
            details.ButtonPrefab.image = Obj("Image", collectibleButton.transform).AddComponent<RawImage>();
            details.ButtonPrefab.panel = details;
            GameObject carousel = Obj("Carousel", collectible.transform);
            carousel.AddComponent<ScrollRect>();
            carousel.AddComponent<AudioSource>();
            details.Carousel = carousel.AddComponent<ScrollSnap>();
            details.Carousel.ItemContainer = Obj("Cards", carousel.transform).AddComponent<RectTransform>();
            // The card template is created inactive inside the carousel's item container.
            details.CardPrefab = Obj("Card", details.Carousel.ItemContainer, false).AddComponent<CollectibleCard>();
            details.CardPrefab.Image = details.CardPrefab.gameObject.AddComponent<RawImage>();

            // The debug menu starts hidden, and DebugToggle on the canvas holds it. Its buttons
            // have no labels; their behaviour is the UIButton action and value each is given.
            GameObject debug = Obj("DebugMenu", ui, false);
            canvas.AddComponent<DebugToggle>().DbgMenu = debug;
            Act(Btn("DbgReset", debug.transform, null), UIButton.ButtonAction.DbgReset);
            Act(Btn("DbgAgeGated", debug.transform, null), UIButton.ButtonAction.DbgAgeGated, "true");
            Act(Btn("DbgNotAgeGated", debug.transform, null), UIButton.ButtonAction.DbgAgeGated, "false");
            Act(Btn("DbgFrench", debug.transform, null), UIButton.ButtonAction.DbgLanguage, "fr");
            Act(Btn("DbgEnglish", debug.transform, null), UIButton.ButtonAction.DbgLanguage, "en");
            Act(Btn("DbgUnlockAll", debug.transform, null), UIButton.ButtonAction.DbgUnlockAll);
            // The load-JSON button carries DataProvider.DefaultUrl as its value.
            Act(Btn("DbgLoadJson", debug.transform, null), UIButton.ButtonAction.DbgLoadJson, DataProvider.DefaultUrl);
            Act(Btn("DbgLoadMenu", debug.transform, null), UIButton.ButtonAction.DbgLoadMenu);
            Act(Btn("DbgStacktrace", debug.transform, null), UIButton.ButtonAction.DbgStacktrace);
            Obj("DebugText", debug.transform).AddComponent<Text>().gameObject.AddComponent<DebugText>();
            // ShowLog writes into a Text component on its own object.
            ShowLog log = Obj("Log", debug.transform).AddComponent<ShowLog>();
            log.text = log.gameObject.AddComponent<Text>();
        }

        static void Transition()
        {
            GameObject canvas = new GameObject("TransitionCanvas");
            canvas.AddComponent<Canvas>();
            // The manager's Canvas is the object it sits on. Its continue button carries the
            // StartVideo action and is stored as a GameObject.
            TransitionManager manager = canvas.AddComponent<TransitionManager>();
            manager.Canvas = canvas;
            Label("Text", canvas.transform, "guide_cardboard");
            manager.ContinueButton = Act(Btn("ContinueButton", canvas.transform, "continue"), UIButton.ButtonAction.StartVideo).gameObject;
        }

        static void Playback()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // StereoController is added on the main camera.
            camera.AddComponent<StereoController>();

            GameObject video = new GameObject("Video");
            // The handler's target is the MediaPlayerCtrl on the same Video object. The manager
            // then reaches that handler through GetComponent.
            video.AddComponent<MediaPlayerCtrlHandler>().target = video.AddComponent<MediaPlayerCtrl>();
            VideoManager manager = new GameObject("VideoManager").AddComponent<VideoManager>();
            manager.VideoHandlerObj = video.GetComponent<MediaPlayerCtrlHandler>();
            // The fader is a CanvasGroup on a child of the manager.
            manager.fader = Obj("Fader", manager.transform).AddComponent<CanvasGroup>();
            // Each array holds one source, made by Audio.
            manager.AudioSources = new[] { Audio("AudioMain", "main") };
            manager.AudioLoopSources = new[] { Audio("AudioLoop", "loop") };
            new GameObject("AnalyticHeadTracker").AddComponent<AnalyticHeadTracker>();

            GameObject shots = new GameObject("ScreenshotCapture");
            ScreenshotCapture capture = shots.AddComponent<ScreenshotCapture>();
            capture.cam = Obj("ScreenshotCamera", shots.transform).AddComponent<Camera>();
            // The screenshot camera starts disabled.
            capture.cam.enabled = false;
            capture.sound = shots.AddComponent<AudioSource>();
            // The quit message is a CanvasGroup showing the "hold_to_exit" label.
            capture.QuitMessage = Obj("QuitMessage", shots.transform).AddComponent<CanvasGroup>();
            Label("Text", capture.QuitMessage.transform, "hold_to_exit");
            shots.AddComponent<ZensaRia.AskPhotoPermission>();

            // The hologram has three CanvasGroup parts (text, card, buttons) plus a reference back
            // to the VideoManager.
            HologramHandler hologram = new GameObject("Hologram").AddComponent<HologramHandler>();
            hologram.VideoMan = manager;
            hologram.Text = Obj("HoloText", hologram.transform).AddComponent<CanvasGroup>();
            hologram.HologramText = Obj("Message", hologram.Text.transform).AddComponent<Text>();
            hologram.Card = Obj("HoloCard", hologram.transform).AddComponent<CanvasGroup>();
            // ImageFromVideo is given the card's own RawImage as its image.
            hologram.Card.gameObject.AddComponent<ImageFromVideo>().image = hologram.Card.gameObject.AddComponent<RawImage>();
            hologram.Buttons = Obj("HoloButtons", hologram.transform).AddComponent<CanvasGroup>();
            VideoPanelVR next = Obj("VideoPanelVR", hologram.Buttons.transform).AddComponent<VideoPanelVR>();
            hologram.VidSelectButtons = next.transform;
            // The VR panel starts with an empty buttons list; its Prefab is a VideoButtonVR
            // template built under the panel.
            next.buttons = new List<VideoButtonVR>();
            Button template = Btn("VideoButtonVR", next.transform, null);
            next.Prefab = template.gameObject.AddComponent<VideoButtonVR>();
            next.Prefab.Title = Obj("Title", template.transform).AddComponent<Text>();
        }

        /// <summary>
        /// Audio adds RalvevikAudio with the track name and returns whatever AudioSource that
        /// object then has; no AudioSource is added here directly.
        /// </summary>
        static AudioSource Audio(string name, string track)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RalvevikAudio>().Track = track;
            return go.GetComponent<AudioSource>();
        }
    }
}
