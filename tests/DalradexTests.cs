// The Dalradex app (007_Trigger/src/Trigger/Dalradex): launched through the loader as the host does; what sits
// behind the tracking licence check starts from the test's own call on the tracking stand-in.
using System.Linq;
using Trigger;
using Trigger.Dalradex;
using Trigger.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Vuforia;
using Xunit;
using static Harness;

public class DalradexTests
{
    /// <summary>
    /// Found by name on every call rather than cached, so it always refers to the app object in the
    /// current scene.
    /// </summary>
    static Animator App { get { return GameObject.Find("DalradexApp").GetComponent<Animator>(); } }

    /// <summary>
    /// Reads animator layer 1, not the base layer; the state names asserted below live on that
    /// layer.
    /// </summary>
    static bool InState(string state) { return App.GetCurrentAnimatorStateInfo(1).IsName(state); }

    static void Launch()
    {
        Boot();
        // Launches through the loader's message with a config path, the same route the host uses.
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_dalradex.json");
    }

    /// <summary>Behind the licence check: tracking ready, then the poster seen, so the app is in ar.</summary>
    static void LaunchIntoAR()
    {
        Launch();
        // Lets tracking initialise; until this call only the licence failure is logged and the app
        // stays in load.
        VuforiaRuntime.InitForTests();
        Assert.True(RunUntil(() => InState("dalradex-scan"), 2f));
        Engine.Step();
        VuforiaManager.SetTargetInView("dalradex_poster", true);
        Assert.True(InState("dalradex-ar"));
    }

    static void Tap(Vector3 world)
    {
        // Touches are given in the screen coordinates of TargetSpaceCamera, so a world position
        // must be projected through that camera first.
        Vector3 at = GameObject.Find("TargetSpaceCamera").GetComponent<Camera>().WorldToScreenPoint(world);
        Send("touch " + at.x + " " + at.y);
    }

    [Fact]
    public void LaunchShowsTheInstructionsAndWaitsForTracking()
    {
        Launch();
        Assert.Equal("dalradex", Engine.CurrentScene);
        Assert.True(Logged("Vuforia initialization failed: Invalid Key"));
        Assert.True(InState("dalradex-load"));
        Assert.NotNull(GameObject.Find("panel-instructions"));
        Assert.Null(GameObject.Find("WorldCanvas"));
        // Five more seconds change nothing: without tracking the app never leaves load.
        Send("wait 5");
        Assert.True(InState("dalradex-load"));
    }

    [Fact]
    public void StatesDriveTrackingHotspotsBattleAndEnd()
    {
        Launch();
        VuforiaRuntime.InitForTests();
        Assert.True(RunUntil(() => InState("dalradex-scan"), 2f));
        Assert.Null(GameObject.Find("panel-instructions"));
        // Tracking runs only in scan: DoTrack is true here and false once ar is reached.
        Assert.True(Find<Trigger.Service.TrackerService>().DoTrack);

        Engine.Step();
        VuforiaManager.SetTargetInView("dalradex_poster", true);
        Assert.True(InState("dalradex-ar"));
        Assert.False(Find<Trigger.Service.TrackerService>().DoTrack);
        // Hotspots in hierarchy order; later tests index them as 0 Bridge, 1 Hangar and 2 Cannons.
        Assert.Equal(new[] { "Bridge", "Hangar", "Cannons" }, GameObject.Find("WorldCanvas").GetComponentsInChildren<DalradexHotspotView>().Select(h => h.name));
        Assert.NotNull(GameObject.Find("SoundEmitter_loop-battle"));
        Assert.True(GameObject.Find("DalradexApp").GetComponentInChildren<DalradexHotspotPromptController>().GetComponent<Animator>().GetBool("IsOn"));

        // The battle ends by itself within 30 s; end removes the world canvas, empties the ships
        // group and clears the first-launch flag.
        Assert.True(RunUntil(() => InState("dalradex-end"), 30f));
        Assert.Null(GameObject.Find("WorldCanvas"));
        Assert.Equal(0, GameObject.Find("group-ships").transform.childCount);
        Assert.False(TriggerData.IsFirstTimeLaunched);
        // The battle loop's emitter is gone a second after end, so its fade-out takes under a
        // second.
        Send("wait 1");
        Assert.Null(GameObject.Find("SoundEmitter_loop-battle"));
    }

