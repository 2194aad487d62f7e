// The 360° video feature (008_SampleAppLib), launched and driven through the player as the host and the user do.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZallaNo;
using static Harness;

/// <summary>
/// Drives the 360° video feature end to end: each test boots a fresh engine, installs a Host as the
/// native controller to record the analytics events, and launches the feature through the loader.
/// Click and Back send a user's input and then run 0.2 seconds of frames; ToVideos and Play build
/// on Launch, stepping through the first-run pages, waiting for the downloads and then starting a
/// video. Assertions read the current UI page, label texts, the DataProvider's video list,
/// PlayerPrefs, the log, and the events the Host has recorded.
/// </summary>
public class RalvevikTests
{
    /// <summary>The host as the editor bridge is, keeping the analytics events it is sent.</summary>
    class Host : INativeInterface
    {
        /// <summary>
        /// Kept in the order sent, so Body reads the latest event of a given name.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();
        public void CloseFeature() { Debug.Log("Host: closed"); }
        public void ShowOSStatusBar() { }
        public void HideOSStatusBar() { }
        public void sendAnalyticsEvent(string eventName, string json) { events.Add(new KeyValuePair<string, string>(eventName, json)); }
        /// <summary>
        /// Each feature message goes straight to ResourceManager.Instance.handleResourceEvent.
        /// </summary>
        public void sendFeatureMessage(string message) { ResourceManager.Instance.handleResourceEvent(message); }
        /// <summary>
        /// Last throws when no event of that name was sent, which fails the test at once.
        /// </summary>
        public JsonData Body(string eventName) { return JsonMapper.ToObject(events.Last(e => e.Key == eventName).Value); }
        public int Count(string eventName) { return events.Count(e => e.Key == eventName); }
    }

    static Host Launch(string launch = "@StreamingAssets/configs/launch_ralvevik.json")
    {
        // The host has to be installed after Boot, since Boot resets the singletons, and before
        // the launch, so the first events reach it.
        Boot();
        Host host = new Host();
        NativeLayerController.Instance.currentController = host;
        // Keeps the controller, and the host it holds, alive through the feature's scene loads.
        Object.DontDestroyOnLoad(NativeLayerController.Instance);
        Send("CyteraLoader LaunchFeature " + launch);
        return host;
    }

    static void Click(string name)
    {
        Send(name + " OnPointerClick");
        Player.Boot.Frames(0.2f);
    }

    /// <summary>The phone's Back key (a page slides for one second).</summary>
    static void Back()
    {
        Send("key Escape");
        Player.Boot.Frames(0.2f);
    }

    static string Page() { return UINav.Instance.CurrentPage.name; }
    static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// First throws if the id is not in the catalogue.
    /// </summary>
    static VideoData Video(string id) { return DataProvider.Instance.Videos.First(v => v.ID == id); }

    /// <summary>First run in the given mode up to the video list, with both videos downloaded.</summary>
    static Host ToVideos(string mode = "MagicWindow")
    {
        Host host = Launch();
        Click("ContinueButton");
        Click(mode + "Button");
        Click("SafetyOkButton");
        // Both catalogue videos have to be fully downloaded before the list can be used; this can
        // take up to 60 seconds of game time.
        Assert.True(RunUntil(() => DataProvider.Instance.Videos.All(v => v.CurrentState == VideoData.State.Available), 60));
        return host;
    }

    static Host Play(string id, string mode = "MagicWindow")
    {
        Host host = ToVideos(mode);
        // One more second on the video page before the click.
        Send("wait 1");
        Click("Video_" + id);
        Assert.True(RunUntil(() => Logged("Started!")));
        return host;
    }

    /// <summary>
    /// Allows five seconds beyond the target, so RunTo(35f) runs at most 40 seconds, or 1200 frames
    /// at 30 per second.
    /// </summary>
    static void RunTo(float seconds) { Assert.True(RunUntil(() => Find<VideoManager>().CurrentTime >= seconds, seconds + 5)); }

    [Fact]
    public void FeatureStartsAndNavigatesPages()
    {
        Host host = Launch();
        Assert.True(Logged("RalvevikLoader - startup: {\"locale\":\"en\",\"age_gated\":false}"));
        Assert.False(Find<LoadingScreen>().enabled);
        Assert.Equal("StartPage", Page());
        Click("ContinueButton");
        Assert.Equal("ChoosePage", Page());
        // The start page's object is destroyed once the next page opens.
        Assert.False(GameObject.Find("StartPage"));
        Click("CardboardButton");
        Assert.Equal("SafetyPage", Page());
        Back();
        Assert.Equal("ChoosePage", Page());
        Click("MagicWindowButton");
        Click("SafetyOkButton");
        Assert.Equal("VideosPage", Page());
        Assert.True(GameObject.Find("OtherButton").activeSelf);
        Click("InfoButton");
        Assert.True(Popup.Instance.IsShowing());
        Back();
        Assert.False(Popup.Instance.IsShowing());
        Assert.Equal("VideosPage", Page());
        Click("OtherButton");
        Assert.Equal("CollectiblesPage", Page());
        Back();
        Back();
        // The first Back returns from the collectibles page to the video list; the second one,
        // from the list, sends RT_AppBack and closes the feature.
        Assert.Equal(1, host.Count("RT_AppBack"));
        Assert.True(Logged("Host: closed"));
        Assert.Equal("Loader", Engine.CurrentScene);
    }

