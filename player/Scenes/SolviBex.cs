// Builders of the SolviBex scan-and-collect app (007_Trigger): its scene "solvibex" (launched by
// launch_solvibex.json through the launcher scene), the prefabs of its bundle "solvibex_assets" and the
// prefabs its scene refers to, and SolviBexScreens, which stands for the scene's animator controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Trigger;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using Trigger.SolviBex;
using Trigger.Utils;
using Trigger.View;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes.Fields;

namespace Player.Scenes
{
    /// <summary>
    /// The scene and every prefab are assembled in code. The many string arguments to Set name
    /// fields of the target components, so a renamed field changes what each call points at.
    /// </summary>
    public static class SolviBex
    {
        /// <summary>
        /// Bundle prefab keys are built as Bundle plus a folder, a name and ".prefab".
        /// </summary>
        const string Bundle = "assets/assetbundles/solvibex_assets/";

        /// <summary>
        /// These fifteen names feed the character prefabs, the medal prefabs and the scene's 3D
        /// medals. Their count matches the 3×5 character slots in BuildScanList.
        /// </summary>
        static readonly string[] Characters = { "BLUE BB", "BB-H8", "BB-8", "C-3PO", "R2-D2", "REY", "ADMIRAL ACKBAR", "CHEWBACCA", "MAZ", "PORGS", "KYLO", "CAPTAIN PHASMA", "STORM TROOPER", "EXECUTIONER", "RED GUARD" };
        /// <summary>
        /// Bonus pins add only medals: they get medal prefabs and scene medals but no character
        /// prefab.
        /// </summary>
        static readonly string[] BonusPins = { "FIRST SCAN", "FIFTH SCAN", "TENTH SCAN", "FIFTEENTH SCAN", "ALL GRAPHICS SCAN" };

        public static void Register()
        {
            Engine.SceneBuilders["solvibex"] = BuildScene;

            // The bundle's prefabs, under their asset paths.
            foreach (string character in Characters)
            {
                // Example: "STORM TROOPER" becomes "storm_trooper", registered as Bundle +
                // "characters/storm_trooper.prefab". name is declared inside the loop, so each
                // lambda keeps its own value.
                string name = character.Replace(" ", "_").ToLower();
                Engine.PrefabBuilders[Bundle + "characters/" + name + ".prefab"] = () => CharacterPrefab(name);
            }
            foreach (string pin in Characters.Concat(BonusPins))
            {
                // Spaces and hyphens are dropped before lowercasing. "BB-H8" becomes "bbh8_medal"
                // and "FIRST SCAN" becomes "firstscan_medal", giving twenty medal prefabs in all.
                string name = pin.Replace(" ", string.Empty).Replace("-", string.Empty).ToLower() + "_medal";
                Engine.PrefabBuilders[Bundle + "medals/" + name + ".prefab"] = () => Model(name);
            }
            foreach (string lights in new[] { "droids", "resistance", "first_order", "hidden_bonus_pins", "all_graphics_scan" })
            {
                string name = lights + "_lights";
                // Five light prefabs are registered, each a bare GameObject with a Light
                // component, e.g. "droids_lights".
                Engine.PrefabBuilders[Bundle + "medals/lights/" + name + ".prefab"] = () => new GameObject(name, typeof(Light));
            }
            Engine.PrefabBuilders[Bundle + "medals-2d/pin.prefab"] = PinPrefab;
            Engine.PrefabBuilders[Bundle + "landmark/landmark-ar.prefab"] = LandmarkPrefab;

            // Prefabs the scene refers to.
            Engine.PrefabBuilders["solvibex/unlocked-pin-item.prefab"] = UnlockedPinItemPrefab;
            // These keys lie outside Bundle. BuildScene builds all three through
            // Engine.BuildPrefab with exactly these strings.
            Engine.PrefabBuilders["solvibex/exclusive-item.prefab"] = ExclusiveItemPrefab;
            Engine.PrefabBuilders["solvibex/audio-source.prefab"] = () => new GameObject("audio-source", typeof(AudioSource));
        }

        // ---- the scene ----

