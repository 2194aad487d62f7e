/*
 * Shows a shield object whose transparency comes from the current difficulty's blastShield value,
 * and swings it into and out of place with rotation tweens. Init reads the difficulty from the
 * GameManager, then either lowers the shield or hides it. While active is true, Update keeps
 * writing that value into the material's alpha, but only when the debug panel is in debug mode.
 * RaiseBlastShield clears active, which stops those per-frame refreshes.
 */
using UnityEngine;
using JediTrainer;

namespace JediTrainer
{
	public class BlastShield : MonoBehaviour {
		private DifficultyLevel difficulty;

		public GameObject shieldObject;

		public bool active;

		private void Start() {
		}

		/// <summary>
		/// Only a switch into PlayState re-runs Init; every other state leaves the shield as it is.
		/// </summary>
		private void HandleonGameStateChange(GameState newState) {
			if (newState.GetType() == typeof(PlayState)) {
				Init();
			}
		}

		public void Init() {
			difficulty = FindObjectOfType<GameManager>().difficulty.current;
			// A blastShield of zero or less hides the shield, and active false keeps Update from
			// touching it.
			if (difficulty.blastShield > 0) {
				shieldObject.SetActive(true);
				SetShieldOpacity((float) difficulty.blastShield);
				LowerBlastShield();
				active = true;
			} else {
				shieldObject.SetActive(false);
				active = false;
			}
		}

		private void Update() {
			if (!active) {
				return;
			}
			updateOpacity();
		}

		/// <summary>
		/// Keeps the material's RGB and replaces only alpha, so a blastShield of 0.4 becomes alpha
		/// 0.4.
		/// </summary>
		public void SetShieldOpacity(float opacity) {
			shieldObject.GetComponent<Renderer>().material.color =  new Color(
				shieldObject.GetComponent<Renderer>().material.color.r,
				shieldObject.GetComponent<Renderer>().material.color.g,
				shieldObject.GetComponent<Renderer>().material.color.b,
			opacity);
		}

		public void LowerBlastShield() {
			updateOpacity();
			// Starts tilted 280 degrees about X and tweens back to zero over 1.75 seconds;
			// RaiseBlastShield runs the same swing in reverse.
			gameObject.transform.localRotation = Quaternion.Euler(new Vector3(280.0f, 0.0f, 0.0f));
			shieldObject.SetActive(true);

			iTween.RotateTo(gameObject, iTween.Hash(
				"rotation", new Vector3(0.0f,0.0f,0.0f),
				"time", 1.75f,
				"islocal", true));			
		}

		public void RaiseBlastShield() {
			if (active) {
				gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0.0f, 0.0f));
				shieldObject.SetActive(true);

				iTween.RotateTo(gameObject, iTween.Hash(
					"rotation", new Vector3(280.0f,0.0f,0.0f),
					"time", 1.75f,
					"islocal", true
					));
	
				active = false;
			}
		}

		private void updateOpacity() {
			// difficulty stays null until Init has run, so nothing is applied before then.
			if (FindObjectOfType<DebugPanel>().DebugMode && (difficulty != null )) {
				SetShieldOpacity((float) difficulty.blastShield);
			}
		}

	}
}
