/*
 * Plays one-shot saber sounds through a single AudioSource, picking the clip by the integer ids
 * below.
 */
using System;
using UnityEngine;

namespace JediTrainer
{
	public class LightSaberSounds : MonoBehaviour {
		public const int SABER_DEFLECT = 0;

		public const int SABER_EXTEND = 1;

		public const int SABER_RETRACT = 2;

		public AudioClip[] deflects;

		public AudioClip hum;

		public AudioClip swingHum;

		public AudioClip extend;

		public AudioClip retract;

		public AudioSource oneOffSource;

		public void PlayClip(int clip_id) {
			switch (clip_id) {
				case SABER_DEFLECT:
					// Random.Range with ints excludes the upper bound, so any index into deflects
					// can come up.
					int clipIndex = UnityEngine.Random.Range(0, deflects.Length);
					oneOffSource.clip = deflects[clipIndex];					
					break;
				case SABER_EXTEND:
					oneOffSource.clip = extend;
				break;
				case SABER_RETRACT:
					oneOffSource.clip = retract;
				break;
			}

			// An unknown id leaves the previous clip in place and replays it. Starting a clip cuts
			// off any clip still playing on this source.
			oneOffSource.Play();
		}


	}	
}
