// Trigger's shared layer (007): the scene launcher, events to the host, services, localised strings, tracking
// behind the licence check, the native bridges' editor branches.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Trigger;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Harness;

/// <summary>
/// Every test boots the player, and the Launch helper lets a test build the app scene itself.
/// </summary>
public class TriggerTests
{
    /// <summary>Launches an app as the host does; its scene is the one the test builds.</summary>
    static void Launch(string app, Action scene)
    {
        // The builder registered for the app's name supplies the scene that the launch loads; the
        // helper waits until SceneLauncher exists and holds the startup JSON.
        Boot();
        Engine.SceneBuilders[app] = scene;
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_" + app + ".json");
        Assert.True(RunUntil(() => SceneLauncher.Instance != null && SceneLauncher.Instance.StartupJson != null));
    }

    /// <summary>
    /// The length set here decides how long the test expects a played clip to last; the 0.5-second
    /// clips are gone after a one-second wait.
    /// </summary>
    static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

    [Fact]
    public void LaunchKeepsTheLauncherLoadsTheAppSceneAndTakesTheStartup()
    {
        Launch("photobooth", () => new GameObject("PhotoBoothScene"));
        Assert.Equal("photobooth", Engine.CurrentScene);
        Assert.NotNull(GameObject.Find("PhotoBoothScene"));
        Assert.NotNull(GameObject.Find("SceneLauncher").GetComponent<SceneLauncher>());
        Assert.False(Find<ZallaNo.LoadingScreen>().enabled);
        // The startup JSON from launch_photobooth.json carries version 1 and resource_paths, the
        // first of which ends with photobooth_assets.unity3d.
        Assert.Equal(1, SceneLauncher.Instance.StartupJson.ToInt("version"));
        Assert.EndsWith("photobooth_assets.unity3d", SceneLauncher.Instance.StartupJson.ToArray<string>("resource_paths")[0]);
        // The debug menu is off when the app is launched through the loader.
        Assert.False(SceneLauncher.IsDebugMenuEnabled);
        SceneLauncher.HandleFeatureShutdown();
        Engine.Step();
        // After shutdown and one frame, the SceneLauncher component is gone but its GameObject
        // remains.
        Assert.Null(Find<SceneLauncher>());
        Assert.NotNull(GameObject.Find("SceneLauncher"));
    }

    [Fact]
    public void WithoutScenesTheLauncherReportsAndClosesAndWithoutLoaderItReadsLaunchConfig()
    {
        Boot();
        // The launcher scene's launcher gets an empty SceneNames list, which causes the report and
        // close checked below.
        Engine.SceneBuilders["photobooth_launcher"] = () => new GameObject("SceneLauncher").AddComponent<SceneLauncher>().SceneNames = new string[0];
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_photobooth.json");
        Assert.True(Logged("We have no scenes assigned to SceneLauncher to load!"));
        Assert.True(Logged("EditorNativeInterface - Closed the feature"));
        Assert.True(Logged("HandleFeatureShutdown"));

        // Boot(false) leaves no loader running, so loading solvibex_launcher directly makes the
        // launcher read the launch config itself.
        Boot(false);
        Engine.SceneBuilders["solvibex"] = () => { };
        Engine.LoadSceneNow("solvibex_launcher");
        Engine.Run(0.2f);
        Assert.Equal("solvibex", Engine.CurrentScene);
        // Without the loader, the debug menu is enabled.
        Assert.True(SceneLauncher.IsDebugMenuEnabled);
        Assert.True(Logged("HandleFeatureStartup: {"));
    }

