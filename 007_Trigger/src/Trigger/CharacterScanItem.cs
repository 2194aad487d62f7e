/*
 * UI slot for one character: CharacterSection fills its label and icon button, and EnableUnlocked
 * swaps the locked and unlocked backgrounds and sets the label colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Trigger.Service;

namespace Trigger {
  public class CharacterScanItem : MonoBehaviour {
    #region "Properties"
    public Text CharacterText { get { return characterText; } }
    public Button CharacterIconBtn { get { return characterIconBtn; } }
    #endregion

    #region "Editor Variables"
    [SerializeField] Text characterText;
    [SerializeField] Button characterIconBtn;

    [SerializeField] GameObject lockedBg;
    [SerializeField] GameObject unlockedBg;
    #endregion

    public void EnableUnlocked(bool unlocked, Color texColor) {
      lockedBg.SetActive(!unlocked);
      unlockedBg.SetActive(unlocked);
      characterText.color = texColor;
    }
  }
}
