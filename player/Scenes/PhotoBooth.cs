// Builders of the photo booth's scenes (007_Trigger): "photobooth", its "in-room" quests, and "mobileapp" (the
// older photo booth, a feature of its own), with the character prefabs they instantiate. Each sets only the
// inspector fields that the code reads; the tracking data sets and the quest content come from 007_Trigger/Data/.
// Art and sound are blank placeholders.
using System.IO;
using System.Reflection;
using LitJson;
using Trigger;
using Trigger.InRoom;
using Trigger.Service;
using Trigger.Util;
using Trigger.Utils;
using Trigger.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using static Player.Scenes.Fields;

namespace Player.Scenes
{
    /// <summary>
    /// Builds three scenes. photobooth and mobileapp both start from BuildBooth, with four and six
    /// character views, then copy the Booth's parts into their own app component. in-room shares
    /// only the camera rig and services helpers, and builds its quest UI from in-room_quests.json.
    /// Each scene builder creates its own rig, Services object and canvas.
    /// </summary>
    public static class PhotoBooth
    {
        /// <summary>
        /// Six character prefabs are registered, matching the largest booth, which builds six views
        /// looked up as photobooth/character-1 to character-6.
        /// </summary>
        public static void Register()
        {
            Engine.SceneBuilders["photobooth"] = BuildPhotoBooth;
            Engine.SceneBuilders["in-room"] = BuildInRoom;
            Engine.SceneBuilders["mobileapp"] = BuildMobileApp;
            for (int i = 1; i <= 6; i++)
            {
                // name is declared inside the loop body, so each lambda captures its own string.
                // Capturing the shared loop variable i instead would leave every builder seeing 7
                // once the loop had finished.
                string name = "character-" + i;
                Engine.PrefabBuilders["photobooth/" + name] = () =>
                {
                    GameObject character = new GameObject(name);
                    // The Animator is told to play character-idle as soon as the prefab is built.
                    // A ClipController and a plain marker_flame child follow.
                    character.AddComponent<Animator>().Play("character-idle");
                    character.AddComponent<ClipController>();
                    Go("marker_flame", character.transform);
                    return character;
                };
            }
        }

        // ---- the scenes ----

        static void BuildPhotoBooth()
        {
            // The photo booth uses four character views, so only character prefabs 1 to 4 are
            // built for it.
            Booth booth = BuildBooth(4, Config.BuiltinDataSetName);
            PhotoBoothApp app = new GameObject("PhotoBoothApp").AddComponent<PhotoBoothApp>();
            app.TargetGroup = booth.TargetGroup;
            app.WorldCamera = booth.WorldCamera;
            app.VideoCamera = booth.VideoCamera;
            app.BackgroundPlane = booth.BackgroundPlane;
            app.CharacterViews = booth.CharacterViews;
            app.CaptureTrackbarView = booth.CaptureTrackbar;
            app.ReplayTrackbarView = booth.ReplayTrackbar;
            app.PhotoView = booth.PhotoView;
            // Here the video view is a MediaPlayerCtrl on a canvas child, whereas the mobile app
            // uses a VideoView component.
            app.VideoView = Go("VideoView", booth.Canvas, true).AddComponent<MediaPlayerCtrl>();
            app.FlashButton = booth.FlashButton;
            app.CycleButton = booth.CycleButton;
            // The Rebels button is made only in this scene, directly under the booth canvas.
            app.RebelsButton = Ui<Button>("RebelsButton", booth.Canvas);
            // All four posters are named text assets with empty content. The mobile app gets only
            // the first two.
            app.AppPosterJpg = Blank("poster_app.jpg");
            app.MoviePosterJpg = Blank("poster_movie.jpg");
            app.RogueOnePosterJpg = Blank("poster_rogueone.jpg");
            app.RogueOneBlurayPosterJpg = Blank("poster_rogueone_bluray.jpg");
            // The screens of the app's controller that its flags alone show: the capture and the replay trackbars.
            AnimatorScreens screens = app.gameObject.AddComponent<AnimatorScreens>();
            // The Animator is looked up on the PhotoBoothApp's own object, not added here. Each
            // flag name maps to the trackbar object built by BuildBooth.
            screens.Animator = app.GetComponent<Animator>();
            screens.Flags["IsCapture"] = booth.CaptureTrackbar.gameObject;
            screens.Flags["IsReplay"] = booth.ReplayTrackbar.gameObject;
        }