        static void BuildScene()
        {
            // World: cameras, tracking roots, the landmark root and the 3D medals.
            GameObject arCamera = Go("ARCamera", null);
            // The tag lets Camera.main find the AR camera.
            arCamera.tag = "MainCamera";
            arCamera.AddComponent<Camera>();
            arCamera.AddComponent<Vuforia.VuforiaBehaviour>();

            GameObject videoCameraGo = Go("VideoCamera", null);
            videoCameraGo.AddComponent<Camera>();
            SolviBexVideoCamera videoCamera = videoCameraGo.AddComponent<SolviBexVideoCamera>();
            // Mat returns a new material on every call, so no two slots share one instance.
            videoCamera.Copy = Mat();

            GameObject worldCameraGo = Go("WorldCamera", null);
            worldCameraGo.AddComponent<Camera>();
            SolviBexWorldCamera worldCamera = worldCameraGo.AddComponent<SolviBexWorldCamera>();
            // The world camera keeps a reference to the video camera built just above.
            worldCamera.VideoCamera = videoCamera;
            // All nine material slots get separate unlit-texture materials.
            worldCamera.CompositeMaterial = Mat(); worldCamera.ChromaticAberrationMaterial = Mat(); worldCamera.CopyMaterial = Mat();
            worldCamera.HologramMaterial = Mat(); worldCamera.BloomThresholdMaterial = Mat(); worldCamera.BloomCompositeMaterial = Mat();
            worldCamera.BloomMaterial = Mat(); worldCamera.BackGlowBlurMaterial = Mat(); worldCamera.BackGlowBlurPrepassMaterial = Mat();

            // World's children are handed out later: the landmark root and gyro to the app, the
            // characters root to DataSetService and TriggerData, and the medal roots to the item
            // panel.
            GameObject world = Go("World", null);
            Transform landmarkRoot = Go("LandmarkRoot", world.transform).transform;
            Gyro landmarkGyro = Go("LandmarkGyro", world.transform).AddComponent<Gyro>();
            Transform targetGroup = Go("TargetGroup", world.transform).transform;
            Transform characterRoot = Go("Characters", world.transform).transform;
            GroupTrackers groupTrackers = Go("GroupTrackers", world.transform).AddComponent<GroupTrackers>();
            Transform medalRoot = Go("Medals", world.transform).transform;
            // One 3D medal per pin, twenty in all. Spaces become hyphens here, so "RED GUARD"
            // gives "red-guard-medal", unlike the medal prefab key "redguard_medal".
            foreach (string pin in Characters.Concat(BonusPins))
            {
                GameObject medal = Go(pin.Replace(" ", "-").ToLower() + "-medal", medalRoot);
                medal.AddComponent<MedalGyro>();
                Medal3D medal3D = medal.AddComponent<Medal3D>();
                Set(medal3D, "_characterName", pin);
                // Each faction is looked up from the pin name at build time.
                Set(medal3D, "_factionName", CollectibleData.GetFactionByCharacterName(pin));
            }
            Transform medalDisplayRoot = Go("MedalDisplay", world.transform).transform;

            // UI.
            GameObject canvas = Ui("Canvas", null);
            // The canvas renders through the camera TriggerApps.UiCamera() returns.
            canvas.AddComponent<Canvas>().worldCamera = TriggerApps.UiCamera();

            // The scan screen, with the scan result panel and the scan list.
            GameObject scan = Ui("ScanPanel", canvas.transform);
            CanvasGroup scanGroup = scan.AddComponent<CanvasGroup>();
            // The scan panel starts invisible. SolviBexScreens rewrites its alpha each frame from
            // the current state.
            scanGroup.alpha = 0f;
            // This one PanelAlpha is shared by the target panel and the app.
            PanelAlpha scanAlpha = scan.AddComponent<PanelAlpha>();

            // Built before the panels that refer to them.
            GameObject itemPanelGo = Ui("CollectibleItemPanel", canvas.transform);
            CollectibleItemPanel itemPanel = itemPanelGo.AddComponent<CollectibleItemPanel>();
            // The locked panel starts inactive; SolviBexScreens activates it while IsLockedItem is
            // set.
            GameObject lockedGo = Ui("LockedItemPanel", canvas.transform, false);
            LockedItemPanel lockedPanel = lockedGo.AddComponent<LockedItemPanel>();

            // The tracked-target panel is a child of the scan panel, so it is seen only while the
            // scan group is visible.
            GameObject targetGo = Ui("TargetTrackedPanel", scan.transform);
            TargetTrackedPanel targetPanel = targetGo.AddComponent<TargetTrackedPanel>();
            Set(targetPanel, "headerText", Text("Header", targetGo.transform));
            Set(targetPanel, "collectibleItemPanel", itemPanel);
            Set(targetPanel, "normalBtn", Ui("PhotoVideoButton", targetGo.transform).AddComponent<CanvasGroup>());
            Set(targetPanel, "animVidBtn", Ui("VideoButton", targetGo.transform).AddComponent<CanvasGroup>());
            Set(targetPanel, "fillerVidImage", Ui("VideoFiller", targetGo.transform).AddComponent<Image>());
            Set(targetPanel, "leftArrow", Ui("LeftArrow", targetGo.transform, false));
            Set(targetPanel, "rightArrow", Ui("RightArrow", targetGo.transform, false));
            Set(targetPanel, "_newPinIcon", Ui("NewPinIcon", targetGo.transform).AddComponent<Image>());
            // The target panel's unloader is tied to the scan panel's CanvasGroup, not a group of
            // its own.
            Set(targetPanel, "_resourceUnloader", Unloader(targetGo, scanGroup));
            Set(targetPanel, "_panelAlpha", scanAlpha);
            Set(targetPanel, "_lookDownBgGo", Ui("LookDown", targetGo.transform, false));
            Set(targetPanel, "_characterTagName", Text("CharacterTag", targetGo.transform));
            Set(targetPanel, "_loaderGo", Ui("Loading", targetGo.transform, false));

            // The scan list is built only now because its sections need the locked and item panels
            // created above.
            ScanListCharacters scanList = BuildScanList(scan.transform, lockedPanel, itemPanel);

            // The intro carousel.
            GameObject introGo = Ui("IntroCarousel", canvas.transform, false);
            // Clip is added before the carousel component.
            Clip(introGo);
            Carousel_Intro intro = introGo.AddComponent<Carousel_Intro>();
            intro.PageSpacing = 100;
            Set(intro, "backButtonGo", Ui("Back", introGo.transform).AddComponent<Button>());
            Set(intro, "infoBtn", Ui("Info", introGo.transform));
            Transform indicators = Ui("Pages", introGo.transform).transform;
            // Four page indicators are built, each with an Off and an On child.
            for (int i = 0; i < 4; i++)
            {
                Transform page = Ui("Page" + (i + 1), indicators).transform;
                Ui("Off", page);
                Ui("On", page);
            }
            Set(intro, "pageIndicatorRoot", indicators);

            // The collection screen.
            GameObject collectiblesGo = Ui("CollectiblesPanel", canvas.transform, false);
            CollectiblesPanel collectibles = collectiblesGo.AddComponent<CollectiblesPanel>();
            GameObject scrollGo = Ui("Scroll", collectiblesGo.transform);
            ScrollView scroll = scrollGo.AddComponent<ScrollView>();
            scroll.ScrollContent = Ui("Content", scrollGo.transform).GetComponent<RectTransform>();
            GameObject sectionsGo = Ui("Sections", scroll.ScrollContent);
            MulitpleGridLayout grids = sectionsGo.AddComponent<MulitpleGridLayout>();
            List<CollectibleSection> sections = new List<CollectibleSection>();
            List<GridLayoutGroup> gridGroups = new List<GridLayoutGroup>();
            // Sections are built in the order AVAILABLE, UNLOCKED, LOCKED. DataSetService later
            // takes sections[0] and sections[1] by index, so this order must hold.
            foreach (CollectibleSection.CollectibleType type in new[] { CollectibleSection.CollectibleType.AVAILABLE, CollectibleSection.CollectibleType.UNLOCKED, CollectibleSection.CollectibleType.LOCKED })
            {
                // The section (its header, and for AVAILABLE its "no pins" message) and its group of pins
                // are siblings: the panel hides the section while it fills the grid, and the layout hides
                // an empty group.
                GameObject sectionGo = Ui(type + "Section", sectionsGo.transform);
                CollectibleSection section = sectionGo.AddComponent<CollectibleSection>();
                // The grid sits under a sibling object named like "AVAILABLEGroup", not under the
                // section, and lays out four columns.
                GridLayoutGroup grid = Ui("Grid", Ui(type + "Group", sectionsGo.transform).transform).AddComponent<GridLayoutGroup>();
                grid.constraintCount = 4;
                Set(section, "type", type);
                Set(section, "gridLayout", grid);
                Set(section, "collectibleItemPanel", itemPanel);
                Set(section, "lockedItemPanel", lockedPanel);
                // Only the AVAILABLE section gets the "no pins" message.
                if (type == CollectibleSection.CollectibleType.AVAILABLE)
                {
                    GameObject message = Ui("NoPinsMessage", sectionGo.transform);
                    CollectibleMsg collectibleMsg = message.AddComponent<CollectibleMsg>();
                    Set(collectibleMsg, "_headerText", Text("Header", message.transform));
                    Set(collectibleMsg, "_bodyText", Text("Body", message.transform));
                    Set(section, "showMessageGo", message);
                }
                // Every section's "tap for info" hint starts inactive.
                Set(section, "_textTapForInfoGo", Ui("TapForInfo", sectionGo.transform, false));
                sections.Add(section);
                gridGroups.Add(grid);
            }
            GameObject exclusiveGo = Ui("ExclusiveSection", sectionsGo.transform);
            ExclusiveSection exclusiveSection = exclusiveGo.AddComponent<ExclusiveSection>();
            // Unlike the three sections, the exclusive grid is a child of its section, with three
            // columns. It is appended last, so the layout's list holds the three section grids and
            // then this one.
            GridLayoutGroup exclusiveGrid = Ui("Grid", exclusiveGo.transform).AddComponent<GridLayoutGroup>();
            exclusiveGrid.constraintCount = 3;
            gridGroups.Add(exclusiveGrid);
            List<ExclusiveItem> exclusiveItems = new List<ExclusiveItem>();
            // Six fixed exclusive slots, Exclusive1 to Exclusive6, each with unlocked and locked
            // images and two texts.
            for (int i = 0; i < 6; i++)
            {
                GameObject itemGo = Ui("Exclusive" + (i + 1), exclusiveGrid.transform);
                itemGo.AddComponent<Button>();
                ExclusiveItem item = itemGo.AddComponent<ExclusiveItem>();
                GameObject unlocked = Ui("image-unlocked", itemGo.transform);
                unlocked.AddComponent<Image>();
                Ui("icon", unlocked.transform);
                Set(item, "unlockedImageGo", unlocked);
                Set(item, "lockedImageGo", Ui("image-locked", itemGo.transform));
                Set(item, "_lockedText", Text("LockedText", itemGo.transform));
                Set(item, "_unlockedText", Text("UnlockedText", itemGo.transform));
                exclusiveItems.Add(item);
            }
            Set(exclusiveSection, "_collectibleItemPanel", itemPanel);
            Set(exclusiveSection, "_exclusiveItems", exclusiveItems);
            Set(grids, "_gridGroups", gridGroups);
            Set(collectibles, "collectibleSections", sections);
            Set(collectibles, "_exclusiveSection", exclusiveSection);
            Set(collectibles, "multiGroupLayout", grids);
            Set(collectibles, "_collectibleItemPanel", itemPanel);
            Set(collectibles, "_scrollView", scroll);

            // The detail carousel of unlocked pins and exclusives.
            CanvasGroup itemGroup = itemPanelGo.AddComponent<CanvasGroup>();
            itemGroup.alpha = 0f;
            PanelAlpha itemAlpha = itemPanelGo.AddComponent<PanelAlpha>();
            // Labels gives one object per faction name.
            Set(itemPanel, "labels", Labels(itemPanelGo.transform));
            Set(itemPanel, "characterText", Text("Character", itemPanelGo.transform));
            Set(itemPanel, "factionText", Text("Faction", itemPanelGo.transform));
            Set(itemPanel, "counterText", Text("Counter", itemPanelGo.transform));
            GameObject carouselGo = Ui("Carousel", itemPanelGo.transform);
            Clip(carouselGo);
            Carousel_CollectibleItem carousel = carouselGo.AddComponent<Carousel_CollectibleItem>();
            carousel.PageSpacing = 100;
            // The item carousel is book-ended.
            carousel.IsBookEnded = true;
            Set(itemPanel, "_carousel", carousel);
            Set(itemPanel, "_2DRoot", Ui("Items", carouselGo.transform).transform);
            // The two item prefabs are built now, with the keys Register gave them.
            Set(itemPanel, "_unlockedPinPrefab", Engine.BuildPrefab("solvibex/unlocked-pin-item.prefab"));
            Set(itemPanel, "_exclusiveItemPrefab", Engine.BuildPrefab("solvibex/exclusive-item.prefab"));
            Set(itemPanel, "leftArrowBtn", Ui("LeftArrow", itemPanelGo.transform));
            Set(itemPanel, "rightArrowBtn", Ui("RightArrow", itemPanelGo.transform));
            Set(itemPanel, "movieOverlay", Ui("MovieOverlay", itemPanelGo.transform).AddComponent<CanvasGroup>());
            // The item panel gets the medal root and the medal display root from World.
            Set(itemPanel, "_medalRoot", medalRoot);
            Set(itemPanel, "_medalDisplayRoot", medalDisplayRoot);
            Set(itemPanel, "_gridlayout", Ui("Layout", itemPanelGo.transform).AddComponent<GridLayoutGroup>());
            GameObject share = Ui("Share", itemPanelGo.transform);
            share.AddComponent<Button>();
            GameObject save = Ui("Save", itemPanelGo.transform);
            save.AddComponent<Button>();
            Set(itemPanel, "_shareBtnGo", share);
            Set(itemPanel, "_saveBtnGo", save);
            Set(itemPanel, "_copyBtnGo", Ui("Copy", itemPanelGo.transform));
            // The hologram has its own hidden CanvasGroup, shown while IsHologram is set. Its
            // message holds faction, character and bio texts plus a thumbnail, but only the
            // message root is handed over.
            GameObject hologram = Ui("Hologram", itemPanelGo.transform);
            CanvasGroup hologramGroup = hologram.AddComponent<CanvasGroup>();
            hologramGroup.alpha = 0f;
            Transform hologramMsg = Ui("HologramMsg", hologram.transform).transform;
            Text("Faction", hologramMsg);
            Text("Character", hologramMsg);
            Text("Bio", hologramMsg);
            Ui("Thumb", hologramMsg).AddComponent<Image>();
            Set(itemPanel, "_hologramMsg", hologramMsg);
            // Two unloaders are made here: one for the hologram, tied to its group, and one for
            // the whole item panel, tied to itemGroup.
            Set(itemPanel, "_holoResourceUnloader", Unloader(hologram, hologramGroup));
            Set(itemPanel, "_medalResourceUnloader", Unloader(itemPanelGo, itemGroup));
            Set(itemPanel, "_hologramTapText", Ui("HologramTap", itemPanelGo.transform));
            Set(itemPanel, "_panelAlpha", itemAlpha);

            // The locked-item info.
            Set(lockedPanel, "characterText", Text("Character", lockedGo.transform));
            Set(lockedPanel, "factionText", Text("Faction", lockedGo.transform));
            Set(lockedPanel, "labels", Labels(lockedGo.transform));
            // A single poster frame and a multi-poster root with three frames, Frame1 to Frame3,
            // each holding a Poster image.
            GameObject single = Ui("SinglePoster", lockedGo.transform);
            Set(lockedPanel, "_singlePosterRoot", single);
            Set(lockedPanel, "_singlePosterImage", Ui("Poster", Ui("Frame", single.transform).transform).AddComponent<Image>());
            GameObject multi = Ui("MultiPoster", lockedGo.transform);
            Transform multiRoot = Ui("root", multi.transform).transform;
            List<Image> posters = new List<Image>();
            for (int i = 0; i < 3; i++) posters.Add(Ui("Poster", Ui("Frame" + (i + 1), multiRoot).transform).AddComponent<Image>());
            Set(lockedPanel, "_multiPosterRoot", multi);
            Set(lockedPanel, "_multiPosterImages", posters);
            // The locked panel's CanvasGroup exists only for its unloader; the panel itself is
            // shown by activation.
            Set(lockedPanel, "_resourceUnloader", Unloader(lockedGo, lockedGo.AddComponent<CanvasGroup>()));

            // Photo review, video replay, capture trackbars, toast and watermark.
            GameObject photoGo = Ui("PhotoView", canvas.transform, false);
            photoGo.AddComponent<RawImage>();
            photoGo.AddComponent<AspectRatioFitter>();
            PhotoView photoView = photoGo.AddComponent<PhotoView>();
            GameObject replayGo = Ui("VideoView", canvas.transform, false);
            MediaPlayerCtrl videoView = replayGo.AddComponent<MediaPlayerCtrl>();
            // The video camera's preview image sits inside the replay view, so it shows only while
            // IsReplay keeps that view active.
            videoCamera.PreviewImage = Ui("VideoPreview", replayGo.transform).AddComponent<RawImage>();
            GameObject captureBar = Ui("CaptureTrackbar", scan.transform);
            // The capture trackbar sits under the scan panel and gets the same blank-clip
            // Animation as the carousels.
            Clip(captureBar);
            TrackbarView captureTrackbar = captureBar.AddComponent<TrackbarView>();
            GameObject toastGo = Ui("Toast", canvas.transform);
            CanvasGroup toastGroup = toastGo.AddComponent<CanvasGroup>();
            // The toast starts hidden. SolviBexScreens shows it for two seconds after each
            // DoToast.
            toastGroup.alpha = 0f;
            toastGo.AddComponent<Text>();
            LocalizationText toast = toastGo.AddComponent<LocalizationText>();
            WaterMark waterMark = Go("WaterMark", null).AddComponent<WaterMark>();
            // The watermark gets blank textures of fixed sizes and one new material.
            Set(waterMark, "_photoTexture", new Texture2D(917, 100));
            Set(waterMark, "_videoTexture", new Texture2D(750, 160));
            Set(waterMark, "_alphaMat", Mat());

            // Services and the data holders.
            GameObject services = Go("Services", null);
            services.AddComponent<LoaderService>();
            services.AddComponent<CameraService>();
            TrackerService tracker = services.AddComponent<TrackerService>();
            tracker.DataSetXml = new List<TextAsset>();
            tracker.DataSetDat = new List<TextAsset>();
            // Each data set adds its .xml and its .dat at the same index, so DataSetXml[i] pairs
            // with DataSetDat[i]. The files are read from disk while the scene is being built.
            foreach (string dataSet in new[] { "fenlalor_rennezo_solvibex_speckles", "fenlalor_rennezo_solvibex_characters" })
            {
                tracker.DataSetXml.Add(DataSetFile(dataSet + ".xml"));
                tracker.DataSetDat.Add(DataSetFile(dataSet + ".dat"));
            }
            DataService data = services.AddComponent<DataService>();
            // The landmark list's address points at this machine's copy.
            data.WebPath = new Uri(Path.Combine(Application.streamingAssetsPath, "solvibex_locations.json")).AbsoluteUri;
            // The GPS service is set to sync to the device.
            services.AddComponent<GpsService>().SyncToDevice = true;
            services.AddComponent<TimeService>();
            SolviBexAudioService audio = services.AddComponent<SolviBexAudioService>();
            // Each of the eleven named fields gets an empty AudioClip named after it without the
            // leading underscore, e.g. "_cameraSound" gives "cameraSound".
            foreach (string clip in new[] { "_arRevealedSound", "_backToSWAppSound", "_buttonClickSound", "_cameraSound", "_hologramOpenSound", "_landmarkARActiveSound", "_landmarkARAmbience", "_pinUnlockedSound", "_swipeLeftSound", "_swipeRightSound", "_landmarkShipSound" })
                Set(audio, clip, new AudioClip { name = clip.TrimStart('_') });
            audio.ClickSound = new AudioClip { name = "click" };
            audio.DetectSound = new AudioClip { name = "detect" };
            // Glitch sounds are an empty array, not null.
            audio.GlitchSounds = new AudioClip[0];
            Set(audio, "audioSourcePrefab", Engine.BuildPrefab("solvibex/audio-source.prefab"));
            AssetLoader_Images images = services.AddComponent<AssetLoader_Images>();
            List<Sprite> rewards = new List<Sprite>();
            // Three empty sprites named exclusive_item_4 to exclusive_item_6 stand in the reward
            // list.
            foreach (string reward in new[] { "exclusive_item_4", "exclusive_item_5", "exclusive_item_6" })
                rewards.Add(new Sprite { name = reward });
            Set(images, "_rewardSprites", rewards);
            services.AddComponent<DownloadManagerService>();
            DataSetService dataSets = services.AddComponent<DataSetService>();
            Set(dataSets, "_targetTrackedPanel", targetPanel);
            // sections[0] is AVAILABLE and sections[1] is UNLOCKED, following the build loop's
            // order.
            Set(dataSets, "_availableSection", sections[0]);
            Set(dataSets, "_unlockedSection", sections[1]);
            Set(dataSets, "_multiGridLayout", grids);
            // DataSetService and TriggerData share the same characters root.
            Set(dataSets, "_parentTransform", characterRoot);
            services.AddComponent<StringService>();
            services.AddComponent<CallbackService>();
            TriggerData triggerData = services.AddComponent<TriggerData>();
            Set(triggerData, "_characterRoot", characterRoot);
            services.AddComponent<CollectibleData>();

            // The app itself, with its animator and the screens its states show.
            GameObject app = Go("SolviBex", null);
            // No controller is assigned to this Animator. SolviBexScreens, added further down on
            // the same object, drives it.
            Animator animator = app.AddComponent<Animator>();
            SolviBexApp solviBex = app.AddComponent<SolviBexApp>();
            Set(solviBex, "TargetGroup", targetGroup);
            Set(solviBex, "VideoCamera", videoCamera);
            Set(solviBex, "CaptureTrackbarView", captureTrackbar);
            Set(solviBex, "PhotoView", photoView);
            Set(solviBex, "VideoView", videoView);
            Set(solviBex, "ToastText", toast);
            Set(solviBex, "_groupTrackers", groupTrackers);
            Set(solviBex, "_targetPanel", targetPanel);
            Set(solviBex, "_collectibleItemPanel", itemPanel);
            Set(solviBex, "_landmarkGyro", landmarkGyro);
            Set(solviBex, "_introCarousel", intro);
            Set(solviBex, "_landmarkRoot", landmarkRoot);
            Set(solviBex, "_panelScanAlpha", scanAlpha);

            // The debug panel.
            GameObject debugGo = Ui("DebugPanel", canvas.transform, false);
            DebugPanel debug = debugGo.AddComponent<DebugPanel>();
            // The field named "ffa" receives the app component.
            Set(debug, "ffa", solviBex);
            Set(debug, "collectibleItemPanel", itemPanel);
            Set(debug, "dayText", Text("Day", debugGo.transform));
            Set(debug, "landmarkText", Text("Landmark", debugGo.transform));
            Set(debug, "debugText", Text("Debug", debugGo.transform));
            Set(debug, "gpsStatus", Text("GpsStatus", debugGo.transform));
            Set(debug, "debugGps", Ui("DebugGps", debugGo.transform).AddComponent<InputField>());
            Set(debug, "debugGpsRead", Ui("DebugGpsRead", debugGo.transform).AddComponent<InputField>());
            Set(debug, "_appVersionText", Text("Version", debugGo.transform));

            // The screens component is added last, once every panel it switches exists.
            SolviBexScreens screens = app.AddComponent<SolviBexScreens>();
            screens.Animator = animator;
            screens.Scan = scanGroup;
            screens.Item = itemGroup;
            screens.Hologram = hologramGroup;
            screens.Intro = introGo;
            screens.Collectibles = collectiblesGo;
            screens.Locked = lockedGo;
            screens.Debug = debugGo;
            screens.Review = photoGo;
            screens.Replay = replayGo;
            screens.Toast = toastGroup;
        }

