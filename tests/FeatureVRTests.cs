// FeatureVR (003): launched from the player, its resource requests and the replies, its analytics and its close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FeatureVR;
using UnityEngine;
using Xunit;
using ZallaNo;
using static Harness;
using AnalyticsManager = FeatureVR.AnalyticsManager;
using ResourceManager = FeatureVR.ResourceManager;

public class FeatureVRTests
{
    /// <summary>
    /// Records every analytics event name with its payload before passing it on, so a test can
    /// compare the exact sequence sent.
    /// </summary>
    class Recording : FeatureVR.FeatureVR
    {
        public readonly List<string> analytics = new List<string>();
        public override void sendAnalyticsEvent(string eventName, string jsonPackage) { analytics.Add(eventName + " " + jsonPackage); base.sendAnalyticsEvent(eventName, jsonPackage); }
    }

    const string Launch = "CyteraLoader LaunchFeature @StreamingAssets/configs/launch_featurevr.json";

    static void Boot()
    {
        Harness.Boot();
        // The feature's resource client is made with its type, once a process: each test starts with a fresh one.
        typeof(ResourceManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(typeof(ResourceManager), true));
        // requestID starts again at 0, so the first request is unity_0, as the launch test
        // expects.
        typeof(ResourceManager).GetField("requestID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    /// <summary>A file holding a PNG header of the given size.</summary>
    static string Png(int w, int h)
    {
        string path = TempFile("image.png", "");
        byte[] d = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(d, 0);
        // Only the low byte of each size is written, at indexes 19 and 23, so sizes must stay
        // below 256; a width of 300 would be stored as 44.
        d[19] = (byte)w;
        d[23] = (byte)h;
        File.WriteAllBytes(path, d);
        return path;
    }

    /// <summary>
    /// Wraps JSON in the loader's incoming feature message, the route the host's replies take.
    /// </summary>
    static string Reply(string json) { return "CyteraLoader receiveFeatureMessage " + json; }

    [Fact]
    public void LaunchReportsStartAndLoadedThenRequestsImagesAndTheList()
    {
        Boot();
        Send(Launch);
        // Launch sends FEATURE_START with valid JSON, reads the startup JSON and disables the
        // loading screen.
        Assert.True(Logged("EditorNativeController: sendAnalyticsEvent: FEATURE_START"));
        Assert.False(Logged("analytics JSON found invalid"));
        Assert.True(Logged("startup json found"));
        Assert.False(Find<LoadingScreen>().enabled);
        // The first request gets unity_0, and its assets take the numbers that follow, so its
        // first asset is unity_1.
        Assert.True(RunUntil(() => Logged("WAITING FOR REQUEST ID: unity_0")));
        Assert.True(Logged("Feature: sendFeatureMessage({\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"unity_0\",\"assetList\":[{\"id\":\"unity_1\",\"url\":\"http://images.example/uploads/2015/05/sample-kitty.jpg\",\"CRC32CheckSum\":\"53b72fbd\",\"mimetype\":\"image/jpg, image/png\"}"));
        // The outside hosts can't be reached: the editor resource service replies with errors.
        Assert.True(RunUntil(() => Logged("ERRORED:    unity_5")));
        // After the images, the list request goes out under the fixed id get_asset_list_id.
        Assert.True(RunUntil(() => Logged("Feature: sendFeatureMessage({\"eventName\":\"RESOURCE_LIST\",\"contents\":{\"id\":\"get_asset_list_id\"}})")));
        Assert.True(RunUntil(() => Logged("FOUND REQUEST WITH ID: get_asset_list_id")));
    }

    [Fact]
    public void StartupJsonIsParsedWhenGivenAndBadJsonThrows()
    {
        Boot();
        Send(Launch);
        FeatureVR.FeatureVR feature = Find<FeatureVR.FeatureVR>();
        LoadingScreen screen = Find<LoadingScreen>();
        screen.enabled = true;
        // Bad JSON throws before the screen is touched, so it stays enabled; null skips parsing
        // but still disables the screen.
        Assert.Throws<LitJson.JsonException>(() => feature.HandleFeatureStartup("{bad"));
        Assert.True(screen.enabled);
        Engine.Log.Clear();
        feature.HandleFeatureStartup(null);
        Assert.False(screen.enabled);
        Assert.False(Logged("startup json found"));
    }

    [Fact]
    public void RepliesShowAvailableImagesAndLogTheRest()
    {
        Boot();
        Send(Launch);
        string png = Png(3, 2);
        // Five assets: a and c load, b's file is missing, d is cancelled and e has errored; only
        // the two loaded assets become sprites, each placed 0.02 further along x and y than the
        // one before.
        Send(Reply("{\"eventName\":\"RESOURCE_AVAILABLE\",\"contents\":{\"id\":\"h1\",\"assetList\":[{\"id\":\"a\",\"file\":\"" + png +
            "\",\"success\":true},{\"id\":\"b\",\"file\":\"/no/such.png\",\"success\":true},{\"id\":\"c\",\"file\":\"" + png +
            "\",\"success\":true},{\"id\":\"d\",\"cancelled\":true},{\"id\":\"e\",\"error\":\"x\"}]}}"));
        Assert.True(Logged("FOUND REQUEST WITH ID: h1"));
        SpriteRenderer[] shown = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>();
        Assert.Equal(2, shown.Length);
        Assert.Equal(new Vector3(0f, 0f, 0f), shown[0].transform.position);
        Assert.Equal(new Vector3(0.02f, 0.02f, 0f), shown[1].transform.position);
        // The sprite covers the whole image, 3 by 2 as written in the header.
        Assert.Equal(new Rect(0, 0, 3, 2), shown[0].sprite.rect);
        Assert.True(Logged("CANCELLED: d") && Logged("ERRORED:    e"));
        Send(Reply("{\"eventName\":\"RESOURCE_CANCELLED\",\"contents\":{\"id\":\"h2\"}}"));
        Send(Reply("{\"eventName\":\"RESOURCE_ERROR\",\"contents\":{\"id\":\"h3\"}}"));
        // A removal logs the request and then each item; -1/-1 and the empty fields are the values
        // of an item given only an id and removed.
        Send(Reply("{\"eventName\":\"RESOURCE_REMOVED\",\"contents\":{\"id\":\"h4\",\"assetList\":[{\"id\":\"f\",\"removed\":true}]}}"));
        Assert.True(Logged("CANCELLED: h2") && Logged("ERRORED: h3") && Logged("REMOVED: h4"));
        Assert.True(Logged("item[0] = [Item: f |  |  | -1/-1 |c:False |e: |s:False |r:True"));
        // Text that doesn't parse and an unknown event name are both logged as unhandled.
        Send(Reply("not json"));
        Send(Reply("{\"eventName\":\"RESOURCE_SOMETHING\"}"));
        Assert.True(Logged("UNHANDLED RESPONSE: not json"));
        Assert.True(Logged("UNHANDLED RESPONSE: {\"eventName\":\"RESOURCE_SOMETHING\"}"));
    }

    [Fact]
    public void RequestsFromACallerGoThroughTheFeatureToTheHost()
    {
        Boot();
        Send(Launch);
        ResourceManager resources = ResourceManager.getInstance();
        // Requests with empty lists send nothing and return null instead of an id.
        Assert.Null(resources.sendResourceGetRequest(new string[0], null, null, null, null));
        Assert.Null(resources.sendResourceCancelRequest(null, null, new string[0], null));
        Assert.Null(resources.sendResourceRemoveRequest(null, null, new string[0]));
        string url = "file://" + Png(4, 5);
        string id = resources.sendResourceGetRequest(new[] { url }, null, new[] { "image/png" }, null, new[] { false });
        // Asset ids follow the request id: for request unity_n, its single asset is unity_n+1.
        int n = int.Parse(id.Substring("unity_".Length));
        Assert.True(Logged("Feature: sendFeatureMessage({\"eventName\":\"RESOURCE_REQUEST\",\"contents\":{\"id\":\"" + id + "\",\"assetList\":[{\"id\":\"unity_" + (n + 1) +
            "\",\"url\":\"" + url + "\",\"mimetype\":\"image/png\",\"notifyProgress\":false}]}})"));
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SpriteRenderer>() != null));
        Assert.Equal(4, UnityEngine.Object.FindObjectOfType<SpriteRenderer>().sprite.texture.width);
        string list = resources.sendResourceListRequest(null);
        Assert.True(RunUntil(() => Logged("FOUND REQUEST WITH ID: " + list)));
        // A cancel with asset ids but no request id is still sent, with id null in the message,
        // and returns null.
        Assert.Null(resources.sendResourceCancelRequest(null, new[] { "x" }, null, null));
        Assert.True(Logged("Feature: sendFeatureMessage({\"eventName\":\"RESOURCE_CANCEL\",\"contents\":{\"id\":null,\"assetList\":[{\"id\":\"x\"}]}})"));
        // Removal by url returns its id and lists the url where an asset id would go.
        string removal = resources.sendResourceRemoveRequest(null, new[] { url }, null);
        Assert.True(Logged("Feature: sendFeatureMessage({\"eventName\":\"RESOURCE_REMOVE\",\"contents\":{\"id\":\"" + removal + "\",\"assetList\":[{\"url\":\"" + url + "\"}]}})"));
    }