        static void BuildMobileApp()
        {
            // The mobile app builds six character views from the same BuildBooth, so all six
            // registered character prefabs are used.
            Booth booth = BuildBooth(6, Config.BuiltinDataSetName);
            GameObject go = new GameObject("MobileApp");
            // The touch input module goes on the app's own object.
            go.AddComponent<TouchInputModule>();
            MobileApp app = go.AddComponent<MobileApp>();
            app.TargetGroup = booth.TargetGroup;
            app.WorldCamera = booth.WorldCamera;
            app.VideoCamera = booth.VideoCamera;
            app.BackgroundPlane = booth.BackgroundPlane;
            app.CharacterViews = booth.CharacterViews;
            app.CaptureTrackbarView = booth.CaptureTrackbar;
            app.ReplayTrackbarView = booth.ReplayTrackbar;
            app.PhotoView = booth.PhotoView;
            // The video view here is a VideoView component on a canvas child.
            app.VideoView = Ui<VideoView>("VideoView", booth.Canvas);
            app.FlashButton = booth.FlashButton;
            app.CycleButton = booth.CycleButton;
            // No Rebels button and no Rogue One posters are assigned in this scene.
            app.AppPosterJpg = Blank("poster_app.jpg");
            app.MoviePosterJpg = Blank("poster_movie.jpg");
        }

        static void BuildInRoom()
        {
            // The out parameter returns the rig's camera, which ends up as the app's ARCamera at
            // the end of this method.
            Transform rig = Rig(out Camera camera);
            // The in-room scene tracks its own data set, whose two files Services reads from the
            // Data folder.
            Services(Config.InRoomDataSetName);
            Transform canvas = Go("Canvas", null, true).transform;
            canvas.gameObject.AddComponent<Canvas>();

            // the darkening and the wayfinders that the transitions flicker, found by name
            Transform darken = Go("panel-darken", canvas, true).transform;
            // The footer dimmer keeps the Crossfader's default Show, while the vignette's
            // Crossfader is set to Show = false.
            Ui<Image>("image-footer-dimmer", darken).gameObject.AddComponent<Crossfader>();
            Ui<Image>("image-vignette", darken).gameObject.AddComponent<Crossfader>().Show = false;
            // The big wayfinder group is built before the tray so that the tray can take it at the
            // BigWayfinder step. It hangs from the canvas, not from the tray.
            Transform bigWayfinder = Flickering("group-wayfinder-big", canvas);
            Transform popup = Flickering("panel-pop-up", canvas);
            // This button-exit belongs to the pop-up. Another object named button-exit is made
            // under the quest panel, and the two are separate objects.
            Ui<Button>("button-exit", popup);
            Ui<Button>("button-cancel", popup);

            // the tray: an icon a found waypoint, the small wayfinder, the reticle with each quest's outline
            CollectionTrayView tray = Go("panel-tray", canvas, true).AddComponent<CollectionTrayView>();
            // Six tray icons, all made inactive. Index i is named tray-icon-(i+1), so index 0 is
            // tray-icon-1.
            tray.TrayIcons = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                tray.TrayIcons[i] = Ui<Image>("tray-icon-" + (i + 1), tray.transform).gameObject;
                tray.TrayIcons[i].SetActive(false);
            }
            // The small wayfinder is a flickering group inside the tray, while the big one is the
            // canvas-level group built above. Wayfinder gives both the same set of objective
            // children.
            tray.SmallWayfinder = Wayfinder(Flickering("group-wayfinder", tray.transform));
            tray.BigWayfinder = Wayfinder(bigWayfinder);
            // Only the big wayfinder's code offset is set, to -60.
            tray.BigWayfinder.CodeYOffset = -60f;
            // Each quest that is not the last adds its outline under this group in the quest loop
            // below.
            tray.ReticleGroup = Go("group-reticle", tray.transform, true).transform;

