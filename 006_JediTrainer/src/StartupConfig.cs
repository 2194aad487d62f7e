/*
 * Holds the startup settings: a theme name, a debug flag, the starting phase and level, saved
 * level progress, and difficulty levels.
 */
using UnityEngine;

namespace JediTrainer{
    public class StartupConfig{
        public string theme{ get; set;}
        public bool debugMode;
        public int startingPhase{ get; set;}
        public int startingLevel{ get; set;}
        public LevelProgress[] progress{ get; set;}
        public DifficultyLevel[] difficultyLevels{ get; set;}

        public StartupConfig(){
        }
    }
}
