// The SolviBex scan-and-collect app (007_Trigger), launched from the loader as the host does, driven by
// typed commands as a user would. Scanning sits behind the tracking licence check: those tests put the
// tracking stand-in behind it with their own call.
using System;
using System.IO;
using Trigger;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Harness;

/// <summary>
/// Each test boots the harness and launches the app through the loader. It then drives the app only
/// with typed commands and reads back log lines, animator state, scene objects, PlayerPrefs and
/// static data.
/// </summary>
public class SolviBexTests
{
    /// <summary>
    /// Launches from a config file under streaming assets. Every test uses this except the
    /// debug-panel test, which uses the inline config below.
    /// </summary>
    const string Launch = "CyteraLoader LaunchFeature @StreamingAssets/configs/launch_solvibex.json";
    /// <summary>
    /// An inline launch config that, unlike the file launch, sets enable_debug_menu to true. The
    /// three-finger test below shows the gesture does nothing without it.
    /// </summary>
    const string DebugLaunch = "CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"solvibex\",\"startup_json\":{\"version\":1,"
        + "\"resource_paths\":[\"%STREAMING%ASSETS%PATH%/solvibex_assets.unity3d\"],\"enable_debug_menu\":true}}}";
    /// <summary>
    /// Collection grids are looked up by this prefix plus a group name (AVAILABLEGroup,
    /// UNLOCKEDGroup, LOCKEDGroup, ExclusiveSection) and the item's name.
    /// </summary>
    const string Sections = "Canvas/CollectiblesPanel/Scroll/Content/Sections/";

    /// <summary>Boots with the debug panel's date (static, as in the app) back at its start.</summary>
    static void BootFresh()
    {
        // These fields are static, so they outlive a test. A DebugDate from an earlier test would
        // otherwise leak into this one's day index.
        DebugPanel.IsDebug = false;
        DebugPanel.debugDateTime = TriggerData.PreSolviBexWeekStart;
        Boot();
    }

    /// <summary>Boots, optionally keeps saved state from earlier sessions, and launches the app.</summary>
    static SolviBexApp Start(params string[] savedKeys)
    {
        BootFresh();
        // Keys are written after Boot and before the launch, so the app reads them at start as
        // progress saved earlier. The key form is NAME_FACTION_isUnlocked or
        // EXCLUSIVE_ITEM_n_unlocked.
        foreach (string key in savedKeys) PlayerPrefs.SetInt(key, 1);
        Send(Launch);
        // The app's start waits for the asset bundle. One second is enough for the bundle log line
        // and the intro state the first test checks.
        Send("wait 1");
        return Find<SolviBexApp>();
    }

    /// <summary>Starts and leaves the intro for the scan screen.</summary>
    static SolviBexApp StartScanning(params string[] savedKeys)
    {
        SolviBexApp app = Start(savedKeys);
        // Back on the intro leads to the scan screen, as the first test asserts.
        Send("SolviBex ButtonEvent_Back");
        return app;
    }