    [Fact]
    public void SettingsAreKeptAndLaterRunsSkipTheFirstRunPages()
    {
        ToVideos("Cardboard");
        // Cardboard mode is saved as VRMode 1, and Setup records that first-run setup is done.
        Assert.Equal(1, PlayerPrefs.GetInt("VRMode"));
        Assert.Equal(1, PlayerPrefs.GetInt("Setup"));
        Click("SettingsButton");
        Click("MagicWindowToggle");
        Assert.Equal(Settings.VRModeType.MagicWindow, Settings.VRMode);
        // The chosen mode's toggle turns cyan and the other one turns white.
        Assert.Equal(Color.cyan, GameObject.Find("MagicWindowToggle").GetComponent<Button>().targetGraphic.color);
        Assert.Equal(Color.white, GameObject.Find("CardboardToggle").GetComponent<Button>().targetGraphic.color);
        Back();
        Click("GuideButton");
        // The guide opened follows the mode just chosen, MagicWindow.
        Assert.Equal("GuideMagicWindowPage", Page());
        // A later launch in the same run starts past the safety page; a new run asks again only before setup.
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_ralvevik.json");
        Assert.Equal("VideosPage", Page());
        // The video page still comes up after the continue button because the saved Setup value
        // skips the choose and safety pages.
        UINav.FirstRun = true;
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_ralvevik.json");
        Click("ContinueButton");
        Assert.Equal("VideosPage", Page());
    }

    [Fact]
    public void LabelsShowTheTableTextForTheLocale()
    {
        // The startup JSON passed inline asks for French.
        Launch("{\"launch_config\":{\"app_id\":\"ralvevik\",\"startup_json\":{\"locale\":\"fr\"}}}");
        Assert.Equal("Bienvenue", Text("StartPage/Title"));
        Send("key F1");
        Click("DbgEnglish");
        Assert.Equal("Welcome", Text("StartPage/Title"));
        Settings.Locale = "de";
        // Changing Settings.Locale alone does not update the labels already shown.
        Assert.Equal("Welcome", Text("StartPage/Title"));
        // An id missing from the table comes back as INVALID_ID: followed by the id.
        Assert.Equal("INVALID_ID: nope", LocalizationManager.Instance.GetString("nope"));
    }

