// Builders of JediTrainer's scene ("jeditrainer", 006_JediTrainer) and of the prefabs its code instantiates
// (the droid, the player, the laser and the UI screens), with the objects and inspector fields the code reads.
using JediTrainer;
using JediTrainer.Internal;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Holds the scene builder and the prefab builders it depends on. Build and Droid pull screens,
    /// droids, the player and lasers through Engine.BuildPrefab, so every key they pass must be one
    /// that Register assigns. Register assigns all of them in one method before Build can ever be
    /// called.
    /// </summary>
    public static class JediTrainerScene
    {
        /// <summary>The levels the level select screen offers, as (phase, level).</summary>
        static readonly int[,] Levels = { { 1, 1 }, { 1, 2 }, { 1, 3 }, { 2, 1 }, { 2, 2 }, { 3, 1 }, { 3, 2 }, { 4, 1 }, { 4, 2 } };

        /// <summary>
        /// Each key maps to a delegate that the engine calls later. The prefab keys are the same
        /// strings that Build, Droid and WinScreen pass to Engine.BuildPrefab, so a renamed key
        /// here must be renamed there too.
        /// </summary>
        public static void Register()
        {
            Engine.SceneBuilders["jeditrainer"] = Build;
            Engine.PrefabBuilders["jeditrainer/TrainerDroid"] = Droid;
            // The type is qualified because, inside Player.Scenes, the bare name Player resolves
            // to the enclosing Player namespace and not to the game's type. The player prefab is
            // just a bare Player node with nothing else wired.
            Engine.PrefabBuilders["jeditrainer/Player"] = () => Node<JediTrainer.Player>("Player", null).gameObject;
            Engine.PrefabBuilders["jeditrainer/Laser"] = Laser;
            Engine.PrefabBuilders["jeditrainer/DroidChooser"] = DroidChooserScreen;
            Engine.PrefabBuilders["jeditrainer/StartScreen"] = StartScreen;
            // The pause button is parented under the HUD root and is not assigned to any GameHUD
            // field here.
            Engine.PrefabBuilders["jeditrainer/HUD"] = () => { GameObject hud = Node<GameHUD>("HUD", null).gameObject; Button("PauseButton", hud); return hud; };
            Engine.PrefabBuilders["jeditrainer/PauseScreen"] = PauseScreen;
            Engine.PrefabBuilders["jeditrainer/WinScreen"] = WinScreen;
            // Only the message Text is wired. Unlike the chooser and start screens, the loss
            // screen gets no backdrop and no buttons.
            Engine.PrefabBuilders["jeditrainer/LossScreen"] = () => { LevelFailed l = Node<LevelFailed>("LossScreen", null); l.message = Node<Text>("Message", l.gameObject); return l.gameObject; };
            Engine.PrefabBuilders["jeditrainer/LevelSelect"] = LevelSelectScreen;
            // Both game-complete keys share one builder that differs only in the root's name, so
            // the light and dark screens have the same structure.
            Engine.PrefabBuilders["jeditrainer/GameCompleteLight"] = () => GameCompleteScreen("GameCompleteLight");
            Engine.PrefabBuilders["jeditrainer/GameCompleteDark"] = () => GameCompleteScreen("GameCompleteDark");
        }

        /// <summary>
        /// Creates an empty object. A null parent leaves it at the scene root.
        /// </summary>
        static GameObject Node(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            // With worldPositionStays set to false, the child keeps local zero relative to its
            // parent. Later localPosition writes, such as the one for FrontLeft, are therefore
            // offsets from the parent.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A child with the component; UI graphics and buttons get a RectTransform, as in a canvas.</summary>
        static T Node<T>(string name, GameObject parent) where T : Component
        {
            GameObject go = Node(name, parent);
            // UIBehaviour subclasses, such as Text, Image and Button, get a RectTransform before
            // the component goes on. Adding it replaces the default Transform. Every other
            // component keeps a plain Transform.
            if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(typeof(T))) go.AddComponent<RectTransform>();
            return go.AddComponent<T>();
        }

        static Button Button(string name, GameObject parent)
        {
            Button b = Node<Button>(name, parent);
            // The Image goes on the button's own object and becomes its targetGraphic, so the
            // button has a graphic on that same object to tint.
            b.targetGraphic = b.gameObject.AddComponent<Image>();
            return b;
        }

        /// <summary>
        /// Gives a Text whose ThemedUI is marked as text and colorized from the given theme asset.
        /// Callers set the Text's content themselves, as LevelSelectScreen does for Level_Number.
        /// </summary>
        static Text Themed(string name, GameObject parent, THEME_ASSET asset)
        {
            Text text = Node<Text>(name, parent);
            ThemedUI themed = text.gameObject.AddComponent<ThemedUI>();
            themed.type = UI_TYPE.TEXT;
            themed.asset = asset;
            themed.colorized = true;
            return text;
        }

        /// <summary>The screen's backdrop: the theme's sprite, recoloured with the theme's colours.</summary>
        static void Backdrop(GameObject screen)
        {
            // Both callers make the Background child first, before any other child. In a canvas,
            // earlier siblings draw behind later ones, so the backdrop sits under the rest of the
            // screen.
            ThemedUI themed = Node<Image>("Background", screen).gameObject.AddComponent<ThemedUI>();
            themed.type = UI_TYPE.IMAGE;
            themed.asset = THEME_ASSET.CONTAINER_BACKGROUND;
            themed.colorized = true;
        }

        /// <summary>
        /// Only the name and the length are set. Length is in seconds, so each deflect clip lasts
        /// 0.4 seconds and the hum lasts 2 seconds.
        /// </summary>
        static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

        /// <summary>
        /// Builds the scene in dependency order: camera and its children, the GameManager object
        /// with its two prefabs, then theme and sound, lightsaber, droid and block calculator, UI
        /// screens, effects and tutorial. Last come the references back into the GameManager.
        /// </summary>
        static void Build()
        {
            GameObject cam = Node("Main Camera", null);
            // With the MainCamera tag, this camera is the one Camera.main returns.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<GyroController>();
            // The view plane and the blast shield are children of the camera, so they follow its
            // transform.
            GameObject plane = Node("CameraViewPlane", cam);
            plane.AddComponent<CameraViewPlane>();
            plane.AddComponent<CamTexture>();
            BlastShield shield = Node<BlastShield>("BlastShield", cam);
            shield.shieldObject = Node<MeshRenderer>("Shield", shield.gameObject).gameObject;
            // The shield's mesh starts inactive. BlastShield.shieldObject is the only reference to
            // it.
            shield.shieldObject.SetActive(false);

            GameObject gm = Node("GameManager", null);
            GameManager manager = gm.AddComponent<GameManager>();
            gm.AddComponent<AnalyticsController>();
            // The difficulties array holds a single default-constructed DifficultyLevel.
            gm.AddComponent<DifficultyManager>().difficulties = new[] { new DifficultyLevel() };
            gm.AddComponent<PlayerProgression>();
            gm.AddComponent<NativeLayerController>();
            // BuildPrefab runs the builder registered under this key, which is Droid, and Droid in
            // turn builds the Laser prefab. The object returned is not the scene droid that
            // Droid() creates further down.
            manager.trainerPrefab = Engine.BuildPrefab("jeditrainer/TrainerDroid").GetComponent<TrainerDroid>();
            manager.playerPrefab = Engine.BuildPrefab("jeditrainer/Player").GetComponent<JediTrainer.Player>();

            // This one ThemeController is shared by the sound manager, the effects manager and the
            // tutorial manager.
            ThemeController theme = Node<ThemeController>("ThemeController", null);
            Node<ResourceLoader>("ResourceLoader", null);
            Node<DebugPanel>("DebugPanel", null);
            Node<JediFeature>("JediFeature", null);

            SoundManager sounds = Node<SoundManager>("SoundManager", null);
            sounds.themeController = theme;
            // The Jedi and Sith sound sets are two separate LightSaberSounds children built by the
            // same helper, so they get the same clip names and lengths.
            sounds.jediSounds = SaberSounds("JediSounds", sounds.gameObject);
            sounds.sithSounds = SaberSounds("SithSounds", sounds.gameObject);

            // The saber's parts nest as Container, then Blade, then BladeColor. Both handles sit
            // beside the blade under Container, and the hum and swing AudioSources sit on the
            // root.
            Lightsaber saber = Node<Lightsaber>("Lightsaber", null);
            saber.sounds = sounds;
            saber.container = Node("Container", saber.gameObject);
            saber.blade = Node("Blade", saber.container);
            saber.bladeColor = Node<MeshRenderer>("BladeColor", saber.blade).gameObject;
            saber.jediHandle = Node("JediHandle", saber.container);
            saber.sithHandle = Node("SithHandle", saber.container);
            saber.humSource = Node<AudioSource>("Hum", saber.gameObject);
            saber.swingSource = Node<AudioSource>("Swing", saber.gameObject);
            // The tracker is placed half a unit below and one unit ahead of the world origin.
            Node<SaberTracker>("SaberTracker", null).transform.localPosition = new Vector3(0, -0.5f, 1);

            // This scene Player is the one the effects manager gets. The Player prefab built for
            // the GameManager is a different object.
            JediTrainer.Player player = Node<JediTrainer.Player>("Player", null);
            // Droid is called directly, not through BuildPrefab, so the scene has its own droid.
            // The block calculator reads this droid's MeshRenderer.
            TrainerDroid droid = Droid().GetComponent<TrainerDroid>();

            BlockCalculator block = Node<BlockCalculator>("BlockCalculator", null);
            // Two RotationMatch children both follow the main camera, one on the Y axis and one on
            // the Z axis.
            block.yAxis = Node<RotationMatch>("YAxis", block.gameObject);
            block.yAxis.target = cam.transform;
            block.yAxis.axis = MATCH_AXIS.Y;
            block.zAxis = Node<RotationMatch>("ZAxis", block.gameObject);
            block.zAxis.target = cam.transform;
            block.zAxis.axis = MATCH_AXIS.Z;
            // The right range is 0 to 120 and the left range is 240 to 360, so 120 to 240 falls in
            // neither. droidCenter spans 0.25 to 0.75, the middle half of 0 to 1.
            block.rightSide = new Range(0, 120);
            block.leftSide = new Range(240, 360);
            block.droidCenter = new Range(0.25, 0.75);
            block.droidRenderer = droid.GetComponent<MeshRenderer>();

            GameObject ui = Node("UI", null);
            // Each screen field gets a freshly built prefab object, and they are built in the
            // order listed.
            UIManager screens = ui.AddComponent<UIManager>();
            screens.droidChooser = Engine.BuildPrefab("jeditrainer/DroidChooser");
            screens.startScreen = Engine.BuildPrefab("jeditrainer/StartScreen");
            screens.hudScreen = Engine.BuildPrefab("jeditrainer/HUD");
            screens.pauseScreen = Engine.BuildPrefab("jeditrainer/PauseScreen");
            screens.winScreen = Engine.BuildPrefab("jeditrainer/WinScreen");
            screens.lossScreen = Engine.BuildPrefab("jeditrainer/LossScreen");
            screens.levelSelect = Engine.BuildPrefab("jeditrainer/LevelSelect");

            // The prompt's text, button icon and two icon images hang under its Panel child, not
            // under the prompt root.
            Prompt prompt = Node<Prompt>("Prompt", ui);
            prompt.panel = Node("Panel", prompt.gameObject);
            prompt.text = Node<Text>("Text", prompt.panel);
            prompt.buttonIcon = Node("ButtonIcon", prompt.panel);
            prompt.icon1 = Node<Image>("Icon1", prompt.panel);
            prompt.icon2 = Node<Image>("Icon2", prompt.panel);

            FXManager fx = Node<FXManager>("FXManager", null);
            fx.player = player;
            fx.themeController = theme;
            // The colour overlay is an Image under UI with a ColorOverlay on the same object. The
            // hit and glow overlays are also children of UI, not of the effects manager.
            fx.colorOverlay = Node<Image>("ColorOverlay", ui).gameObject.AddComponent<ColorOverlay>();
            fx.hitOverlay = Node<HitOverlay>("HitOverlay", ui);
            fx.hitOverlay.rectTransform = fx.hitOverlay.gameObject.AddComponent<RectTransform>();
            fx.hitOverlay.colorImage = Node<Image>("Color", fx.hitOverlay.gameObject);
            fx.hitOverlay.colorCenteredImage = Node<Image>("ColorCentered", fx.hitOverlay.gameObject);
            fx.hitOverlay.whiteImage = Node<Image>("White", fx.hitOverlay.gameObject);
            // The hit overlay starts inactive, with its three images already in place as children.
            fx.hitOverlay.gameObject.SetActive(false);
            fx.glowOverlay = Node<GlowOverlay>("GlowOverlay", ui);
            fx.glowOverlay.colorOverlay = Node<Image>("Color", fx.glowOverlay.gameObject);
            fx.glowOverlay.colorGlow = Node<Image>("ColorGlow", fx.glowOverlay.gameObject);
            fx.glowOverlay.whiteGlow = Node<Image>("WhiteGlow", fx.glowOverlay.gameObject);
            fx.lightsaberWieldAnim = Node<LightsaberWieldAnim>("WieldAnim", fx.gameObject);
            fx.lightsaberRetractAnim = Node<LightsaberRetractAnim>("RetractAnim", fx.gameObject);
            // The loop gives both saber animations the same effects manager and the same scene
            // lightsaber.
            foreach (LightsaberBaseAnim anim in new LightsaberBaseAnim[] { fx.lightsaberWieldAnim, fx.lightsaberRetractAnim })
            {
                anim.fxManager = fx;
                anim.lightsaber = saber;
            }
            // Deflection sparks get one particle system each for the droid, Jedi and Sith cases,
            // all as children of Sparks.
            fx.deflectSparks = Node<Sparks>("Sparks", fx.gameObject);
            fx.deflectSparks.droidSparks = Node<ParticleSystem>("DroidSparks", fx.deflectSparks.gameObject);
            fx.deflectSparks.jediSparks = Node<ParticleSystem>("JediSparks", fx.deflectSparks.gameObject);
            fx.deflectSparks.sithSparks = Node<ParticleSystem>("SithSparks", fx.deflectSparks.gameObject);

            // The tutorial shares the prompt, the GameManager and the theme controller built
            // above.
            TutorialManager tutorial = Node<TutorialManager>("TutorialManager", null);
            tutorial.prompt = prompt;
            tutorial.gameManager = manager;
            tutorial.themeController = theme;

            // These back-references into the GameManager are filled only after the lightsaber,
            // effects manager and tutorial they point to have all been created.
            manager.lightsaber = saber;
            manager.fxManager = fx;
            manager.tutorialManager = tutorial;
        }

        /// <summary>
        /// Builds one LightSaberSounds child with two deflect clips plus hum, swing, extend and
        /// retract clips. It also gets an AudioSource of its own on the same object for one-off
        /// sounds.
        /// </summary>
        static LightSaberSounds SaberSounds(string name, GameObject parent)
        {
            LightSaberSounds s = Node<LightSaberSounds>(name, parent);
            s.deflects = new[] { Clip("deflect1", 0.4f), Clip("deflect2", 0.4f) };
            s.hum = Clip("hum", 2f);
            s.swingHum = Clip("swing", 2f);
            s.extend = Clip("extend", 0.5f);
            s.retract = Clip("retract", 0.5f);
            s.oneOffSource = s.gameObject.AddComponent<AudioSource>();
            return s;
        }

        static GameObject Droid()
        {
            // The droid root stands three units ahead of the origin. It carries the MeshRenderer
            // that the scene's block calculator reads.
            GameObject root = Node("TrainerDroid", null);
            root.transform.position = new Vector3(0, 0, 3);
            root.AddComponent<MeshRenderer>();
            Node<Bobb>("Model", root);
            Node("FrontLeft", root).transform.localPosition = new Vector3(-0.1f, 0, 0.2f);
            TrainerDroid droid = root.AddComponent<TrainerDroid>();
            // Every call to Droid also builds a new Laser prefab through the key registered in
            // Register.
            droid.laserPrefab = Engine.BuildPrefab("jeditrainer/Laser").GetComponent<JediTrainer.Laser>();

            DroidIndicators ind = root.AddComponent<DroidIndicators>();
            ind.lightIndicator = Node<Light>("IndicatorLight", root);
            ind.indicatorOverlay = Node<MeshRenderer>("IndicatorOverlay", root).gameObject;
            ind.forwardRightHolder = Node("ForwardRight", root);
            ind.forwardLeftHolder = Node("ForwardLeft", root);
            ind.backwardRightHolder = Node("BackwardRight", root);
            ind.backwardLeftHolder = Node("BackwardLeft", root);
            // The plain right and left holders are the same objects as the forward ones, not
            // separate children.
            ind.rightHolder = ind.forwardRightHolder;
            ind.leftHolder = ind.forwardLeftHolder;
            droid.indicators = ind;

            // Left and right indicator sources are separate child AudioSources. The indicator clip
            // and the shot-indicator clip last 0.3 seconds each.
            Droid3DSounds sounds = root.AddComponent<Droid3DSounds>();
            sounds.LeftIndicatorSource = Node<AudioSource>("LeftSource", root);
            sounds.RightIndicatorSource = Node<AudioSource>("RightSource", root);
            sounds.IndicatorSound = Clip("indicator", 0.3f);
            sounds.ShotIndicatorSound = Clip("shot_indicator", 0.3f);
            droid.sounds = sounds;
            return root;
        }

        static GameObject Laser()
        {
            GameObject laser = Node("Laser", null);
            laser.AddComponent<MeshRenderer>();
            laser.AddComponent<JediTrainer.Laser>();
            return laser;
        }

        static GameObject DroidChooserScreen()
        {
            // parentObject points at the chooser's own root, the same pattern as on the start
            // screen.
            DroidChooser chooser = Node<DroidChooser>("DroidChooser", null);
            chooser.parentObject = chooser.gameObject;
            Backdrop(chooser.gameObject);
            Themed("Message", chooser.gameObject, THEME_ASSET.START_WELCOME);
            Button("LightButton", chooser.gameObject);
            Button("DarkButton", chooser.gameObject);
            return chooser.gameObject;
        }

        static GameObject StartScreen()
        {
            StartGame start = Node<StartGame>("StartScreen", null);
            // As with the chooser, parentObject is the screen's own root, and the backdrop is its
            // first child.
            start.parentObject = start.gameObject;
            Backdrop(start.gameObject);
            start.levelText = Node<Text>("Level", start.gameObject);
            start.messageText = Node<Text>("Message", start.gameObject);
            Button("StartButton", start.gameObject);
            Button("LevelsButton", start.gameObject);
            Button("BackButton", start.gameObject);
            return start.gameObject;
        }

        static GameObject PauseScreen()
        {
            PauseGame pause = Node<PauseGame>("PauseScreen", null);
            pause.message = Node<Text>("Message", pause.gameObject);
            // Makes four buttons, each a child of the pause root with an Image as its graphic.
            foreach (string b in new[] { "ResumeButton", "RestartButton", "ExitButton", "QuitButton" }) Button(b, pause.gameObject);
            return pause.gameObject;
        }

        static GameObject WinScreen()
        {
            LevelComplete win = Node<LevelComplete>("WinScreen", null);
            // The background Image sits on the win screen's root, while the stars, texts and
            // buttons are children.
            win.background = win.gameObject.AddComponent<Image>();
            win.difficultyText = Node<Text>("Level", win.gameObject);
            win.message = Node<Text>("Message", win.gameObject);
            win.stars = new System.Collections.Generic.List<GameObject>();
            // Five star images start inactive and are added in order, so stars[0] is Star1 and
            // stars[4] is Star5.
            for (int i = 1; i <= 5; i++)
            {
                GameObject star = Node<Image>("Star" + i, win.gameObject).gameObject;
                star.SetActive(false);
                win.stars.Add(star);
            }
            win.retryButton = Button("RetryButton", win.gameObject);
            win.nextButton = Button("NextButton", win.gameObject);
            win.levelsButton = Button("LevelsButton", win.gameObject);
            // Each win screen built also builds both game-complete screens, through the builders
            // registered at the two GameComplete keys.
            win.backgroundScreenPrefabLight = Engine.BuildPrefab("jeditrainer/GameCompleteLight");
            win.backgroundScreenPrefabDark = Engine.BuildPrefab("jeditrainer/GameCompleteDark");
            return win.gameObject;
        }

        static GameObject LevelSelectScreen()
        {
            GameObject screen = Node<LevelSelect>("LevelSelect", null).gameObject;
            // Makes one button per row of Levels. There are nine rows, so there are nine buttons.
            for (int i = 0; i < Levels.GetLength(0); i++)
            {
                int phase = Levels[i, 0], level = Levels[i, 1];
                // The name combines the pair. For example, (2, 1) gives Level_2_1.
                LevelButton button = Node<LevelButton>("Level_" + phase + "_" + level, screen);
                button.phase = phase;
                button.level = level;
                button.gameObject.AddComponent<Button>();
                GameObject stars = Node("Star_Group", button.gameObject);
                // Each button has five star Images under a Star_Group child.
                for (int s = 1; s <= 5; s++) Node<Image>("Star" + s, stars);
                // Phase 1 shows T for its first level and then counts from 1: (1,1) gives T, (1,2)
                // gives 1 and (1,3) gives 2. Other phases show the level as it is, so (3,2) gives
                // 2.
                Themed("Level_Number", button.gameObject, THEME_ASSET.NONE).text = phase == 1 ? (level == 1 ? "T" : (level - 1).ToString()) : level.ToString();
                // The phase number, cast straight to THEME_ASSET, picks the theme asset for the
                // level's name text.
                Themed("Level_Name", button.gameObject, (THEME_ASSET)phase);
            }
            return screen;
        }

        static GameObject GameCompleteScreen(string name)
        {
            // Only the full-screen image is wired. The light and dark variants differ only in this
            // root's name.
            GameComplete complete = Node<GameComplete>(name, null);
            complete.fullScreenImage = Node<Image>("FullScreenImage", complete.gameObject);
            return complete.gameObject;
        }
    }
}
