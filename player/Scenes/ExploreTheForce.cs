// Builder of the ExploreTheForce scene ("exploretheforce", 007_Trigger), loaded by its launcher's SceneLauncher:
// ExploreTheForceApp with its services, panels and the inspector fields they read. The scene's text assets (the
// tracking dataset and the quiz) ship beside it in its bundle folder; art and sounds are blank placeholders.
using System.Collections.Generic;
using System.IO;
using Trigger;
using Trigger.Service;
using Trigger.Utils;
using Trigger.View;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using AudioServiceEtf = Trigger.Service.ExploreTheForceAudioService.ExploreTheForceAudioService;
using Side = Trigger.Service.QuizService.Side;
using static Player.Scenes.Fields;

namespace Player.Scenes
{
    /// <summary>
    /// Static builder for one scene; it registers no prefabs, unlike the Dalradex builder.
    /// </summary>
    public static class ExploreTheForce
    {
        public static void Register()
        {
            // Only the scene key is stored; Build runs when the engine asks for "exploretheforce".
            Engine.SceneBuilders["exploretheforce"] = Build;
        }

        static void Build()
        {
            GameObject root = new GameObject("ExploreTheForceApp");
            // Layer 1 gets its two states here. Base-layer states are added to this same
            // controller at the end of Build, after it is assigned to the animator.
            Animator animator = root.AddComponent<Animator>();
            // The reticle layer (1) of the app's controller: a state per trigger, each with its clip.
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.AddState(1, new AnimationClip { name = "reticle_success", length = 1f });
            controller.AddState(1, new AnimationClip { name = "reticle_normal", length = 1f });
            animator.runtimeAnimatorController = controller;
            ExploreTheForceApp app = root.AddComponent<ExploreTheForceApp>();

            // Cameras: the AR camera (main) and the picture service's own camera.
            GameObject arCamera = Obj("ARCamera", null);
            arCamera.tag = "MainCamera";
            arCamera.AddComponent<Camera>();
            // The AR camera carries the VuforiaBehaviour. Its child background plane's
            // MeshRenderer is handed to the app as _videoBgMeshRenderer.
            arCamera.AddComponent<VuforiaBehaviour>();
            GameObject background = Obj("BackgroundPlane", arCamera.transform);
            background.AddComponent<BackgroundPlaneBehaviour>();
            MeshRenderer videoBg = background.AddComponent<MeshRenderer>();
            // TargetGroup is a scene-root object handed to the app as _targetGroup.
            Transform targets = Obj("TargetGroup", null).transform;

            // The screen.
            GameObject canvasGo = Obj("Canvas", root.transform);
            canvasGo.AddComponent<Canvas>().worldCamera = TriggerApps.UiCamera();
            Transform canvas = canvasGo.AddComponent<RectTransform>();
            GameObject scan = Obj("ScanPanel", canvas);
            scan.AddComponent<CanvasGroup>();
            PanelAlpha panelAlpha = scan.AddComponent<PanelAlpha>();
            Animator scanButton = Obj("ScanButton", scan.transform).AddComponent<Animator>();
            GameObject exitPanel = Obj("ExitFeaturePanel", canvas);
            Text toast = Label("Toast", canvas, "");
            GameObject photo = Obj("PhotoView", canvas);
            photo.AddComponent<RawImage>();
            photo.AddComponent<AspectRatioFitter>();
            PhotoView photoView = photo.AddComponent<PhotoView>();

            // BuildQuiz returns the panel and passes the carousel out. The app gets the carousel,
            // while the scan-product and reveal panels both get the same QuizPanel.
            QuizPanel quiz = BuildQuiz(canvas, out QuizCarousel carousel);

            GameObject scanProductGo = Obj("ScanProductPanel", canvas);
            // Set returns the component it filled, so the panel can be kept and handed to the
            // debug panel and the app.
            ScanProductPanel scanProduct = Set(scanProductGo.AddComponent<ScanProductPanel>(),
                "_quizPanel", quiz, "_skipQuizBtnGo", Obj("SkipQuizButton", scanProductGo.transform));

            GameObject revealGo = Obj("RevealPanel", canvas);
            RevealPanel reveal = Set(revealGo.AddComponent<RevealPanel>(),
                "_lightSideGo", new List<GameObject> { Obj("LightSide", revealGo.transform) },
                "_darkSideGo", new List<GameObject> { Obj("DarkSide", revealGo.transform) },
                "_lightViewPhoto", Obj("LightPhoto", revealGo.transform).AddComponent<RawImage>(),
                "_darkViewPhoto", Obj("DarkPhoto", revealGo.transform).AddComponent<RawImage>(),
                "_disableGos", new List<GameObject> { Obj("PhotoFrame", revealGo.transform) },
                "_finalImageView", Obj("FinalImage", revealGo.transform).AddComponent<RawImage>(),
                "_quizPanel", quiz);

            GameObject exclusiveGo = Obj("ExclusivePanel", canvas);
            // The exclusive panel's image is an Image on its own object.
            ExclusivePanel exclusive = Set(exclusiveGo.AddComponent<ExclusivePanel>(), "_image", exclusiveGo.AddComponent<Image>());

            ProductsPanel products = BuildProducts(canvas);
            GameObject viewGo = Obj("ProductViewPanel", canvas);
            Transform logos = Obj("Logos", viewGo.transform).transform;
            // The three logos are listed in the same order as the product types in BuildProducts:
            // cereal, Chex Mix, Go-Gurt.
            Set(viewGo.AddComponent<ProductViewPanel>(),
                "_productImage", Obj("ProductImage", viewGo.transform).AddComponent<Image>(),
                "_logos", new List<GameObject> { Obj("LogoCereal", logos), Obj("LogoChexMix", logos), Obj("LogoGogurt", logos) });

            GameObject debugGo = Obj("DebugPanel", canvas);
            // The debug panel holds the app and the scan-product panel. Its object is shown
            // through the "debugPanel" flag set further down.
            Set(debugGo.AddComponent<ExploreTheForceDebugPanel>(),
                "debugText", Label("DebugText", debugGo.transform, ""),
                "_gmProductText", Label("ProductText", debugGo.transform, ""),
                "_appVersionText", Label("VersionText", debugGo.transform, ""),
                "_exploreTheForceApp", app, "_scanProductPanel", scanProduct);

            // Both anchors are children of the root. The two controllers for the scan button
            // differ only by name, one normal and one pulsing.
            Set(app,
                "PhotoView", photoView, "_panelAlpha", panelAlpha, "_carouselQuiz", carousel, "_revealPanel", reveal,
                "_productPanel", products, "_scanProductPanel", scanProduct, "_exclusivePanel", exclusive,
                "_productViewTransform", viewGo.transform, "_leftAnchor", Obj("LeftAnchor", root.transform).transform,
                "_rightAnchor", Obj("RightAnchor", root.transform).transform, "_screenCanvasTransform", canvas,
                "_toastText", toast, "_targetGroup", targets, "_videoBgMeshRenderer", videoBg,
                "_exitFeaturePanel", exitPanel, "_scanBtnAnimator", scanButton,
                "_normalBtnAnim", new RuntimeAnimatorController { name = "scan-button" },
                "_pulseBtnAnim", new RuntimeAnimatorController { name = "scan-button-pulse" });

            // The services.
            GameObject services = Obj("Services", null);
            services.AddComponent<CameraService>();
            services.AddComponent<LoaderService>();
            TrackerService tracker = services.AddComponent<TrackerService>();
            // These reads happen while Build runs, so a missing data set or quiz.json throws here,
            // after the screen is built but before the photo camera and product data exist.
            tracker.DataSetXml = new List<TextAsset> { Asset("exploretheforce_products.xml") };
            tracker.DataSetDat = new List<TextAsset> { Asset("exploretheforce_products.dat") };
            Set(services.AddComponent<QuizService>(), "_textAsset", Asset("quiz.json"));
            // Three sounds are public fields set directly; the other five go through Set's name
            // and value pairs.
            AudioServiceEtf audio = services.AddComponent<AudioServiceEtf>();
            audio.ClickSound = Clip("click");
            audio.DetectSound = Clip("detect");
            audio.ShutterSound = Clip("shutter");
            Set(audio, "_answerEntryClip", Clip("answer-entry"), "_arSuccessClip", Clip("ar-success"),
                "_revealDarksideClip", Clip("reveal-darkside"), "_revealLightsideClip", Clip("reveal-lightside"),
                "_backToSWAppSound", Clip("back-to-app"));
            GameObject photoCamera = Obj("PhotoCamera", null);
            photoCamera.AddComponent<Camera>();
            // The picture service gets the same PhotoView the app holds, so both work on one view.
            Set(photoCamera.AddComponent<ExploreTheForcePictureService>(), "_photoView", photoView);
            BuildProductData(Obj("ProductData", null));

            // The screens (the base layer of the app's controller): the state each trigger leads to shows its panels and
            // hides the others (the call to action, the intro and a back from the scanner show none of these); the quiz
            // and the product view are already up under the screens whose buttons fill them. The debug panel shows by
            // its flag.
            AnimatorScreens screens = root.AddComponent<AnimatorScreens>();
            screens.Animator = animator;
            screens.Flags["debugPanel"] = debugGo;
            GameObject productsGo = products.gameObject, quizGo = quiz.gameObject;
            // Each trigger adds a base-layer state named after it; only non-null lists enter
            // States. DoScanProduct, for instance, maps to the scan-product panel plus the quiz.
            // DoProducts and DoProductViewToProducts share one panel pair, and a repeated trigger
            // would have its later list replace the earlier one through the indexer.
            foreach ((string trigger, GameObject[] panels) in new (string, GameObject[])[]
            {
                ("DoLoaded", null), ("DoIntro", null), ("DoBack", null), ("DoScan", new[] { scan }),
                ("DoScanProduct", new[] { scanProductGo, quizGo }), ("DoQuiz", new[] { quizGo }),
                ("DoProducts", new[] { productsGo, viewGo }), ("DoProductViewToProducts", new[] { productsGo, viewGo }),
                ("DoProductView", new[] { viewGo }), ("DoProductToProductView", new[] { viewGo }),
                ("DoPhotoConfirm", new[] { revealGo }), ("DoPhotoReview", new[] { photo }), ("DoReveal", new[] { revealGo }),
                ("DoExclusive", new[] { exclusiveGo }), ("product-to-exclusive", new[] { exclusiveGo })
            })
            {
                controller.AddState(0, new AnimationClip { name = trigger });
                if (panels != null) screens.States[trigger] = panels;
            }
        }

