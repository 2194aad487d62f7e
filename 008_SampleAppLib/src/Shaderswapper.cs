/*
 * Applies one of two shaders to a Renderer's or UI Graphic's material according to the stored VR
 * mode, on enable and again at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shaderswapper : MonoBehaviour {
    public Shader CardboardShader;
    public Shader MagicWindowShader;

    public Renderer Target;
    public Graphic TargetGraphic;

    public void SetMode(Settings.VRModeType mode) {
        if (Target != null) {
            // Only Cardboard selects CardboardShader, while None, MagicWindow and GearVR all get
            // MagicWindowShader. A set Target takes precedence over TargetGraphic.
            if (mode == Settings.VRModeType.Cardboard)
                Target.material.shader = CardboardShader;
            else
                Target.material.shader = MagicWindowShader;
        } else if (TargetGraphic != null) {
            if (mode == Settings.VRModeType.Cardboard)
                TargetGraphic.material.shader = CardboardShader;
            else
                TargetGraphic.material.shader = MagicWindowShader;
        }
    }

    public void OnEnable() {
        SetMode(Settings.VRMode);
    }

    public void Start() {
        SetMode(Settings.VRMode);
    }

    /// <summary>
    /// Reset fills Target and falls back to the Graphic only when there is no Renderer.
    /// </summary>
    private void Reset() {
        Target = GetComponent<Renderer>();
        if(Target == null)
            TargetGraphic = GetComponent<Graphic>();
    }
}
