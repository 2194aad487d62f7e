// Builder of the Dalradex scene ("dalradex", 007_Trigger), loaded by its launcher's SceneLauncher: DalradexApp on
// its Animator (the "dalradex" layer's states, their behaviour and the triggers between them), the instructions
// carousel, the hotspots and their prompt, the battle along its splines with the ships, lasers and explosions, the
// services and the effect cameras, with the inspector fields they read. The tracking data set ships in the bundle
// folder; art and sounds are blank placeholders.
using System.Collections.Generic;
using System.IO;
using Trigger;
using Trigger.Dalradex;
using Trigger.Service;
using Trigger.UI;
using Trigger.Util;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes.Fields;

namespace Player.Scenes
{
    /// <summary>
    /// Static builders for one scene and its prefabs; none of them run until the engine calls what
    /// Register put in its tables.
    /// </summary>
    public static class Dalradex
    {
        public static void Register()
        {
            // Register only stores delegates, so it must run before the engine builds the scene;
            // registering again replaces the same keys through the indexer rather than adding
            // duplicates.
            Engine.SceneBuilders["dalradex"] = Build;
            Engine.PrefabBuilders["dalradex/hotspot"] = Hotspot;
            // The two ship kinds share one builder, and each lambda binds the object name, so the
            // prefab key is that name with the "dalradex/" prefix.
            Engine.PrefabBuilders["dalradex/ship-rebel"] = () => Ship("ship-rebel");
            Engine.PrefabBuilders["dalradex/ship-imperial"] = () => Ship("ship-imperial");
            Engine.PrefabBuilders["dalradex/laser"] = Laser;
            // An explosion is a bare particle object, the same shape as the laser's own particles.
            Engine.PrefabBuilders["dalradex/explosion"] = () => Particles("explosion");
        }