        /// <summary>The quiz: a carousel of five question sections of three answer buttons, and its page dots.</summary>
        static QuizPanel BuildQuiz(Transform canvas, out QuizCarousel carousel)
        {
            GameObject panel = Obj("QuizPanel", canvas);
            GameObject carouselGo = Obj("QuizCarousel", panel.transform);
            Animation pages = carouselGo.AddComponent<Animation>();
            pages.clip = new AnimationClip { name = "quiz-pages", length = 4f };
            // The carousel exists before the sections so each section can be handed it.
            // PageSpacing 1536 is the distance between pages, and the drag flag is passed in as
            // true.
            carousel = carouselGo.AddComponent<QuizCarousel>();
            carousel.PageSpacing = 1536;
            carousel.IsBookEnded = true;
            Transform dots = Obj("PageIndicator", panel.transform).transform;
            Set(carousel, "_pageIndicatorRoot", dots, "_disableDrag", true);
            List<QuizPanelSection> sections = new List<QuizPanelSection>();
            // The loop runs five times, so Dot1 to Dot5 and Question1 to Question5 are made in
            // step. Each dot has Off and On children, and each question is a child of the carousel
            // object.
            for (int i = 1; i <= 5; i++)
            {
                Transform dot = Obj("Dot" + i, dots).transform;
                Obj("Off", dot);
                Obj("On", dot);
                GameObject section = Obj("Question" + i, carouselGo.transform);
                List<Transform> buttons = new List<Transform>();
                for (int b = 1; b <= 3; b++)
                {
                    // Each answer has a Button, a normal and a selected image object, and an empty
                    // text label. The three transforms are handed to the section in order.
                    GameObject button = Obj("Answer" + b, section.transform);
                    button.AddComponent<Button>();
                    Obj("image-normal", button.transform);
                    Obj("image-selected", button.transform);
                    Label("Text", button.transform, "");
                    buttons.Add(button.transform);
                }
                sections.Add(Set(section.AddComponent<QuizPanelSection>(),
                    "_questionText", Label("QuestionText", section.transform, ""), "_quizCarousel", carousel, "_buttons", buttons));
            }
            // The QuizPanel gets the five sections in the order Question1 to Question5.
            return Set(panel.AddComponent<QuizPanel>(), "_carousel", carousel, "_quizSections", sections);
        }

