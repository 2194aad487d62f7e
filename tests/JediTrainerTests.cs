// JediTrainer (006), launched through the loader from the player and played as a user would: typed commands,
// the phone's gyro, prompts dismissed; results read from the game's state and the events sent to the host.
using System;
using System.IO;
using System.Linq;
using JediTrainer;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Drives the JediTrainer feature end to end through the player: each test boots a fresh engine,
/// launches the feature from the shipped launch config (optionally edited), and then sends the same
/// commands, gyro poses and button messages a user would. Play is the core loop: on every frame
/// check it points the gyro at the current laser's side (or holds it upright) and dismisses any
/// prompt that transitions out on dismiss, until a condition holds. Results are read from
/// GameManager's state, the screen dump, and the JSON events the game logs for the host; Launch's
/// fixed random seed makes the droid's shots repeat between runs.
/// </summary>
public class JediTrainerTests
{
    /// <summary>
    /// Same attitude as the "gyro 0.7071 0 0 0.7071" command in Launch, so the blade starts where
    /// the launch left the phone.
    /// </summary>
    static readonly Quaternion Upright = new Quaternion(0.7071f, 0, 0, 0.7071f);
    static readonly Quaternion TiltLeft = new Quaternion(0.683f, -0.183f, 0.183f, 0.683f);
    static readonly Quaternion TiltRight = new Quaternion(0.683f, 0.183f, -0.183f, 0.683f);
    /// <summary>The phone turned a quarter away (about the vertical).</summary>
    static readonly Quaternion TurnedAway = new Quaternion(0, 0, 0.7071f, 0.7071f);

    static GameManager Game { get { return Find<GameManager>(); } }