            // the quest panel
            GameObject questPanel = Go("group-quest", canvas, true);
            // The quest panel has its own Animator and CanvasGroup. Its FlickerController drives a
            // single CanvasGroupFlicker on the same object.
            questPanel.AddComponent<Animator>();
            questPanel.AddComponent<CanvasGroup>();
            FlickerController panelFlicker = questPanel.AddComponent<FlickerController>();
            panelFlicker.Flickers = new Flicker[] { questPanel.AddComponent<CanvasGroupFlicker>() };
            QuestView view = questPanel.AddComponent<QuestView>();
            view.MessageHolder = Ui<Text>("message-holder", questPanel.transform);
            view.PortraitHolder = Ui<Image>("portrait", questPanel.transform);
            view.StoryImageHolder = Ui<Image>("story-image", questPanel.transform);
            view.ObjectiveNumberHolder = Ui<Image>("objective-number", questPanel.transform);
            view.ObjectiveText = Ui<Image>("objective-text", questPanel.transform);
            view.ContinueButton = Ui<Button>("button-continue", questPanel.transform);
            view.ExitButton = Ui<Button>("button-exit", questPanel.transform);
            // The panel's wayfinder is a MaterialFlicker group. Its two backgrounds, its framed
            // image and its text all hang beneath it.
            MaterialFlicker questWayfinder = Go("group-wayfinder", questPanel.transform, true).AddComponent<MaterialFlicker>();
            view.WayfinderBackground = Go("wayfinder-background", questWayfinder.transform, true).transform;
            view.WayfinderCodeBackground = Go("wayfinder-code-background", questWayfinder.transform, true).transform;
            // The wayfinder image sits one level deeper, inside a wayfinder-frame child.
            view.WayfinderHolder = Ui<Image>("wayfinder-image", Go("wayfinder-frame", questWayfinder.transform, true).transform);
            view.WayfinderText = Ui<Text>("wayfinder-text", questWayfinder.transform);
            // A separate FlickerMaterialController object drives the wayfinder's MaterialFlicker,
            // apart from the panel's own controller.
            FlickerController materialFlicker = new GameObject("FlickerMaterialController").AddComponent<FlickerController>();
            materialFlicker.Flickers = new Flicker[] { questWayfinder };

            // the message: typed text with its cursor, and the pictures that its '@' marks reveal
            MessageView message = Go("group-message", questPanel.transform, true).AddComponent<MessageView>();
            // Go with ui set to true creates the object with a RectTransform, so
            // GetComponent<RectTransform> finds one here.
            message.MessageContainer = Go("message-container", message.transform, true).GetComponent<RectTransform>();
            message.MessageText = Ui<Text>("message-text", message.MessageContainer);
            message.MessageText.fontSize = 28;
            // The DragHandler sits on the container that holds both the message text and its
            // cursor.
            message.Dragger = message.MessageContainer.gameObject.AddComponent<DragHandler>();
            message.MessageCursor = Ui<Text>("message-cursor", message.MessageContainer);
            MessageContentView content = Go("message-content", message.transform, true).AddComponent<MessageContentView>();
            content.gameObject.AddComponent<Animator>();
            // Six content images, one per quest index. The quest loop reads ContentImages[i], so
            // the quest file must hold at most six quests or the index runs past the array.
            content.ContentImages = new Image[6];
            for (int i = 0; i < 6; i++) content.ContentImages[i] = Ui<Image>("content-image-" + (i + 1), content.transform);
            MaterialPropertyAnimator glow = Ui<Image>("content-glow", content.transform).gameObject.AddComponent<MaterialPropertyAnimator>();
            // The glow Image gets a new material instance from UI/Default, so the animator's
            // _Dissolve changes apply to this image's own material.
            glow.GetComponent<Image>().material = new Material(Shader.Find("UI/Default"));
            glow.PropertyName = "_Dissolve";
            // The same content view is handed to both the message view and the quest view.
            message.ContentView = content;
            view.MessageDisplay = message;
            view.ContentView = content;

            // the voice-over and its waveform
            AudioWaveformView waveform = Go("voice-over", questPanel.transform, true).AddComponent<AudioWaveformView>();
            // Through the chained assignment, one AudioSource on the voice-over object serves both
            // as the quest view's player and as the waveform's source.
            view.VoiceOverPlayer = waveform.voiceoverSource = waveform.gameObject.AddComponent<AudioSource>();
            waveform.AudioBars = new Image[5];
            // Five waveform bars, named bar-1 to bar-5, are children of the voice-over object.
            for (int i = 0; i < 5; i++) waveform.AudioBars[i] = Ui<Image>("bar-" + (i + 1), waveform.transform);
            waveform.MinAmplitude = 4f;
            waveform.MaxAmplitude = 40f;
            waveform.Period = 0.3f;
            waveform.Speed = 2f;
            waveform.ActivateDuration = 0.5f;
            waveform.Mirror = true;