        /// <summary>The products list: a section per product type with its item buttons and its two side badges.</summary>
        static ProductsPanel BuildProducts(Transform canvas)
        {
            GameObject panel = Obj("ProductsPanel", canvas);
            GameObject scroller = Obj("ProductScroller", panel.transform);
            ScrollView scrollView = scroller.AddComponent<ScrollView>();
            GameObject content = Obj("Content", scroller.transform);
            scrollView.ScrollContent = (RectTransform)content.transform;
            List<Product> sections = new List<Product>();
            // Each type becomes a section under the scroll content. Its item buttons come from
            // ProductData.GetItemsByProduct, so their count follows that method rather than a
            // fixed number here.
            foreach (ProductType type in new[] { ProductType.CEREAL, ProductType.CHEX_MIX, ProductType.GOGURT })
            {
                GameObject section = Obj("Product" + type, content.transform);
                List<GameObject> buttons = new List<GameObject>();
                foreach (ProductItem item in ProductData.GetItemsByProduct(type))
                {
                    GameObject button = Obj(item.ToString(), section.transform);
                    button.AddComponent<Button>();
                    buttons.Add(button);
                }
                // Besides its buttons, each section gets two badges named from the type plus
                // "_LIGHT" or "_DARK".
                sections.Add(Set(section.AddComponent<Product>(), "_productType", type, "_products", buttons,
                    "_lightSideTrans", SideBadge(type + "_LIGHT", section.transform), "_darkSideTrans", SideBadge(type + "_DARK", section.transform)));
            }
            return Set(panel.AddComponent<ProductsPanel>(), "_products", sections, "_productScrollView", scrollView);
        }