        static void Build()
        {
            // The root carries the Animator and DalradexApp, and only the canvas is parented under
            // it; the services, cameras, ship, battle and explosion objects are made at the scene
            // root.
            GameObject root = new GameObject("DalradexApp");
            Animator animator = root.AddComponent<Animator>();
            animator.layerNames.Add("dalradex");
            animator.behaviours.Add(ScriptableObject.CreateInstance<DalradexAppStateBehaviour>());
            // Each tuple reads as layer, source state, trigger and target state on layer 1, the
            // layer started at dalradex-load below. Together they chain load, scan, AR and end one
            // way: no tuple leads back, and a trigger fired from any other state has no transition
            // listed.
            animator.transitions.Add((1, "dalradex-load", "DoLoaded", "dalradex-scan"));
            animator.transitions.Add((1, "dalradex-scan", "DoAR", "dalradex-ar"));
            animator.transitions.Add((1, "dalradex-ar", "DoEnd", "dalradex-end"));
            // The app's fields are filled further down (Instructions, HotspotPrompt, Hotspots,
            // BattleSequence, LaserContainer, Explosions), so they are still unset right after
            // this line.
            DalradexApp app = root.AddComponent<DalradexApp>();

            // Services.
            GameObject services = Obj("Services", null);
            services.AddComponent<CameraService>();
            services.AddComponent<CoroutineService>();
            TrackerService tracker = services.AddComponent<TrackerService>();
            // Both files share the data set's base name from Config and differ only in extension.
            // Asset reads them from disk while Build runs, so a missing file throws here, before
            // any camera or UI object exists.
            tracker.DataSetXml = new List<TextAsset> { Asset(Config.Dalradex_DataSetName + ".xml") };
            tracker.DataSetDat = new List<TextAsset> { Asset(Config.Dalradex_DataSetName + ".dat") };
            // Set takes the component and then pairs of field name and value. Only "_hotspot_down"
            // gets an array, two clips of 3 seconds; every other field gets one clip of Clip's
            // default 1 second.
            Set(services.AddComponent<DalradexAudioService>(),
                "_button_camera_up", Clip("camera-up"), "_button_exit_down", Clip("exit-down"), "_button_ui_down", Clip("ui-down"),
                "_swipe_left", Clip("swipe-left"), "_swipe_right", Clip("swipe-right"), "_evt_ar_reveal", Clip("ar-reveal"),
                "_evt_end_whoosh", Clip("end-whoosh"), "_hotspot_down", new[] { Clip("hotspot-down-1", 3f), Clip("hotspot-down-2", 3f) },
                "_loop_ar_explore", Clip("loop-explore"), "_loop_ar_battle", Clip("loop-battle"), "_loop_ar_social", Clip("loop-social"));
            Set(Obj("WaterMark", null).AddComponent<WaterMark>(), "_photoTexture", new Texture2D(917, 100), "_alphaMat", new Material((Shader)null));

            // Cameras: the AR camera (main), the target-space camera (hotspot taps, hologram) and the scan laser.
            GameObject arCamera = Obj("ARCamera", null);
            arCamera.tag = "MainCamera";
            Camera mainCamera = arCamera.AddComponent<Camera>();
            GameObject targetSpace = Obj("TargetSpaceCamera", null);
            Camera targetCamera = targetSpace.AddComponent<Camera>();
            // The hologram sits on the target-space camera's object. Its linear curve maps
            // progress to itself, so 0.25 stays 0.25 rather than easing.
            DalradexTargetSpaceHologram hologram = targetSpace.AddComponent<DalradexTargetSpaceHologram>();
            hologram.HologramTransitionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            hologram.DalradexTargetSpaceHologramMaterial = new Material((Shader)null);
            // The screenshot service gets both cameras, the AR camera first and the target-space
            // camera second.
            Set(services.AddComponent<DalradexScreenshotService>(), "_visibleCameras", new[] { mainCamera, targetCamera });

            // The screen: buttons, the instructions carousel and the hotspot prompt.
            Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
            canvas.SetParent(root.transform, false);
            canvas.gameObject.AddComponent<Canvas>().worldCamera = TriggerApps.UiCamera();
            GameObject scanLaser = Obj("ScanLaser", canvas);
            scanLaser.AddComponent<RawImage>();
            CameraTexture cameraTexture = scanLaser.AddComponent<CameraTexture>();
            cameraTexture.CameraMaterial = new Material((Shader)null);
            // The scan laser's RawImage, CameraTexture and controller all sit on one object under
            // the canvas.
            DalradexScanLaserController laserScan = scanLaser.AddComponent<DalradexScanLaserController>();
            laserScan.EaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            laserScan.OutlineMaterial = new Material((Shader)null);
            // The photo is taken on release: the listener is on OnUp, which is also where the
            // camera button's sound plays. The exit button sounds on press but also acts on
            // release.
            Button("button-camera", canvas, SFXType.None, SFXType.Dalradex_Camera_Up).OnUp.AddListener(app.ButtonEvent_TakePhoto);
            Button("button-exit", canvas, SFXType.Dalradex_Exit_Down, SFXType.None).OnUp.AddListener(app.ButtonEvent_ExitFeature);
            app.Instructions = Instructions(canvas);
            GameObject prompt = Obj("panel-hotspot-prompt", canvas);
            prompt.AddComponent<Animator>();
            // The prompt and the app point at each other: the app holds the prompt and the prompt
            // holds the app through App.
            app.HotspotPrompt = prompt.AddComponent<DalradexHotspotPromptController>();
            app.HotspotPrompt.App = app;

            // The ship's hotspots on a world canvas in front of the target-space camera.
            Transform dreadnought = Obj("Dreadnought", null).transform;
            GameObject worldCanvas = Obj("WorldCanvas", null);
            worldCanvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            DalradexHotspotController hotspots = worldCanvas.AddComponent<DalradexHotspotController>();
            hotspots.TargetSpaceCamera = targetCamera;
            hotspots.WorldCanvas = worldCanvas.GetComponent<Canvas>();
            hotspots.DreadnoughtView = dreadnought;
            // The key matches the one Register maps to Hotspot, so this builds a fresh hotspot
            // object through that builder.
            hotspots.HotspotPrefab = Engine.BuildPrefab("dalradex/hotspot");
            hotspots.HotspotPrompt = app.HotspotPrompt;
            // Each row is title then body. The loop below reads exactly three rows, so a fourth
            // row is ignored unless both 3s change, and fewer rows throw IndexOutOfRangeException.
            string[,] spots = { { "Bridge", "Command deck of the ship." }, { "Hangar", "Where the fighters launch." }, { "Cannons", "The ship's main guns." } };
            hotspots.HotspotsData = new DalradexHotspotController.HotspotData[3];
            for (int i = 0; i < 3; i++)
            {
                // The RectTransform is requested here explicitly, because Obj adds one only under
                // a RectTransform parent and Dreadnought has a plain Transform.
                RectTransform at = new GameObject("hotspot-position-" + (i + 1), typeof(RectTransform)).GetComponent<RectTransform>();
                at.SetParent(dreadnought, false);
                // x = (i - 1) * 2 gives -2, 0 and 2 for i = 0, 1 and 2, so the three spots sit in
                // a row 10 units ahead along z.
                at.localPosition = new Vector3((i - 1) * 2f, 0f, 10f);
                hotspots.HotspotsData[i] = new DalradexHotspotController.HotspotData { Title = spots[i, 0], Body = spots[i, 1], Image = Art("hotspot-" + (i + 1)), Position = at };
            }
            app.Hotspots = hotspots;

            // The battle: a spline of control points per ship (the first child is the runtime sequence, skipped).
            GameObject battle = Obj("DalradexBattleSequence", null);
            DalradexBattleSequence sequence = battle.AddComponent<DalradexBattleSequence>();
            // This must be the battle's first child; Curve parents each spline under the battle
            // afterwards, so creating a spline first would shift which child is skipped.
            Obj("DalradexRuntimeSequence", battle.transform);
            sequence.ShipContainer = Obj("group-ships", null).transform;
            sequence.RebelDefaultPrefab = Engine.BuildPrefab("dalradex/ship-rebel");
            sequence.ImperialDefaultPrefab = Engine.BuildPrefab("dalradex/ship-imperial");
            // The rebel starts at time 0 and flies left to right (x from -12 to 12). The imperial
            // starts at 1 and flies right to left; each points list becomes the spline's children
            // point-0 to point-3 in that order.
            sequence.VehicleCurves = new[]
            {
                Curve(battle.transform, "rebel-1", 0f, new Vector3(-12, 2, 25), new Vector3(-4, 1, 20), new Vector3(4, 0, 20), new Vector3(12, -1, 25)),
                Curve(battle.transform, "imperial-1", 1f, new Vector3(12, 3, 30), new Vector3(4, 2, 24), new Vector3(-4, 2, 24), new Vector3(-12, 3, 30)),
            };
            sequence.VehicleCurves[0].ScaleIn = true;
            sequence.VehicleCurves[1].ScaleOut = true;
            app.BattleSequence = sequence;
            app.LaserContainer = Obj("group-lasers", null).transform;

            GameObject explosionsGo = Obj("DalradexExplosionController", null);
            DalradexExplosionController explosions = explosionsGo.AddComponent<DalradexExplosionController>();
            explosions.World = Obj("World", null).transform;
            explosions.ExplosionAssets = new[] { Engine.BuildPrefab("dalradex/explosion") };
            // Both fields hold the same array instance, so replacing an element through one is
            // seen through the other.
            explosions.LaserExplosionAssets = explosions.ExplosionAssets;
            // The box's z offset of 10 matches the hotspot row's depth, and its x scale of 6 spans
            // the hotspots' x range of -2 to 2.
            explosions.DreadnoughtExplosions = new BoxExplosionField { Origin = dreadnought, Offset = new Vector3(0, 0, 10), Scale = new Vector3(6, 1, 2), ExplosionFrequency = 5 };
            explosions.CameraExplosions = new CameraFrustumExplosionField { TargetSpaceCamera = targetCamera, NearPlane = 5, FarPlane = 30, ExplosionFrequency = 2 };
            // One explosion at time 3 on the Dreadnought; the social list is empty but not null.
            explosions.TimedExplosions = new TimedExplosions { Explosions = new List<TimedExplosions.TimedExplosion> { new TimedExplosions.TimedExplosion { Time = 3f, Transform = dreadnought } } };
            explosions.TimedExplosionsSocial = new TimedExplosions { Explosions = new List<TimedExplosions.TimedExplosion>() };
            app.Explosions = explosions;

            // The controller's entry state on the "dalradex" layer.
            animator.Play("dalradex-load", 1);
        }

