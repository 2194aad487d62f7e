/*
 * Fills the UI Text on this GameObject with a multi-line report of the Settings values followed by
 * device, processor and graphics data from SystemInfo, at font size 40. BuildInfoString assembles
 * the report, and OnEnable and Start each rebuild and apply it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour
{
    public string BuildInfoString()
    {
        // Every entry ends with AppendLine, so the result ends with a newline and an empty line
        // separates the settings from the hardware data.
        var stringBuilder = new System.Text.StringBuilder();

        stringBuilder.Append("Settings:").AppendLine();
        stringBuilder.Append("VR Mode:" + Settings.VRMode).AppendLine();
        stringBuilder.Append("Quality Mode:" + Settings.QualityMode).AppendLine();

        stringBuilder.AppendLine();
        stringBuilder.Append("Device name: ").Append(SystemInfo.deviceName).AppendLine();
        stringBuilder.Append("Device model: ").Append(SystemInfo.deviceModel).AppendLine();
        stringBuilder.Append("Device UID: ").Append(SystemInfo.deviceUniqueIdentifier).AppendLine();
        stringBuilder.Append("Processor Type: ").Append(SystemInfo.processorType).AppendLine();
        stringBuilder.Append("Processor Count: ").Append(SystemInfo.processorCount).AppendLine();
        stringBuilder.Append("Memory Size: ").Append(SystemInfo.systemMemorySize).AppendLine();
        stringBuilder.Append("OS: ").Append(SystemInfo.operatingSystem).AppendLine();
        stringBuilder.Append("Graphics ID: ").Append(SystemInfo.graphicsDeviceID).AppendLine();
        stringBuilder.Append("Graphics Name: ").Append(SystemInfo.graphicsDeviceName).AppendLine();
        stringBuilder.Append("Graphics Vendor: ").Append(SystemInfo.graphicsDeviceVendor).AppendLine();
        stringBuilder.Append("Graphics Vendor ID: ").Append(SystemInfo.graphicsDeviceVendorID).AppendLine();
        stringBuilder.Append("Graphics Versions: ").Append(SystemInfo.graphicsDeviceVersion).AppendLine();
        // This second Memory Size label reports graphics memory, while the earlier one reports
        // system RAM; Unity gives both in megabytes.
        stringBuilder.Append("Memory Size: ").Append(SystemInfo.graphicsMemorySize).AppendLine();
        stringBuilder.Append("Shader level: ").Append(SystemInfo.graphicsShaderLevel).AppendLine();
        stringBuilder.Append("Supported Render targets: ").Append(SystemInfo.supportedRenderTargetCount).AppendLine();
        stringBuilder.Append("Max texture size: ").Append(SystemInfo.maxTextureSize).AppendLine();
        stringBuilder.Append("NPOT support: ").Append(SystemInfo.npotSupport).AppendLine();

        return stringBuilder.ToString();
    }

    public void OnEnable()
    {
        // A Text component must be on this GameObject; without one, text is null and the next line
        // throws.
        var text = GetComponent<Text>();
        text.text = BuildInfoString();
        text.fontSize = 40;
    }

    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so the report is built twice then;
    /// later re-enables refresh it through OnEnable alone.
    /// </summary>
    public void Start()
    {
        var text = GetComponent<Text>();
        text.text = BuildInfoString();
        text.fontSize = 40;
    }
}
