/*
 * Inspector data that UINav copies onto its header button for a page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIHeaderButton : MonoBehaviour {
    public Sprite Image;
    public Button.ButtonClickedEvent Action;
    public Sprite AgeGatedImage;
    public bool AgeGated = false;
}