        /// <summary>The instructions: a carousel of three reused pages over the page data, with its buttons.</summary>
        static GameObject Instructions(Transform canvas)
        {
            // Only the three pages are made under the carousel object; the buttons go under the
            // panel instead. That keeps the carousel's children to page-1, page-2 and page-3, so
            // HierarchyIdxForFrontElement = 2 below names page-3.
            GameObject panel = Obj("panel-instructions", canvas);
            GameObject carouselGo = Obj("InstructionsCarousel", panel.transform);
            carouselGo.AddComponent<Animation>().clip = new AnimationClip { name = "instructions-pages", length = 3f };
            for (int i = 1; i <= 3; i++)
            {
                GameObject page = Obj("page-" + i, carouselGo.transform);
                DalradexInstructionsCarouselPage view = page.AddComponent<DalradexInstructionsCarouselPage>();
                view.Title = Obj("Title", page.transform).AddComponent<Text>();
                view.Body = Obj("Body", page.transform).AddComponent<Text>();
                view.Image = Obj("Image", page.transform).AddComponent<Image>();
            }
            // The carousel component is added after its three page children already exist.
            DalradexInstructionsCarousel carousel = carouselGo.AddComponent<DalradexInstructionsCarousel>();
            carousel.PageSpacing = 100;
            carousel.ElementSwapTime = 0.5f;
            carousel.HierarchyIdxForFrontElement = 2;
            carousel.SFX_Swipe_Left = SFXType.Dalradex_Swipe_Left;
            carousel.SFX_Swipe_Right = SFXType.Dalradex_Swipe_Right;
            // Three data entries over three page objects; the summary describes the pages as
            // reused over the page data.
            carousel.PageData = new List<DalradexInstructionsData>
            {
                new DalradexInstructionsData { Title = "SCAN", Body = "Point your camera at the poster.", Image = Art("instructions-scan") },
                new DalradexInstructionsData { Title = "EXPLORE", Body = "Tap the hotspots on the ship.", Image = Art("instructions-explore") },
                new DalradexInstructionsData { Title = "CAPTURE", Body = "Take a photo of the battle.", Image = Art("instructions-capture") },
            };
            // Both carousel buttons play the UI-down sound on press and turn the page on release.
            Button("button-previous", panel.transform, SFXType.Dalradex_UI_Down, SFXType.None).OnUp.AddListener(carousel.ButtonEvt_Previous);
            Button("button-next", panel.transform, SFXType.Dalradex_UI_Down, SFXType.None).OnUp.AddListener(carousel.ButtonEvt_Next);
            return panel;
        }

