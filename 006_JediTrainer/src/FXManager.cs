/*
 * Drives the visual and haptic feedback for blocks and hits, tinted to the active Jedi or Sith
 * theme. Start applies the current theme at once and subscribes to the player's block and hit
 * events and to theme changes. Each theme sets the spark set, the glow color and the color pair
 * that HandleLaserBlocked copies into the hit overlay. Init supplies the GyroController that
 * Update reads, so the glow follows saber speed only after Init has run.
 */
using UnityEngine;
using UnityEngine.UI;


namespace JediTrainer
{
	public class FXManager : MonoBehaviour {
		public Player player;

		public ThemeController themeController;

		public ColorOverlay colorOverlay;
		
		public LightsaberWieldAnim lightsaberWieldAnim;

		public LightsaberRetractAnim lightsaberRetractAnim;

		public Sparks deflectSparks;

		public HitOverlay hitOverlay;

		public GlowOverlay glowOverlay;

		private GyroController gController;

		private Color blockFromColor;

		private Color blockToColor;

		void Start() {
			HandleOnThemeChanged(themeController.CurrentTheme);
			player.OnLaserBlocked += HandleLaserBlocked;
			player.OnHitTaken += HandleHitTaken;
			themeController.OnThemeChanged += HandleOnThemeChanged;
		}

		public void Init() {
			glowOverlay.gameObject.SetActive(true);

			gController = FindObjectOfType<GyroController>();
			if (gController == null) {
				throw new UnityException("Could not find GyroController in scene");
			}
		}

		/// <summary>
		/// A theme other than JEDI or SITH leaves the previous sparks and colors in place.
		/// </summary>
		private void HandleOnThemeChanged(THEME newTheme) {
			switch (newTheme) {
				case THEME.JEDI:
					deflectSparks.currentUserSparks = deflectSparks.jediSparks;
					deflectSparks.jediSparks.gameObject.SetActive(true);
					deflectSparks.sithSparks.gameObject.SetActive(false);
					glowOverlay.setColor(new Color(0,1,0,1));
					blockToColor = new Color(0, 1, 0, 0);
					blockFromColor = new Color(0, 1, 0, 0.5f);
					break;
				case THEME.SITH:
					deflectSparks.currentUserSparks = deflectSparks.sithSparks;
					deflectSparks.jediSparks.gameObject.SetActive(false);
					deflectSparks.sithSparks.gameObject.SetActive(true);
					glowOverlay.setColor(new Color(1,0,0,1));
					blockToColor = new Color(1, 0, 0, 0);
					blockFromColor = new Color(1, 0, 0, 0.6f);
				break;
			}
		}

		void Update() {
			if (gController) {
				// Speed is scaled so that 100 gives full glow: a velocity of 50 gives 0.5 and sets
				// 0.4804. At a velocity of 2 or less the glow keeps its last value rather than
				// dropping.
				float glow = Mathf.Min(gController.velocity / 100, 1);
				if (glow > 0.02f) {
				   glowOverlay.setGlowVal(glow - 0.0196f);
				}
			}
		}

		public void HandleLaserBlocked(Vector3 blockCoords, SABER_POSITION saberPosition) {
			hitOverlay.toColor = blockToColor;
			hitOverlay.fromColor = blockFromColor;

			// The block point is projected only for its screen height, clamped to the screen, so
			// sparks stay on screen even when the laser arrives above or below view.
			Vector3 coords = Camera.main.WorldToScreenPoint(blockCoords);
			coords.y = Mathf.Clamp(coords.y, 0, Screen.height);
			if (saberPosition == SABER_POSITION.LEFT) {
				// Sparks go on the screen edge of the saber's side, 2 units from the camera. A
				// MIDDLE saber gets no sparks or overlay but still plays the deflect sound.
				Vector3 worldSparkCoords = Camera.main.ScreenToWorldPoint(new Vector3(0, coords.y, 2));
				deflectSparks.ShowSparks(worldSparkCoords);
				hitOverlay.showOverlay(HitOverlay.POSITION.LEFT);
			} else if (saberPosition == SABER_POSITION.RIGHT) {
				Vector3 worldSparkCoords = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, coords.y, 2));
				deflectSparks.ShowSparks(worldSparkCoords);
				hitOverlay.showOverlay(HitOverlay.POSITION.RIGHT);
			}

			FindObjectOfType<LightSaberSounds>().PlayClip(LightSaberSounds.SABER_DEFLECT);
		}

		public void HandleHitTaken(SHOT_POSITION shotPosition) {
			// Hits use one fixed orange color whatever the theme, fading from 0.75 alpha to clear.
			hitOverlay.toColor = new Color(1f, 0.77f, 0.16f, 0f);
			hitOverlay.fromColor = new Color(1f, 0.77f, 0.16f, 0.75f);
			hitOverlay.showOverlay();
			Vibrate();
		}

		private void Vibrate() {
			Handheld.Vibrate();
		}
	}
}