        /// <summary>
        /// Three wave sections of five items give fifteen character slots. Each section gets both
        /// detail panels.
        /// </summary>
        static ScanListCharacters BuildScanList(Transform parent, LockedItemPanel lockedPanel, CollectibleItemPanel itemPanel)
        {
            GameObject listGo = Ui("ScanList", parent);
            ScanListCharacters list = listGo.AddComponent<ScanListCharacters>();
            GameObject slideGo = Ui("Slides", listGo.transform);
            SlideMenu slide = slideGo.AddComponent<SlideMenu>();
            slide.Content = Ui("Content", slideGo.transform).GetComponent<RectTransform>();
            List<CharacterSection> sections = new List<CharacterSection>();
            for (int f = 0; f < 3; f++)
            {
                GameObject sectionGo = Ui("Wave" + (f + 1), slide.Content);
                CharacterSection section = sectionGo.AddComponent<CharacterSection>();
                List<CharacterScanItem> items = new List<CharacterScanItem>();
                for (int i = 0; i < 5; i++)
                {
                    GameObject itemGo = Ui("Character" + (i + 1), sectionGo.transform);
                    CharacterScanItem item = itemGo.AddComponent<CharacterScanItem>();
                    Set(item, "characterText", Text("Name", itemGo.transform));
                    Set(item, "characterIconBtn", Ui("Icon", itemGo.transform).AddComponent<Button>());
                    Set(item, "lockedBg", Ui("Locked", itemGo.transform));
                    Set(item, "unlockedBg", Ui("Unlocked", itemGo.transform));
                    items.Add(item);
                }
                Set(section, "characters", items);
                Set(section, "lockedItemPanel", lockedPanel);
                Set(section, "itemPanel", itemPanel);
                sections.Add(section);
            }
            Set(list, "characterSections", sections);
            Set(list, "factionHeader", Text("Faction", listGo.transform));
            Set(list, "waveHeader", Text("Wave", listGo.transform));
            Set(list, "labels", Labels(listGo.transform));
            // Locked entries use gray; three faction colors are listed, in the order white, red,
            // blue.
            Set(list, "normalLockedColor", Color.gray);
            Set(list, "factionColors", new List<Color> { Color.white, Color.red, Color.blue });
            Set(list, "slideMenu", slide);
            return list;
        }

