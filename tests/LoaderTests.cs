// The loader (002_ZallaNo) and the sample feature (004), through the player as the host and the user drive it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SampleAppLib;
using UnityEngine;
using Xunit;
using ZallaNo;
using static Harness;

public class LoaderTests
{
    /// <summary>A feature that hands every message from the host to the feature-side resource client.</summary>
    class Recorder : AbstractRenneZoFeature
    {
        /// <summary>
        /// Messages are appended in arrival order, so the ordering check in
        /// AnalyticsAndMessagesPassBetweenFeatureAndHost reads delivery order straight from this
        /// list.
        /// </summary>
        public readonly List<string> messages = new List<string>();
        /// <summary>
        /// The message is recorded before it is forwarded, so it stays in the list even if
        /// ResourceManagerHelper throws while handling it.
        /// </summary>
        public override void receiveFeatureMessage(string message) { messages.Add(message); ResourceManagerHelper.Instance.handleEventMessage(message); }
    }

    /// <summary>The host bridge, with what the feature sends it kept.</summary>
    class Bridge : INativeInterface
    {
        /// <summary>
        /// This must be set before any member is called, because every member forwards to it.
        /// </summary>
        public INativeInterface host;
        /// <summary>
        /// Only sendFeatureMessage payloads are kept here; the other host calls pass through
        /// without being recorded.
        /// </summary>
        public readonly List<string> sent = new List<string>();
        public void CloseFeature() { host.CloseFeature(); }
        public void ShowOSStatusBar() { host.ShowOSStatusBar(); }
        public void HideOSStatusBar() { host.HideOSStatusBar(); }
        public void sendAnalyticsEvent(string eventName, string jsonPackage) { host.sendAnalyticsEvent(eventName, jsonPackage); }
        /// <summary>
        /// Each message is stored first and then passed on, so the list holds every outgoing
        /// message in send order while the host still receives it.
        /// </summary>
        public void sendFeatureMessage(string message) { sent.Add(message); host.sendFeatureMessage(message); }
    }

    /// <summary>
    /// Destroys the SampleFeature that Boot launched and returns a new Recorder, so later host
    /// messages reach a feature whose input the test can read.
    /// </summary>
    static Recorder SwapInRecorder()
    {
        Object.DestroyImmediate(Find<SampleFeature>().gameObject);
        // The editor bridge clears the disk cache when it starts: let it start before anything downloads.
        Assert.NotNull(NativeLayerController.Instance);
        Engine.Step();
        // The recorder is created only after that frame has run.
        return new GameObject("Recorder").AddComponent<Recorder>();
    }

    [Fact]
    public void BootLaunchesTheDefaultFeatureAndKeepsTheLoader()
    {
        // Boot reaches the "sample" scene through the default file; the loader object survives the
        // scene change, and its loading screen is switched off once the feature runs.
        Boot();
        Assert.True(Logged("test default file is present - load"));
        Assert.True(Logged("Got the feature startup!!!"));
        Assert.Equal("sample", Engine.CurrentScene);
        Assert.NotNull(GameObject.Find("CyteraLoader").GetComponent<CyteraLoader>());
        Assert.False(GameObject.Find("CyteraLoader").GetComponent<LoadingScreen>().enabled);
    }

    [Fact]
    public void StartupConfigSetsTheBundleRootAndNeedsWrapperConfig()
    {
        Boot();
        // TempFile is used here only to find the temporary directory, which becomes
        // asset_root_uri.
        string root = Path.GetDirectoryName(TempFile("x", ""));
        // An argument starting with @ takes its contents from the named file, so this config is
        // read from c.json.
        Send("CyteraLoader LoadStartupConfig @" + TempFile("c.json",
            "{\"wrapper_config\":{\"asset_root_uri\":\"" + root + "\",\"app_configs\":[{\"id\":\"a\",\"bundle_ids\":[\"b\"],\"version\":1,\"start_scene\":\"sample\"}]}}"));
        Send("CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"a\",\"startup_json\":{}}}");
        Assert.True(Logged("Loading bundle from: file://" + Path.Combine(root, "b") + ".unity3d"));
        // This config has no wrapper_config key, so reading it fails.
        Send("CyteraLoader LoadStartupConfig {\"app_configs\":[]}");
        // The failure appears as a logged KeyNotFoundException instead of stopping Send.
        Assert.Contains(Engine.Log, l => l.StartsWith("Exception:") && l.Contains("KeyNotFoundException"));
    }