    /// <summary>
    /// Compares by name the current state of animator layer 0, such as app-intro, app-scan or
    /// app-collectibles.
    /// </summary>
    static bool In(string state) { return Find<SolviBexApp>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
    /// <summary>
    /// Reads an animator bool parameter; the panels (locked item, collectible item, hologram,
    /// review, debug) are shown through these flags.
    /// </summary>
    static bool Flag(string name) { return Find<SolviBexApp>().GetComponent<Animator>().GetBool(name); }
    static string TextOf(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// Sends a pointer click to the named object, as a finger tap would.
    /// </summary>
    static void Tap(string path) { Send(path + " OnPointerClick"); }

    /// <summary>The debug panel's date (as its buttons step it).</summary>
    static void DebugDate(DateTime date)
    {
        // With IsDebug true, GetCurrentDayIdx works from debugDateTime. The pins test shows that
        // setting it back to false returns to the device's clock.
        DebugPanel.IsDebug = true;
        DebugPanel.debugDateTime = date;
    }

    static void OpenCollection()
    {
        Send("SolviBex ButtonEvent_DoCollectibles");
        // Waits three seconds before any grid or section lookup.
        Send("wait 3");
    }

    /// <summary>What the camera sees, from behind the licence check; then a second of frames.</summary>
    static void See(string target, bool inView)
    {
        // Tracking events follow only once VuforiaRuntime.InitForTests has run, which is why each
        // scanning test calls it and waits a second first.
        VuforiaManager.SetTargetInView(target, inView);
        Send("wait 1");
    }

    [Fact]
    public void StartWaitsForTheBundleShowsTheIntroOnceAndLoadsTheDataSetsBehindTheLicence()
    {
        Start();
        Assert.True(Logged("Loaded asset bundle from: "));
        Assert.True(Logged("SolviBexApp.Start: camera authorization status: Authorized"));
        // The licence check fails at start, and no data set loads until InitForTests; the check
        // below for "data set: " proves that.
        Assert.True(Logged("Vuforia initialization failed: Invalid Key"));
        Assert.True(In("app-intro"));
        Assert.NotNull(GameObject.Find("IntroCarousel"));
        // The first launch clears this flag, which is why the relaunch at the end of the test
        // skips the intro.
        Assert.False(TriggerData.IsFirstTimeLaunched);

        Send("SolviBex ButtonEvent_Back");
        Assert.True(In("app-scan"));
        Assert.False(Logged("data set: "));

        // Passing the licence check loads both data sets; only the speckles target's trackables
        // are listed so far.
        VuforiaRuntime.InitForTests();
        Send("wait 1");
        Assert.True(Logged("data set: fenlalor_rennezo_solvibex_speckles"));
        Assert.True(Logged("data set: fenlalor_rennezo_solvibex_characters"));
        Assert.True(Logged("trackableNames: speckles_rey_20x1_30"));
        // Either branch counts: without location permission the landmark feature logs that it is
        // off, otherwise it starts checking range.
        Assert.True(Logged("Location permissions not enabled, cannot activate landmark feature.") || Logged("Checking if within range of landmark"));

        // A later launch goes straight to the scan screen.
        Send("SolviBex AnimEvent_ExitFeature");
        // A relaunch after exit, with no new boot, so the cleared first-launch flag still holds.
        Send(Launch);
        Send("wait 1");
        Assert.True(In("app-scan"));
    }

    [Fact]
    public void ScanningASpeckleThenACharacterUnlocksItsPinAndTheFirstScanBonus()
    {
        StartScanning();
        VuforiaRuntime.InitForTests();
        Send("wait 1");

        // Seeing the speckles swaps in the character trackables, which the next assertion checks
        // before the character is shown.
        See("speckles_rey_20x1_30", true);
        Assert.True(Logged("trackableNames: characters_rey_20x1_30"));
        See("characters_rey_20x1_30", true);
        Assert.True(Logged("Scan Character: blue_bb"));
        Assert.True(CollectibleData.IsPinUnlocked("BLUE BB", "DROIDS"));
        Assert.True(CollectibleData.IsPinUnlocked("FIRST SCAN", "HIDDEN_BONUS_PINS"));
        // Two pins are unlocked, but the count is 1: the hidden bonus pin is not counted. The
        // arrow below takes it to 2 while the poster count stays at 1, since the poster was not
        // scanned again.
        Assert.Equal(1, TriggerData.PinUnlockCount);
        Assert.Equal(1, TriggerData.PosterScanCount);
        Assert.Equal("Blue BB", TextOf("CharacterTag"));
        Assert.Equal("You unlocked a hidden pin", TextOf("TargetTrackedPanel/Header"));

        // The other characters on today's poster, one arrow away.
        Send("TargetTrackedPanel ButtonEvent_RightArrow");
        Assert.True(CollectibleData.IsPinUnlocked("REY", "RESISTANCE"));
        Assert.Equal(2, TriggerData.PinUnlockCount);
        Assert.Equal(1, TriggerData.PosterScanCount);

        // A lost character goes back to the speckles 1.5 s later.
        int speckles = LogCount("trackableNames: speckles_rey_20x1_30");
        See("characters_rey_20x1_30", false);
        Assert.Equal(speckles, LogCount("trackableNames: speckles_rey_20x1_30"));
        Send("wait 1");
        Assert.Equal(speckles + 1, LogCount("trackableNames: speckles_rey_20x1_30"));
    }

    [Fact]
    public void AFoundPosterRunsItsFoundHandlingOnceAndTheLookDownBackgroundFollowsTheCharacter()
    {
        StartScanning();
        VuforiaRuntime.InitForTests();
        Send("wait 1");
        See("speckles_rey_20x1_30", true);
        // The camera's find goes NO_POSE, DETECTED, TRACKED: one find, one tracking event.
        int found = 0;
        // The closure counts raises of the static tracking event, so the assertion below can tell
        // one find from several.
        CharacterTrackableEventHandler.OnCharacterIsTracking += () => found++;
        VuforiaManager.SetTargetInView("characters_rey_20x1_30", true);
        // Checked with no wait, so the event is raised inside SetTargetInView itself.
        Assert.Equal(1, found);
        Send("wait 1");
        Assert.Equal("Blue BB", TextOf("CharacterTag"));
        // The look-down background exists for Blue BB. After the arrow to Rey it is gone, so it
        // follows the character shown and not the poster.
        Assert.NotNull(GameObject.Find("TargetTrackedPanel/LookDown"));

        Send("TargetTrackedPanel ButtonEvent_RightArrow");
        Assert.Equal("Rey", TextOf("CharacterTag"));
        Assert.Null(GameObject.Find("TargetTrackedPanel/LookDown"));
    }

    [Fact]
    public void BonusPinsAndExclusivesComeAtFiveTenFifteenPinsAndAllGraphicsAtEightPostersAndFifteenPins()
    {
        StartScanning();
        VuforiaRuntime.InitForTests();
        Send("wait 1");
        // Saved counts are raised by hand so that one scan crosses the thresholds. 4 pins +
        // Chewbacca = 5, which gives FIFTH SCAN and exclusive item 4; 7 posters + this one = 8.
        PlayerPrefs.SetInt("PinUnlocksCount", 4);
        PlayerPrefs.SetInt("PosterScanCount", 7);
        See("speckles_kylo_24x1_36-125", true);
        See("characters_kylo_24x1_36-125", true);
        Assert.True(CollectibleData.IsPinUnlocked("CHEWBACCA", "RESISTANCE"));
        Assert.True(CollectibleData.IsPinUnlocked("FIFTH SCAN", "HIDDEN_BONUS_PINS"));
        Assert.True(CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4].isUnlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("EXCLUSIVE_ITEM_1_unlocked"));
        // Eight posters alone are not enough: with 5 pins the all-graphics bonus stays locked.
        Assert.False(CollectibleData.IsPinUnlocked("ALL GRAPHICS SCAN", "HIDDEN_BONUS_PINS"));

        // Set to 14 so that Kylo, one arrow away, makes 15. That gives FIFTEENTH SCAN, exclusive
        // item 6, and with 8 posters the all-graphics bonus.
        PlayerPrefs.SetInt("PinUnlocksCount", 14);
        Send("TargetTrackedPanel ButtonEvent_RightArrow");
        Assert.True(CollectibleData.IsPinUnlocked("KYLO", "FIRST ORDER"));
        Assert.True(CollectibleData.IsPinUnlocked("FIFTEENTH SCAN", "HIDDEN_BONUS_PINS"));
        Assert.Equal(1, PlayerPrefs.GetInt("EXCLUSIVE_ITEM_6_unlocked"));
        Assert.True(CollectibleData.IsPinUnlocked("ALL GRAPHICS SCAN", "HIDDEN_BONUS_PINS"));
        // Still 8: the arrow unlocks a pin on the poster already scanned, so no new poster is
        // counted.
        Assert.Equal(8, TriggerData.PosterScanCount);
    }

    [Fact]
    public void PinsFollowTheEventDayAndTheirStateStaysInPlayerPrefs()
    {
        StartScanning();
        CollectibleData.CollectibleItem rey = CollectibleData.GetCollectibleItemByName("REY", "RESISTANCE");
        DebugDate(TriggerData.SolviBexDay1);
        // The debug date for day 1 maps to the day-one index; the first argument of
        // IsCharacterAvailable below is that day's number.
        Assert.Equal(TriggerData.SolviBexOneIndex, TriggerData.GetCurrentDayIdx());
        Assert.True(CollectibleData.IsCharacterAvailable(1, "REY_TARGET", "BLUE BB"));
        Assert.False(CollectibleData.IsCharacterAvailable(1, "REY_TARGET", "REY"));
        Assert.Equal(1, CollectibleData.GetNextAvailableDay(rey));
        Assert.Equal(2, CollectibleData.GetNextAvailableDay(CollectibleData.GetCollectibleItemByName("ADMIRAL ACKBAR", "RESISTANCE")));

        // After the event the three days' posters come round again: the 5th is the rotation's second day.
        DebugDate(new DateTime(2017, 9, 5));
        Assert.Equal(TriggerData.PostSolviBexIndex, TriggerData.GetCurrentDayIdx());
        Assert.True(CollectibleData.IsCharacterAvailable(4, "REY_TARGET", "REY"));
        Assert.False(CollectibleData.IsCharacterAvailable(4, "REY_TARGET", "BLUE BB"));
        // After the event the function returns 0 for Rey.
        Assert.Equal(0, CollectibleData.GetNextAvailableDay(rey));

        // The device's time (now) is the ongoing event: every poster pairing counts.
        DebugPanel.IsDebug = false;
        Assert.Equal(TriggerData.OnGoingSolviBexIndex, TriggerData.GetCurrentDayIdx());
        Assert.True(CollectibleData.IsCharacterAvailable(5, "REY_TARGET", "ADMIRAL ACKBAR"));
        Assert.False(CollectibleData.IsCharacterAvailable(5, "REY_TARGET", "KYLO"));

        CollectibleData.SaveCollectible("REY", "RESISTANCE");
        CollectibleData.SetIsPinSeen("REY", "RESISTANCE");
        // Only the in-memory items are locked. The two checks below and the relaunch show that
        // unlocked and seen state are read back from PlayerPrefs.
        CollectibleData.LockAllCollectibles();
        Assert.True(CollectibleData.IsPinUnlocked("REY", "RESISTANCE"));
        Assert.True(CollectibleData.IsPinSeen("REY", "RESISTANCE"));
        Send("SolviBex AnimEvent_ExitFeature");
        Send(Launch);
        Send("wait 1");
        // The item fetched before exit and relaunch reports unlocked afterwards.
        Assert.True(rey.isUnlocked);
    }

    [Fact]
    public void TheCollectionScreenSortsThePinsAndATapOpensTheItemTheLockedInfoOrTheDaysLeft()
    {
        // Rey is saved as unlocked and the date is day 1, so the grids split into unlocked (Rey),
        // available today (Chewbacca) and locked (Kylo).
        StartScanning("REY_RESISTANCE_isUnlocked");
        DebugDate(TriggerData.SolviBexDay1);
        OpenCollection();
        Assert.True(In("app-collectibles"));
        Assert.NotNull(GameObject.Find(Sections + "AVAILABLEGroup/Grid/CHEWBACCA"));
        Assert.Null(GameObject.Find(Sections + "AVAILABLEGroup/Grid/KYLO"));
        Assert.NotNull(GameObject.Find(Sections + "UNLOCKEDGroup/Grid/REY"));
        Assert.NotNull(GameObject.Find(Sections + "LOCKEDGroup/Grid/KYLO"));
        Assert.Equal("NEW", TextOf(Sections + "UNLOCKEDGroup/Grid/REY/new/text"));
        // Exclusive item 4 waits on 5 pins, the same threshold the bonus test crosses.
        Assert.Equal("Find 5 pins to unlock", TextOf(Sections + "ExclusiveSection/Grid/Exclusive Item 4/LockedText"));

        Tap(Sections + "LOCKEDGroup/Grid/KYLO");
        // A locked, not-yet-available pin answers a tap with its day in place, not a panel.
        Assert.Equal("Available tomorrow", TextOf(Sections + "LOCKEDGroup/Grid/KYLO/message/text"));
        Tap(Sections + "AVAILABLEGroup/Grid/CHEWBACCA");
        Assert.True(Flag("IsLockedItem"));
        Assert.Equal("Chewbacca", TextOf("LockedItemPanel/Character"));
        // Back closes the locked-item panel so the next tap reaches the grid again.
        Send("SolviBex ButtonEvent_Back");
        Tap(Sections + "UNLOCKEDGroup/Grid/REY");
        Assert.True(Flag("IsCollectibleItem"));
        Assert.Equal("Rey", TextOf("CollectibleItemPanel/Character"));
        // Rey is the only unlocked item, so the detail counter reads 1/1.
        Assert.Equal("1/1", TextOf("CollectibleItemPanel/Counter"));
    }

    [Fact]
    public void AnUnlockedBonusPinAloneShowsTheUnlockedSectionAndATapClearsAPinsNewBadge()
    {
        // The only saved unlock is a bonus pin, yet the unlocked section still appears and its
        // button is enabled.
        StartScanning("FIRST SCAN_HIDDEN_BONUS_PINS_isUnlocked");
        OpenCollection();
        Assert.NotNull(GameObject.Find(Sections + "UNLOCKEDSection"));
        Assert.True(GameObject.Find(Sections + "UNLOCKEDGroup/Grid/FIRST SCAN").GetComponent<Button>().enabled);

        // A second boot and launch within the same test, now with Rey saved unlocked and not yet
        // seen.
        StartScanning("REY_RESISTANCE_isUnlocked");
        OpenCollection();
        GameObject rey = GameObject.Find(Sections + "UNLOCKEDGroup/Grid/REY");
        // The same GameObject is checked before and after the tap, so the badge is hidden in place
        // and the item is not rebuilt.
        Assert.True(rey.transform.Find("new").gameObject.activeSelf);
        Tap(Sections + "UNLOCKEDGroup/Grid/REY");
        Assert.False(rey.transform.Find("new").gameObject.activeSelf);
    }

    [Fact]
    public void TheDetailCarouselShowsPinsAndExclusivesWithTheHologramVideoGifAndSeenMarks()
    {
        StartScanning("REY_RESISTANCE_isUnlocked", "KYLO_FIRST ORDER_isUnlocked", "EXCLUSIVE_ITEM_4_unlocked", "EXCLUSIVE_ITEM_1_unlocked");
        OpenCollection();
        Tap(Sections + "UNLOCKEDGroup/Grid/REY");
        // The carousel holds the four saved unlocks (two pins, two exclusives); Rey is the second.
        Assert.Equal("2/4", TextOf("CollectibleItemPanel/Counter"));
        // Showing an item in the detail view stores its seen key as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("REY_RESISTANCE_isSeen"));

        Tap("CollectibleItemPanel/Carousel/Items/REY");
        Assert.True(Flag("IsHologram"));
        Assert.Equal("Rey, a pin of the Resistance collection.", TextOf("HologramMsg/Bio"));

        // The next page: an exclusive video, copied from the bundle and played.
        Send("CollectibleItemPanel OnRightArrowPressed");
        Assert.False(Flag("IsHologram"));
        Assert.Equal("Exclusive Item 4", TextOf("CollectibleItemPanel/Character"));
        Assert.Equal("3/4", TextOf("CollectibleItemPanel/Counter"));
        Assert.Equal(1, PlayerPrefs.GetInt("EXCLUSIVE_ITEM_4_isSeen"));
        Tap("CollectibleItemPanel/Carousel/Items/EXCLUSIVE_ITEM_4");
        // Two seconds for the video to be copied from the bundle to persistent data before the
        // full-screen play is logged.
        Send("wait 2");
        Assert.True(Logged("Handheld.PlayFullScreenMovie: file:///" + Application.persistentDataPath + "/104_heyYou_DOM.mp4"));

        // The arrow to the GIF exclusive, its frames from the bundle.
        Send("CollectibleItemPanel OnRightArrowPressed");
        Assert.Equal("4/4", TextOf("CollectibleItemPanel/Counter"));
        // The GIF exclusive's sprite animation holds two frames loaded from the bundle.
        Assert.Equal(2, GameObject.Find("CollectibleItemPanel/Carousel/Items/EXCLUSIVE_ITEM_1/gif").GetComponent<Trigger.Utils.AnimatedSprite>().Frames.Length);
    }

    [Fact]
    public void TheLockedItemInfoNamesItsPostersAndTheScanListPagesThroughTheFactions()
    {
        StartScanning();
        OpenCollection();
        Tap(Sections + "AVAILABLEGroup/Grid/BB-H8");
        Assert.Equal("Droids", TextOf("LockedItemPanel/Faction"));
        Assert.NotNull(GameObject.Find("LockedItemPanel/MultiPoster/root/Frame2"));
        Assert.Null(GameObject.Find("LockedItemPanel/MultiPoster/root/Frame3"));
        Send("LockedItemPanel ButtonEvent_ScanPressed");
        Send("SolviBex ButtonEvent_LockedItem_To_Scan");
        Assert.Equal("BB-H8", TriggerData.CurrentCharacterSelected);
        Assert.True(In("app-scan"));

        Send("ScanList OnRightArrowPressed");
        Assert.Equal("WAVE 2", TextOf("ScanList/Wave"));
        Assert.Equal("RESISTANCE", TextOf("ScanList/Faction"));
        Assert.Equal(2, Find<SlideMenu>().CurrentPage);
        Tap("ScanList/Slides/Content/Wave2/Character1/Icon");
        Assert.True(Flag("IsLockedItem"));
        Assert.Equal("Rey", TextOf("LockedItemPanel/Character"));
        Assert.NotNull(GameObject.Find("LockedItemPanel/SinglePoster"));
    }

    [Fact]
    public void APhotoGoesToReviewAndPinsAndGifsAreSharedOrSavedWithAToast()
    {
        StartScanning("REY_RESISTANCE_isUnlocked", "EXCLUSIVE_ITEM_1_unlocked");
        Send("SolviBex ButtonEvent_PhotoVideoUp");
        Assert.True(Flag("IsReview"));
        // The photo held for review is captured at the screen's full width.
        Assert.Equal(Screen.width, Find<Trigger.View.PhotoView>().Texture.width);
        Send("SolviBex ButtonEvent_Back");
        Assert.False(Flag("IsReview"));
        Send("key T");
        Assert.Equal("Copied", TextOf("Toast"));

        OpenCollection();
        Tap(Sections + "UNLOCKEDGroup/Grid/REY");
        Send("CollectibleItemPanel ButtonEvent_ShareClicked");
        // Sharing releases the pin sprite and logs the clean-up.
        Assert.Null(Service<AssetLoader_Images>.I.MediaPinSprite);
        Assert.True(Logged("Cleaning up ..."));
        Send("CollectibleItemPanel OnRightArrowPressed");
        // After the arrow the detail view shows the GIF exclusive. Saving copies its file to
        // persistent data and shows the Saved toast.
        Send("CollectibleItemPanel ButtonEvent_SaveClicked");
        Assert.True(Logged("copied gif to clipboard: " + Application.persistentDataPath + "/bb_9e_final.gif"));
        Assert.True(File.Exists(Application.persistentDataPath + "/bb_9e_final.gif"));
        Assert.Equal("Saved", TextOf("Toast"));
        // Every coroutine in the share and save steps started.
        Assert.False(Logged("Coroutine couldn't be started"));
    }

    [Fact]
    public void ALandmarkInRangeAndTimeTurnsOnLandmarkModeAndItsShipsFlyOnceThePhonePitchesDown()
    {
        BootFresh();
        // The position is set before launch, so the first range check after the licence check
        // already sees it.
        Send("location 51.501 -0.124");
        Send(Launch);
        Send("SolviBex ButtonEvent_Back");
        VuforiaRuntime.InitForTests();
        Send("wait 1");
        Assert.True(Logged("Triggering landmark for location: LondonEye."));
        Assert.True(Flag("IsLandmarkAR"));

        Send("SolviBex ToggleIsLandmarkARScanning");
        LandmarkAR landmark = Find<LandmarkAR>();
        Assert.False(landmark.TieFighterRight.GetBool("Play"));
        // Quaternion (x 0.866, w 0.5) is a 120 degree turn about the x axis, since w = cos 60°. A
        // second later both ships' Play flags are set.
        Send("gyro 0.866 0 0 0.5");
        Send("wait 1");
        Assert.True(landmark.TieFighterRight.GetBool("Play"));
        Assert.True(landmark.TieFighterLeft.GetBool("Play"));
        Send("SolviBex ToggleIsLandmarkARScanning");
        // Toggling landmark scanning again removes the LandmarkAR object.
        Assert.Null(Find<LandmarkAR>());
    }

    [Fact]
    public void TheLandmarkCheckRunsEveryThirtySecondsAndSkipsExpiredLandmarks()
    {
        BootFresh();
        Send("location 48.862 2.288");
        Send(Launch);
        Send("SolviBex ButtonEvent_Back");
        VuforiaRuntime.InitForTests();
        Send("wait 1");
        Assert.True(Logged("Checking if within range of landmark ..."));
        // Moved after the first check at about one second. At 21 s there is still no trigger; at
        // 30 s the next check runs and triggers.
        Send("location 37.807 -122.469");
        Send("wait 20");
        Assert.False(Logged("Triggering landmark"));
        Send("wait 9");
        Assert.True(Logged("Triggering landmark for location: GoldenGateBridge."));
    }

    [Fact]
    public void TheDebugPanelOpensWithThreeFingersStepsTheDateUnlocksAndSetsTheGps()
    {
        BootFresh();
        Send(DebugLaunch);
        Send("SolviBex ButtonEvent_Back");
        // Three touch points at once make the three-finger gesture.
        Send("touch 100 100 200 200 300 300");
        Assert.True(Flag("debugPanel"));
        Send("DebugPanel OnIsDebugPressed");
        Assert.Equal("Debug: True", TextOf("DebugPanel/Debug"));
        // From the pre-event week that BootFresh set, two steps land on day 2, and the day index
        // follows.
        Send("DebugPanel OnMoveToNextWeek");
        Send("DebugPanel OnMoveToNextWeek");
        Assert.Equal("SolviBex Day 2", TextOf("DebugPanel/Day"));
        Assert.Equal(TriggerData.SolviBexTwoIndex, TriggerData.GetCurrentDayIdx());
        Send("DebugPanel OnUnlockDroidPin");
        Send("DebugPanel UnlockExclusive");
        Assert.True(CollectibleData.IsPinUnlocked("BLUE BB", "DROIDS"));
        Assert.Equal(1, PlayerPrefs.GetInt("EXCLUSIVE_ITEM_3_unlocked"));
        Send("type DebugGps 37.807,-122.469");
        Send("DebugPanel SyncDebugGps");
        Assert.Equal("37.807,-122.469", GameObject.Find("DebugGpsRead").GetComponent<InputField>().text);
        Send("DebugPanel LockAllPins");
        Assert.False(CollectibleData.IsPinUnlocked("BLUE BB", "DROIDS"));
        // Locking all pins also deletes the saved debug position.
        Assert.False(PlayerPrefs.HasKey("DebugGps"));
    }

    [Fact]
    public void ThreeFingersOpenNoDebugPanelUnlessTheHostEnablesIt()
    {
        StartScanning();
        Send("touch 100 100 200 200 300 300");
        // The same gesture as in the debug test, but the launch came from the file config rather
        // than DebugLaunch.
        Assert.False(Flag("debugPanel"));
    }

    [Fact]
    public void ExitShutsTheFeatureDownThroughTheLoader()
    {
        SolviBexApp app = StartScanning();
        Send("SolviBex AnimEvent_ExitFeature");
        Assert.True(Logged("HandleFeatureShutdown"));
        Assert.True(Logged("Wrapper - Closing Feature"));
        // Exit goes through the loader's shutdown: the app component is disabled and the scene
        // launcher is gone.
        Assert.False(app.isActiveAndEnabled);
        Assert.Null(Find<SceneLauncher>());
    }
}
