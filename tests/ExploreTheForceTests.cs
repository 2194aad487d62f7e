// ExploreTheForce (007_Trigger): launched from the loader as the host does, then driven by the player's commands
// (button handlers and animation events as messages). Product scanning starts behind the tracking licence check,
// from a test's own call on the tracking stand-in.
using System.Linq;
using System.Reflection;
using Trigger;
using Trigger.Service;
using Trigger.View;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class ExploreTheForceTests
{
    /// <summary>
    /// With firstLaunch false, FirstLaunched is stored as 0 before launching, which the app reads
    /// as a later launch; the method waits for the app to appear, then one more second, before
    /// returning it.
    /// </summary>
    static ExploreTheForceApp Launch(bool firstLaunch = true)
    {
        Harness.Boot();
        if (!firstLaunch) PlayerPrefs.SetInt("FirstLaunched", 0);
        Harness.Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_exploretheforce.json");
        Assert.True(Harness.RunUntil(() => Harness.Find<ExploreTheForceApp>() != null));
        Harness.Send("wait 1");
        return Harness.Find<ExploreTheForceApp>();
    }

    /// <summary>Behind the licence check (a test's own call), then the app's 1.2 s wait and its dataset.</summary>
    static void BehindCheck()
    {
        VuforiaRuntime.InitForTests();
        // Two seconds outlast the 1.2 s wait, so the targets exist when this returns.
        Harness.Send("wait 2");
    }

    static Animator Anim { get { return Harness.Find<ExploreTheForceApp>().GetComponent<Animator>(); } }

    /// <summary>The screen the app last switched to (its transition animation event's log line).</summary>
    static string Screen { get { return Engine.Log.Last(l => l.StartsWith("Transition To: ")).Substring(15); } }

    /// <summary>A router method, then the transition animation's event.</summary>
    static void Go(string method)
    {
        // Router methods only start the transition; the screen changes when the animation event
        // arrives, which is sent here directly.
        Harness.Send("ExploreTheForceApp " + method);
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
    }

    static T Field<T>(object o, string name)
    {
        // Reads a private instance field by name from the runtime type and throws if no such field
        // exists.
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>Answers each quiz page with the answer of the given value, as a user taps it.</summary>
    static void AnswerQuiz(int value)
    {
        // Five quiz pages, numbered 1 to 5 in object names and 0 to 4 in QuizSections.
        for (int page = 1; page <= 5; page++)
        {
            QuizPanelSection section = Harness.Find<QuizPanel>().QuizSections[page - 1];
            // values and answers are parallel lists: this takes the answer text at the index of
            // the wanted value; if no answer has that value, IndexOf gives -1 and the indexer
            // throws.
            string answer = section.Question.answers[section.Question.values.IndexOf(value)];
            // The button index comes from matching each button's displayed text to the answer, not
            // from the answer's position in the question.
            int button = Field<System.Collections.Generic.List<Transform>>(section, "_buttons")
                .FindIndex(b => b.GetComponentInChildren<Text>().text == answer);
            // Each tap waits, up to 3 s, until the carousel has stopped turning.
            Assert.True(Harness.RunUntil(() => !Harness.Find<QuizCarousel>().IsTransitioning, 3));
            // Answer buttons are numbered from 1 in their names, so button index 0 is Answer1.
            Harness.Send("QuizPanel/QuizCarousel/Question" + page + "/Answer" + (button + 1) + " OnPointerClick");
            Harness.Send("QuizPanel ButtonEvent_Answered");
        }
    }

    [Fact]
    public void StartSetsFlagsReportsTheRefusedLicenceAndBehindItTagsEachTargetWithItsProduct()
    {
        Launch();
        Assert.True(Anim.GetBool("IsFirstLaunch"));
        Assert.False(Anim.GetBool("IsAndroid"));
        Assert.True(Anim.GetBool("CanShare"));
        Assert.True(Harness.Logged("Vuforia initialization failed: Invalid Key used"));
        Assert.True(Harness.Logged("camera authorization status: Authorized"));
        // Before the test's tracking call no trackable has been logged; only the refused licence
        // and the camera authorisation have.
        Assert.False(Harness.Logged("trackable behaviour:"));

        BehindCheck();
        // Behind the check the tracker holds 19 targets, each tagged with a product item and type
        // and placed under TargetGroup.
        var targets = Service<TrackerService>.I.GetTrackableBehaviours();
        Assert.Equal(19, targets.Count);
        TorraLiaTrackableEvent gogurt = targets.Single(t => t.TrackableName == "GOGURT_10_cottoncandystrawberrybanana").GetComponent<TorraLiaTrackableEvent>();
        Assert.Equal(ProductItem.GOGURT_10, gogurt.ProductItem);
        Assert.Equal(ProductType.GOGURT, gogurt.ProductType);
        Assert.Equal("TargetGroup", gogurt.transform.parent.name);
    }

    [Fact]
    public void RoutingGoesThroughTheIntroOnFirstLaunchAndBackReturnsToTheScanner()
    {
        Launch();
        // None of the content panels exist until the app routes to them.
        Assert.Null(GameObject.Find("QuizPanel") ?? GameObject.Find("RevealPanel") ?? GameObject.Find("ExclusivePanel") ?? GameObject.Find("ProductsPanel"));
        // Exiting the call to action only starts the transition; the change event then takes a
        // first launch to INTRO.
        Harness.Send("ExploreTheForceApp AnimEvent_ExitCTA");
        Assert.True(Anim.GetBool("transition-in"));
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("INTRO", Screen);
        Go("DoScan");
        // Leaving the intro for scan clears the first-launch flag in the animator and saves
        // FirstLaunched as 0.
        Assert.Equal("SCAN", Screen);
        Assert.False(Anim.GetBool("IsFirstLaunch"));
        Assert.Equal(0, PlayerPrefs.GetInt("FirstLaunched", 1));
        Go("DoProducts");
        Assert.Equal("PRODUCTS", Screen);
        Assert.NotNull(GameObject.Find("ProductsPanel"));
        // Products is shown over the scanner, whose canvas group is hidden at alpha 0; going back
        // restores it to 1.
        Assert.Equal(0f, GameObject.Find("ScanPanel").GetComponent<CanvasGroup>().alpha);
        // Escape acts as back: from products it returns to scan and removes the products panel.
        Harness.Send("key Escape");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("SCAN", Screen);
        Assert.Null(GameObject.Find("ProductsPanel"));
        Assert.Equal(1f, GameObject.Find("ScanPanel").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ALaterLaunchGoesFromTheCallToActionStraightToTheScanner()
    {
        Launch(false);
        Assert.False(Anim.GetBool("IsFirstLaunch"));
        Harness.Send("ExploreTheForceApp AnimEvent_ExitCTA");
        // No change event is sent here: on a later launch the exit goes straight to SCAN.
        Assert.Equal("SCAN", Screen);
    }

    [Fact]
    public void AFoundProductGoesToItsQuizScreenAfterTheSuccessClip()
    {
        Launch();
        BehindCheck();
        Go("DoScan");
        // Tracking starts when scan is entered.
        Assert.True(Harness.Logged("TrackerService tracking started"));
        // Finding a target plays the success clip; once it has played, the change event opens that
        // product's screen and tracking stops.
        VuforiaManager.SetTargetInView("CHEXMIX_02_bold", true);
        Assert.True(Harness.Logged("Trackable CHEXMIX_02_bold found"));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "ar-success");
        Harness.Send("wait 2");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("SCAN_PRODUCT", Screen);
        Assert.Equal(ProductType.CHEX_MIX, Harness.Find<ScanProductPanel>().ProductType);
        Assert.True(Harness.Logged("TrackerService tracking stopped"));
    }

    [Fact]
    public void LosingTheProductBeforeTheSuccessClipEndsKeepsTheScanner()
    {
        Launch();
        BehindCheck();
        Go("DoScan");
        VuforiaManager.SetTargetInView("CEREAL_02_cheerios", true);
        // Losing the target before the clip ends keeps the scanner, with the reticle back on.
        VuforiaManager.SetTargetInView("CEREAL_02_cheerios", false);
        Harness.Send("wait 2");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("SCAN", Screen);
        Assert.True(Anim.GetBool("reticleOn"));
    }

    [Fact]
    public void BackOnALaterQuizPageTurnsThePageAndOnTheFirstLeavesTheQuiz()
    {
        Launch();
        // Routes straight to the product screen without scanning; the quiz below is saved under
        // CEREAL.
        Go("DoScanProduct");
        Harness.Send("ScanProductPanel ButtonEvent_QuizPressed");
        Go("DoQuizPanel");
        Harness.Send("QuizPanel/QuizCarousel/Question1/Answer1 OnPointerClick");
        Harness.Send("QuizPanel ButtonEvent_Answered");
        // Answering page 1 turns the carousel to page index 1.
        Assert.True(Harness.RunUntil(() => !Harness.Find<QuizCarousel>().IsTransitioning, 3));
        Assert.Equal(1, Harness.Find<QuizCarousel>().CurrentPage);
        // Escape on a later page turns back one page rather than leaving the quiz.
        Harness.Send("key Escape");
        Assert.True(Harness.RunUntil(() => !Harness.Find<QuizCarousel>().IsTransitioning, 3));
        Assert.Equal(0, Harness.Find<QuizCarousel>().CurrentPage);
        Harness.Send("wait 1");
        // On page 0 Escape leaves the quiz for the product screen.
        Harness.Send("key Escape");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("SCAN_PRODUCT", Screen);
    }

    [Fact]
    public void TheQuizLeadsToThePhotoConfirmAndTheRevealShowsTheSideOfTheScore()
    {
        Launch();
        Go("DoScanProduct");
        Harness.Send("ScanProductPanel ButtonEvent_QuizPressed");
        Go("DoQuizPanel");
        Assert.Equal("QUIZ", Screen);
        // Five answers of value -1 give the dark side: the reveal panel holds DarkSide and not
        // LightSide, and the quiz is saved as taken.
        AnswerQuiz(-1);
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("PHOTO_CONFIRM", Screen);
        Assert.True(ProductData.HasQuizBeenTaken(ProductType.CEREAL));
        Assert.True(ProductData.IsLastSideChosenForSection(ProductType.CEREAL, QuizService.Side.DARK));
        Assert.NotNull(GameObject.Find("RevealPanel/DarkSide"));
        Assert.Null(GameObject.Find("RevealPanel/LightSide"));

        // DoReveal fills the final image and plays the dark side's sound before its transition
        // runs.
        Harness.Send("ExploreTheForceApp DoReveal");
        Assert.NotNull(GameObject.Find("RevealPanel/FinalImage").GetComponent<RawImage>().texture);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "reveal-darkside");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("REVEAL_PANEL", Screen);
    }

    [Fact]
    public void APhotoIsTakenFromTheMainCameraIntoThePhotoViewForReview()
    {
        Launch();
        Go("DoPhotoConfirm");
        // Taking a photo reaches review without a change event; the texture is as wide as the
        // screen, the shutter plays, the main camera's mask is back to -1 (every layer) and the
        // flash flag is off.
        Harness.Send("ExploreTheForceApp ButtonEvent_TakePhoto");
        Assert.Equal("PHOTO_REVIEW", Screen);
        Assert.Equal(UnityEngine.Screen.width, Harness.Find<PhotoView>().Texture.width);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "shutter");
        Assert.Equal(-1, Camera.main.cullingMask);
        Assert.False(Anim.GetBool("photo-flash"));
        // Escape from review goes back to the photo confirm screen.
        Harness.Send("key Escape");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("PHOTO_CONFIRM", Screen);
    }

    [Fact]
    public void TheExclusiveShowsTheLastSidesPictureAndItsDownloadIsSharedOnce()
    {
        Launch();
        // The exclusive picture shown depends on the last side chosen for the product type.
        ProductData.SetLastSideChosenForSection(ProductType.CEREAL, QuizService.Side.DARK);
        Go("DoExclsuive");
        Assert.Equal("EXCLUSIVE_PANEL", Screen);
        Assert.Equal("EP8-349051", GameObject.Find("ExclusivePanel").GetComponent<Image>().sprite.name);
        // Download stores the download sprite; sharing uses it up, so it is null after one share.
        Harness.Send("ExclusivePanel ButtonEvent_DownloadPressed");
        Assert.Equal("EP8-349051-download", Service<ExploreTheForcePictureService>.I.MediaSprieAsset.name);
        Harness.Send("ExploreTheForceApp ButtonEvent_SharePhoto");
        Assert.Null(Service<ExploreTheForcePictureService>.I.MediaSprieAsset);
    }

    [Fact]
    public void AProductButtonOpensItsLargeImageAndAChosenSideOpensItsExclusive()
    {
        Launch();
        // Marks the dark side as chosen, so its button exists while the light side's button stays
        // absent.
        ProductData.SetSideChosenForSection(ProductType.GOGURT, QuizService.Side.DARK);
        Go("DoProducts");
        // Clicking a product item opens its large image at y 175 and shows only its own type's
        // logo.
        Harness.Send("ProductGOGURT/GOGURT_10 OnPointerClick");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("PRODUCT_VIEW", Screen);
        Image image = GameObject.Find("ProductViewPanel/ProductImage").GetComponent<Image>();
        Assert.Equal("gogurt_cottoncandy_strawberrybanana", image.sprite.name);
        Assert.Equal(175f, image.transform.localPosition.y);
        Assert.NotNull(GameObject.Find("Logos/LogoGogurt"));
        Assert.Null(GameObject.Find("Logos/LogoCereal"));

        Harness.Send("key Escape");
        // The slide-complete event after Escape brings the products list back.
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionSlideComplete");
        Assert.Null(GameObject.Find("ProductGOGURT/GOGURT_LIGHT/button-anim"));
        Harness.Send("ProductGOGURT/GOGURT_DARK/button-anim OnPointerClick");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("PRODUCT_TO_EXCLUSIVE", Screen);
        Assert.Equal("EP8-349060", GameObject.Find("ExclusivePanel").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TheDebugPanelCyclesProductsGoesToTheirQuizAndResetsSavedProgress()
    {
        Launch();
        // IsDebug is static and carries over between tests, so it is set false here and again at
        // the end.
        ExploreTheForceDebugPanel.IsDebug = false;
        Assert.Null(GameObject.Find("DebugPanel"));
        Harness.Send("ExploreTheForceApp ToggleDebug");
        Harness.Send("DebugPanel OnIsDebugPressed");
        Assert.Equal("Debug: True", GameObject.Find("DebugPanel/DebugText").GetComponent<Text>().text);
        // Three presses reach CEREAL; a fourth moves on to the type asserted below, whose quiz
        // GoToQuiz opens through the product screen.
        for (int i = 0; i < 3; i++) Harness.Send("DebugPanel OnSetGMProduct");
        Assert.Equal("Product: CEREAL", GameObject.Find("DebugPanel/ProductText").GetComponent<Text>().text);
        Harness.Send("DebugPanel OnSetGMProduct");
        Harness.Send("DebugPanel GoToQuiz");
        Harness.Send("ExploreTheForceApp AnimEvent_TransitionChange");
        Assert.Equal("SCAN_PRODUCT", Screen);
        Assert.Equal(ProductType.CHEX_MIX, Harness.Find<ScanProductPanel>().ProductType);

        ProductData.SetQuizBeenTaken(ProductType.CHEX_MIX);
        // Reset clears the saved quiz progress.
        Harness.Send("DebugPanel Reset");
        Assert.False(ProductData.HasQuizBeenTaken(ProductType.CHEX_MIX));
        ExploreTheForceDebugPanel.IsDebug = false;
    }

    [Fact]
    public void ExitShutsTheFeatureDownAndClosesItInTheLoader()
    {
        Launch();
        // Exit only sets the animator flag; the exit animation event then shuts the feature down
        // and removes the app.
        Harness.Send("ExploreTheForceApp ButtonEvent_ExitFeature");
        Assert.True(Anim.GetBool("ExitFeature"));
        Harness.Send("ExploreTheForceApp AnimEvent_ExitFeature");
        Assert.True(Harness.Logged("HandleFeatureShutdown"));
        Assert.Null(Harness.Find<ExploreTheForceApp>());
    }
}