    [Fact]
    public void EventsNeedNameValuePairsAndTimedEventsAreStartedOnce()
    {
        Boot();
        // Parameters after the event name form name/value pairs: Side=LIGHT, then the array adds
        // Score=3.
        SceneLauncher.CyteraEventGeneric("Quiz_Result", "Side", "LIGHT", new object[] { "Score", 3 });
        // Here the pairs come out as Side, LIGHT, Score, three items, so Score has no value and
        // the call throws.
        Assert.Throws<Exception>(() => SceneLauncher.CyteraEventGeneric("Quiz_Result", "Side", new object[] { "LIGHT", "Score" }));
        SceneLauncher.CyteraTimedEventEnd("Never_Started");
        Assert.True(Logged("Ending a timed event that was never started [Never_Started]"));
        SceneLauncher.CyteraTimedEventStart("Scan_Time");
        SceneLauncher.CyteraTimedEventStart("Scan_Time");
        Assert.True(Logged("Starting a timed event that was already started [Scan_Time]"));
        // A single extra argument has no partner, so ending the event throws.
        Assert.Throws<Exception>(() => SceneLauncher.CyteraTimedEventEnd("Scan_Time", "odd"));
        SceneLauncher.CyteraTimedEventStart("Left_Open");
        SceneLauncher.CyteraTimedEventEnd("Scan_Time", "Target", "poster");
        // Creating and then destroying a launcher makes it report the timed events still open.
        new GameObject("L").AddComponent<SceneLauncher>().SceneNames = new[] { "x" };
        UnityEngine.Object.DestroyImmediate(GameObject.Find("L"));
        Assert.True(Logged("The following TimedEvents were never ended : [Left_Open]"));
        // Scan_Time, which was ended just above, does not appear in the latest never-ended report.
        Assert.DoesNotContain("Scan_Time", Engine.Log.Last(l => l.Contains("never ended")));
        SceneLauncher.CyteraTimedEventEnd("Left_Open");
    }

    [Fact]
    public void ServicesAreFoundOnceInitialisedAndTheLoaderServesItsBundles()
    {
        Launch("solvibex", () =>
        {
            GameObject services = new GameObject("Services");
            services.AddComponent<LoaderService>();
            services.AddComponent<SolviBexAudioService>().GlitchSounds = new[] { Clip("glitch", 1f) };
        });
        Assert.True(Logged("Waiting for startup_json to be passed ..."));
        // The SolviBexAudioService component is what Service<AudioService>.I returns.
        Assert.Same(Find<SolviBexAudioService>(), Service<AudioService>.I);
        Assert.True(Service<LoaderService>.I.IsReady);
        // The loader service becomes ready after loading the bundle found under
        // streamingAssetsPath.
        Assert.True(Logged("Loaded asset bundle from: " + Application.streamingAssetsPath + "/solvibex_assets.unity3d"));

        LoaderService loader = Service<LoaderService>.I;
        Assert.NotNull(loader.LoadFromBundle<TextAsset>("gifs/porg_final.gif.bytes", "solvibex_assets"));
        string saved = loader.SaveFromBundle("gifs/porg_final.gif.bytes", "solvibex_assets", "porg_final.gif");
        // Saving writes to persistentDataPath under the given file name and sets a PlayerPrefs int
        // of 1 under that name.
        Assert.Equal(Path.Combine(Application.persistentDataPath, "porg_final.gif"), saved);
        Assert.True(File.Exists(saved) && loader.HasSaved("porg_final.gif"));
        Assert.Equal(1, PlayerPrefs.GetInt("porg_final.gif"));
        PlayerPrefs.SetInt("porg_final.gif", 0);
        // HasSaved reads only that pref: with it set to 0, the answer is false even though the
        // file is still on disk.
        Assert.False(loader.HasSaved("porg_final.gif"));
        TextAsset read = null;
        // The asynchronous load hands its result to the callback; RunUntil waits for it.
        loader.LoadFromBundleAsync<TextAsset>("gifs/bb_9e_final.gif.bytes", "solvibex_assets", t => read = t);
        Assert.True(RunUntil(() => read != null));
        // A name not found in the bundle saves nothing, returns "" and logs why.
        Assert.Equal("", loader.SaveFromBundle("gifs/none.bytes", "solvibex_assets", "none"));
        Assert.True(Logged("Could not load TextAsset to save to disk!"));
        loader.Cleanup();
        Assert.True(Logged("Cleaning up ..."));
    }

    [Fact]
    public void LoaderServiceNeedsResourcePaths()
    {
        Boot();
        Engine.SceneBuilders["solvibex"] = () => new GameObject("Services").AddComponent<LoaderService>();
        // The startup has no version and an empty resource_paths; both are logged, and the service
        // does not become ready.
        Send("CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"solvibex\",\"startup_json\":{\"resource_paths\":[]}}}");
        Assert.True(Logged("No version was passed in startup_json!"));
        Assert.True(Logged("Invalid resource_paths field in startup_json passed!"));
        Assert.False(Service<LoaderService>.I.IsReady);
    }

