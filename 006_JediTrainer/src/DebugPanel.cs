/*
 * Lets a tester edit the live difficulty settings through a full-screen immediate-mode GUI
 * overlay. Init must run first: it finds the GameManager, copies the current difficulty level's
 * values into the orig_ fields and records whether the blast shield starts lowered. reset copies
 * those saved values back. On each OnGUI call while panel_is_open is true, showPanel draws a
 * toggle or slider for each setting and writes the result straight back into the object that
 * manager.difficulty.current returns, so changes take effect at once. Every scene Button is made
 * non-interactable while the panel is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace JediTrainer
{
  /// <summary>
  /// Debug panel showing options that alter the difficulty of gameplay.
  /// </summary>
  public class DebugPanel : MonoBehaviour
  {
    /// <summary>
    /// Display names for the tunable settings; showPanel builds its labels from literals with the
    /// same text.
    /// </summary>
    public const string INDICATOR_SOUND = "Indicator Sound";
    public const string INDICATOR_LIGHT = "Indicator Light";
    public const string AUDIO_SHOT_PREVIEW = "Audio Shot Preview";
    public const string VISUAL_SHOT_PREVIEW = "Visual Shot Preview";
    public const string BLAST_SHIELD_OPACITY = "Blast Shield Opacity";
    public const string MIN_SHOTS_PER_ATTACK = "Min Shots Per Attack";
    public const string MAX_SHOTS_PER_ATTACK = "Max Shots Per Attack";
    public const string MIN_ATTACK_DELAY = "Min Attack Delay";
    public const string MAX_ATTACK_DELAY = "Max Attack Delay";
    public const string SHOT_DELAY = "Shot Delay";
    public const string MIN_MOVEMENT_DELAY = "Min Movement Delay";
    public const string MAX_MOVEMENT_DELAY = "Max Movement Delay";
    public const string ATTACK_COUNT = "Attack Count";
    public const string MIN_MOVEMENT_DISTANCE = "Min Movement Distance";
    public const string MAX_MOVEMENT_DISTANCE = "Max Movement Distance";
    public const string Y_MOVEMENT_RANGE = "Y Movement Range";
    public const string SABER_ANGLE = "Saber Angle";
    public const string LASER_SPEED = "Laser Speed";
    public const string TIME_AFTER_INDICATOR = "Time After Indicator";

    public bool DebugMode = false;
    GameManager manager;
    /// <summary>
    /// Computed once when the component is created, so later resolution changes don't move the
    /// rows. The panel uses rows 1 to 17 at multiples of this value; at 1080 pixels each row is 60
    /// pixels apart and the last row sits at 1020.
    /// </summary>
    private float ySeparation = Screen.height / 18f;
    /// <summary>
    /// Flipped by the toggle button and read by OnGUI to choose between drawing the panel and
    /// restoring the scene buttons.
    /// </summary>
    private bool panel_is_open = false;
    /// <summary>
    /// Snapshot of the difficulty values taken in Init; reset writes these back.
    /// </summary>
    private bool orig_patternAudio;
    private bool orig_patternVisual;
    private double orig_shotAudioDelay;
    private bool orig_shotVisual;
    private double orig_blastShield;
    private float orig_patternLengthMin;
    private float orig_patternLengthMax;
    private float orig_attackDelayMin;
    private float orig_attackDelayMax;
    private float orig_movementDelayMin;
    private float orig_movementDelayMax;
    private int orig_attackCount;
    private float orig_movementDistanceMin;
    private float orig_movementDistanceMax;
    private double orig_yMovementRange;
    private double orig_saberAngle;
    private double orig_laserSpeed;
    private double orig_timeAfterIndicator;
    /// <summary>
    /// Remembers whether the BlastShield has been lowered, so showPanel calls LowerBlastShield or
    /// RaiseBlastShield only when opacity crosses zero, not on every GUI event.
    /// </summary>
    public bool blastShieldWasDown = false;
    public bool progressionLock = false;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Must run before the panel opens, because manager stays null until this assigns it. The
    /// snapshot comes from whichever level is current at this moment. If the level changes later,
    /// reset writes these values into the new current level.
    /// </summary>
    public void Init(bool debugMode)
    {
      manager = GameObject.FindObjectOfType<GameManager>();
      orig_patternAudio = manager.difficulty.current.patternAudio;
      orig_patternVisual = manager.difficulty.current.patternVisual;
      orig_shotAudioDelay = manager.difficulty.current.shotAudioDelay;
      orig_shotVisual = manager.difficulty.current.shotVisual;
      orig_blastShield = manager.difficulty.current.blastShield;
      orig_patternLengthMin = manager.difficulty.current.patternLength.minf;
      orig_patternLengthMax = manager.difficulty.current.patternLength.maxf;
      orig_attackDelayMin = manager.difficulty.current.attackDelay.minf;
      orig_attackDelayMax = manager.difficulty.current.attackDelay.maxf;
      orig_movementDelayMin = manager.difficulty.current.movementDelay.minf;
      orig_movementDelayMax = manager.difficulty.current.movementDelay.maxf;
      orig_attackCount = manager.difficulty.current.attackCount;
      orig_movementDistanceMin = manager.difficulty.current.movementDistance.minf;
      orig_movementDistanceMax = manager.difficulty.current.movementDistance.maxf;
      orig_yMovementRange = manager.difficulty.current.yMovementRange;
      orig_saberAngle = manager.difficulty.current.saberAngle;
      orig_laserSpeed = manager.difficulty.current.laserSpeed;
      orig_timeAfterIndicator = manager.difficulty.current.timeAfterIndicator;
      // Any opacity above zero counts as lowered. For example, 0.3 gives true and 0 gives false.
      blastShieldWasDown = orig_blastShield > 0 ? true : false;
      DebugMode = false;
    }

    /// <summary>
    /// Resets the current difficulty to its original default value.
    /// </summary>
    private void reset()
    {
      // Range minimums and maximums were saved as floats and are widened back to double here.
      manager.difficulty.current.patternAudio = orig_patternAudio;
      manager.difficulty.current.patternVisual = orig_patternVisual;
      manager.difficulty.current.shotAudioDelay = orig_shotAudioDelay;
      manager.difficulty.current.shotVisual = orig_shotVisual;
      manager.difficulty.current.blastShield = orig_blastShield;
      manager.difficulty.current.patternLength.min = orig_patternLengthMin;
      manager.difficulty.current.patternLength.max = orig_patternLengthMax;
      manager.difficulty.current.attackDelay.min = orig_attackDelayMin;
      manager.difficulty.current.attackDelay.max = orig_attackDelayMax;
      manager.difficulty.current.movementDelay.min = orig_movementDelayMin;
      manager.difficulty.current.movementDelay.max = orig_movementDelayMax;
      manager.difficulty.current.attackCount = orig_attackCount;
      manager.difficulty.current.movementDistance.min = orig_movementDistanceMin;
      manager.difficulty.current.movementDistance.max = orig_movementDistanceMax;
      manager.difficulty.current.yMovementRange = orig_yMovementRange;
      manager.difficulty.current.saberAngle = orig_saberAngle;
      manager.difficulty.current.laserSpeed = orig_laserSpeed;
      manager.difficulty.current.timeAfterIndicator = orig_timeAfterIndicator;
    }

    /// <summary>
    /// Programmatically draws all of the debug panel UI and controls.
    /// </summary>
    void OnGUI()
    {
      // Unity can call OnGUI several times per frame, once for each GUI event. The buttons are
      // therefore disabled again after each draw, and finding the buttons repeats on every call.
      if (panel_is_open)
      {
        showPanel();
        buttonsEnabled(false);
      }
      else
      {
        // While the panel is closed, every active Button is forced interactable on each GUI event.
        // This overrides any other code that disables a button.
        buttonsEnabled(true);
      }
    }

    /// <summary>
    /// Will enable/disable all non-debug buttons when the debug panel is open.
    /// </summary>
    private void buttonsEnabled(bool val)
    {
      // Searches the scene for active Button components each time it is called.
      var buttons = UnityEngine.Object.FindObjectsOfType(typeof(Button)) as Button[];
      foreach (Button button in buttons)
      {
        button.interactable = val;
      }
    }

    /// <summary>
    /// Displays the main debug button, responsible for opening/closing the debug panel.
    /// </summary>
    private void displayToggleButton()
    {
      string panel_text = panel_is_open ? "Close Debug Panel" : "Open Debug Panel";
      // A 125 by 30 button in the bottom-left corner. GUI.Button returns true on the event where
      // the click completes, so the state flips once per click.
      if (GUI.Button(new Rect(0f, Screen.height - 30, 125, 30), panel_text))
      {
        panel_is_open = !panel_is_open;
      }
    }

    /// <summary>
    /// Display the debug panel. This method currently handles all debug creation and enabling; it currently does not disable/destroy any game objects.
    /// </summary>
    private void showPanel()
    {
      // The first area draws only a screen-sized box as a backdrop behind the controls. The second
      // area holds the controls, and its origin at 0,0 keeps their Rects in screen coordinates.
      GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height), " ");
      GUILayout.Box("", GUILayout.Width(Screen.width), GUILayout.Height(Screen.height));
      GUILayout.EndArea();

      GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height), " ");
      // Resets the tint so the controls don't pick up a colour set earlier.
      GUI.color = Color.white;
      // Both indicator toggles share row 1, at x 30 and x 250. The size tags rely on rich text in
      // the label.
      manager.difficulty.current.patternAudio = GUI.Toggle(new Rect(30f, ySeparation, 300, 30), manager.difficulty.current.patternAudio, "<size=24>Indicator Sound</size>");
      manager.difficulty.current.patternVisual = GUI.Toggle(new Rect(250f, ySeparation, 300, 30), manager.difficulty.current.patternVisual, "<size=24>Indicator Light</size>");
      // The label shows two decimals: 0.456 becomes Round(45.6) = 46, which gives 0.46. The float
      // slider result is widened back to the double field.
      manager.difficulty.current.shotAudioDelay = drawSliderOption(new Rect(30, ySeparation * 2, 300, 30), "Audio Shot Preview:  " + (Mathf.Round((float)manager.difficulty.current.shotAudioDelay * 100f) / 100f), (float)manager.difficulty.current.shotAudioDelay, 0.0f, 1.0f);
      manager.difficulty.current.shotVisual = GUI.Toggle(new Rect(30f, ySeparation * 3, 300, 30), manager.difficulty.current.shotVisual, "<size=24>Visual Shot Preview</size>");
      manager.difficulty.current.blastShield = drawSliderOption(new Rect(20, ySeparation * 4, 300, 30), "Blast Shield Opacity:  " + (Mathf.Round((float)manager.difficulty.current.blastShield * 100f) / 100f), (float)manager.difficulty.current.blastShield, 0.0f, 1.0f);

      // Acts only when opacity crosses zero. With the shield up at 0, dragging to 0.2 lowers it
      // once and sets the flag; later events skip both branches until the value returns to 0 or
      // below, which raises it.
      if (!blastShieldWasDown && manager.difficulty.current.blastShield > 0)
      {
        var bs = UnityEngine.Object.FindObjectOfType<BlastShield>();
        bs.LowerBlastShield();
        blastShieldWasDown = true;
      }
      else if (blastShieldWasDown && manager.difficulty.current.blastShield <= 0)
      {
        var bs = UnityEngine.Object.FindObjectOfType<BlastShield>();
        bs.RaiseBlastShield();
        blastShieldWasDown = false;
      }

      // Each min slider's upper bound is the current max, and each max slider's lower bound is the
      // current min, so the pair can't cross. For example, with min 2 and max 4, the min slider
      // runs 0 to 4 and the max slider runs 2 to 5. RoundToInt snaps shot counts to whole numbers.
      // Each label shows the value from before this event's update.
      manager.difficulty.current.patternLength.minf = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 5, 300f, 30f), "Min Shots Per Attack:  " + manager.difficulty.current.patternLength.minf, manager.difficulty.current.patternLength.minf, 0.0f, manager.difficulty.current.patternLength.maxf));
      manager.difficulty.current.patternLength.maxf = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 6, 300f, 30f), "Max Shots Per Attack:  " + manager.difficulty.current.patternLength.maxf, (float)manager.difficulty.current.patternLength.max, manager.difficulty.current.patternLength.minf, 5f));
      // Delays aren't rounded. The maximums can reach 10, and labels show two decimals.
      manager.difficulty.current.attackDelay.minf = drawSliderOption(new Rect(20f, ySeparation * 7, 300f, 30f), "Min Attack Delay:  " + manager.difficulty.current.attackDelay.minf.ToString("F2"), manager.difficulty.current.attackDelay.minf, 0.0f, manager.difficulty.current.attackDelay.maxf);
      manager.difficulty.current.attackDelay.maxf = drawSliderOption(new Rect(20f, ySeparation * 8, 300f, 30f), "Max Attack Delay:  " + manager.difficulty.current.attackDelay.maxf.ToString("F2"), manager.difficulty.current.attackDelay.maxf, manager.difficulty.current.attackDelay.minf, 10.0f);
      manager.difficulty.current.movementDelay.minf = drawSliderOption(new Rect(20f, ySeparation * 9, 300f, 30f), "Min Movement Delay:  " + manager.difficulty.current.movementDelay.minf.ToString("F2"), manager.difficulty.current.movementDelay.minf, 0.0f, manager.difficulty.current.movementDelay.maxf);
      manager.difficulty.current.movementDelay.maxf = drawSliderOption(new Rect(20f, ySeparation * 10, 300f, 30f), "Max Movement Delay:  " + manager.difficulty.current.movementDelay.maxf.ToString("F2"), manager.difficulty.current.movementDelay.maxf, manager.difficulty.current.movementDelay.minf, 10.0f);
      // Attack count is a whole number from 1 to 50.
      manager.difficulty.current.attackCount = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 11, 300f, 30f), "Attack Count:  " + manager.difficulty.current.attackCount, (float)manager.difficulty.current.attackCount, 1.0f, 50.0f));
      // Movement distances are rounded to whole numbers, and the maximum is capped at 180.
      manager.difficulty.current.movementDistance.minf = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 12, 300f, 30f), "Min Movement Distance:  " + manager.difficulty.current.movementDistance.minf, manager.difficulty.current.movementDistance.minf, 0f, manager.difficulty.current.movementDistance.maxf));
      manager.difficulty.current.movementDistance.maxf = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 13, 300f, 30f), "Max Movement Distance:  " + manager.difficulty.current.movementDistance.maxf, manager.difficulty.current.movementDistance.maxf, manager.difficulty.current.movementDistance.minf, 180.0f));
      // Rounded to a whole number, then stored in the double field.
      manager.difficulty.current.yMovementRange = Mathf.RoundToInt(drawSliderOption(new Rect(20f, ySeparation * 14, 300f, 30f), "Y Movement Range:  " + manager.difficulty.current.yMovementRange, (float)manager.difficulty.current.yMovementRange, 0.0f, 180.0f));
      // These three sliders start above zero (0.1, 0.05 and 0.1), so the panel can't set these
      // values to zero.
      manager.difficulty.current.saberAngle = drawSliderOption(new Rect(20f, ySeparation * 15, 300f, 30f), "Saber Angle:  " + manager.difficulty.current.saberAngle.ToString("F2"), (float)manager.difficulty.current.saberAngle, 0.1f, 90f);
      manager.difficulty.current.laserSpeed = drawSliderOption(new Rect(20f, ySeparation * 16, 300f, 30f), "Laser Speed:  " + manager.difficulty.current.laserSpeed.ToString("F2"), (float)manager.difficulty.current.laserSpeed, 0.05f, 1f);
      manager.difficulty.current.timeAfterIndicator = drawSliderOption(new Rect(20f, ySeparation * 17, 300f, 30f), "Time After Indicator:  " + manager.difficulty.current.timeAfterIndicator.ToString("F2"), (float)manager.difficulty.current.timeAfterIndicator, 0.1f, 10f);

      GUILayout.EndArea();
    }

    /// <summary>
    /// Draw an individual labelled slider option and return the slider's value.
    /// </summary>
    private float drawSliderOption(Rect labelPosition, String label, float input, float min, float max)
    {
      // The label is drawn inside the given Rect, and the slider goes to its right.
      GUI.Label(labelPosition, "<size=18>" + label + "</size>");
      // The slider starts where the label ends, 5 pixels lower, and takes the remaining width. For
      // a label at x 20 with width 300, the slider starts at 320 and its width is Screen.width -
      // 340, which leaves a 20 pixel right margin. It returns the dragged value, clamped to min
      // and max.
      float output = GUI.HorizontalSlider(new Rect(labelPosition.x + labelPosition.width, labelPosition.y + 5, Screen.width - 340, labelPosition.height), input, min, max);
      return output;
    }
  }
}
