/*
 * Plays the droid's indicator and shot-indicator clips through a left or right audio source,
 * chosen by shot position. Only indicator sounds change pitch, with the right side played higher.
 */
using UnityEngine;

namespace JediTrainer
{
	public class Droid3DSounds : MonoBehaviour
	{
		public AudioSource LeftIndicatorSource;
		public AudioSource RightIndicatorSource;
		public AudioClip IndicatorSound;
		public AudioClip ShotIndicatorSound;

		public enum SOUNDS
		{
			INDICATOR,
			SHOT_INDICATOR
		}

		private void Start ()
		{
		}

		public void PlaySound (SOUNDS sound, SHOT_POSITION position)
		{
			AudioClip toPlay = null;

			switch(sound)
			{
				case SOUNDS.INDICATOR:
					toPlay = IndicatorSound;
					break;
				case SOUNDS.SHOT_INDICATOR:
					toPlay = ShotIndicatorSound;
					break;
			}	

			// Any position other than LEFT uses the right source.
			AudioSource source = position == SHOT_POSITION.LEFT ? LeftIndicatorSource : RightIndicatorSource;

			if(sound == SOUNDS.INDICATOR)
			{
				// A right-side indicator plays at 1.2599 times normal pitch; a left-side one plays
				// at normal pitch.
				source.pitch = position == SHOT_POSITION.LEFT ? 1f : 1.2599f;
			}
			else
			{
				// Pitch stays set on an AudioSource between calls, so shot indicators reset it to
				// 1 after an earlier right-side raise.
				source.pitch = 1f;
			}
				
			source.PlayOneShot (toPlay);
		}
	}
}