            // the quests and their manager
            QuestManager manager = new GameObject("QuestManager").AddComponent<QuestManager>();
            manager.View = view;
            manager.TrayView = tray;
            manager.Quests = new System.Collections.Generic.List<Quest>();
            // The quests come from the quests array in the file at
            // 007_Trigger/Data/in-room_quests.json, under Boot.Root.
            JsonData quests = JsonMapper.ToObject(File.ReadAllText(Data("in-room_quests.json")))["quests"];
            for (int i = 0; i < quests.Count; i++)
            {
                JsonData q = quests[i];
                // IsLast decides whether the quest gets a next target sprite and a reticle
                // outline.
                bool last = (bool)q["IsLast"];
                // Only quests that are not last get an inactive outline-(i+1) under the reticle
                // group. The last quest gets null.
                Transform outline = last ? null : Go("outline-" + (i + 1), tray.ReticleGroup, true).transform;
                if (outline != null) outline.gameObject.SetActive(false);
                // The voice-over clip is mono at 44100 Hz, holding VoiceOverLength seconds of
                // samples. For example, 5 gives 220500 samples. Its name is the JSON VoiceOver
                // string.
                AudioClip voiceOver = AudioClip.Create((string)q["VoiceOver"], (int)q["VoiceOverLength"] * 44100, 1, 44100, false);
                // Sprites are numbered from the quest's position. Quest index 0 gets portrait-1,
                // story-1 and number-1, and its NextTarget is wayfinder-2, the next quest's. Every
                // quest gets empty panel arrays.
                manager.Quests.Add(new Quest
                {
                    Portrait = Sprite("portrait-" + (i + 1)),
                    NextTarget = last ? null : Sprite("wayfinder-" + (i + 2)),
                    NextOutline = outline,
                    StoryImage = Sprite("story-" + (i + 1)),
                    ObjectiveNumberSprite = Sprite("number-" + (i + 1)),
                    MessageContentImage = content.ContentImages[i],
                    VoiceOver = voiceOver,
                    Message = (string)q["Message"],
                    Objective = (string)q["Objective"],
                    ObjectiveNumber = (int)q["ObjectiveNumber"],
                    ShowCode = (bool)q["ShowCode"],
                    PanelsToShow = new Transform[0],
                    PanelsToHide = new Transform[0],
                    IsLast = last,
                });
            }

            // panels shifted by the phone's tilt
            ParallaxController parallax = canvas.gameObject.AddComponent<ParallaxController>();
            // In the parallax list, the quest panel sits at depth 1 and the tray at depth 2.
            parallax.ParallaxScale = 40f;
            parallax.MaxDeltaAngle = 20f;
            parallax.PanelInfo = new[]
            {
                new ParallaxController.ParallaxInfo { PanelTransform = questPanel.GetComponent<RectTransform>(), Depth = 1f },
                new ParallaxController.ParallaxInfo { PanelTransform = tray.GetComponent<RectTransform>(), Depth = 2f },
            };

            InRoomApp app = new GameObject("InRoomApp").AddComponent<InRoomApp>();
            // TargetGroup is a new root object here. BackgroundPlane is the plain child that Rig
            // created, found by name, with no behaviour added.
            app.TargetGroup = Go("TargetGroup").transform;
            app.BackgroundPlane = rig.Find("BackgroundPlane");
            // Only the back button's transform is kept.
            app.BackButton = Ui<Button>("button-back", canvas).transform;
            app.QuestManager = manager;
            app.ARCamera = camera;
        }

        // ---- the parts the photo booth and the older MobileApp share ----

        class Booth
        {
            /// <summary>
            /// Carries the shared parts from BuildBooth to the two app builders, which copy them
            /// field by field into their app.
            /// </summary>
            public Transform TargetGroup, Canvas;
            public WorldCamera WorldCamera;
            public VideoCamera VideoCamera;
            public BackgroundPlaneBehaviour BackgroundPlane;
            public CharacterView[] CharacterViews;
            public TrackbarView CaptureTrackbar, ReplayTrackbar;
            public PhotoView PhotoView;
            public Button FlashButton, CycleButton;
        }

