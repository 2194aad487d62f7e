using UnityEngine;
using UnityEngine.UI;

namespace JediTrainer
{
	/// <summary>
	/// The tutorial's message box. show and hide scale its panel in and out and report when the
	/// transition is done; its button dismisses it when transitionOutOnDismiss is set.
	/// </summary>
	public class Prompt : MonoBehaviour
	{
		public delegate void TransitionInComplete ();

		public event TransitionInComplete OnTransitionInComplete;

		public event TransitionInComplete OnTransitionOutComplete;

		public GameObject panel;
		public Text text;
		public GameObject buttonIcon;
		public Image icon1;
		public Image icon2;

		public bool transitionOutOnDismiss;

		public float transitionSeconds = 0.3f;

		/// <summary>
		/// In and fully shown: only then does the button dismiss it.
		/// </summary>
		private bool shown;

		public void setText (string message)
		{
			text.text = message;
		}

		public void showButtonIcon ()
		{
			buttonIcon.SetActive (true);
		}

		public void hideButtonIcon ()
		{
			buttonIcon.SetActive (false);
		}

		public void showIcon1 ()
		{
			icon1.gameObject.SetActive (true);
		}

		public void hideIcon1 ()
		{
			icon1.gameObject.SetActive (false);
		}

		public void showIcon2 ()
		{
			icon2.gameObject.SetActive (true);
		}

		public void hideIcon2 ()
		{
			icon2.gameObject.SetActive (false);
		}

		public void show ()
		{
			panel.SetActive (true);
			transition (0, 1, "onShown");
		}

		public void hide ()
		{
			shown = false;
			transition (panel.transform.localScale.x, 0, "onHidden");
		}

		/// <summary>
		/// The prompt's button.
		/// </summary>
		public void Dismiss ()
		{
			if (transitionOutOnDismiss && shown) {
				hide ();
			}
		}

		/// <summary>
		/// Drops every listener, for a tutorial that stops half way.
		/// </summary>
		public void release ()
		{
			OnTransitionInComplete = null;
			OnTransitionOutComplete = null;
		}

		private void transition (float from, float to, string oncomplete)
		{
			iTween.Stop (gameObject);
			iTween.ValueTo (gameObject, iTween.Hash ("from", from, "to", to, "time", transitionSeconds,
				"onupdate", "setScale", "oncomplete", oncomplete));
		}

		private void setScale (float scale)
		{
			panel.transform.localScale = new Vector3 (scale, scale, 1);
		}

		private void onShown ()
		{
			shown = true;
			if (OnTransitionInComplete != null) {
				OnTransitionInComplete ();
			}
		}

		private void onHidden ()
		{
			panel.SetActive (false);
			if (OnTransitionOutComplete != null) {
				OnTransitionOutComplete ();
			}
		}
	}
}