        // ---- prefabs ----

        static GameObject CharacterPrefab(string name)
        {
            // The root is named after the prefab, e.g. "storm_trooper", with a "model" child.
            // Every build creates a fresh CharacterEffectProfile.
            GameObject root = new GameObject(name);
            Model("model").transform.SetParent(root.transform, false);
            ScanCharacter character = root.AddComponent<ScanCharacter>();
            Set(character, "_effectProfile", ScriptableObject.CreateInstance<CharacterEffectProfile>());
            return root;
        }

        static GameObject Model(string name)
        {
            // Model holds only a MeshRenderer, with no mesh assigned.
            GameObject model = new GameObject(name);
            model.AddComponent<MeshRenderer>();
            return model;
        }

        /// <summary>A pin of the collection screen: image, loader, seen mark, NEW label, days-left message.</summary>
        static GameObject PinPrefab()
        {
            // In this pin prefab, the "seen" mark, the message and the loader background start
            // inactive. The unlocked-pin-item prefab builds its loader background active instead.
            GameObject pin = Ui("pin", null);
            pin.AddComponent<Button>();
            Image image = Ui("image", pin.transform).AddComponent<Image>();
            GameObject loaderGo = Ui("loader", pin.transform);
            global::Loader loader = loaderGo.AddComponent<global::Loader>();
            Set(loader, "_loaderAnim", Ui("spinner", loaderGo.transform));
            Ui("seen", pin.transform, false);
            GameObject label = Ui("new", pin.transform);
            Text("text", label.transform);
            GameObject message = Ui("message", pin.transform, false);
            PinCollectibleMsg msg = message.AddComponent<PinCollectibleMsg>();
            Set(msg, "_text", Text("text", message.transform));
            UnlockedPin unlocked = pin.AddComponent<UnlockedPin>();
            Set(unlocked, "pinIcon", image);
            Set(unlocked, "_loaderBg", Ui("loader-bg", pin.transform, false));
            return pin;
        }