        /// <summary>
        /// Builds the rig, services, target group, character views, watermark and booth canvas in
        /// that order. characters must not exceed the six prefabs registered in Register.
        /// </summary>
        static Booth BuildBooth(int characters, string dataSet)
        {
            Booth booth = new Booth();
            Transform rig = Rig(out Camera camera);
            // Rig always creates a BackgroundPlane child, so Find returns it here and the
            // behaviour is added to it.
            booth.BackgroundPlane = rig.Find("BackgroundPlane").gameObject.AddComponent<BackgroundPlaneBehaviour>();
            booth.VideoCamera = camera.gameObject.AddComponent<VideoCamera>();
            booth.WorldCamera = Go("WorldCamera", rig).AddComponent<WorldCamera>();
            // The world camera is a child of the rig that references the video camera on the main
            // camera. It gets three materials built from hidden shaders.
            booth.WorldCamera.VideoCamera = booth.VideoCamera;
            booth.WorldCamera.CompositeMaterial = new Material(Shader.Find("Hidden/Composite"));
            booth.WorldCamera.HologramMaterial = new Material(Shader.Find("Hidden/Hologram"));
            booth.WorldCamera.SwizzleMaterial = new Material(Shader.Find("Hidden/Swizzle"));
            Services(dataSet);
            booth.TargetGroup = Go("TargetGroup").transform;

            Transform views = Go("Characters").transform;
            booth.CharacterViews = new CharacterView[characters];
            for (int i = 0; i < characters; i++)
            {
                // Each view is named character-view-(i+1) under Characters and gets the prefab
                // with the same number. For example, i = 0 uses photobooth/character-1.
                CharacterView view = Go("character-view-" + (i + 1), views).AddComponent<CharacterView>();
                view.CharacterPrefab = Engine.BuildPrefab("photobooth/character-" + (i + 1));
                view.PointLight = Go("PointLight", view.transform).AddComponent<Light>();
                view.EnableLight = true;
                booth.CharacterViews[i] = view;
            }

            WaterMark waterMark = new GameObject("WaterMark").AddComponent<WaterMark>();
            // Set reaches non-public fields by name, walking up the base types, which is how the
            // watermark's two textures and its material are filled.
            Set(waterMark, "_photoTexture", new Texture2D(1, 1));
            Set(waterMark, "_videoTexture", new Texture2D(1, 1));
            Set(waterMark, "_alphaMat", new Material(Shader.Find("Unlit/Transparent")));

            // The UI camera is orthographic and is not referenced by anything built here.
            new GameObject("UICamera").AddComponent<Camera>().orthographic = true;
            booth.Canvas = Go("Canvas", null, true).transform;
            booth.Canvas.gameObject.AddComponent<Canvas>();
            booth.FlashButton = Ui<Button>("FlashButton", booth.Canvas);
            booth.FlashButton.gameObject.AddComponent<Animator>();
            booth.CycleButton = Ui<Button>("CycleButton", booth.Canvas);
            booth.CaptureTrackbar = Trackbar("CaptureTrackbar", booth.Canvas);
            booth.ReplayTrackbar = Trackbar("ReplayTrackbar", booth.Canvas);
            booth.PhotoView = Ui<PhotoView>("PhotoView", booth.Canvas);
            // The preview RawImage is wired into the video camera, not into the Booth.
            booth.VideoCamera.PreviewImage = Ui<RawImage>("VideoPreview", booth.Canvas);
            return booth;
        }

        /// <summary>The AR camera rig (with the tracking SDK's behaviour) holding the main camera and the video background.</summary>
        static Transform Rig(out Camera camera)
        {
            // The Vuforia behaviour goes on the rig, and the tagged main camera and a plain
            // BackgroundPlane are its children. BuildBooth adds a behaviour to the plane, while
            // in-room uses only its transform.
            Transform rig = Go("ARCamera").transform;
            rig.gameObject.AddComponent<VuforiaBehaviour>();
            camera = Go("Camera", rig).AddComponent<Camera>();
            camera.tag = "MainCamera";
            Go("BackgroundPlane", rig);
            return rig;
        }

