using UnityEngine;
using System.Collections;

namespace JediTrainer
{
	/// <summary>
	/// One attack: a pattern of shots from random sides. The sides are shown first (light, sound,
	/// facing as the level allows), then each shot is fired in that order.
	/// </summary>
	public class DroidPattern : DroidState
	{
		private const float INDICATOR_SECONDS = 0.5f;

		private void Start ()
		{
			StartCoroutine (Attack ());
		}

		IEnumerator Attack ()
		{
			DifficultyLevel level = FindObjectOfType<GameManager> ().difficulty.current;

			int length = Mathf.Max (1, Mathf.RoundToInt (level.patternLength.random));
			SHOT_POSITION[] shots = new SHOT_POSITION[length];
			for (int i = 0; i < length; i++) {
				shots [i] = UnityEngine.Random.value < 0.5f ? SHOT_POSITION.LEFT : SHOT_POSITION.RIGHT;
			}

			if (level.patternRotation) {
				droid.indicators.ChangeSide ();
			} else {
				droid.indicators.ChangeSide (1);
			}

			if (!level.skipIndicator) {
				foreach (SHOT_POSITION shot in shots) {
					droid.indicators.Indicate (shot, INDICATOR.PATTERN);
					if (level.patternAudio) {
						droid.sounds.PlaySound (Droid3DSounds.SOUNDS.INDICATOR, shot);
					}
					yield return new WaitForSeconds (INDICATOR_SECONDS);
				}
				yield return new WaitForSeconds ((float)level.timeAfterIndicator);
			}

			for (int i = 0; i < length; i++) {
				// The shot preview: a warm-up light (when shotVisual) and a sound shotAudioDelay
				// seconds before the shot.
				droid.indicators.Indicate (shots [i], INDICATOR.SHOT, (float)level.shotAudioDelay);
				if (level.shotAudioDelay > 0) {
					droid.sounds.PlaySound (Droid3DSounds.SOUNDS.SHOT_INDICATOR, shots [i]);
					yield return new WaitForSeconds ((float)level.shotAudioDelay);
				}

				droid.shotPosition = shots [i];
				droid.Fire (1, "FrontLeft");
				yield return new WaitForSeconds ((float)level.afterShotDelay);

				if (i < length - 1 && UnityEngine.Random.value < level.chanceOfMovementBetweenShots) {
					yield return StartCoroutine (droid.Reposition (level));
				}
			}

			if (UnityEngine.Random.value < level.chanceOfMovementAfterPattern) {
				yield return StartCoroutine (droid.Reposition (level));
			}
			droid.SetState<SimpleMovement> ();
		}
	}
}
