// Test helper: boots the player's engine set-up in a fresh data folder, sends commands as a user would, reads the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    static readonly Dictionary<FieldInfo, object[]> initialLists = new Dictionary<FieldInfo, object[]>();
    static readonly Dictionary<object, object[]> initialObjects = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<FieldInfo, object> initialValues = new Dictionary<FieldInfo, object>();

    /// <summary>A fresh engine and data folder, the Loader scene built and one second run (as the player starts).</summary>
    public static void Boot(bool start = true)
    {
        // The project's singletons and its mutable static lists are static: a fresh engine starts with none.
        // Other statics (flags, counters, current objects) go back to the values they had at the first boot.
        foreach (Type t in typeof(ZallaNo.CyteraLoader).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral) continue;
                if (f.IsInitOnly)
                {
                    // A shared object of the project's own (e.g. a default position) goes back to its first-boot values.
                    object shared = f.GetValue(null);
                    if (shared == null || shared.GetType().Assembly != t.Assembly || shared is UnityEngine.Object || shared is Delegate) continue;
                    FieldInfo[] fields = shared.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (!initialObjects.TryGetValue(shared, out object[] values)) initialObjects[shared] = values = fields.Select(x => x.GetValue(shared)).ToArray();
                    for (int i = 0; i < fields.Length; i++) fields[i].SetValue(shared, values[i]);
                    continue;
                }
                if (!initialValues.ContainsKey(f)) initialValues[f] = f.GetValue(null);
                if (f.FieldType == t) f.SetValue(null, null);
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(null) is IList list)
                {
                    // Back to what the list held at the first boot (a table such as TriggerData's factions stays).
                    if (!initialLists.TryGetValue(f, out object[] first)) initialLists[f] = first = list.Cast<object>().ToArray();
                    list.Clear();
                    foreach (object o in first) list.Add(o);
                }
                // Public static handler fields (not events) hold the last scene's listeners.
                else if (f.IsPublic && typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
                else if (!(f.GetValue(null) is IList)) f.SetValue(null, initialValues[f]);
            }
        Player.Boot.Setup(Player.Boot.FreshDataFolder());
        if (start) Player.Boot.Start();
    }

    /// <summary>A typed command, as the player reads it (then one second of frames).</summary>
    public static void Send(string line) { Assert.True(Player.Boot.Execute(line)); }

    public static bool Logged(string fragment) { return Engine.Log.Any(l => l.Contains(fragment)); }
    public static int LogCount(string fragment) { return Engine.Log.Count(l => l.Contains(fragment)); }

    /// <summary>Writes a file in a fresh temp folder and returns its path.</summary>
    public static string TempFile(string name, string text)
    {
        string dir = Path.Combine(Path.GetTempPath(), "t-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 10f)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++) Player.Boot.Frames(0f);
        return done();
    }
}
