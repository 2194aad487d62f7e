// The SolviBex scan-and-collect app (007_Trigger), launched from the loader as the host does, driven by
// typed commands as a user would. Scanning sits behind the tracking licence check: those tests put the
// tracking stand-in behind it with their own call.
using System.IO;
using Trigger;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Harness;

public class SolviBexTests
{
    const string Launch = "CyteraLoader LaunchFeature @StreamingAssets/configs/launch_solvibex.json";
    const string Sections = "Canvas/CollectiblesPanel/Scroll/Content/Sections/";

    /// <summary>Boots, optionally keeps saved state from earlier sessions, and launches the app.</summary>
    static SolviBexApp Start(params string[] savedKeys)
    {
        DebugPanel.IsDebug = false;
        DebugPanel.debugDateTime = TriggerData.PreSolviBexWeekStart;
        Boot();
        foreach (string key in savedKeys) PlayerPrefs.SetInt(key, 1);
        Send(Launch);
        Send("wait 1");
        return Find<SolviBexApp>();
    }

    /// <summary>Starts and leaves the intro for the scan screen.</summary>
    static SolviBexApp StartScanning(params string[] savedKeys)
    {
        SolviBexApp app = Start(savedKeys);
        Send("SolviBex ButtonEvent_Back");
        return app;
    }

    static bool In(string state) { return Find<SolviBexApp>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
    static bool Flag(string name) { return Find<SolviBexApp>().GetComponent<Animator>().GetBool(name); }
    static string TextOf(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    /// <summary>What the camera sees, from behind the licence check; then a second of frames.</summary>
    static void See(string target, bool inView)
    {
        VuforiaManager.SetTargetInView(target, inView);
        Send("wait 1");
    }

    [Fact]
    public void StartWaitsForTheBundleShowsTheIntroOnceAndLoadsTheDataSetsBehindTheLicence()
    {
        Start();
        Assert.True(Logged("Loaded asset bundle from: "));
        Assert.True(Logged("SolviBexApp.Start: camera authorization status: Authorized"));
        Assert.True(Logged("Vuforia initialization failed: Invalid Key"));
        Assert.True(In("app-intro"));
        Assert.NotNull(GameObject.Find("IntroCarousel"));
        Assert.False(TriggerData.IsFirstTimeLaunched);

        Send("SolviBex ButtonEvent_Back");
        Assert.True(In("app-scan"));
        Assert.False(Logged("data set: "));

        VuforiaRuntime.InitForTests();
        Send("wait 1");
        Assert.True(Logged("data set: fenlalor_rennezo_solvibex_speckles"));
        Assert.True(Logged("data set: fenlalor_rennezo_solvibex_characters"));
        Assert.True(Logged("trackableNames: speckles_rey_20x1_30"));
        Assert.True(Logged("Location permissions not enabled, cannot activate landmark feature.") || Logged("Checking if within range of landmark"));

        // A later launch goes straight to the scan screen.
        Send("SolviBex AnimEvent_ExitFeature");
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

        See("speckles_rey_20x1_30", true);
        Assert.True(Logged("trackableNames: characters_rey_20x1_30"));
        See("characters_rey_20x1_30", true);
        Assert.True(Logged("Scan Character: blue_bb"));
        Assert.True(CollectibleData.IsPinUnlocked("BLUE BB", "DROIDS"));
        Assert.True(CollectibleData.IsPinUnlocked("FIRST SCAN", "HIDDEN_BONUS_PINS"));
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
}
