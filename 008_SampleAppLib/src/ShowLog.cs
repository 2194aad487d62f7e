using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Appends every log message, and optionally its stack trace, to a UI text for on-device viewing.
/// </summary>
public class ShowLog : MonoBehaviour {
    public static bool showStackTrace = true;

    public Text text;

    public void Awake() {
        Debug.Log("Initializing log");
        Application.LogCallback callback = Log;
        // Registered both ways so messages from other threads are also captured.
        Application.RegisterLogCallback(callback);
        Application.RegisterLogCallbackThreaded(callback);
    }

    void Log(string condition, string stackTrace, LogType type)
    {
        // The text grows without bound until Clear is called.
        text.text += condition + System.Environment.NewLine;
        if(showStackTrace)
            text.text += stackTrace + System.Environment.NewLine;
    }

    public void Clear() {
        text.text = "Cleared.";
    }
}
