/*
 * Drives a sibling CanvasGroup's alpha from the base Flicker value on each apply.
 */
using UnityEngine;

namespace Trigger.Util
{
	public class CanvasGroupFlicker : Flicker
	{
		protected override void ApplyFlicker()
		{
			GetComponent<CanvasGroup>().alpha = _flicker;
		}
	}
}
