/*
 * Fills a message panel's header and body from the string service each time it is enabled, and
 * picks the body by whether all pins tied to one particular day's character unlocks are already
 * unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using Trigger;
using Trigger.Service;

public class CollectibleMsg : MonoBehaviour
{
	[SerializeField]
	private Text _headerText;
	[SerializeField]
	private Text _bodyText;

	private void OnEnable()
	{
		_headerText.text = Service<StringService>.I.Get("MSG_NO_PINS_AVAILABLE_HEADER");

		bool flag = false;
		// The flag ends true only on that day, and only when no pin matching one of the day's
		// characters is still locked. Any other day leaves it false and shows the no-pins body.
		if (TriggerData.GetCurrentDayIdx() == TriggerData.PreSolviBexIndex)
		{
			flag = true;
			CollectibleData.CharacterMatrixTime cmt = CollectibleData.CharacterUnlocks[TriggerData.PreSolviBexIndex];

			for (int i = 0; i < cmt.characters.Count; ++i)
			{
				foreach (var pin in CollectibleData.Pins)
				{
					for (int j = 0; j < pin.Value.Count; ++j)
					{
						CollectibleData.CollectibleItem item = pin.Value[j];

						if (item.characterName == cmt.characters[i].character)
						{
							// We found a match, did we find an unlocked one?
							if (!item.isUnlocked)
							{
								// We didn't but we found one, so we're gucci.
								flag = false;
								break;
							}
						}
					}

					// The break above leaves only the item loop, so these checks carry it out of
					// the pin loop and the character loop too.
					if (!flag)
					{
						break;
					}
				}

				if (!flag)
				{
					break;
				}
			}
		}

		if (!flag)
		{
			_bodyText.text = Service<StringService>.I.Get("MSG_NO_PINS_AVAILABLE_BODY");
		}
		else
		{
			_bodyText.text = Service<StringService>.I.Get("INTRO_PAGE3_ICON_DESC1");
		}
	}
}