        /// <summary>The services the apps reach: camera, tracker (with the data set's files), audio and host callbacks.</summary>
        static void Services(string dataSet)
        {
            // Each call makes a new Services object holding all four services.
            GameObject services = new GameObject("Services");
            services.AddComponent<CameraService>();
            TrackerService tracker = services.AddComponent<TrackerService>();
            tracker.DoTrack = true;
            // The data set name gives two files. For example, a set named X reads X.xml and X.dat
            // from the Data folder, each as a one-element list.
            tracker.DataSetXml = new System.Collections.Generic.List<TextAsset> { DataFile(dataSet + ".xml") };
            tracker.DataSetDat = new System.Collections.Generic.List<TextAsset> { DataFile(dataSet + ".dat") };
            AudioService audio = services.AddComponent<AudioService>();
            audio.ClickSound = Clip("click");
            audio.DetectSound = Clip("detect");
            audio.RevealSound = Clip("reveal");
            audio.ShutterSound = Clip("shutter");
            audio.HologramRevealSound = Clip("hologram-reveal");
            audio.HologramHideSound = Clip("hologram-hide");
            audio.TransmittingSound = Clip("transmitting");
            // Makes three glitch clips. Like every clip from Clip, each lasts one second.
            audio.GlitchSounds = new[] { Clip("glitch-1"), Clip("glitch-2"), Clip("glitch-3") };
            services.AddComponent<CallbackService>();
        }

        static TrackbarView Trackbar(string name, Transform parent)
        {
            GameObject go = Go(name, parent, true);
            // The Animation's clip is named after the lowercased object name. For example,
            // CaptureTrackbar gives capturetrackbar.
            go.AddComponent<Animation>().clip = new AnimationClip { name = name.ToLowerInvariant() };
            return go.AddComponent<TrackbarView>();
        }

        static Transform Flickering(string name, Transform parent)
        {
            // A flickering group carries both a CanvasGroupFlicker and a MaterialFlicker, with a
            // CanvasGroup on the same object.
            GameObject go = Go(name, parent, true);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<CanvasGroupFlicker>();
            go.AddComponent<MaterialFlicker>();
            return go.transform;
        }

        static CollectionTrayView.WayfinderInfo Wayfinder(Transform group)
        {
            // Builds the objective holder inside the given group, with its icon, text and two
            // background transforms as children.
            CollectionTrayView.WayfinderInfo info = new CollectionTrayView.WayfinderInfo();
            info.ObjectiveHolder = Go("objective", group, true).GetComponent<RectTransform>();
            info.ObjectiveIcon = Ui<Image>("objective-icon", info.ObjectiveHolder);
            info.ObjectiveIconText = Ui<Text>("objective-text", info.ObjectiveHolder);
            info.ObjectiveBackground = Go("objective-background", info.ObjectiveHolder, true).transform;
            info.ObjectiveCodeBackground = Go("objective-code-background", info.ObjectiveHolder, true).transform;
            return info;
        }

        // ---- helpers ----

        static string Data(string file) { return Path.Combine(Boot.Root, "007_Trigger", "Data", file); }

        /// <summary>
        /// The file's whole content is read as text into the asset, which is named after the file.
        /// </summary>
        static TextAsset DataFile(string file) { return new TextAsset(File.ReadAllText(Data(file))) { name = file }; }

        static TextAsset Blank(string name) { return new TextAsset("") { name = name }; }

        /// <summary>
        /// 44100 samples at 44100 Hz in one channel make a one-second clip.
        /// </summary>
        static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

        static Sprite Sprite(string name)
        {
            // Uses a 1×1 texture, its full rect, and a pivot at Vector2.zero, which is the
            // bottom-left corner.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        static GameObject Go(string name, Transform parent = null, bool ui = false)
        {
            // Passing typeof(RectTransform) to the constructor makes a UI object start with a
            // RectTransform in place of the Transform.
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // With worldPositionStays set to false, the object keeps its local values. A null
            // parent leaves it at the scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Every component from Ui sits on an object created with a RectTransform.
        /// </summary>
        static T Ui<T>(string name, Transform parent) where T : Component { return Go(name, parent, true).AddComponent<T>(); }
    }
}