    [Fact]
    public void HostCallbacksReachTheirRegisteredHandler()
    {
        Launch("solvibex", () => new GameObject("CallbackService").AddComponent<CallbackService>());
        string got = null;
        // Handlers are keyed by the message's "type" field and receive the raw message unchanged.
        Service<CallbackService>.I.RegisterHandler("OnLoginWindowClosed", m => got = m);
        Send("CallbackService HandleCallbackMessage {\"type\":\"OnLoginWindowClosed\"}");
        Assert.Equal("{\"type\":\"OnLoginWindowClosed\"}", got);
        Send("CallbackService HandleCallbackMessage {\"type\":\"Other\"}");
        // A type with no registered handler is logged.
        Assert.True(Logged("CallbackService.HandleCallbackMessage: unknown message [{\"type\":\"Other\"}]"));
    }

    [Fact]
    public void StringsComeFromTheTableForTheLanguage()
    {
        Launch("solvibex", () =>
        {
            new GameObject("Strings").AddComponent<StringService>();
            new GameObject("Label").AddComponent<LocalizationText>();
        });
        // SetKey puts the table string for the key into the Label's Text.
        Send("Label SetKey PIN_AVAILABLE_DAY_TOMORROW");
        Assert.Equal("Available tomorrow", GameObject.Find("Label").GetComponent<Text>().text);
        Assert.Equal("Hidden Bonus Pins", StringService.I.Get("FACTION_HIDDEN_BONUS_PINS"));
        // A missing key returns the key itself and logs it.
        Assert.Equal("NO_SUCH_KEY", StringService.I.Get("NO_SUCH_KEY"));
        Assert.True(Logged("StringService: no string for key [NO_SUCH_KEY]"));
    }

    [Fact]
    public void TimeFallsBackToTheDeviceAndGpsMapsAroundItsOrigin()
    {
        Launch("solvibex", () =>
        {
            GameObject services = new GameObject("Services");
            services.AddComponent<TimeService>();
            services.AddComponent<GpsService>();
        });
        TimeService time = TimeService.I;
        Assert.True(time.IsReady);
        // The time service falls back to the device clock, logged once.
        Assert.Equal(1, LogCount("falling back onto local device time!"));
        Assert.True(time.WithInDateTime(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)));
        // A window starting tomorrow is outside, unless the third argument is true, as in the next
        // check.
        Assert.False(time.WithInDateTime(DateTime.Now.AddDays(1), DateTime.Now.AddDays(2)));
        Assert.True(time.WithInDateTime(DateTime.Now.AddDays(1), DateTime.Now.AddDays(2), true));
        Send("wait 6");
        // Six more seconds pass without the fallback being logged again.
        Assert.Equal(1, LogCount("falling back onto local device time!"));