        /// <summary>
        /// The params order is the spline order: each point becomes the child "point-i" at that
        /// local position. The container is parented under the battle after any children already
        /// there.
        /// </summary>
        static VehicleCurve Curve(Transform battle, string name, float startTime, params Vector3[] points)
        {
            Transform container = Obj(name, battle).transform;
            for (int i = 0; i < points.Length; i++) Obj("point-" + i, container).transform.localPosition = points[i];
            return new VehicleCurve { ControlPointContainer = container, StartTime = startTime };
        }

        /// <summary>The hotspot prefab: title, body (decoded in), picture and flicker, hit by taps through its box.</summary>
        static GameObject Hotspot()
        {
            GameObject go = new GameObject("hotspot", typeof(RectTransform));
            go.AddComponent<Animator>();
            // The collider is a thin 1 by 1 by 0.1 slab, so taps hit the hotspot's face.
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
            DalradexHotspotView view = go.AddComponent<DalradexHotspotView>();
            view.TitleText = Obj("Title", go.transform).AddComponent<Text>();
            GameObject body = Obj("Body", go.transform);
            body.AddComponent<Text>();
            // The Body object holds both a Text and a DecodeController; the view keeps only the
            // DecodeController.
            view.TextAnimator = body.AddComponent<DecodeController>();
            view.ContentImage = Obj("Image", go.transform).AddComponent<Image>();
            view.HotspotAnimator = go.AddComponent<DalradexHotspotAnimator>();
            return go;
        }