        static Transform SideBadge(string name, Transform parent)
        {
            // A badge carries an Animator, an Off child and a "button-anim" child with the Button.
            GameObject badge = Obj(name, parent);
            badge.AddComponent<Animator>();
            Obj("Off", badge.transform);
            Obj("button-anim", badge.transform).AddComponent<Button>();
            return badge.transform;
        }

        /// <summary>The catalogue's art: an item sprite per product, and each product's exclusive per side.</summary>
        static void BuildProductData(GameObject go)
        {
            ProductData data = go.AddComponent<ProductData>();
            // The local function builds one 200 by 300 item sprite per item, each named by
            // GetNameOfItem.
            List<ProductData.ItemSprite> Items(ProductType type)
            {
                List<ProductData.ItemSprite> list = new List<ProductData.ItemSprite>();
                foreach (ProductItem item in ProductData.GetItemsByProduct(type))
                    list.Add(new ProductData.ItemSprite { productItem = item, sprite = Art(ProductData.GetNameOfItem(item), 200, 300) });
                return list;
            }
            List<ProductData.ItemSpriteSide> exclusives = new List<ProductData.ItemSpriteSide>();
            // The nested loops pair ids by index: sides within types, so cereal light takes
            // ids[0], cereal dark ids[1], and so on to Go-Gurt dark at ids[5]. A seventh pairing
            // would throw IndexOutOfRangeException.
            string[] ids = { "EP8-349053", "EP8-349051", "EP8-349054", "EP8-349052", "EP8-349055", "EP8-349060" };
            int i = 0;
            foreach (ProductType type in new[] { ProductType.CEREAL, ProductType.CHEX_MIX, ProductType.GOGURT })
                foreach (Side side in new[] { Side.LIGHT, Side.DARK })
                {
                    // Each pairing gets a 512 by 512 sprite and a 1080 by 1920 download sprite,
                    // named by the id plus "-download".
                    exclusives.Add(new ProductData.ItemSpriteSide
                    {
                        type = type, side = side, sprite = Art(ids[i], 512, 512), downloadSprite = Art(ids[i] + "-download", 1080, 1920)
                    });
                    i++;
                }
            Set(data, "_itemCerealSprites", Items(ProductType.CEREAL), "_itemChexMixSprites", Items(ProductType.CHEX_MIX),
                "_itemGogurtSprites", Items(ProductType.GOGURT), "_exclusiveSprites", exclusives);
        }

        /// <summary>
        /// Unlike the Dalradex Obj, this one adds the RectTransform after parenting. A null parent
        /// leaves the object at the scene root without one.
        /// </summary>
        static GameObject Obj(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            // The screen's objects are laid out in rectangles.
            if (parent is RectTransform) go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>
        /// The label's object is made by Obj, so under the canvas it also gets a RectTransform.
        /// </summary>
        static Text Label(string name, Transform parent, string text)
        {
            Text label = Obj(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// Every clip here is 1 second long.
        /// </summary>
        static AudioClip Clip(string name) { return new AudioClip { name = name, length = 1f }; }

        static Sprite Art(string name, int width, int height)
        {
            Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A text asset of the scene, from its bundle folder.</summary>
        static TextAsset Asset(string file)
        {
            // The folder name is fixed here rather than read from Config, and ReadAllText throws
            // if the file is missing.
            string path = Path.Combine(Application.streamingAssetsPath, "exploretheforce_assets.unity3d", file);
            return new TextAsset(File.ReadAllText(path)) { name = file };
        }
    }
}