    [Fact]
    public void LaunchSubstitutesThePathLoadsTheSceneAndHandsOverTheStartup()
    {
        Boot();
        // CallQuit closes the booted feature first, so the launch below starts from the loader.
        Send("SampleButton CallQuit");
        // The log is cleared so that the Logged checks only see lines from this launch.
        Engine.Log.Clear();
        // The token %STREAMING%ASSETS%PATH% inside startup_json is replaced before handover;
        // "%STREAMING%ASSETS%PATH%/x" becomes streamingAssetsPath + "/x".
        Send("CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"sample\",\"startup_json\":{\"p\":\"%STREAMING%ASSETS%PATH%/x\"}}}");
        Assert.True(Logged("after substitution: {\"p\":\"" + Application.streamingAssetsPath + "/x\"}"));
        Assert.True(Logged("Got the feature startup!!!"));
        Assert.NotNull(Find<SampleFeature>());
        Assert.False(Find<LoadingScreen>().enabled);
        // An unknown app id logs an error and also tells the host to close the feature.
        Send("CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"nope\",\"startup_json\":{}}}");
        Assert.True(Logged("Error: No application found with id: nope"));
        Assert.True(Logged("EditorNativeInterface - Closed the feature"));
    }

    [Fact]
    public void BundlePathsAreUsedWhenGiven()
    {
        Boot();
        string bundle = Path.Combine(Application.streamingAssetsPath, "sample_app.unity3d");
        // bundle_paths are tried in the order given: the ".missing" path does not exist, so the
        // second path is loaded, yet the bundle is registered under the bundle id "other".
        Send("CyteraLoader LoadStartupConfig {\"wrapper_config\":{\"app_configs\":[{\"id\":\"s\",\"bundle_ids\":[\"other\"],\"version\":1,\"start_scene\":\"sample\",\"bundle_paths\":[\"" + bundle + ".missing\",\"" + bundle + "\"]}]}}");
        Send("SampleButton CallQuit");
        Send("CyteraLoader LaunchFeature {\"launch_config\":{\"app_id\":\"s\",\"startup_json\":{}}}");
        Assert.True(Logged("Loading bundle from: " + bundle));
        Assert.NotNull(CyteraLoader.GetBundle("other"));
        // The missing first path produces no logged exception; the loader simply moves on to the
        // next one.
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception:"));
        Assert.True(Logged("Got the feature startup!!!"));
    }

    [Fact]
    public void CloseReturnsToTheLoaderUnloadsBundlesAndTellsTheHost()
    {
        Boot();
        // The launched feature's bundle stays loaded under "sample_app" while the feature runs.
        Assert.NotNull(CyteraLoader.GetBundle("sample_app"));
        Send("SampleButton CallQuit");
        Assert.Equal("Loader", Engine.CurrentScene);
        // Returning to the Loader scene unloads the feature's bundles.
        Assert.Null(CyteraLoader.GetBundle("sample_app"));
        Assert.Null(Find<SampleFeature>());
        // Exactly one CyteraLoader remains after the scene change back.
        Assert.Single(Object.FindObjectsOfType<CyteraLoader>());
        Assert.True(Logged("EditorNativeInterface - Closed the feature"));
        // With no feature running, a host message is logged instead of delivered.
        Send("CyteraLoader receiveFeatureMessage hello");
        Assert.True(Logged("CyteraLoader: no feature available"));
    }

    [Fact]
    public void SampleCubeGetsItsTexturesAndShaderFromTheBundleLoadedOnce()
    {
        Boot();
        Material m = GameObject.Find("SampleCube").GetComponent<Renderer>().material;
        Assert.Equal("texture", m.mainTexture.name);
        Assert.Equal("texture_normal", m.GetTexture("_BumpMap").name);
        Assert.Equal("test", m.shader.name);
        // The texture, normal map and shader all come from one bundle, which is loaded exactly
        // once.
        Assert.Equal(1, LogCount("Loading bundle from"));
    }

    [Fact]
    public void AnalyticsAndMessagesPassBetweenFeatureAndHost()
    {
        Boot();
        SampleFeature feature = Find<SampleFeature>();
        feature.sendAnalyticsEvent("EV", "{\"a\":1}");
        Assert.True(Logged("EditorNativeController: sendAnalyticsEvent: EV"));
        Assert.True(Logged("AnalyticsManager: handleAnalyticsEvent: EV"));
        // handleAnalyticsEvent returns false when the payload is not JSON.
        Assert.False(AnalyticsManager.handleAnalyticsEvent("EV", "not json"));
        Recorder recorder = SwapInRecorder();
        // Two messages are queued on the resource side for the feature.
        ResourceManager.Instance.loaderQueue.Enqueue("one");
        ResourceManager.Instance.loaderQueue.Enqueue("two");
        // One frame delivers only "one", so the queue hands over one message per frame.
        Engine.Step();
        Assert.Equal(new[] { "one" }, recorder.messages);
        Send("CyteraLoader receiveFeatureMessage from-host");
        // A message sent directly by the host lands ahead of the still-queued "two", which arrives
        // by the time Send returns.
        Assert.Equal(new[] { "one", "from-host", "two" }, recorder.messages);
    }