    [Fact]
    public void TapTogglesAHotspotAndClosesTheOthers()
    {
        LaunchIntoAR();
        DalradexHotspotController controller = Find<DalradexHotspotController>();
        string opened = null, closed = null;
        // The handlers keep only the name of the last hotspot opened and the last one closed.
        controller.Evt_HotspotOpened += s => opened = s;
        controller.Evt_HotspotClosed += s => closed = s;
        DalradexHotspotView[] spots = controller.GetComponentsInChildren<DalradexHotspotView>();

        // Opening a hotspot turns its animator on, hides the prompt and plays one of two down
        // sounds, so either emitter name is accepted.
        Tap(spots[1].transform.position);
        Assert.True(spots[1].IsOn);
        Assert.True(spots[1].GetComponent<Animator>().GetBool("IsOn"));
        Assert.Equal("Hangar", opened);
        Assert.False(GameObject.Find("panel-hotspot-prompt").GetComponent<Animator>().GetBool("IsOn"));
        Assert.NotNull(GameObject.Find("SoundEmitter_hotspot-down-1") ?? GameObject.Find("SoundEmitter_hotspot-down-2"));
        Assert.Equal("Where the fighters launch.", spots[1].transform.Find("Body").GetComponent<UnityEngine.UI.Text>().text);

        // Tapping another hotspot opens it and closes the open one, raising the closed event with
        // the earlier name.
        Tap(spots[0].transform.position);
        Assert.True(spots[0].IsOn);
        Assert.False(spots[1].IsOn);
        Assert.Equal("Hangar", closed);

        // A second tap on the open hotspot closes it.
        Tap(spots[0].transform.position);
        Assert.False(spots[0].IsOn);
        Assert.Equal("Bridge", closed);

        Tap(spots[2].transform.position);
        // A tap at a world point away from every hotspot closes whichever one is open.
        Tap(new Vector3(0f, 3f, 10f));
        Assert.False(spots[2].IsOn);
        Assert.Equal("Cannons", closed);
    }

    [Fact]
    public void ShipsFollowTheirSplinesToTheEnd()
    {
        LaunchIntoAR();
        DalradexBattleSequence battle = Find<DalradexBattleSequence>();
        // The first curve belongs to the rebel ship checked below; its control point container has
        // at least four points, with point 0 as the start and point 3 as the end.
        VehicleCurve rebel = battle.VehicleCurves[0];
        // One frame lets the ship appear under group-ships.
        Engine.Step();
        Transform ship = GameObject.Find("group-ships").transform.GetChild(0);
        Assert.Equal("rebel-1-ship-rebel", ship.name);

        Vector3 start = rebel.ControlPointContainer.GetChild(0).position;
        Vector3 end = rebel.ControlPointContainer.GetChild(3).position;
        // Within 2 units of the first control point, so the ship starts at the curve's start.
        Assert.True(Vector3.Distance(ship.position, start) < 2f);
        // EndTime becomes positive once the ship reaches the end of its curve.
        Assert.True(RunUntil(() => rebel.EndTime > 0f, 30f));
        Assert.True(Vector3.Distance(rebel.Curve.GetPointAtDistance(rebel.Curve.Length).Position, end) < 0.01f);
        // A curve longer than the straight start-to-end line shows that it bends through the
        // middle points.
        Assert.True(rebel.Curve.Length > Vector3.Distance(start, end));

        // Reset sets the end time back to 0 and marks the sequence as unfinished.
        battle.Reset();
        Assert.Equal(0f, rebel.EndTime);
        Assert.False(battle.IsSequenceFinished());
    }

    [Fact]
    public void ShipsFireLasersThatMayExplode()
    {
        // A fixed seed makes the random laser hits, and so the explosions, repeat on every run.
        Random.InitState(3);
        LaunchIntoAR();
        Send("wait 3");
        Transform lasers = GameObject.Find("group-lasers").transform;
        Assert.True(lasers.childCount > 0);
        Assert.All(Enumerable.Range(0, lasers.childCount), i => Assert.NotNull(lasers.GetChild(i).GetComponent<LaserProjectile>()));
        Assert.NotNull(Object.FindObjectsOfType<ParticleSystem>().FirstOrDefault(p => p.name.StartsWith("laser-explosion")));
        Assert.True(GameObject.Find("World/group-explosions").transform.childCount > 0);
    }