    /// <summary>Launches the game as the host does; edit changes the launch's startup config.</summary>
    static void Launch(Action<LitJson.JsonData> edit = null)
    {
        // Boot clears the previous test's singletons and static state and gives a fresh data
        // folder, so no progress carries over.
        Boot();
        // The droid's moves and sides are random: a fixed seed makes each run the same.
        UnityEngine.Random.InitState(5);
        Send("gyro 0.7071 0 0 0.7071");
        Send("SampleButton CallQuit");
        // The shipped launch config; only its launch_config.startup_json object is handed to edit.
        string launch = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "configs/launch_jeditrainer.json"));
        if (edit != null)
        {
            // Parsed, edited in place and written back, so any key the edit leaves alone keeps its
            // shipped value.
            LitJson.JsonData json = LitJson.JsonMapper.ToObject(launch);
            edit(json["launch_config"]["startup_json"]);
            launch = json.ToJson();
        }
        // The "@" form names a file to read; RalvevikTests also passes the JSON itself inline.
        Send("CyteraLoader LaunchFeature @" + TempFile("launch.json", launch));
    }

    /// <summary>
    /// Writes the stars in order into the first stars.Length progress entries; for example Stars(s,
    /// 3, 4, 2) sets entries 0, 1 and 2 to 3, 4 and 2 and leaves the rest.
    /// </summary>
    static void Stars(LitJson.JsonData startup, params int[] stars)
    {
        for (int i = 0; i < stars.Length; i++) startup["progress"][i]["starScore"] = stars[i];
    }

    /// <summary>
    /// LastOrDefault gives the newest matching event, or null when none was sent, which is what the
    /// Assert.Null checks rely on.
    /// </summary>
    static string Event(string type) { return Engine.Log.LastOrDefault(l => l.Contains("\"eventType\":\"" + type + "\"")); }

    static string Screen() { return Player.Boot.Show(); }

    /// <summary>Runs frames as a player: holds the saber to each laser's side (or upright), dismisses prompts.</summary>
    static bool Play(Func<bool> done, bool block = true, Quaternion? facing = null, float seconds = 60f)
    {
        // RunUntil checks the condition before each frame, so the gyro and prompt handling set
        // here take effect on the next frame.
        return RunUntil(() =>
        {
            JediTrainer.Laser laser = Find<JediTrainer.Laser>();
            // With no laser in flight, or block false, the saber is held upright; otherwise LEFT
            // gives TiltLeft and anything else gives TiltRight.
            Quaternion tilt = laser == null || !block ? Upright : laser.position == SHOT_POSITION.LEFT ? TiltLeft : TiltRight;
            // The facing turn multiplies on the left of the tilt, so the tilt still applies in the
            // turned frame; with no facing the identity leaves it as is.
            Input.gyro.attitude = (facing ?? Quaternion.identity) * tilt;
            Prompt prompt = Find<Prompt>();
            // Prompts that do not transition out on dismiss are left up, so tests can wait on them
            // (StartLevelTutorial does).
            if (prompt.panel.activeSelf && prompt.transitionOutOnDismiss) prompt.SendMessage("Dismiss");
            return done();
        }, seconds);
    }

    static void StartLevel()
    {
        Send("DroidChooser(Clone) OnDroidChoice light");
        Send("StartScreen(Clone) OnStartGame");
        // The droid's pattern state marks the moment the level is really under way, after the
        // saber extends.
        Assert.True(Play(() => Game.trainer.CurrentState is DroidPattern));
    }

    static bool Ended() { return Game.State is EndState; }

    [Fact]
    public void FeatureStartLoadsTheBundleTheConfigAndResumesAtTheFirstLevelUnderThreeStars()
    {
        Launch();
        Assert.True(Logged("resourceURL[0] = '" + Application.streamingAssetsPath + "/jeditrainer_resources.unity3d'"));
        Assert.True(Logged("flip the camera image False"));
        Assert.Equal(THEME.DROID, Game.theme.CurrentTheme);
        Assert.Equal(9, Game.difficulty.difficulties.Length);
        Assert.Equal(3, Game.progression.GetProgressionForLevel(1, 1).starScore);
        // Level 1 already has three stars in the shipped progress, so play resumes at level 2 of
        // phase 1, the same level the APPLICATION_START event reports.
        Assert.Equal(2, Game.difficulty.current.level);
        Assert.Contains("{\"eventType\":\"APPLICATION_START\",\"eventData\":\"{\\\"level_current\\\":2,\\\"phase_current\\\":1", Event("APPLICATION_START"));
        // The camera image is drawn on a quad of four vertices.
        Assert.Equal(4, Find<CameraViewPlane>().GetComponent<MeshFilter>().mesh.vertexCount);
        Assert.Contains("DroidChooser(Clone)", Screen());

        // Every level passed: the last one is where play resumes; a starting level given is used as it is.
        Launch(s => { Stars(s, 3, 3, 3, 3, 3, 3, 3, 3, 3); s["nexus_5x_flip"] = true; });
        // The nexus_5x_flip key in the edited startup turns on the rotation, which shows in the
        // plane's first UV of (0, 1).
        Assert.True(Logged("performing nexus 270 degree rotation"));
        Assert.Equal(new Vector2(0, 1), Find<CameraViewPlane>().uvs[0]);
        // All nine levels at three stars leaves no unpassed level, so play resumes at the last
        // one, in phase 4.
        Assert.Equal(4, Game.difficulty.current.phase);
        Launch(s => { s["startingPhase"] = 3; s["startingLevel"] = 1; s["theme"] = "SITH"; });
        Assert.Equal(3, Game.difficulty.current.phase);
        // With a theme given in the startup the side chooser is skipped and the start screen comes
        // up directly.
        Assert.Contains("StartScreen(Clone)", Screen());
    }

    [Fact]
    public void WithoutTheLoaderTheFeatureReadsTheDifficultyResource()
    {
        Boot();
        Send("gyro 0.7071 0 0 0.7071");
        // With the loader object gone, loading the scene directly makes the feature fall back to
        // its bundled resources and its default tutorial difficulty.
        UnityEngine.Object.DestroyImmediate(GameObject.Find("CyteraLoader"));
        Engine.LoadSceneNow("jeditrainer");
        Player.Boot.Frames(1f);
        Assert.True(Logged("manually loading assets without wrapper"));
        Assert.True(Logged("resourceURLs is null"));
        Assert.True(Game.difficulty.current.isTutorial);
        Assert.True(Game.progression.CheckIsFirstRun());
    }

    [Fact]
    public void SideChoiceSetsTheThemeAndShowsTheStartScreen()
    {
        Launch();
        Send("DroidChooser(Clone) OnDroidChoice dark");
        Assert.Equal(THEME.SITH, Game.theme.CurrentTheme);
        Assert.Contains("dark_side", Event("FORCE_SIDE_SELECT"));
        // The dark side's caption for level 2 reads ACOLYTE where the light side's reads NOVICE.
        Assert.Contains("Level \"ACOLYTE LEVEL 1\"", Screen());
        Assert.Contains("Message \"WELCOME BACK\"", Screen());
        Assert.Contains("dark_side", Event("GAME_START"));

        Launch();
        Send("DroidChooser(Clone) OnDroidChoice grey");
        // An unknown choice is only logged: the theme stays DROID and the chooser stays up.
        Assert.True(Logged("Unrecognized Droid Chooser button grey"));
        Assert.Equal(THEME.DROID, Game.theme.CurrentTheme);
        Assert.IsType<DroidChooserState>(Game.State);
    }

    [Fact]
    public void StartScreenShowsTheTutorialCaptionAndWelcomesBackAReturningPlayer()
    {
        // All stars at zero gives a first-time player: the tutorial caption and greeting.
        Launch(s => { Stars(s, 0, 0, 0, 0, 0, 0, 0, 0, 0); s["theme"] = "JEDI"; });
        Assert.Contains("Level \"TUTORIAL\"", Screen());
        Assert.Contains("Message \"WELCOME TO TRAINING\"", Screen());
        Assert.NotNull(Event("GAME_START"));
        Launch(s => s["theme"] = "JEDI");
        Assert.Contains("Level \"NOVICE LEVEL 1\"", Screen());
        Assert.Contains("Message \"WELCOME BACK\"", Screen());
        Send("StartScreen(Clone) OnStartGame");
        Assert.NotNull(Event("GAME_PLAY_SELECT"));
        Assert.IsType<LightsaberExtendState>(Game.State);
    }

    [Fact]
    public void LevelSelectLocksLevelsAfterAFailAndStartsThePickedOne()
    {
        // Debug mode asked for by the host: the debug panel's Init clears it, so levels still lock.
        Launch(s => { Stars(s, 3, 4, 2); s["debugMode"] = true; });
        // The host asked for debug mode, but the panel reports it off.
        Assert.False(Find<DebugPanel>().DebugMode);
        Send("DroidChooser(Clone) OnDroidChoice light");
        Send("StartScreen(Clone) OnLevelSelect");
        Assert.NotNull(Event("LEVEL_MENU"));
        // A level counts as open when its button is enabled.
        Func<string, bool> open = name => GameObject.Find(name).GetComponent<UnityEngine.UI.Button>().enabled;
        // Level 1_3 holds two stars, under three, so the levels after it stay locked while it can
        // still be played.
        Assert.True(open("Level_1_3"));
        Assert.False(open("Level_2_1"));
        Assert.False(open("Level_2_2"));
        // Level 1_2 has four stars: the fourth star is drawn in the theme's primary colour and the
        // fifth is not.
        Assert.Equal(Game.theme.Primary, GameObject.Find("Level_1_2/Star_Group/Star4").GetComponent<UnityEngine.UI.Image>().color);
        Assert.NotEqual(Game.theme.Primary, GameObject.Find("Level_1_2/Star_Group/Star5").GetComponent<UnityEngine.UI.Image>().color);
        Send("Level_2_1 OnPointerClick");
        // A click on a locked level sends no LEVEL_SELECT at all.
        Assert.Null(Event("LEVEL_SELECT"));
        Send("Level_1_3 OnPointerClick");
        Assert.Contains("\\\"level_next\\\":3,\\\"phase_next\\\":1,\\\"stars_next\\\":2", Event("LEVEL_SELECT"));
        Assert.Equal(3, Game.difficulty.current.level);
        // The caption numbers trail the level by one, since level 1 is the tutorial: level 3 shows
        // NOVICE LEVEL 2.
        Assert.Contains("Level \"NOVICE LEVEL 2\"", Screen());
        Assert.Contains("Message \"\"", Screen());
    }

    [Fact]
    public void PlayingBlocksEveryShotTheSaberMeetsAndScoresFiveStars()
    {
        Launch();
        StartLevel();
        Assert.Contains("HUD(Clone)", Screen());
        Assert.True(Play(Ended));
        // With the shipped level-2 settings and the seed, the droid fires twice and both shots are
        // blocked.
        Assert.Equal(2, Game.player.totalShots);
        Assert.Equal(2, Game.player.blocksMade);
        Assert.True(Find<Sparks>().droidSparks.particleCount > 0);
        Assert.Contains("Level \"NOVICE LEVEL 1\"", Screen());
        // The result screen fills in its stars over the next frames, so they are counted only
        // after two more seconds.
        Player.Boot.Frames(2f);
        Assert.Equal(5, Find<LevelComplete>().stars.Count(s => s.activeSelf));
        Assert.True(Find<LevelComplete>().nextButton.gameObject.activeSelf);
        Assert.Contains("\\\"game_end_status\\\":\\\"success\\\"", Event("GAME_END"));
        Assert.Contains("{\\\"phase\\\":1,\\\"level\\\":2,\\\"starScore\\\":5}", Event("PROGRESS_SAVE"));

        Send("WinScreen(Clone) OnNextLevel");
        Assert.NotNull(Event("GAME_CONTINUE"));
        Assert.Equal(3, Game.difficulty.current.level);
        // Moving to the next level starts the player's counts from zero.
        Assert.Equal(0, Game.player.totalShots);
    }

    [Fact]
    public void ALevelMissingFromTheHostsProgressIsPlayedAndSaved()
    {
        // The host's progress lists only phase 1 level 1, yet the level started (phase 2, level 1)
        // is still played and saved.
        Launch(s => { s["progress"] = LitJson.JsonMapper.ToObject("[{\"phase\":1,\"level\":1,\"starScore\":3}]"); s["startingPhase"] = 2; s["startingLevel"] = 1; });
        StartLevel();
        Assert.True(Play(Ended));
        Assert.Contains("{\\\"phase\\\":2,\\\"level\\\":1,\\\"starScore\\\":", Event("PROGRESS_SAVE"));
    }

    [Fact]
    public void UnblockedShotsHitAndAFailHidesNext()
    {
        Launch();
        StartLevel();
        Assert.True(Play(Ended, block: false));
        // Two unblocked shots count as two hits taken and zero blocks.
        Assert.Equal(2, Game.player.damageTaken);
        Assert.Equal(0, Game.player.blocksMade);
        Assert.True(Logged("Handheld.Vibrate"));
        Assert.False(Find<LevelComplete>().nextButton.gameObject.activeSelf);
        Assert.Contains("\\\"game_end_status\\\":\\\"failure\\\"", Event("GAME_END"));
        // A failed level saves zero stars for level (1, 2).
        Assert.Equal(0, Game.progression.GetProgressionForLevel(1, 2).starScore);

        Send("WinScreen(Clone) OnRestartLevel");
        Assert.NotNull(Event("GAME_RESTART"));
        // Restarting runs the level from the saber extension again, up to the droid's pattern.
        Assert.True(Play(() => Game.trainer.CurrentState is DroidPattern));
        // Tilted the right way but turned away from the droid as it fires: the shots still hit.
        Assert.True(Play(Ended, facing: TurnedAway));
        Assert.Equal(0, Game.player.blocksMade);
    }

    [Fact]
    public void LastLevelsOfAPhaseAndOfTheGameEndWithTheirMessages()
    {
        // The third difficulty entry is phase 1 level 3, the level started here; its chance of
        // moving between attacks is set to zero.
        Launch(s => { s["startingPhase"] = 1; s["startingLevel"] = 3; s["difficultyLevels"][2]["chanceOfMovementBetweenAttacks"] = 0.0; });
        StartLevel();
        Assert.True(Play(Ended));
        Assert.Equal("Phase one complete. The droid grows faster.", Find<LevelComplete>().message.text);
        // Only the game's last level brings up the GameComplete screen.
        Assert.Null(Find<GameComplete>());

        Launch(s =>
        {
            // Phase 4 level 2 is difficultyLevels[8], the last of the nine, set here to a single
            // attack with no movement.
            s["startingPhase"] = 4;
            s["startingLevel"] = 2;
            foreach (string chance in new[] { "chanceOfMovementBetweenShots", "chanceOfMovementBetweenAttacks", "chanceOfMovementAfterPattern" })
                s["difficultyLevels"][8][chance] = 0.0;
            s["difficultyLevels"][8]["attackCount"] = 1;
        });
        StartLevel();
        Assert.True(Find<BlastShield>().shieldObject.activeSelf);
        // The blast shield starts fully opaque and is off once the level ends.
        Assert.Equal(1f, Find<BlastShield>().shieldObject.GetComponent<Renderer>().material.color.a);
        Assert.True(Play(Ended));
        Assert.False(Find<BlastShield>().active);
        Assert.Equal("Training complete. You have mastered the droid.", Find<LevelComplete>().message.text);
        Assert.False(Find<LevelComplete>().nextButton.gameObject.activeSelf);
        // With no level after the last one, level_next and phase_next are reported as 0.
        Assert.Contains("\\\"game_complete_status\\\":\\\"complete\\\",\\\"stars_game\\\":5,\\\"stars_best\\\":5,\\\"level_next\\\":0,\\\"phase_next\\\":0", Event("GAME_END"));
        Assert.NotNull(Find<GameComplete>());
        Send("GameCompleteLight(Clone) OnContinueButton");
        Assert.IsType<LevelSelectState>(Game.State);
    }

    [Fact]
    public void TutorialRunsItsScriptAndEndsOnTheResultScreen()
    {
        Launch(s => Stars(s, 0, 0, 0, 0, 0, 0, 0, 0, 0));
        StartLevelTutorial();
        // The tutorial gets 150 seconds instead of Play's default of 60.
        Assert.True(Play(Ended, seconds: 150f));
        Assert.NotNull(Event("TUTORIAL_END"));
        Assert.True(Game.progression.tutorialCompleted);
        Assert.Equal(8, Game.player.totalShots);
        // The droid flies off screen before two of the shots, and the player does not turn to it.
        Assert.Equal(6, Game.player.blocksMade);
        Assert.Contains("Message \"Tutorial complete. Your training begins.\"", Screen());
        // Finishing the tutorial records three stars for level 1.
        Assert.Equal(3, Game.progression.GetProgressionForLevel(1, 1).starScore);
    }

    static void StartLevelTutorial()
    {
        Send("DroidChooser(Clone) OnDroidChoice light");
        Send("StartScreen(Clone) OnStartGame");
        // The first tutorial prompt does not transition out on dismiss, so Play leaves it up for
        // this check.
        Assert.True(Play(() => Find<Prompt>().panel.activeSelf));
        Assert.Contains("HOLD YOUR PHONE UPRIGHT", Find<Prompt>().text.text);
    }

    [Fact]
    public void TutorialPromptJudgesTheLastShotAndAPauseRepeatsTheStep()
    {
        Launch(s => Stars(s, 0, 0, 0, 0, 0, 0, 0, 0, 0));
        StartLevelTutorial();
        // Blocking is off, so the first tutorial shot gets through.
        Assert.True(Play(() => Logged("Tutorial shot"), block: false));
        Assert.True(Play(() => Find<Prompt>().panel.activeSelf && Find<Prompt>().transitionOutOnDismiss, block: false));
        Assert.Equal("THAT ONE GOT THROUGH. WATCH THE LIGHT.", Find<Prompt>().text.text);
        // The step index before the pause; after resuming, the same index shows that the step is
        // run again rather than skipped.
        int step = TutorialManager.currentCommandIndex;
        Send("HUD(Clone) Pause");
        Assert.True(Play(() => Find<PauseGame>() != null));
        // Pausing hides the tutorial prompt.
        Assert.False(Find<Prompt>().panel.activeSelf);
        Send("PauseScreen(Clone) OnResumeGame");
        Assert.True(Play(() => Find<Prompt>().panel.activeSelf, block: false));
        Assert.Equal(step, TutorialManager.currentCommandIndex);
    }

    [Fact]
    public void PauseRetractsTheSaberAndResumeContinuesTheLevel()
    {
        Launch();
        StartLevel();
        Send("HUD(Clone) Pause");
        Assert.True(Play(() => Find<PauseGame>() != null));
        Assert.NotNull(Event("GAME_PAUSE"));
        // During the pause the droid idles and the blade is scaled to zero height.
        Assert.IsType<DroidIdle>(Game.trainer.CurrentState);
        Assert.Equal(0f, Game.lightsaber.blade.transform.localScale.y);
        Assert.Contains("Message \"Training paused\"", Screen());
        Send("PauseScreen(Clone) OnResumeGame");
        Assert.NotNull(Event("GAME_UNPAUSE"));
        Assert.True(Play(Ended));
        // After resuming, the level still finishes with five stars.
        Assert.Equal(5, Game.progression.GetProgressionForLevel(1, 2).starScore);

        Send("WinScreen(Clone) OnRestartLevel");
        Assert.True(Play(() => Find<GameHUD>() != null));
        // The Escape key pauses the game just as the HUD's pause button does.
        Send("key Escape");
        Assert.IsType<PauseState>(Game.State);
        Assert.True(Play(() => Find<PauseGame>() != null));
        Send("PauseScreen(Clone) OnExitGame");
        Assert.IsType<LevelSelectState>(Game.State);
        Send("Level_1_2 OnPointerClick");
        Send("StartScreen(Clone) OnStartGame");
        Assert.True(Play(() => Find<GameHUD>() != null));
        // A system pause message sent to the HUD pauses the game too.
        Send("HUD(Clone) OnApplicationPause true");
        Assert.IsType<PauseState>(Game.State);
    }

    [Fact]
    public void OnAPhoneTheEventsGoToTheHostActivity()
    {
        Boot();
        Send("SampleButton CallQuit");
        // Setting the platform to Android before the launch sends events through the phone's host
        // activity instead of the editor bridge.
        Application.platform = RuntimePlatform.Android;
        Send("CyteraLoader LaunchFeature @StreamingAssets/configs/launch_jeditrainer.json");
        Send("DroidChooser(Clone) OnDroidChoice light");
        Assert.True(Logged("Calling external event: FORCE_SIDE_SELECT"));
        Assert.True(Logged("mContext.CallEvent({\"eventType\":\"FORCE_SIDE_SELECT\",\"eventData\":\"{\\\"level_current\\\":2"));
        Assert.False(Logged("Event Json Parsed To"));
    }

    [Fact]
    public void QuitTellsTheHostReleasesShadersAndClosesTheFeature()
    {
        Launch();
        Send("DroidChooser(Clone) OnDroidChoice light");
        Send("StartScreen(Clone) OnBackButton");
        Assert.Contains("light_side", Event("APPLICATION_QUIT"));
        // Quitting releases the one shader the feature loaded and takes the player back to the
        // Loader scene.
        Assert.True(Logged("Releasing 1 shaders"));
        Assert.Equal("Loader", Engine.CurrentScene);
        Assert.True(Logged("EditorNativeInterface - Closed the feature"));
    }
}
