/*
 * Fills each character slot from the faction's pin list, matching slot i to pin i, and rewires the
 * slot buttons. A press on an unlocked character opens the item panel; a press on a locked one
 * opens the locked panel with today's target. Either case then raises the matching static event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Trigger.Service;

namespace Trigger {
  public class CharacterSection : MonoBehaviour {
    #region "Public Variables"
    public delegate void OnLockedCharacterPressedEvent();
    public delegate void OnUnlockedCharacterPressedEvent();

    public static OnLockedCharacterPressedEvent OnLockedCharacterPressed;
    public static OnUnlockedCharacterPressedEvent OnUnlockedCharacterPressed;
    #endregion

    #region "Editor Variables"
    [SerializeField] List<CharacterScanItem> characters;
    [SerializeField] LockedItemPanel lockedItemPanel;
    [SerializeField] CollectibleItemPanel itemPanel;
    #endregion

    public void UpdateCharacterData(string factionName, Color colorUnlockedText, Color colorLockedText) {
      for (int i = 0; i < characters.Count; ++i) {
        // The faction's pin list must have at least as many entries as there are slots.
        CollectibleData.CollectibleItem pinItem = CollectibleData.Pins[factionName][i];
        CharacterScanItem itemSlot = characters[i];
        itemSlot.CharacterText.text = pinItem.characterName;
        itemSlot.EnableUnlocked(pinItem.isUnlocked, pinItem.isUnlocked == false ? colorLockedText : colorUnlockedText);

        // Clearing first keeps repeated updates from stacking one more handler per call.
        itemSlot.CharacterIconBtn.onClick.RemoveAllListeners();
        // pinItem and factionName are declared inside the loop, so each button's closure keeps its
        // own values.
        itemSlot.CharacterIconBtn.onClick.AddListener(() => { OnCharacterItemPressed(pinItem, factionName); });
      }
    }

    private void OnCharacterItemPressed(CollectibleData.CollectibleItem item, string factionName) {
      if (item.isUnlocked) {
        itemPanel.GoToItem(item.characterName);

        if (OnUnlockedCharacterPressed != null) {
          OnUnlockedCharacterPressed.Invoke();
        }
      }
      else {
        // The unlock target shown is the one at today's day index.
        lockedItemPanel.UpdateData(item.characterName, factionName, item.targets[TriggerData.GetCurrentDayIdx()]);

        if (OnLockedCharacterPressed != null) {
          OnLockedCharacterPressed.Invoke();
        }
      }
    }
  }
}
