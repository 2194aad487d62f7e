/*
 * Applies the current theme to one UI element. Start finds the ThemeController and calls Init,
 * which caches the primary and secondary colours. Init then swaps the Image sprite or the Text
 * string for the chosen asset, depending on type. colorized adds a tint, and Init is public so it
 * can be called again to reread the colours and reapply.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JediTrainer {
    public class ThemedUI : MonoBehaviour
    {
		private ThemeController controller;
		public THEME_ASSET asset;
		public UI_TYPE type;
		public bool colorized = false;
		public Sprite sprite;
		
		/// <summary>
		/// Used only for colorized images, as the alpha of the material's _Color.
		/// </summary>
		public float alpha = 1;

        private Color primary;
        private Color secondary;
		
		void Start() {
			controller = GameObject.FindObjectOfType<ThemeController>();
			
			if(controller == null)
			{
				Debug.LogError("No Theme Controller Exists");
			}
			Init();
		}
		
		public void Init () {
            primary = controller.Primary;
            secondary = controller.Secondary;
            SetAsset();
		}
		
		public void SetAsset()
		{
			switch(type)
			{
				case UI_TYPE.IMAGE:
				setImage();
				break;
				case UI_TYPE.TEXT:
				setText();
                break;
			}
		}
		
		private void setImage()
		{
			//don't bother for None
			if(asset != THEME_ASSET.NONE)
			{
				Sprite themeSprite = controller.GetSpriteAsset(asset);
				GetComponent<Image>().sprite = themeSprite;
				sprite = themeSprite;
				Debug.Log(themeSprite);
			}
			
			// Each call creates a new Material from the ColorReplacement shader, with the cached
			// theme colours fed in as primary and secondary.
			if(colorized == true)
			{
				var image = GetComponent<Image>();
				image.material = new Material(ShaderLibrary.GetShader("Sprites/ColorReplacement"));
				image.material.SetColor("_Color", new Color(1,1,1,alpha));
				image.material.SetColor("_PrimaryColor", primary);
				image.material.SetColor("_SecondaryColor", secondary);
			}
				
		}
		
		private void setText()
		{
			Text text = GetComponent<Text>();
			// NONE also serves as the "no text asset" marker for text elements.
			if(asset != THEME_ASSET.NONE)
			{
				string message = controller.GetMessage(asset);
				text.text = message;
			}
			
			if(colorized == true)
			{
				// Colorized text takes only the primary colour; alpha and secondary are unused
				// here.
				text.color = primary;
			}
		}
	}
}
