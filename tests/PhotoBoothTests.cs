// The photo booth (007_Trigger), its in-room quests and the older MobileApp, driven as the host and the user do. What
// sits behind the tracking licence check begins with the test's own call on the tracking stand-in.
using System.Collections.Generic;
using System.Linq;
using Trigger;
using Trigger.InRoom;
using Trigger.Service;
using Trigger.Util;
using UnityEngine;
using Vuforia;
using Xunit;
using static Harness;

/// <summary>
/// Tests read the booth's state mostly from Animator parameters, which the button and animation
/// events set.
/// </summary>
public class PhotoBoothTests
{
    /// <summary>
    /// Launches the app from StreamingAssets/configs/launch_&lt;app&gt;.json, waits until the named
    /// root object exists, and returns its Animator.
    /// </summary>
    static Animator Launch(string app = "photobooth", string name = "PhotoBoothApp")
    {
        Boot();
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_" + app + ".json");
        Assert.True(RunUntil(() => GameObject.Find(name) != null));
        return GameObject.Find(name).GetComponent<Animator>();
    }

    /// <summary>
    /// Brings the tracking runtime up as initialised, then waits half a second so the app's
    /// start-up steps that depend on it can run.
    /// </summary>
    static void BehindTheLicenceCheck() { VuforiaRuntime.InitForTests(); Send("wait 0.5"); }

    /// <summary>
    /// Sets a target's visibility, then waits a tenth of a second for the tracking event to reach
    /// the app.
    /// </summary>
    static void SeeTarget(string name, bool inView) { VuforiaManager.SetTargetInView(name, inView); Send("wait 0.1"); }

    /// <summary>
    /// The in-room scene is reached through PhotoBoothApp's own animation event; behindTheCheck
    /// decides whether tracking is already up when the scene is entered.
    /// </summary>
    static Animator InRoom(bool behindTheCheck)
    {
        Launch();
        if (behindTheCheck) BehindTheLicenceCheck();
        Send("PhotoBoothApp AnimEvent_LoadInRoomScene");
        Assert.Equal("in-room", Engine.CurrentScene);
        return GameObject.Find("InRoomApp").GetComponent<Animator>();
    }

    /// <summary>
    /// Any log line starting with "Exception" counts as a failure.
    /// </summary>
    static bool NoExceptions() { return !Engine.Log.Any(l => l.StartsWith("Exception")); }

    [Fact]
    public void StartReportsTheRefusedLicenceAndBehindItTracksThePosters()
    {
        Animator app = Launch();
        // With the app's licence refused, the camera is still authorised and sharing is allowed,
        // but DoLoaded stays false.
        Assert.True(Logged("Vuforia initialization failed: Invalid Key used"));
        Assert.True(Logged("PhotoBoothApp.Start: camera authorization status: Authorized"));
        Assert.True(app.GetBool("CanShare"));
        Assert.False(app.GetBool("DoLoaded"));

        BehindTheLicenceCheck();
        Assert.True(app.GetBool("DoLoaded"));
        Assert.True(Logged("TrackerService tracking started"));
        Transform group = Find<PhotoBoothApp>().TargetGroup;
        // The built-in targets and the in-room entry target each get a child with an ARTarget
        // under TargetGroup.
        foreach (string target in Config.BuiltinTargetNames.Append(Config.InRoomEntryTargetName))
            Assert.NotNull(group.Find(target).GetComponent<ARTarget>());
        SeeTarget("target_poster_movie", true);
        Assert.True(app.GetBool("IsTracking"));
        SeeTarget("target_poster_movie", false);
        Assert.False(app.GetBool("IsTracking"));
        // Once the target is lost, the main camera's parent sits at (0, 0, -1000).
        Assert.Equal(Vector3.back * 1000f, Camera.main.transform.parent.localPosition);
    }

