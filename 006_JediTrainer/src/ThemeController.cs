using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace JediTrainer
{
	/// <summary>
	/// The current side (theme): its messages and sprites from the resources bundle, and its two
	/// colours. Listeners hear each change.
	/// </summary>
	public class ThemeController : MonoBehaviour
	{
		public delegate void ThemeChangedDelegate (THEME newTheme);

		public event ThemeChangedDelegate OnThemeChanged;

		public bool themeLoaded { get; private set; }

		private THEME currentTheme = THEME.NONE;

		private Dictionary<string, string> messages = new Dictionary<string, string> ();

		public THEME CurrentTheme { get { return currentTheme; } }

		public Color Primary {
			get {
				switch (currentTheme) {
				case THEME.JEDI:
					return new Color (0.35f, 0.75f, 1f, 1f);
				case THEME.SITH:
					return new Color (1f, 0.2f, 0.15f, 1f);
				default:
					return Color.white;
				}
			}
		}

		public Color Secondary {
			get {
				switch (currentTheme) {
				case THEME.JEDI:
					return new Color (0f, 1f, 0f, 1f);
				case THEME.SITH:
					return new Color (0.5f, 0f, 0f, 1f);
				default:
					return Color.grey;
				}
			}
		}

		/// <summary>
		/// Loads the theme's messages ("messages_jedi" and so on, a JSON object keyed by
		/// THEME_ASSET names) and tells the listeners.
		/// </summary>
		public void SetTheme (THEME theme)
		{
			currentTheme = theme;
			TextAsset text = ResourceLoader.Load ("messages_" + theme.ToString ().ToLower (), typeof(TextAsset)) as TextAsset;
			messages = text != null ? JsonMapper.ToObject<Dictionary<string, string>> (text.text) : new Dictionary<string, string> ();
			themeLoaded = text != null;
			if (!themeLoaded) {
				Debug.LogError ("No messages for theme " + theme);
			}

			if (OnThemeChanged != null) {
				OnThemeChanged (theme);
			}
		}

		/// <summary>
		/// The theme's text for the asset; empty when the theme has none.
		/// </summary>
		public string GetMessage (THEME_ASSET asset)
		{
			string message;
			return messages.TryGetValue (asset.ToString (), out message) ? message : "";
		}

		public Sprite GetSpriteAsset (THEME_ASSET asset)
		{
			return ResourceLoader.Load (currentTheme.ToString ().ToLower () + "_" + asset.ToString ().ToLower (), typeof(Sprite)) as Sprite;
		}
	}
}