        GpsService gps = Service<GpsService>.I;
        gps.SetDebugGps(51.50123, -0.12456);
        // The debug origin is rounded to three decimals: 51.50123 becomes 51.501 and -0.12456
        // becomes -0.125.
        Assert.Equal("51.501,-0.125", gps.Origin.ToString());
        Assert.True(gps.UsingDebugGps);
        // The origin itself maps to (0, altitude, 0), so altitude 5 gives y = 5.
        Assert.Equal(Vector3.up * 5, gps.ToWorldPoint(51.501, -0.125, 5));
        Vector3 east = gps.ToWorldPoint(51.501, -0.115, 0);
        // Moving 0.01 degrees of longitude east maps to x between -1120 and -1100, so east lies on
        // negative x.
        Assert.InRange(east.x, -1120f, -1100f);
        // The same 0.01 degrees at latitude 51.501 is a distance of 690 to 700.
        Assert.InRange(new Gps(51.501, -0.125).Distance(new Gps(51.501, -0.115)), 690, 700);
        Assert.Equal(0, new Gps(40.438, -3.7).Distance(new Gps(40.438, -3.7)));
        gps.ClearDebugGps();
        // Clearing the debug location turns to the device location, which is refused here.
        Assert.True(Logged("User did not give access to use device location!"));
        Assert.False(gps.UsingDebugGps);
    }

    [Fact]
    public void NumbersInDataAndTheDebugLocationReadTheSameInACommaDecimalLanguage()
    {
        CultureInfo language = CultureInfo.CurrentCulture;
        // In fr-FR the decimal separator is a comma, so any parsing that depends on the culture
        // would misread "51.501".
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            Boot();
            Send("location 51.501 -0.124");
            Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_solvibex.json");
            Send("SolviBex ButtonEvent_Back");
            VuforiaRuntime.InitForTests();
            Send("wait 1");
            // The location sent before launch triggers the LondonEye landmark, and the trackable
            // list is logged.
            Assert.True(Logged("trackableNames: speckles_rey_20x1_30"));
            Assert.True(Logged("Triggering landmark for location: LondonEye."));
            GpsService gps = Service<GpsService>.I;
            gps.SetDebugGps(51.50123, -0.12456);
            // The debug origin rounds to the same values as under the invariant culture.
            Assert.Equal(new[] { 51.501, -0.125 }, new[] { gps.Origin.Latitude, gps.Origin.Longitude });
        }
        finally { CultureInfo.CurrentCulture = language; }
    }

    [Fact]
    public void LandmarksComeFromTheWebElseTheCacheElseTheBuiltInList()
    {
        // One landmark with a threshold of 10, served as the web file.
        string web = TempFile("locations.json", "{\"Locations\":[{\"name\":\"Here\",\"location\":\"1,2\",\"threshold\":10,\"display\":\"near\",\"from_time\":1,\"to_time\":2}]}");
        string missing = web + ".missing";
        Func<string, DataService> start = path =>
        {
            GameObject go = new GameObject("Data");
            // A component added to an inactive GameObject does not wake until the object is
            // activated, so WebPath is set before DataService starts.
            go.SetActive(false);
            DataService data = go.AddComponent<DataService>();
            data.WebPath = path;
            go.SetActive(true);
            Assert.True(RunUntil(() => data.IsReady));
            return data;
        };
        Launch("solvibex", () => { });
        DataService fromWeb = start(web);
        Assert.Equal("Here", fromWeb.Landmarks.Locations.Single().name);
        Assert.True(fromWeb.Landmarks.Locations[0].Valid);
        // Loading from the web also writes locations_cache.json.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "locations_cache.json")));
        UnityEngine.Object.DestroyImmediate(fromWeb.gameObject);
        DataService fromCache = start(missing);
        Assert.Equal(10f, fromCache.Landmarks.Locations[0].threshold);
        // When the web path is missing, the cache written above is read.
        Assert.True(Logged("DATASERVICE Loaded json from PerPath: "));
        // A page that is not landmark JSON keeps the cache and falls back to it; a broken cache falls back to the list.
        UnityEngine.Object.DestroyImmediate(fromCache.gameObject);
        // A second file with the same name now holds HTML; the service still returns "Here" from
        // the cache.
        Assert.Equal("Here", start(TempFile("locations.json", "<html>Busy</html>")).Landmarks.Locations.Single().name);

        // Relaunching gives a fresh start before the cache is corrupted.
        Launch("solvibex", () => { });
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "locations_cache.json"), "<html>Busy</html>");
        DataService builtIn = start(missing);
        // A cache that does not parse falls back to the built-in list of 24 landmarks.
        Assert.Equal(24, builtIn.Landmarks.Locations.Count);
        UnityEngine.Object.DestroyImmediate(builtIn.gameObject);
        File.Delete(Path.Combine(Application.persistentDataPath, "locations_cache.json"));
        // With no cache file at all, the same 24 come back, and the missing cache is logged.
        Assert.Equal(24, start(missing).Landmarks.Locations.Count);
        Assert.True(Logged("Unable to load requested json from non-existent cache!"));
    }

    [Fact]
    public void QuizTextBecomesQuestionsWithSidedAnswers()
    {
        // "QUIZ QUESTION n" rows start questions 1 and 2, and the LIGHT, DARK and NEUTRAL rows
        // after each become its answers.
        string quiz = "[{\"quiz\":\"QUIZ QUESTION 1\",\"questionanswer\":\"Pick one\"},{\"quiz\":\"LIGHT\",\"questionanswer\":\"A\",\"values\":\"2\"}," +
                      "{\"quiz\":\"DARK\",\"questionanswer\":\"B\"},{\"quiz\":\"QUIZ QUESTION 2\",\"questionanswer\":\"Again\"},{\"quiz\":\"NEUTRAL\",\"questionanswer\":\"C\",\"values\":\"0\"}]";
        Launch("exploretheforce", () =>
        {
            QuizService q = new GameObject("Quiz").AddComponent<QuizService>();
            // The quiz text is put into the private _textAsset field inside the scene builder,
            // before the service reads it.
            typeof(QuizService).GetField("_textAsset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(q, new TextAsset(quiz));
        });
        var questions = Service<QuizService>.I.Questions;
        Assert.Equal(new[] { 1, 2 }, questions.Select(q => q.index));
        Assert.Equal(new[] { QuizService.Side.LIGHT, QuizService.Side.DARK }, questions[0].sides);
        // LIGHT has values "2" and DARK has none, yet the values read 2 and -2.
        Assert.Equal(new[] { 2, -2 }, questions[0].values);
        // Question 2 has a single answer, "C", from its NEUTRAL row.
        Assert.Equal("C", questions[1].answers.Single());
    }

    /// <summary>
    /// Data set XML with two image targets, target_a and target_b.
    /// </summary>
    const string DataSet = "<QCARConfig><Tracking><ImageTarget name=\"target_a\" size=\"1 1\" /><ImageTarget name=\"target_b\" size=\"1 1\" /></Tracking></QCARConfig>";

    [Fact]
    public void TrackingIsRefusedItsLicenceAndWorksBehindTheCheck()
    {
        Launch("photobooth", () =>
        {
            GameObject services = new GameObject("Services");
            services.AddComponent<CameraService>();
            TrackerService tracker = services.AddComponent<TrackerService>();
            // The second set is the same XML with target_ renamed to other_; the asset names
            // ending in .xml are what the sets are loaded by, as set_one and set_two.
            tracker.DataSetXml = new System.Collections.Generic.List<TextAsset> { new TextAsset(DataSet) { name = "set_one.xml" }, new TextAsset(DataSet.Replace("target_", "other_")) { name = "set_two.xml" } };
            tracker.DataSetDat = new System.Collections.Generic.List<TextAsset> { new TextAsset("dat"), new TextAsset("dat") };
        });
        // With the app's own licence key, initialisation fails and the runtime stays
        // uninitialised.
        VuforiaAbstractConfiguration.Instance.Vuforia.LicenseKey = Config.VuforiaAppLicenseKey;
        VuforiaRuntime.Instance.InitVuforia();
        Assert.True(Logged("Vuforia initialization failed: Invalid Key used."));
        Assert.False(VuforiaManager.Instance.Initialized);
        TrackerService tracker = Service<TrackerService>.I;
        tracker.LoadPredefinedDataSet("set_one");
        // Before initialisation there is no object tracker, so loading a data set only logs.
        Assert.True(Logged("TrackerService.LoadPredefinedDataSet: object tracker not found"));
        Service<CameraService>.I.TorchMode = true;
        // The torch cannot be switched on before initialisation.
        Assert.False(Service<CameraService>.I.TorchMode);

        VuforiaRuntime.InitForTests();
        tracker.LoadPredefinedDataSet("set_one");
        tracker.ActivatePredefinedDataSet();
        // Loading writes the set's XML into temporaryCachePath.
        Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "set_one.xml")));
        TrackableBehaviour a = tracker.GetTrackableBehaviour("target_a");
        Assert.Equal("target_a", a.gameObject.name);
        string found = null;
        // This static callback receives the name of each found target.
        TorraLiaTrackableEvent.OnTrackingIsFound = (type, item, name) => found = name;
        a.gameObject.AddComponent<TorraLiaTrackableEvent>();
        tracker.DoTrack = true;
        // DoTrack takes effect while frames run.
        Engine.Run(0.1f);
        Assert.True(Logged("TrackerService tracking started"));
        VuforiaManager.SetTargetInView("target_a", true);
        Assert.Equal("target_a", found);
        Assert.True(Logged("Trackable target_a found"));
        VuforiaManager.SetTargetInView("target_a", false);
        Assert.True(Logged("Trackable target_a lost"));
        tracker.DoTrack = false;
        Engine.Run(0.1f);
        Assert.True(Logged("TrackerService tracking stopped"));
        found = null;
        VuforiaManager.SetTargetInView("target_a", true);
        // With tracking stopped, seeing a target no longer reaches the callback.
        Assert.Null(found);
        tracker.LoadPredefinedDataSet("again");
        // A second load is refused while a set exists, whatever name is given.
        Assert.True(Logged("TrackerService.LoadPredefinedDataSet: data set already exists"));

        tracker.LoadAllPredefinedDataSet();
        // Loading all sets leaves the other set's trackables disabled.
        Assert.False(tracker.GetTrackableBehaviour("other_a").enabled);
        tracker.DeactivatePredefinedDataSet();
        tracker.ActivatePredefinedDataSetByName("set_two");
        tracker.GetTrackableBehaviour("other_a").enabled = true;
        tracker.DoTrack = true;
        Engine.Run(0.1f);
        TrackableBehaviour other = tracker.GetTrackableBehaviour("other_a");
        VuforiaManager.SetTargetInView("other_a", true);
        Assert.Equal(TrackableBehaviour.Status.TRACKED, other.CurrentStatus);
        // An unknown set name throws KeyNotFoundException.
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => tracker.ActivatePredefinedDataSetByName("none"));

        Service<CameraService>.I.SetContinuousAutoFocus();
        Service<CameraService>.I.TorchMode = true;
        // After initialisation, the torch does switch on.
        Assert.True(Service<CameraService>.I.TorchMode);
    }

    [Fact]
    public void AudioPlaysUiSoundsNamedLoopsAndGlitches()
    {
        Launch("solvibex", () =>
        {
            // A camera tagged MainCamera is created here along with the audio service.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            SolviBexAudioService audio = new GameObject("Audio").AddComponent<SolviBexAudioService>();
            audio.ClickSound = Clip("click", 0.5f);
            audio.DetectSound = Clip("detect", 0.5f);
            audio.GlitchSounds = new[] { Clip("glitch1", 0.5f), Clip("glitch2", 0.5f) };
        });
        AudioService audioService = Service<AudioService>.I;
        // Counts the one-shot sources alive, found by the name "One shot audio".
        Func<int> oneShots = () => UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.name == "One shot audio");
        audioService.PlayClick();
        audioService.PlayDetect();
        audioService.PlayGlitch();
        // Click, detect and glitch each create one one-shot, and the glitch plays one of the
        // GlitchSounds clips.
        Assert.Equal(3, oneShots());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name.StartsWith("glitch"));
        Send("wait 1");
        // The 0.5-second clips are gone after one second.
        Assert.Equal(0, oneShots());
        audioService.MuteClick = true;
        audioService.PlayClick();
        // MuteClick silences PlayClick.
        Assert.Equal(0, oneShots());

        audioService.PlaySound(Clip("hum", 0.5f), true);
        audioService.PlaySound(Clip("beep", 0.5f), false);
        Send("wait 1");
        Assert.True(GameObject.Find("hum").GetComponent<AudioSource>().isPlaying);
        // Named sounds get objects named after their clips: the looping "hum" keeps playing, and
        // the non-looping "beep" is gone after one second.
        Assert.Null(GameObject.Find("beep"));
        audioService.StopSound("hum");
        Engine.Step();
        // StopSound removes the named object within one frame.
        Assert.Null(GameObject.Find("hum"));
    }

    [Fact]
    public void NativeBridgesTakeTheirEditorBranches()
    {
        Boot();
        Assembly program = typeof(SceneLauncher).Assembly;
        Func<string, string, object[], object> call = (type, method, args) =>
            program.GetType("Trigger.Native." + type).GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
        Assert.Equal("Authorized", call("NativeCamera", "GetAuthorizationStatus", new object[0]).ToString());
        Assert.Equal(true, call("NativeShare", "CheckHasPermission", new object[] { Config.Android_CameraPermission }));
        Assert.Equal(false, call("NativeWrapper", "UserIsAgeRestricted", new object[0]));
        bool loggedIn = false, granted = false;
        call("NativeWrapper", "RequestRegistrationOrLogin", new object[] { (Action)(() => loggedIn = true) });
        call("NativeMicrophone", "RequestRecordPermission", new object[] { (Action<bool>)(g => granted = g) });
        Assert.True(loggedIn && granted);
        // In the editor, capture accepts a session of 720 by 720 with a zero handle.
        Assert.Equal(true, call("NativeCapture", "StartSession", new object[] { Config.CaptureVideoPath, System.IntPtr.Zero, 720, 720 }));
        // The true argument lets Activator use a non-public constructor; Init reports false in the
        // editor.
        object video = Activator.CreateInstance(program.GetType("Trigger.Native.NativeVideo"), true);
        Assert.Equal(false, video.GetType().GetMethod("Init").Invoke(video, null));
    }
}