    [Fact]
    public void CharacterButtonsSetTheAnimatorAndPlayTheCharacter()
    {
        Animator app = Launch();
        Send("PhotoBoothApp ButtonEvent_SelectCharacter 2");
        Assert.Equal(2, app.GetInteger("CharacterIndex"));
        Send("PhotoBoothApp ButtonEvent_ChangeCharacter -1");
        Send("PhotoBoothApp ButtonEvent_ChangeCharacter -1");
        // Stepping back twice from 2 lands on 4, not 0, so the index wraps instead of being
        // plainly decremented.
        Assert.Equal(4, app.GetInteger("CharacterIndex"));
        // Paging sets the index directly.
        Send("PhotoBoothApp ButtonEvent_PageToCharacter 1");
        Assert.Equal(1, app.GetInteger("CharacterIndex"));

        // This is the character shown for index 1, the one paging just selected.
        Animator character = GameObject.Find("character-view-1/character-1").GetComponent<Animator>();
        Send("PhotoBoothApp ButtonEvent_PlayAction");
        // The first PlayAction sets IsPlay and fires the current action, DoAction1, on the
        // character.
        Assert.True(app.GetBool("IsPlay"));
        Assert.True(character.GetBool("DoAction1"));
        Send("PhotoBoothApp ButtonEvent_CycleAction");
        Assert.Equal(2, app.GetInteger("ActionIndex"));
        Send("PhotoBoothApp ButtonEvent_PlayAction");
        // With play already on, PlayAction clears IsPlay and stops the character by setting its
        // speed to 0.
        Assert.False(app.GetBool("IsPlay"));
        Assert.Equal(0f, character.speed);
    }

    [Fact]
    public void PhotoIsTakenWithoutTheUiShownAndSavedSharedOrDeleted()
    {
        Animator app = Launch();
        PhotoBoothApp booth = Find<PhotoBoothApp>();
        List<int> masks = new List<int>();
        // Records the main camera's culling mask at the end of every frame.
        Engine.FrameEnding += () => masks.Add(Camera.main.cullingMask);
        Send("PhotoBoothApp ButtonEvent_ToggleFlash");
        Assert.True(booth.FlashButton.GetComponent<Animator>().GetBool("UseFlash"));
        Send("PhotoBoothApp ButtonEvent_TakePhoto");
        // One frame was drawn with layer 8 left out: 1 << 8 is 256, and ~256 is -257, every layer
        // except 8; afterwards the mask is back to -1, every layer.
        Assert.Contains(~(1 << 8), masks);
        Assert.Equal(-1, Camera.main.cullingMask);
        Assert.True(GameObject.Find("UICamera").GetComponent<Camera>().enabled);
        // The photo texture is as wide as the screen.
        Assert.Equal(Screen.width, booth.PhotoView.Texture.width);
        Assert.True(app.GetBool("DoShare"));

        Send("PhotoBoothApp ButtonEvent_SavePhoto");
        Send("PhotoBoothApp ButtonEvent_SharePhoto");
        Send("PhotoBoothApp ButtonEvent_DeletePhoto");
        // Deleting the photo sets DoBack.
        Assert.True(app.GetBool("DoBack"));
        Send("PhotoBoothApp ButtonEvent_ToggleHologram");
        Assert.True(booth.WorldCamera.DoHologram);
        Send("PhotoBoothApp ButtonEvent_Help");
        Assert.True(app.GetBool("IsHelp"));
        Send("PhotoBoothApp ButtonEvent_Back");
        Assert.False(app.GetBool("IsHelp"));
        Assert.True(NoExceptions());
    }

    [Fact]
    public void VideoIsRecordedOnThePhoneAndAClipUnderASecondIsDiscarded()
    {
        Animator app = Launch();
        Send("PhotoBoothApp ButtonEvent_StartCaptureVideo");
        // On the editor platform, capture refuses to start and logs that no session is active.
        Assert.True(Logged("PhotoBoothApp.StartCaptureVideo: capture session not active"));

        // With the platform set to iPhone, the video mode and capture paths run.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Send("PhotoBoothApp ButtonEvent_ModeVideo");
        Assert.Equal(1, app.GetInteger("ModeIndex"));
        // The capture trackbar exists only while a capture is running.
        Assert.Null(GameObject.Find("CaptureTrackbar"));
        Send("PhotoBoothApp ButtonEvent_StartCaptureVideo");
        Assert.True(app.GetBool("IsCapture"));
        Assert.NotNull(GameObject.Find("CaptureTrackbar"));
        Assert.NotNull(Find<PhotoBoothApp>().VideoCamera.PreviewImage.texture);
        Send("PhotoBoothApp ButtonEvent_StopCaptureVideo");
        Assert.False(app.GetBool("IsCapture"));
        Assert.Null(GameObject.Find("CaptureTrackbar"));
        // Stopping right after starting gives a clip under a second, so DoHold is set and DoShare
        // is not.
        Assert.True(app.GetBool("DoHold"));
        Assert.False(app.GetBool("DoShare"));

        Send("PhotoBoothApp ButtonEvent_ToggleReplay");
        // Replay does not switch on for this clip.
        Assert.False(app.GetBool("IsReplay"));
        Send("PhotoBoothApp ButtonEvent_SaveVideo");
        Send("PhotoBoothApp ButtonEvent_ShareVideo");
        Send("PhotoBoothApp ButtonEvent_DeleteVideo");
        Assert.True(app.GetBool("DoBack"));
        Assert.True(NoExceptions());
    }

