using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

namespace JediTrainer
{
	/// <summary>
	/// Dims child images or level labels while the button is held and restores full alpha on
	/// release, with behaviour picked by registrationType.
	/// </summary>
	public class ButtonPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private string LEVEL_NUMBER = "Level_Number";
		private string LEVEL_NAME = "Level_Name";

		public string registrationType;

		// Default comparison method for strings is an ordinal comparison which is fast and sufficient for comparisons 
		// within the code for fixed status values, for comparisons of data read from outside sources use "CompareOrdinal"
		static string registrationTypeDefault = "default";
		static string registrationTypeLevel = "level";
		static string registrationTypePretheme = "themed";

		// epsilon is used for floating point comparisons
		static float EPSILON = 0.001f;

		// Use this for initialization
		void Start()
		{
			// Press and release listeners are attached only on Android and in the macOS editor; on
			// other platforms pressing the button changes nothing.
			if (  Application.platform == RuntimePlatform.Android || 
				 Application.platform == RuntimePlatform.OSXEditor )
			{
				EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
				trigger.triggers = new List<EventTrigger.Entry>();

				bool shouldAdd = true;
				// Mouse up
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerUp;

				// The comparison is exact. A registrationType other than "default", "themed" or
				// "level" adds no entries, so the button never dims.
				if (registrationType == registrationTypeDefault)
				{
					entry.callback.AddListener((eventData) => { OnButtonUp(); });
				}
				else if (registrationType == registrationTypePretheme)
				{
					entry.callback.AddListener((eventData) => { OnPreThemeUp(); });
				}
				else if (registrationType == registrationTypeLevel)
				{
					entry.callback.AddListener((eventData) => { OnLevelSelectUp(); });
				}
				else
				{
					shouldAdd = false;
				}

				if (shouldAdd)
				{
					trigger.triggers.Add(entry);
				}

				// Mouse down
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerDown;
				// Default comparison method for strings is an ordinal comparison and is used if no comparison method is specified
				if (registrationType == registrationTypeDefault)
				{
					entry.callback.AddListener((eventData) => { OnButtonDown(); });
				}
				else if (registrationType == registrationTypePretheme)
				{
					entry.callback.AddListener((eventData) => { OnPreThemeDown(); });
				}
				else if (registrationType == registrationTypeLevel)
				{
					entry.callback.AddListener((eventData) => { OnLevelSelectDown(); });
				}
				else
				{
					// Both branches test the same value, so the press and release entries are
					// either both added or both skipped.
					shouldAdd = false;
				}

				if (shouldAdd)
				{
					trigger.triggers.Add(entry);
				}
			}
		}

		void OnGUI()
		{
		}

		// Update is called once per frame
		void Update()
		{

		}

		public void OnPointerDown(PointerEventData eventData)
		{
		}

		public void OnPointerUp(PointerEventData eventData)
		{
		}

		public void OnPreThemeDown()
		{
			setPreThemeAlpha(0.2f);
		}

		public void OnPreThemeUp()
		{
			setPreThemeAlpha(1f);
		}

		public void OnButtonDown()
		{
			setThemeImageAlpha(0.2f);
		}

		public void OnButtonUp()
		{
			setThemeImageAlpha(1f);
		}

		public void OnLevelSelectDown()
		{
			setLevelAlpha(0.2f);
		}

		public void OnLevelSelectUp()
		{
			setLevelAlpha(1f);
		}

		public void setPreThemeAlpha( float alpha )
		{
			Image [] images = this.GetComponentsInChildren<Image>();
			foreach( Image image in images )
			{
				Color c = image.color;
				Color newColor = new Color( c.r, c.g, c.b, alpha );
				image.color = newColor;
			}
		}

		public void setThemeImageAlpha( float alpha)
		{
			Image [] images = this.GetComponentsInChildren<Image>();
			foreach( Image image in images )
			{
				// This changes the Image's own color, so only Images under this button show the change.
				Color c = image.color;
				Color newColor = new Color( c.r, c.g, c.b, alpha );
				image.color = newColor;
			}
		}

		public void setLevelAlpha( float alpha )
		{
			Text lastText = null;
			bool overwhite = false;

			Text [] texts = GetComponentsInChildren<Text> ();
			foreach( Text text in texts )
			{
				// Only children named Level_Number are faded until one has been faded. After that
				// every later Text is checked as well.
				if ( text.name.Equals ( LEVEL_NUMBER ) || overwhite )
				{
					Color c = text.color;

					// Skip the fade when red and green are equal
					if (Mathf.Abs (c.r - c.g) >= EPSILON)
					{
						Color newColor = new Color (c.r, c.g, c.b, alpha);
						text.color = newColor;

						if (lastText != null)
						{
							lastText.color = newColor;
						}
						else 
						{
							overwhite = true;
						}
					}
				}
			}
		}
	}
}
