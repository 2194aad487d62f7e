// Stands in for Google Cardboard's Cardboard component, the head-mounted viewer's SDK. There is no
// viewer here: it keeps its settings and logs a recentre.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
    static Cardboard sdk;

    /// <summary>
    /// The scene's Cardboard, or a new one when the scene has none.
    /// </summary>
    public static Cardboard SDK
    {
        get
        {
            if (sdk == null)
                sdk = FindObjectOfType<Cardboard>();
            if (sdk == null)
                sdk = new GameObject("Cardboard").AddComponent<Cardboard>();
            return sdk;
        }
    }

    public bool VRModeEnabled { get; set; }
    public bool EnableAlignmentMarker { get; set; }
    public bool EnableSettingsButton { get; set; }

    public void Recenter()
    {
        Debug.Log("Cardboard: Recenter");
    }
}
