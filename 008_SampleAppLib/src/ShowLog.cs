/*
 * Appends every log message to a UI Text, with its stack trace when showStackTrace is set.
 * Main-thread messages arrive through Log directly, while messages from other threads are queued
 * and replayed in Update on the main thread.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowLog : MonoBehaviour {
    public static bool showStackTrace = true;

    public Text text;

    private int mainThreadId;
    private readonly System.Collections.Generic.Queue<System.Action> pending = new System.Collections.Generic.Queue<System.Action>();

    public void Awake() {
        mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        Debug.Log("Initializing log");
        Application.LogCallback callback = Log;
        Application.RegisterLogCallback(callback);
        Application.RegisterLogCallbackThreaded(LogThreaded);
    }

    private void LogThreaded(string condition, string stackTrace, LogType type)
    {
        // Main-thread messages are already appended through the Log callback, so skipping them
        // here avoids duplicates.
        if (System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId)
            return;
        lock (pending)
            pending.Enqueue(() => Log(condition, stackTrace, type));
    }

    void Update()
    {
        // The queue is drained under the same lock the logging threads enqueue with, so entries
        // added concurrently are never lost mid-drain.
        lock (pending)
            while (pending.Count > 0)
                pending.Dequeue()();
    }

    void Log(string condition, string stackTrace, LogType type)
    {
        text.text += condition + System.Environment.NewLine;
        if(showStackTrace)
            text.text += stackTrace + System.Environment.NewLine;
    }

    public void Clear() {
        text.text = "Cleared.";
    }
}
