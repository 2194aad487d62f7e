using System;
using UnityEngine;


namespace JediTrainer {
  /// <summary>
  /// Manages the various difficulty levels for the game.
  /// </summary>
  [Serializable]
  public class DifficultyManager : MonoBehaviour {
    public int currentDifficulty;
    public DifficultyLevel[] difficulties;

    /// <summary>
    /// Returns the current difficulty level
    /// </summary>
    public DifficultyLevel current {
      get {
        // An index outside the array logs an error and yields null, so callers that dereference
        // current without a check will throw.
        if (currentDifficulty < 0 || currentDifficulty > difficulties.Length - 1) {
          Debug.LogError("Current difficulty is outside of mapped difficulty levels: " + currentDifficulty);
          return null;
        } else {
          return difficulties[currentDifficulty];
        }
      }
    }

    /// <summary>
    /// Returns the index of the difficulty matching the given phase / level -
    /// this can be stored and used later on for progression purposes, etc.
    /// </summary>
    public int difficultyIndexFromProgress(int phase, int level) {
      // Returns the first match in array order; if two entries share a phase and level, the later
      // one can never be selected.
      for (int i = 0; i < difficulties.Length; i++) {
        if (difficulties[i].phase == phase && difficulties[i].level == level) {
          return i;
        }
      }
      // With no match this falls back to index 0, so setDifficulty with an unknown phase and level
      // silently selects the first entry.
      return 0;
    }

    /// <summary>
    /// Returns the "progress" of the current difficult level - this can be stored
    /// and used on future loads, etc.
    /// </summary>
    public LevelProgress progressFromDifficultyIndex(int di) {
      // The returned progress always starts with a star score of 0; it is a fresh record, not a
      // saved one.
      if (0 <= di && di < difficulties.Length) {
        var diff = difficulties[di];
        return new LevelProgress {
          phase = diff.phase,
          level = diff.level,
          starScore = 0,
        };
      } else {
        Debug.Log("PROGRESS FROM DIFFICULTY INDEX RETURNED NULL");
        return null;
      }
    }

    /// <summary>
    /// Given a phase and a level, sets the current difficulty.
    /// </summary>
    public void setDifficulty(int phase, int level) {
      currentDifficulty = difficultyIndexFromProgress(phase, level);
    }

    /// <summary>
    /// Returns true if the current difficulty is the very last one in the set.
    /// </summary>
    public bool isLastLevelOfAll() {
      // Phase 4 is treated as the final phase; a level only counts as last of all if it is also
      // the last of its phase.
      if (current.phase == 4) {
        if (isLastLevelOfPhase) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns true if the current difficulty is the last one in the phase
    /// </summary>
    public bool isLastLevelOfPhase {
      get {
        // The final array entry always counts as last of its phase; this check also keeps the
        // next-entry lookup below in bounds.
        if (currentDifficulty >= difficulties.Length - 1) {
          return true;
        } else {
          // Relies on each phase's levels being contiguous in the array; an entry from another
          // phase in between would end the phase early.
          if (difficulties[currentDifficulty + 1].phase != difficulties[currentDifficulty].phase) {
            return true;
          }
        }
        return false;
      }
    }
  }

  /// <summary>
  /// Generic container for a particular game difficulty setting.
  /// </summary>
  [Serializable]
  public class DifficultyLevel {
    public int phase;
    public int level;
    public bool patternAudio;
    public bool patternVisual;
    public bool patternRotation;
    public double shotAudioDelay;
    public double afterShotDelay = 0.6;
    public bool shotVisual;
    public double blastShield;
    public bool shotTransition;
    public int attackCount;
    public double yMovementRange;
    public double saberAngle;
    public double laserSpeed;
    public double timeAfterIndicator;
    public bool skipIndicator;
    public Range patternLength { get; set; }
    public Range attackDelay { get; set; }
    public Range movementDelay { get; set; }
    public Range movementDistance { get; set; }
    public bool isTutorial = false;
    public String introPrompt;


    /* ============================================================
     * Adding new difficulty parameters for enemy movement behavior
     * ============================================================
    */

    public double chanceOfMovementBetweenShots = 1.0; ///< 100%
    /// <summary>
    /// Defaults used when a level definition leaves these fields out: 1.0 always moves between
    /// shots, 0.0 never moves between attacks.
    /// </summary>
    public double chanceOfMovementBetweenAttacks = 0.0; ///< 0%
    public double chanceOfMovementAfterPattern;
    public double movementSpeed = 1.25;
  }

  /// <summary>
  /// Container for a predefined series of difficulty levels.
  /// </summary>
  [Serializable]
  public class Difficulties {
    public DifficultyLevel[] difficultyLevels;
  }

  /// <summary>
  /// Container class for a range - primarily utilized by DifficultyLevel.
  /// Is initialized with a minimum and maximum value.
  /// </summary>
  [Serializable]
  public class Range {
    public double min;
    public double max;

    public Range() {
    }

    public Range(double min, double max) {
      this.min = min;
      this.max = max;
    }

    /// <summary>
    /// Float view of min and max for sliders and Unity APIs; reading narrows the double, and a
    /// write stores the float widened to double.
    /// </summary>
    internal float minf {
      get {
        return (float)min;
      }
      set {
        min = value;
      }
    }

    internal float maxf {
      get {
        return (float)max;
      }
      set {
        max = value;
      }
    }

    internal float random {
      get {
        // UnityEngine.Random.Range with floats includes both ends; if min is greater than max the
        // result still falls between them.
        return UnityEngine.Random.Range((float)min, (float)max);
      }
    }
  }
}