        static GameObject UnlockedPinItemPrefab()
        {
            // Here the loader background starts active and the "new" label inactive.
            GameObject item = Ui("unlocked-pin-item", null);
            item.AddComponent<Button>();
            UnlockedPin pin = item.AddComponent<UnlockedPin>();
            Set(pin, "pinIcon", Ui("icon", item.transform).AddComponent<Image>());
            Set(pin, "_loaderBg", Ui("loader-bg", item.transform));
            Set(pin, "newlyPinLabel", Ui("new", item.transform, false));
            return item;
        }

        static GameObject ExclusiveItemPrefab()
        {
            GameObject item = Ui("exclusive-item", null);
            item.AddComponent<Button>();
            Ui("image", item.transform).AddComponent<Image>();
            // The animated "gif" child starts inactive; the static image child stays active.
            GameObject gif = Ui("gif", item.transform, false);
            gif.AddComponent<Image>();
            gif.AddComponent<AnimatedSprite>();
            ExclusiveItem exclusive = item.AddComponent<ExclusiveItem>();
            Set(exclusive, "newlyPinLabel", Ui("new", item.transform, false));
            return item;
        }

        /// <summary>
        /// Both fighters are children with their own Animators, kept by LandmarkAR; the root also
        /// gets an Animator.
        /// </summary>
        static GameObject LandmarkPrefab()
        {
            GameObject root = new GameObject("landmark-ar");
            root.AddComponent<Animator>();
            LandmarkAR landmark = root.AddComponent<LandmarkAR>();
            GameObject left = new GameObject("TieFighterLeft");
            left.transform.SetParent(root.transform, false);
            GameObject right = new GameObject("TieFighterRight");
            right.transform.SetParent(root.transform, false);
            landmark.TieFighterLeft = left.AddComponent<Animator>();
            landmark.TieFighterRight = right.AddComponent<Animator>();
            return root;
        }

