/*
 * Toggles an optional label object's active state; when no label is assigned, calls do nothing.
 */
using UnityEngine;

namespace Trigger
{
	public class BaseItem : MonoBehaviour
	{
		[SerializeField] 		private GameObject 		newlyPinLabel;

		public void EnableNewlyPinLabel(bool newValue)
		{
			if(newlyPinLabel != null)
			{
				newlyPinLabel.SetActive(newValue);
			}

		}
	}
}