        /// <summary>A ship: its lasers fire from two muzzles.</summary>
        static GameObject Ship(string name)
        {
            GameObject go = new GameObject(name);
            // Each ship build calls BuildPrefab for the laser, so every ship gets its own laser
            // object from the laser builder.
            LaserController lasers = go.AddComponent<LaserController>();
            lasers.Muzzels = new[] { Obj("muzzle-left", go.transform).transform, Obj("muzzle-right", go.transform).transform };
            lasers.Laser = Engine.BuildPrefab("dalradex/laser");
            lasers.LaserLifetime = 2f;
            lasers.Frequency = 0.5f;
            return go;
        }

        static GameObject Laser()
        {
            GameObject go = new GameObject("laser");
            go.AddComponent<Rigidbody>();
            LaserProjectile projectile = go.AddComponent<LaserProjectile>();
            projectile.projectileParticle = Particles("laser-particle");
            projectile.projectileParticle.AddComponent<TrailRenderer>();
            projectile.scale = 0.5f;
            // The detonator gets an array of one explosion, a separate particle object made by
            // Particles.
            go.AddComponent<DalradexLazerDetonator>().Explosions = new[] { Particles("laser-explosion") };
            return go;
        }

        static GameObject Particles(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            return go;
        }

        /// <summary>
        /// The down and up sounds are set independently, and callers attach their action to OnUp.
        /// </summary>
        static TriggerButton Button(string name, Transform parent, SFXType down, SFXType up)
        {
            GameObject go = Obj(name, parent);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Animator>();
            TriggerButton button = go.AddComponent<TriggerButton>();
            button.Visible = true;
            button.SFX_Down = down;
            button.SFX_Up = up;
            return button;
        }

        /// <summary>An object under the parent; under a UI object it is a UI object too (with a RectTransform).</summary>
        static GameObject Obj(string name, Transform parent)
        {
            // `is` is false for a null parent, so Obj("Services", null) gives a plain scene-root
            // object, while Obj("ScanLaser", canvas) gets a RectTransform.
            GameObject go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Length defaults to 1 second; only the hotspot clips pass 3.
        /// </summary>
        static AudioClip Clip(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }

        static Sprite Art(string name)
        {
            // Every sprite is a 64 by 64 texture with the pivot at its centre.
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A text asset of the scene, from its bundle folder.</summary>
        static TextAsset Asset(string file)
        {
            // The ".unity3d" name is used here as a folder under the streaming assets path.
            // ReadAllText throws if the folder or file is missing.
            string path = Path.Combine(Application.streamingAssetsPath, Config.DalradexResourceBundle + ".unity3d", file);
            return new TextAsset(File.ReadAllText(path)) { name = file };
        }
    }
}