        // ---- helpers ----

        static GameObject Go(string name, Transform parent, bool active = true)
        {
            // Go gives a plain Transform, unlike Ui. The active flag is applied after parenting.
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static GameObject Ui(string name, Transform parent, bool active = true)
        {
            // The object's active flag is already set before the RectTransform is added.
            GameObject go = Go(name, parent, active);
            go.AddComponent<RectTransform>();
            return go;
        }

        static Text Text(string name, Transform parent)
        {
            // Every Text gets its own child object.
            return Ui(name, parent).AddComponent<Text>();
        }

        /// <summary>The three faction labels (DROIDS, RESISTANCE, FIRST ORDER).</summary>
        static List<GameObject> Labels(Transform parent)
        {
            // There is one object per entry of TriggerData.FactionNames, in that order, named
            // "Label " plus the faction name.
            return TriggerData.FactionNames.Select(f => Ui("Label " + f, parent)).ToList();
        }

        static ResourceUnloader Unloader(GameObject go, CanvasGroup group)
        {
            ResourceUnloader unloader = go.AddComponent<ResourceUnloader>();
            // The unloader is given the CanvasGroup passed in, which may belong to another object,
            // as for the target panel.
            Set(unloader, "_canvasGroup", group);
            return unloader;
        }

        /// <summary>A legacy Animation holding one blank clip (what the carousels and trackbars sample).</summary>
        static void Clip(GameObject go)
        {
            Animation animation = go.AddComponent<Animation>();
            // The blank clip is named after the object it is on.
            animation.clip = new AnimationClip { name = go.name };
        }

        static Material Mat()
        {
            // Every call returns a new material on the "Unlit/Texture" shader.
            return new Material(Shader.Find("Unlit/Texture"));
        }

        /// <summary>A tracking data set file from StreamingAssets/Vuforia, as the scene's TextAsset.</summary>
        static TextAsset DataSetFile(string file)
        {
            return new TextAsset(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "Vuforia", file))) { name = file };
        }
    }

    /// <summary>
    /// Stands for the SolviBex scene's animator controller (an engine asset, not code): the states its
    /// triggers lead to and the screens each state and flag shows. The app reads the state back through
    /// the Animator ("app-scan", "app-intro", …), as on a device.
    /// </summary>
    public class SolviBexScreens : MonoBehaviour
    {
        public Animator Animator;
        /// <summary>
        /// Scan, Item, Hologram and Toast are shown through their alpha; the GameObject fields are
        /// shown by activation.
        /// </summary>
        public CanvasGroup Scan, Item, Hologram, Toast;
        public GameObject Intro, Collectibles, Locked, Debug, Review, Replay;

        /// <summary>
        /// Each trigger leads to a fixed state. ReturnPrevious maps to null, which means "go back
        /// to the remembered previous state".
        /// </summary>
        static readonly Dictionary<string, string> Transitions = new Dictionary<string, string>
        {
            { "DoIntro", "app-intro" }, { "DoIntroCollectibles", "app-introcollectibles" }, { "DoLoaded", "app-scan" },
            { "DoCollectibles", "app-collectibles" }, { "DoScan", "app-scan" }, { "DoTargetTracked", "app-targetTracked" },
            { "DoBack", "app-scan" }, { "ReturnPrevious", null }
        };

        /// <summary>
        /// The scene starts in "app-loading", which Start plays at once.
        /// </summary>
        string _state = "app-loading";
        string _previous = "app-scan";
        /// <summary>
        /// The toast's remaining time in seconds; it goes below zero once the toast is over.
        /// </summary>
        float _toastTime;

        protected void Start()
        {
            Animator.Play(_state);
        }

        protected void LateUpdate()
        {
            // Every set trigger is handled in table order. If several are set in one frame, each
            // transition runs in turn and the last one decides the state.
            foreach (KeyValuePair<string, string> transition in Transitions)
            {
                if (!Animator.GetBool(transition.Key)) continue;
                // The trigger is cleared so the same transition does not fire again next frame.
                Animator.ResetTrigger(transition.Key);
                // next is read before _previous is updated, so ReturnPrevious goes to the state
                // remembered before this step.
                string next = transition.Value ?? _previous;
                // Intro states are never remembered, and loading is remembered as "app-scan".
                // Example: from app-collectibles, DoTargetTracked remembers app-collectibles, and
                // a later ReturnPrevious goes back to it. From app-intro, DoScan leaves _previous
                // unchanged.
                if (!_state.StartsWith("app-intro")) _previous = _state == "app-loading" ? "app-scan" : _state;
                _state = next;
                Animator.Play(_state);
            }
            if (Animator.GetBool("DoToast"))
            {
                Animator.ResetTrigger("DoToast");
                // Each DoToast restarts the two-second timer, even if a toast is already showing.
                _toastTime = 2f;
            }
            _toastTime -= Time.deltaTime;

            // The scan panel is visible in both the scan state and the target-tracked state.
            Scan.alpha = _state == "app-scan" || _state == "app-targetTracked" ? 1f : 0f;
            Item.alpha = Animator.GetBool("IsCollectibleItem") ? 1f : 0f;
            Hologram.alpha = Animator.GetBool("IsHologram") ? 1f : 0f;
            Toast.alpha = _toastTime > 0f ? 1f : 0f;
            // The intro is shown for both "app-intro" and "app-introcollectibles" because it is
            // matched by prefix.
            Show(Intro, _state.StartsWith("app-intro"));
            Show(Collectibles, _state == "app-collectibles");
            Show(Locked, Animator.GetBool("IsLockedItem"));
            Show(Debug, Animator.GetBool("debugPanel"));
            Show(Review, Animator.GetBool("IsReview"));
            Show(Replay, Animator.GetBool("IsReplay"));
        }

        static void Show(GameObject go, bool show)
        {
            // SetActive is called only when the state actually changes.
            if (go.activeSelf != show) go.SetActive(show);
        }
    }
}