    [Fact]
    public void CarouselPagesTurnWithButtonsAndSwipesPlaySounds()
    {
        Launch();
        TriggerCarousel carousel = Find<TriggerCarousel>();
        // Child 2 of the carousel is read as the front page; its Title text names the page
        // currently shown.
        string Front() { return carousel.transform.GetChild(2).Find("Title").GetComponent<UnityEngine.UI.Text>().text; }
        Assert.Equal("SCAN", Front());
        Send("InstructionsCarousel ButtonEvt_Next");
        Assert.Equal("EXPLORE", Front());
        Send("InstructionsCarousel ButtonEvt_Next");
        Assert.Equal("CAPTURE", Front());
        Send("InstructionsCarousel ButtonEvt_Previous");
        Assert.Equal("EXPLORE", Front());
        GameObject swipeSound = null;
        // Captures the emitter at the moment the swipe event is raised.
        carousel.OnSwipeLeft += _ => swipeSound = GameObject.Find("SoundEmitter_swipe-left");
        // A drag on the page from x 600 to x 500 is a leftward swipe; it plays the swipe-left
        // sound and turns the page.
        Send("drag InstructionsCarousel/page-1 600 1000 500 1000");
        Assert.NotNull(swipeSound);
        Assert.NotEqual("EXPLORE", Front());

        TriggerButton next = GameObject.Find("button-next").GetComponent<TriggerButton>();
        // Pointer-down on a button plays the ui-down sound, and its emitter is gone within two
        // seconds.
        next.OnPointerDown(new PointerEventData(null));
        Assert.NotNull(GameObject.Find("SoundEmitter_ui-down"));
        Send("wait 2");
        Assert.Null(GameObject.Find("SoundEmitter_ui-down"));
    }

    [Fact]
    public void LoopsFadeInAndOutAndOneShotsPlayTheirClip()
    {
        LaunchIntoAR();
        AudioSource reveal = GameObject.Find("SoundEmitter_ar-reveal").GetComponent<AudioSource>();
        Assert.True(reveal.isPlaying);
        Assert.Equal("ar-reveal", reveal.clip.name);

        AudioSource loop = GameObject.Find("SoundEmitter_loop-battle").GetComponent<AudioSource>();
        Engine.Step();
        // Right after the first step the loop has begun its fade-in below half volume; a second
        // later it is at full volume.
        Assert.True(loop.loop && loop.isPlaying && loop.volume < 0.5f);
        Send("wait 1");
        Assert.Equal(1f, loop.volume);

        // Stopping fades the loop out and then destroys its emitter, which Unity's overloaded ==
        // reports as null.
        Find<DalradexAudioService>().StopLoop(LoopingSFXType.Dalradex_AR_Battle);
        Engine.Step();
        Assert.True(loop.volume > 0.5f && loop.volume < 1f);
        Assert.True(RunUntil(() => loop == null, 1f));
        Assert.Equal(0f, loop.volume);
        Find<DalradexAudioService>().PlayLoop(LoopingSFXType.Dalradex_AR_Battle);
        // Playing again after a stop creates a new emitter rather than reusing the destroyed one.
        Assert.NotSame(loop, GameObject.Find("SoundEmitter_loop-battle").GetComponent<AudioSource>());
    }

    [Fact]
    public void PhotoRendersTheCamerasAndReportsTheSave()
    {
        Launch();
        Camera main = Camera.main;
        int mask = main.cullingMask;
        // The photo changes the main camera's target texture and culling mask, and both are
        // restored afterwards; saving fails here, as the logged False shows.
        Send("DalradexApp ButtonEvent_TakePhoto");
        Assert.True(Logged("DalradexApp: photo saved: False"));
        Assert.Null(main.targetTexture);
        Assert.Equal(mask, main.cullingMask);
    }

    [Fact]
    public void ALoopAskedForDuringItsFadeOutPlaysOn()
    {
        LaunchIntoAR();
        DalradexAudioService audio = Find<DalradexAudioService>();
        Send("wait 1");
        AudioSource loop = GameObject.Find("SoundEmitter_loop-battle").GetComponent<AudioSource>();
        // Pause followed by play one frame later keeps the same emitter, which plays on and
        // returns to full volume.
        audio.PauseLoop(LoopingSFXType.Dalradex_AR_Battle);
        Engine.Step();
        audio.PlayLoop(LoopingSFXType.Dalradex_AR_Battle);
        Send("wait 1");
        Assert.True(loop.isPlaying);
        Assert.Equal(1f, loop.volume);

        // Stop followed by play during the fade-out still destroys the old emitter, and a fresh
        // one plays at full volume.
        audio.StopLoop(LoopingSFXType.Dalradex_AR_Battle);
        Engine.Step();
        audio.PlayLoop(LoopingSFXType.Dalradex_AR_Battle);
        Send("wait 1");
        Assert.True(loop == null);
        GameObject again = GameObject.Find("SoundEmitter_loop-battle");
        Assert.NotNull(again);
        Assert.True(again.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1f, again.GetComponent<AudioSource>().volume);
    }
}