    [Fact]
    public void PostersAreSharedAndTheRebelsButtonShowsOnceAWaypointIsFound()
    {
        Launch();
        // With no waypoints found, the rebels button starts hidden.
        Assert.False(Find<PhotoBoothApp>().RebelsButton.gameObject.activeSelf);
        foreach (string poster in new[] { "App", "Movie", "RogueOne", "RogueOneBluray" })
            Send("PhotoBoothApp ButtonEvent_Share" + poster + "Poster");
        Assert.True(NoExceptions());

        // The waypoint count is stored in PlayerPrefs; leaving the in-room scene makes the booth
        // check it again and show the button.
        PlayerPrefs.SetInt("photobooth-waypointsfound", 1);
        Send("PhotoBoothApp AnimEvent_LoadInRoomScene");
        Send("InRoomApp AnimEvent_Exit");
        Assert.True(Find<PhotoBoothApp>().RebelsButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheEntryTargetOrTheButtonLeadsToTheInRoomScene()
    {
        Animator app = Launch();
        Send("PhotoBoothApp ButtonEvent_GoToInRoom");
        Assert.True(app.GetBool("DoInRoom"));

        // The trigger is reset so the next check sees only what the entry target sets.
        app.ResetTrigger("DoInRoom");
        BehindTheLicenceCheck();
        SeeTarget(Config.InRoomEntryTargetName, true);
        Assert.True(app.GetBool("DoInRoom"));
        // Seeing the entry target sets ScannedFirstTarget, and loading the in-room scene clears
        // it.
        Assert.True(QuestManager.ScannedFirstTarget);
        Send("PhotoBoothApp AnimEvent_LoadInRoomScene");
        Assert.NotNull(Find<InRoomApp>());
        Assert.False(QuestManager.ScannedFirstTarget);
    }

    [Fact]
    public void ExitShutsTheLauncherDownAndClosesTheFeature()
    {
        Launch();
        Send("PhotoBoothApp AnimEvent_ExitFeature");
        Assert.True(Logged("HandleFeatureShutdown"));
        Assert.True(Logged("Wrapper - Closing Feature"));
        Assert.Null(GameObject.Find("PhotoBoothApp"));
    }

    [Fact]
    public void InRoomStartReportsTheLicenceAndBehindItWiresTheQuestTargets()
    {
        Animator app = InRoom(false);
        // Two licence failures are logged: one at the booth's start and one at the in-room start.
        Assert.Equal(2, LogCount("Vuforia initialization failed"));
        Assert.False(app.GetBool("DoLoaded"));

        BehindTheLicenceCheck();
        Assert.True(app.GetBool("DoLoaded"));
        Transform group = Find<InRoomApp>().TargetGroup;
        // Every key of InRoomTargetNames gets an ARTarget under TargetGroup.
        foreach (string target in Config.InRoomTargetNames.Keys)
            Assert.NotNull(group.Find(target).GetComponent<ARTarget>());
        Assert.True(app.GetBool("IsQuest"));
        Send("InRoomApp AnimEvent_OpenQuest");
        Assert.True(GameObject.Find("group-quest").GetComponent<Animator>().GetBool("ShowQuest"));
    }

    [Fact]
    public void QuestTargetsAreAcceptedInOrderAndTrackingStopsWhileAQuestShows()
    {
        Animator app = InRoom(true);
        Send("InRoomApp ButtonEvent_CloseQuest");
        // Closing the quest panel turns tracking on.
        Assert.True(Service<TrackerService>.I.DoTrack);
        Send("QuestManager ScannedQuestTarget 2");
        // Sending index 2 raises the found count from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("photobooth-waypointsfound"));
        SeeTarget("scan-inroom-2", true);
        Assert.Equal(2, PlayerPrefs.GetInt("photobooth-waypointsfound"));
        // Seeing the quest target raises the count to 2, and tracking stops while the long
        // transition to the quest plays.
        Assert.False(Service<TrackerService>.I.DoTrack);
        Assert.True(app.GetBool("IsLongTransition"));
        // An index lower than those already found leaves the count unchanged.
        Send("QuestManager ScannedQuestTarget 0");
        Assert.Equal(2, PlayerPrefs.GetInt("photobooth-waypointsfound"));
    }

    [Fact]
    public void QuestPanelTypesTheMessageAndShowsAReadQuestAtOnce()
    {
        InRoom(false);
        Send("InRoomApp ButtonEvent_TrayIcon 0");
        Send("InRoomApp AnimEvent_OpenQuest");
        Send("group-quest AnimEvent_ChangeContent");
        QuestView view = Find<QuestView>();
        // The message is split on '@'; sections[0] is typed first and sections[1] only after the
        // reveal.
        string[] sections = Find<QuestManager>().Quests[0].Message.Split('@');
        UnityEngine.UI.Text text = view.MessageDisplay.MessageText;
        Assert.True(view.VoiceOverPlayer.isPlaying);
        Assert.False(view.ContinueButton.interactable);
        // The text starts typing while the voice-over plays, and continue stays disabled until the
        // message is done.
        Assert.True(text.text.Length > 0 && text.text.Length < sections[0].Length);
        // The first section finishes with a newline appended.
        Assert.True(RunUntil(() => text.text.Contains(sections[0] + "\n")));
        Assert.True(view.ContentView.GetComponent<Animator>().GetBool("IsRevealed"));
        Send("wait 2");
        // Two seconds later, the second section still has not started, because it waits for the
        // content-revealed animation event.
        Assert.DoesNotContain(sections[1].Substring(0, 3), text.text);
        Send("message-content AnimEvent_ContentRevealed");
        // The text scrolls up as it grows.
        Assert.True(RunUntil(() => text.rectTransform.anchoredPosition.y > 0f));
        Send("message-container OnBeginDrag");
        float scrolled = text.rectTransform.anchoredPosition.y;
        Assert.True(RunUntil(() => view.ContinueButton.interactable));
        // Dragging stops the automatic scroll, so the position stays where the drag left it.
        Assert.Equal(scrolled, text.rectTransform.anchoredPosition.y);
        Assert.EndsWith(sections[1], text.text);
        // Finishing the message counts one quest as read.
        Assert.Equal(1, PlayerPrefs.GetInt("photobooth-questsread"));

        Send("InRoomApp ButtonEvent_CloseQuest");
        Send("InRoomApp ButtonEvent_TrayIcon 0");
        Send("InRoomApp AnimEvent_OpenQuest");
        Send("group-quest AnimEvent_ChangeContent");
        // A quest already read shows its message whole as soon as it opens.
        Assert.EndsWith(sections[1], text.text);

        // A read message without a picture mark shows at once, whole.
        Find<QuestManager>().Quests[0].Message = "No picture here.";
        Send("InRoomApp ButtonEvent_CloseQuest");
        Send("InRoomApp ButtonEvent_TrayIcon 0");
        Send("InRoomApp AnimEvent_OpenQuest");
        Send("group-quest AnimEvent_ChangeContent");
        Assert.Equal("No picture here.", text.text);
        Assert.True(NoExceptions());
    }

    [Fact]
    public void TrayShowsFoundWaypointsAndTheButtonsDriveThePanels()
    {
        Launch();
        // Both counts are set before the in-room scene loads, so the tray is built from them.
        PlayerPrefs.SetInt("photobooth-questsread", 2);
        PlayerPrefs.SetInt("photobooth-waypointsfound", 2);
        Send("PhotoBoothApp AnimEvent_LoadInRoomScene");
        Animator app = GameObject.Find("InRoomApp").GetComponent<Animator>();
        CollectionTrayView tray = Find<CollectionTrayView>();
        // With two waypoints found, only the first two tray icons are active.
        Assert.Equal(new[] { true, true, false }, tray.TrayIcons.Take(3).Select(i => i.activeSelf));
        Assert.True(GameObject.Find("group-reticle/outline-2") != null);

        Send("InRoomApp ButtonEvent_Help");
        Assert.True(app.GetBool("IsHelp"));
        Send("InRoomApp ButtonEvent_Back");
        // Back from help opens the popup, and Cancel closes it.
        Assert.True(app.GetBool("IsPopup"));
        Send("InRoomApp ButtonEvent_Cancel");
        Assert.False(app.GetBool("IsPopup"));
        Send("InRoomApp ButtonEvent_Congrats");
        Assert.True(app.GetBool("DoCongrats"));
        Send("InRoomApp ButtonEvent_Exit");
        Assert.True(app.GetBool("DoExit"));
        Send("InRoomApp AnimEvent_Exit");
        // AnimEvent_Exit returns to the photobooth scene, while AnimEvent_ExitFeature closes the
        // whole feature.
        Assert.Equal("photobooth", Engine.CurrentScene);
        Send("PhotoBoothApp AnimEvent_LoadInRoomScene");
        Send("InRoomApp AnimEvent_ExitFeature");
        Assert.True(Logged("Wrapper - Closing Feature"));
    }

    [Fact]
    public void TransitionEventsSetTheCrossfadersAndFlickers()
    {
        InRoom(false);
        Send("InRoomApp AnimEvent_Quest");
        // The quest event hides the footer dimmer and shows the vignette.
        Assert.False(GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show);
        Assert.True(GameObject.Find("image-vignette").GetComponent<Crossfader>().Show);
        Send("InRoomApp AnimEvent_PopUpOffToOn");
        CanvasGroupFlicker popup = GameObject.Find("panel-pop-up").GetComponent<CanvasGroupFlicker>();
        // The pop-up flicker is set to range 1 with target 0.5.
        Assert.Equal((1f, 0.5f), (popup.Range, popup.TargetValue));
        Send("InRoomApp AnimEvent_InRoomScanToQuestLonger");
        Assert.True(GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show);
        Send("wait 0.3");
        // The longer transition shows the dimmer and hides it again within 0.3 seconds.
        Assert.False(GameObject.Find("image-footer-dimmer").GetComponent<Crossfader>().Show);
        Send("group-quest AnimEvent_QuestOffToOn");
        FlickerController panel = GameObject.Find("group-quest").GetComponent<FlickerController>();
        // The quest panel's flicker is set to range 0 with target 0.8.
        Assert.Equal((0f, 0.8f), (panel.Range, panel.TargetValue));
    }

    [Fact]
    public void MobileAppRunsTheOlderBoothAsItsOwnFeature()
    {
        // The launch goes through launch_mobileapp.json, and the root object is named MobileApp.
        Animator app = Launch("mobileapp", "MobileApp");
        Assert.True(Logged("Vuforia initialization failed: Invalid Key used"));
        Assert.True(Logged("MobileApp.HandleFeatureStartup"));
        Assert.True(app.GetBool("CanShare"));
        Send("MobileApp ButtonEvent_SelectCharacter 6");
        Send("MobileApp ButtonEvent_ChangeCharacter 1");
        // Selecting 6 and stepping forward gives 1, so stepping wraps at the top.
        Assert.Equal(1, app.GetInteger("CharacterIndex"));
        Send("MobileApp ButtonEvent_TakePhoto");
        Assert.True(app.GetBool("DoShare"));

        Application.platform = RuntimePlatform.IPhonePlayer;
        Send("MobileApp ButtonEvent_ModeVideo");
        Send("MobileApp ButtonEvent_StartCaptureVideo");
        Assert.True(app.GetBool("IsCapture"));
        Assert.NotNull(Find<MobileApp>().VideoCamera.PreviewImage.texture);
        Send("MobileApp ButtonEvent_StopCaptureVideo");
        Assert.True(app.GetBool("DoHold"));
        Send("MobileApp ButtonEvent_ModePhoto");
        // Switching back to photo mode after a capture logs no error.
        Assert.False(Logged("Error attempting"));
        // The platform is set back to the editor before the remaining save, share and exit calls.
        Application.platform = RuntimePlatform.OSXEditor;
        Send("MobileApp ButtonEvent_SavePhoto");
        Send("MobileApp ButtonEvent_ShareVideo");
        Send("MobileApp AnimEvent_ExitFeature");
        Assert.True(Logged("Wrapper - Closing Feature"));
        Assert.True(NoExceptions());
    }
}
