/*
 * Each frame, tints the button's graphic with HightlightColor when its Value string names the
 * stored VR mode, and with NormalColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingToggle : MonoBehaviour {
    public Color HightlightColor = Color.cyan;
    public Color NormalColor = Color.white;
    Button btn;
   

    public SettingType Setting;
    public string Value;

    void Start() {
        btn = GetComponent<Button>();
    }

    void Update() {
        // Only "Cardboard" and "MagicWindow" can ever match, and any Setting other than VRMode
        // throws.
        switch(Setting) {
            case SettingType.VRMode:
                if (Value == "Cardboard" && Settings.VRMode == Settings.VRModeType.Cardboard || 
                    Value == "MagicWindow" && Settings.VRMode == Settings.VRModeType.MagicWindow) {
                    btn.targetGraphic.color = HightlightColor;
                } else {
                    btn.targetGraphic.color = NormalColor;
                }
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public enum SettingType {
        VRMode
    }
}
