/*
 * Returns the lightsaber sound set that matches the theme controller's current theme, either Jedi
 * or Sith.
 */
using UnityEngine;

namespace JediTrainer
{
    public class SoundManager : MonoBehaviour
    {

        public ThemeController themeController;

        public LightSaberSounds jediSounds;
        public LightSaberSounds sithSounds;

        public LightSaberSounds lightsaberSounds 
        {
            get {
                switch (themeController.CurrentTheme) {
                    case THEME.JEDI:
                        return jediSounds;
                    case THEME.SITH:
                        return sithSounds;
                    default:
                        // Any theme other than Jedi or Sith yields null, so callers get no sound
                        // set for it.
                        return null;
                }
            }
        }

        void Start()
        {
                
        }

        void Update()
        {
    
        }
    }


}