    [Fact]
    public void AnalyticsSendTheFeatureNameToTheHost()
    {
        Boot();
        Send(Launch);
        // The launched feature is replaced by the recording one, and a step lets it start, so
        // FEATURE_START is recorded.
        UnityEngine.Object.DestroyImmediate(Find<FeatureVR.FeatureVR>().gameObject);
        Recording feature = new GameObject("FeatureVR").AddComponent<Recording>();
        Engine.Step();
        // These calls reach the FeatureVR in the scene, here the recording one.
        AnalyticsManager.sendFeatureStopEvent();
        AnalyticsManager.sendCustomEvent("TAP", new Dictionary<string, object> { { "x", 1 } });
        // testAnalytics sends TEST_CUSTOM_EVENT with the pair key and value.
        Send("FeatureVR testAnalytics");
        Assert.Equal(new[] {
            "FEATURE_START {\"eventName\":\"FEATURE_START\",\"feature\":\"FeatureVirtualReality\"}",
            "FEATURE_STOP {\"eventName\":\"FEATURE_STOP\",\"feature\":\"FeatureVirtualReality\"}",
            "TAP {\"x\":1}", "TEST_CUSTOM_EVENT {\"key\":\"value\"}" }, feature.analytics);
        Assert.True(Logged("EditorNativeController: sendAnalyticsEvent: TEST_CUSTOM_EVENT"));
    }

    [Fact]
    public void CloseReturnsToTheLoader()
    {
        Boot();
        Send(Launch);
        // Closing returns to the Loader scene, unloads the feature's bundle and removes the
        // feature.
        Send("FeatureVR closeFeature");
        Assert.True(Logged("Wrapper - Closing Feature"));
        Assert.Equal("Loader", Engine.CurrentScene);
        Assert.Null(Find<FeatureVR.FeatureVR>());
        Assert.Null(CyteraLoader.GetBundle("featurevr_assets"));
        Assert.True(Logged("EditorNativeInterface - Closed the feature"));
        // Without a FeatureVR in the scene there is nobody to relay through.
        Assert.Throws<NullReferenceException>(() => AnalyticsManager.sendCustomEvent("LATE", new Dictionary<string, object>()));
    }
}