    [Fact]
    public void CatalogueListsVideosAndDownloadRepliesMakeThemAvailable()
    {
        Host host = Launch();
        Assert.True(RunUntil(() => DataProvider.Instance.loaded, 60));
        Assert.Equal(new[] { "v1", "v2" }, DataProvider.Instance.Videos.Select(v => v.ID));
        // LoopTo is the point playback returns to when the video loops.
        Assert.Equal(30f, Video("v1").LoopTo);
        Click("ContinueButton");
        Click("MagicWindowButton");
        Click("SafetyOkButton");
        Assert.True(RunUntil(() => Video("v1").CurrentState == VideoData.State.Available, 60));
        Assert.Equal("New", Text("Video_v1/State"));
        Assert.Equal("The Hologram", Text("Video_v1/Title"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "videos", "v2.mp4")));
        // A video whose download fails stays unavailable, cannot be chosen and is asked for again.
        string dir = Path.GetDirectoryName(TempFile("catalogue.json", "{\"videos\":[{\"ID\":\"v3\",\"Video\":\"missing.mp4\"}]}"));
        // The catalogue URL is now a file URI to a one-video list, and the load is run again
        // directly.
        Settings.JsonUrl = new System.Uri(Path.Combine(dir, "catalogue.json")).AbsoluteUri;
        DataProvider.Instance.StartCoroutine(DataProvider.Instance.Load());
        Assert.True(RunUntil(() => Logged("DownloadMgr: v3 RESOURCE_ERROR failed"), 60));
        Assert.Equal(VideoData.State.NotAvailableYet, Video("v3").CurrentState);
        Assert.False(GameObject.Find("Video_v3").GetComponent<Button>().interactable);
        Click("Video_v3");
        Assert.Equal("ralvevikmenu", Engine.CurrentScene);
        // Waiting 20 seconds brings a second request for v3.
        Send("wait 20");
        Assert.Equal(2, LogCount("DownloadMgr: requested v3"));
    }

    [Fact]
    public void PlaybackStartsTogetherLoopsAndExitsToTheMenu()
    {
        Play("v1");
        Assert.Equal("videoplayback", Engine.CurrentScene);
        Assert.True(Logged("Cardboard: Recenter"));
        // Audio and video started on the same frame.
        Assert.InRange(Find<VideoManager>().AudioSources[0].time - Find<VideoManager>().CurrentTime, -0.05f, 0.05f);
        // Running to 37.9 seconds and then half a second more passes the loop point, so the time
        // drops back to between 30 and 31.
        RunTo(37.9f);
        Player.Boot.Frames(0.5f);
        Assert.True(Logged("Warning: DO LOOP!"));
        Assert.InRange(Find<VideoManager>().CurrentTime, 30f, 31f);
        Back();
        Assert.True(Logged("Video unloaded?"));
        Send("wait 1");
        Assert.Equal("ralvevikmenu", Engine.CurrentScene);
        Assert.Equal("VideosPage", Page());
        // Once a video has been played, its list entry reads Watched.
        Assert.Equal("Watched", Text("Video_v1/State"));
    }

    [Fact]
    public void CardboardPlaysThroughTheTransitionSceneAndLongPressOrResumeExits()
    {
        Host host = ToVideos("Cardboard");
        Click("Video_v2");
        // Cardboard playback goes through the transition scene, which waits for the continue
        // button before starting the video.
        Assert.Equal("transitionscene", Engine.CurrentScene);
        Assert.True(Find<Cardboard>().VRModeEnabled);
        Assert.True(Logged("Waiting for video start"));
        Assert.False(Logged("Started!"));
        Send("wait 1");
        Click("ContinueButton");
        Assert.True(Logged("Started!"));
        Assert.False(GameObject.Find("TransitionCanvas"));
        Send("hold 540 960 1.5");
        // A 1.5 second hold only shows the quit message; the 3.5 second hold below leaves playback
        // and sends RT_VideoExitLongPress.
        Assert.True(GameObject.Find("ScreenshotCapture/QuitMessage"));
        Assert.Equal("transitionscene", Engine.CurrentScene);
        Send("hold 540 960 3.5");
        Assert.Equal(1, host.Count("RT_VideoExitLongPress"));
        Send("wait 2");
        Assert.Equal("ralvevikmenu", Engine.CurrentScene);
        Click("Video_v2");
        Send("wait 1");
        Click("ContinueButton");
        // A resume message broadcast during playback also takes the player back to the menu.
        Engine.Broadcast("OnApplicationPause", false);
        Send("wait 2");
        Assert.Equal("ralvevikmenu", Engine.CurrentScene);
    }

    [Fact]
    public void ATapTakesAShotThatIsSavedToTheGalleryOnExit()
    {
        Play("v2");
        Send("touch 540 960");
        Send("touch 20 960");
        // Only the centre tap adds a screenshot; the tap near the screen's edge adds none.
        Assert.Single(Find<ScreenshotCapture>().ScreenshotBank);
        Assert.True(Logged("Handheld.Vibrate"));
        Back();
        Assert.True(Logged("Save image: True"));
        // Leaving playback writes the one shot as a PNG in the Gallery folder.
        Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Gallery"), "*.png"));
    }

    [Fact]
    public void HologramUnlocksTheCollectibleOnceAndOffersTheNextVideo()
    {
        Host host = Play("v1");
        Assert.Equal("You found the first hologram!", Text("Hologram/HoloText/Message"));
        RunTo(35f);
        // By 35 seconds the hologram has unlocked the collectible, and the play is counted once in
        // both the unique and total play events.
        Assert.True(Video("v1").CollectibleUnlocked);
        Assert.Equal(1, Video("v1").Plays);
        Assert.Equal(1, host.Count("RT_ExpPlay_Unique"));
        Assert.Equal(1, host.Count("RT_ExpPlay"));
        Assert.Equal(1f, Find<HologramHandler>().Buttons.alpha);
        // No button is offered for the video already playing, only for the other one.
        Assert.Null(GameObject.Find("VideoVR_v1"));
        Click("VideoVR_v2");
        Send("wait 2");
        Assert.Equal("v2", Settings.CurrentVideo.ID);
        Assert.Null(GameObject.Find("Hologram"));
        // The collectibles page shows the unlocked card and opens its detail.
        Back();
        Send("wait 1");
        Click("OtherButton");
        Assert.True(GameObject.Find("Collectible_v1/Image"));
        Assert.Null(GameObject.Find("Collectible_v2/Image"));
        Click("Collectible_v1");
        Assert.Equal("CollectiblePage", Page());
        Assert.Equal("v1", host.Body("RT_CollectibleSelect")["videoID"].ToString());
        Assert.Equal("v1", host.Body("RT_CollectibleView")["videoID"].ToString());
        Assert.Equal("Hologram card", Text("CollectiblePage/Name"));
        // The detail carousel holds only the one unlocked card.
        Assert.Equal(new[] { "Card_v1" }, Find<ScrollSnap>().Children.Select(c => c.name));
        // Back retraces the way in.
        Back();
        Back();
        Assert.Equal("VideosPage", Page());
    }

    [Fact]
    public void AgeGateHidesGatedButtons()
    {
        Launch("{\"launch_config\":{\"app_id\":\"ralvevik\",\"startup_json\":{\"age_gated\":true}}}");
        Click("ContinueButton");
        Click("MagicWindowButton");
        Click("SafetyOkButton");
        // With age_gated set in the startup, the info and collectibles buttons are not created.
        Assert.Null(GameObject.Find("InfoButton"));
        Assert.Null(GameObject.Find("OtherButton"));
        // The menu built anew on the return from playback is gated too.
        Assert.True(RunUntil(() => Video("v2").CurrentState == VideoData.State.Available, 60));
        Click("Video_v2");
        Assert.True(RunUntil(() => Logged("Started!")));
        Back();
        Send("wait 1");
        Assert.Equal("VideosPage", Page());
        Assert.Null(GameObject.Find("InfoButton"));
        Send("key F1");
        // Clearing the gate from the debug menu brings the info button back, and the collectibles
        // button appears once the page is built again after settings.
        Click("DbgNotAgeGated");
        Assert.True(GameObject.Find("InfoButton"));
        Click("SettingsButton");
        Back();
        Assert.True(GameObject.Find("OtherButton"));
    }

    [Fact]
    public void AnalyticsReachTheHost()
    {
        Host host = Play("v1");
        Assert.Equal("MagicWindow", host.Body("RT_ExpChoose")["experience"].ToString());
        JsonData start = host.Body("RT_VideoStart");
        Assert.Equal("v1", start["videoID"].ToString());
        Assert.Equal("NotSet", start["quality"].ToString());
        Assert.Equal(1, host.Count("RT_VideoComplete"));
        // This pose is a quarter turn about the vertical, which the head-tracking data records as
        // a Y of about 90 degrees.
        Send("gyro 0 0.7071068 0 0.7071068");
        Back();
        JsonData track = host.Body("RT_Headtrack");
        Assert.Equal("v1", track["VideoID"].ToString());
        Assert.InRange((double)track["TrackData"][track["TrackData"].Count - 1]["Y"], 89.9, 90.1);
        // The session length is checked only to lie between 2 and 10.
        Assert.InRange((double)host.Body("RT_ExpLength")["Length"], 2.0, 10.0);
        Send("wait 1");
        Click("SettingsButton");
        Click("CardboardToggle");
        Assert.Equal(1, host.Count("RT_ToggleCardboard"));
    }

    [Fact]
    public void DebugButtonsActOnTheSettingsAndTheCatalogue()
    {
        Host host = ToVideos();
        Send("key F1");
        Click("DbgUnlockAll");
        Assert.True(Video("v2").CollectibleUnlocked);
        // The detail carousel, built while locked, shows the card.
        Click("OtherButton");
        Click("Collectible_v2");
        Assert.Equal("v2", host.Body("RT_CollectibleView")["videoID"].ToString());
        Assert.Contains("VR Mode:MagicWindow", Text("DebugMenu/DebugText"));
        string dir = Path.GetDirectoryName(TempFile("catalogue.json", "{\"videos\":[{\"ID\":\"v9\",\"Video\":\"v9.mp4\"}]}"));
        // The button's Value holds the catalogue URL that DbgLoadJson loads, here a file URI to a
        // one-video list.
        GameObject.Find("DbgLoadJson").GetComponent<UIButton>().Value = new System.Uri(Path.Combine(dir, "catalogue.json")).AbsoluteUri;
        Click("DbgLoadJson");
        // The new load replaces the catalogue rather than adding to it.
        Assert.Equal(new[] { "v9" }, DataProvider.Instance.Videos.Select(v => v.ID));
        Assert.Contains("DataProvider: loaded 1 videos", Text("DebugMenu/Log"));
        Click("DbgLoadMenu");
        Assert.Equal("VideosPage", Page());
        Send("key F1");
        Click("DbgReset");
        // Reset asks the application to quit, sets the VR mode back to None and deletes the
        // downloaded videos folder.
        Assert.True(Application.quitRequested);
        Assert.Equal(Settings.VRModeType.None, Settings.VRMode);
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "videos")));
    }
}
