/*
 * Records progress as a phase, level and star score, all set to zero on construction, in a
 * serializable class.
 */
using System;
using UnityEngine;

namespace JediTrainer{
    [Serializable]
    public class LevelProgress{
        public int phase{ get; set;}
        public int level{ get; set;}
        public int starScore{ get; set;}

        public LevelProgress(){
            phase = 0;
            level = 0;
            starScore = 0;
        }
    }
}