    [Fact]
    public void ResourceServiceDownloadsChecksAndReplies()
    {
        // Boot(false) prepares the player without starting it, so the stale file can be written
        // before the editor bridge starts.
        Boot(false);
        // The editor bridge starts with an empty disk cache.
        string stale = Path.Combine(Application.dataPath, "resourceCache", "stale.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(stale));
        File.WriteAllText(stale, "old");
        Player.Boot.Start();
        Recorder recorder = SwapInRecorder();
        // Starting the bridge emptied resourceCache, which removed the stale file.
        Assert.False(File.Exists(stale));
        string src = TempFile("a.txt", "123456789");
        string url = "file://" + src;
        // The file lands in dataPath/resourceCache under the "file" name given, and the
        // CRC32CheckSum is accepted for these contents, since this request succeeds while g2's "1"
        // fails.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"g1\",\"assetList\":[" +
            "{\"id\":\"ok\",\"url\":\"" + url + "\",\"file\":\"ok.txt\",\"CRC32CheckSum\":\"CBF43926\"}]}}");
        // RunUntil advances the player until the reply arrives, and the assertion requires that it
        // does.
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("RESOURCE_AVAILABLE"))));
        string cached = Path.Combine(Application.dataPath, "resourceCache", "ok.txt");
        Assert.Equal("123456789", File.ReadAllText(cached));
        Assert.Contains(recorder.messages, m => m.Contains("RESOURCE_AVAILABLE") && m.Contains("\"success\":true"));
        // The list names each finished group's assets once; each group was reported once.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_LIST\",\"contents\":{\"id\":\"l\"}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("{\"id\":\"l\""))));
        string list = recorder.messages.Single(m => m.Contains("{\"id\":\"l\""));
        // Split yielding two parts means the string {"id":"ok" occurs exactly once in the list
        // reply.
        Assert.Equal(2, list.Split("{\"id\":\"ok\"").Length);
        Assert.Single(recorder.messages.Where(m => m.Contains("RESOURCE_AVAILABLE\",\"contents\":{\"id\":\"g1\"")));
        // A group still followed (its asset has no url, so nothing started) is removed with its cached file, named as
        // the reply gave it, once.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"g4\",\"assetList\":[{\"file\":\"" + cached + "\"}]}}");
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REMOVE\",\"contents\":{\"id\":\"g4\"}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("RESOURCE_REMOVED"))));
        // The extra second gives a duplicate RESOURCE_REMOVED time to appear, and Single below
        // would then fail.
        Engine.Run(1f);
        Assert.Contains("\"removed\":true", recorder.messages.Single(m => m.Contains("RESOURCE_REMOVED")));
        Assert.False(File.Exists(cached));
        // A finished group's file is removed under a new group id, as the client sends it.
        string other = "file://" + TempFile("c.txt", "abc");
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"g5\",\"assetList\":[{\"url\":\"" + other + "\",\"file\":\"c.txt\"}]}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("RESOURCE_AVAILABLE\",\"contents\":{\"id\":\"g5\""))));
        // The removal is matched by url under a new id, r1, rather than by the group id g5.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REMOVE\",\"contents\":{\"id\":\"r1\",\"assetList\":[{\"url\":\"" + other + "\"}]}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("RESOURCE_REMOVED\",\"contents\":{\"id\":\"r1\"") && m.Contains("\"removed\":true"))));
        Assert.False(File.Exists(Path.Combine(Application.dataPath, "resourceCache", "c.txt")));
        // Cancelling a group that was never requested is answered with ERROR_CANCEL_FAIL.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_CANCEL\",\"contents\":{\"id\":\"nope\"}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.StartsWith("{\"eventName\":\"ERROR_CANCEL_FAIL\""))));
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"g2\",\"assetList\":[" +
            "{\"id\":\"bad\",\"url\":\"" + url + "\",\"CRC32CheckSum\":\"1\"}]}}");
        // A checksum failure still travels as a completion: the asset comes back unsuccessful, with the error.
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("g2") && m.Contains("RESOURCE_AVAILABLE"))));
        Assert.Contains(recorder.messages, m => m.Contains("g2") && m.Contains("\"success\":false") && m.Contains("ERROR_INVALID_CHECKSUM"));
        // An empty assetList is refused with ERROR_RESOURCES_EMPTY.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"g3\",\"assetList\":[]}}");
        Assert.True(RunUntil(() => recorder.messages.Any(m => m.Contains("ERROR_RESOURCES_EMPTY"))));
        // A removal naming no group in progress and no asset is refused.
        recorder.sendFeatureMessage("{\"eventName\":\"RESOURCE_REMOVE\",\"contents\":{\"id\":\"r2\"}}");
        // The count reaches 2: one refusal comes from g3's empty list and one from r2.
        Assert.True(RunUntil(() => recorder.messages.Count(m => m.Contains("ERROR_RESOURCES_EMPTY")) == 2));
        // handleResourceEvent returns false for input that is not JSON.
        Assert.False(ResourceManager.Instance.handleResourceEvent("not json"));
    }

    [Fact]
    public void ResourceClientSendsRequestsAndParsesReplies()
    {
        Boot();
        Recorder recorder = SwapInRecorder();
        List<ResourceManagerHelper.ResourceArgs> events = new List<ResourceManagerHelper.ResourceArgs>();
        ResourceManagerHelper.Instance.EventUpdate += (s, a) => events.Add(a);
        string src = TempFile("b.txt", "hello");
        // The call returns the group id it was given.
        string group = ResourceManagerHelper.Instance.sendResourceGetRequest("grp", new[] { "file://" + src }, null, null, null, null);
        Assert.Equal("grp", group);
        Assert.True(RunUntil(() => events.Any(e => e.eventName == "RESOURCE_AVAILABLE")));
        ResourceManagerHelper.ResourceArgs available = events.First(e => e.eventName == "RESOURCE_AVAILABLE");
        Assert.Equal("grp", available.id);
        // The reply's file entry points at the cached copy, which holds the downloaded text.
        Assert.Equal("hello", File.ReadAllText(available.resources[0].file));
        events.Clear();
        ResourceManagerHelper.Instance.sendResourceListRequest("list");
        // A list request is answered as a RESOURCE_AVAILABLE event naming the urls fetched so far.
        Assert.True(RunUntil(() => events.Any(e => e.eventName == "RESOURCE_AVAILABLE")));
        Assert.Contains(events[0].resources, r => r.url == "file://" + src);
        // The Bridge wraps the current controller, so outgoing messages are recorded and still
        // reach the host.
        Bridge bridge = new Bridge { host = NativeLayerController.Instance.currentController };
        NativeLayerController.Instance.currentController = bridge;
        // A cancel with no group id returns null; bridge.sent ends with exactly two entries, so
        // nothing was sent here.
        Assert.Null(ResourceManagerHelper.Instance.sendResourceCancelRequest(null, null, null, null));
        // Ids and urls are paired by position: "a" takes "u", and "b" gets no url because the url
        // array has only one entry.
        Assert.Equal("grp", ResourceManagerHelper.Instance.sendResourceCancelRequest("grp", new[] { "a", "b" }, new[] { "u" }, null));
        // A removal with a group id but no asset lists returns null and sends nothing.
        Assert.Null(ResourceManagerHelper.Instance.sendResourceRemoveRequest("grp", null, null, null));
        // A removal naming only files gets a generated id, which is returned and also used inside
        // the sent message.
        string removal = ResourceManagerHelper.Instance.sendResourceRemoveRequest(null, null, null, new[] { "f" });
        Assert.Equal(new[] {
            "{\"eventName\":\"RESOURCE_CANCEL\",\"contents\":{\"id\":\"grp\",\"assetList\":[{\"id\":\"a\",\"url\":\"u\"},{\"id\":\"b\"}]}}",
            "{\"eventName\":\"RESOURCE_REMOVE\",\"contents\":{\"id\":\"" + removal + "\",\"assetList\":[{\"file\":\"f\"}]}}" }, bridge.sent);
    }

    [Fact]
    public void LoadingScreenSpinsItsIndicatorWhileEnabled()
    {
        Boot();
        LoadingScreen screen = Find<LoadingScreen>();
        Transform indicator = screen.loadingIndicator;
        // The indicator is active only while the screen is enabled.
        Assert.False(indicator.gameObject.activeSelf);
        screen.enabled = true;
        Assert.True(indicator.gameObject.activeSelf);
        float before = indicator.localEulerAngles.z;
        Engine.Run(1f);
        float turned = Mathf.DeltaAngle(before, indicator.localEulerAngles.z);
        // Over one second the indicator turns forward by a whole multiple of 12.5 degrees, for
        // example 25 or 37.5; DeltaAngle keeps the difference correct across the wrap past 360.
        Assert.True(turned > 0f && Mathf.Abs(turned / 12.5f - Mathf.Round(turned / 12.5f)) < 1E-3f);
        screen.enabled = false;
        Assert.False(indicator.gameObject.activeSelf);
    }
}
