// The start: sets the engine up as Unity would on a device with no phone host around it, builds the "Loader"
// scene, runs frames and reads the host's and the user's commands from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = Environment.GetEnvironmentVariable("PLAYER_DATA");
            Boot.Setup(string.IsNullOrEmpty(data) ? Boot.FreshDataFolder() : data);
            Boot.Start();
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
                if (!Boot.Execute(line)) break;
        }
    }

    public static class Boot
    {
        /// <summary>The repository's root (the folder holding StreamingAssets/).</summary>
        public static string Root { get; private set; }

        public static string FreshDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string FindRoot()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        /// <summary>A fresh engine: platform, paths, Resources folders, and every scene and prefab builder.</summary>
        public static void Setup(string dataFolder)
        {
            Root = FindRoot();
            Engine.Reset();
            Engine.SceneBuilders.Clear();
            Engine.PrefabBuilders.Clear();
            Engine.ResourceFolders.Clear();
            Application.quitRequested = false;
            Application.platform = RuntimePlatform.OSXEditor;
            // This machine has no way out: web requests to other hosts go to a closed port here and fail at once,
            // without leaving the machine (not even a name lookup); requests to this machine go straight through.
            System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9", true);
            Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
            Application.persistentDataPath = Path.Combine(dataFolder, "persistent");
            Application.temporaryCachePath = Path.Combine(dataFolder, "cache");
            Application.dataPath = Path.Combine(dataFolder, "data");
            foreach (string dir in new[] { Application.persistentDataPath, Application.temporaryCachePath, Application.dataPath })
                Directory.CreateDirectory(dir);
            foreach (string part in Directory.GetDirectories(Root).OrderBy(d => d, StringComparer.Ordinal))
                if (Directory.Exists(Path.Combine(part, "Resources"))) Engine.ResourceFolders.Add(Path.Combine(part, "Resources"));
            // Each file in Scenes/ holds a static class with a Register() that adds its builders.
            foreach (Type t in typeof(Boot).Assembly.GetTypes().Where(t => t.Namespace == "Player.Scenes"))
                t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        }

        /// <summary>Builds the "Loader" scene and runs one second of frames.</summary>
        public static void Start()
        {
            Engine.LoadSceneNow("Loader");
            Frames(1f);
        }

        /// <summary>Runs one typed command, then one second of frames. False ends the program.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            float F(int i) { return float.Parse(words.Length > i ? words[i] : line.Split(' ')[i], CultureInfo.InvariantCulture); }
            switch (words[0])
            {
                case "quit": return false;
                case "wait": Frames(F(1)); return true;
                case "show": Console.Write(Show()); return true;
                case "gyro":
                    {
                        string[] v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Input.gyro.attitude = new Quaternion(P(v[1]), P(v[2]), P(v[3]), P(v[4]));
                        break;
                    }
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "touch":
                    {
                        // Several points are fingers touching down together.
                        string[] v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Input.mousePosition = new Vector2(P(v[1]), P(v[2]));
                        for (int i = 1; i + 1 < v.Length; i += 2)
                            Input.AddTouch(new Touch { fingerId = i / 2, position = new Vector2(P(v[i]), P(v[i + 1])), phase = TouchPhase.Began, tapCount = 1 });
                        Engine.Step();
                        for (int i = 1; i + 1 < v.Length; i += 2)
                            Input.AddTouch(new Touch { fingerId = i / 2, position = new Vector2(P(v[i]), P(v[i + 1])), phase = TouchPhase.Ended, tapCount = 1 });
                        break;
                    }
                case "type":
                    {
                        // The user types into a text field: "type <object> <text>".
                        GameObject field = words.Length > 1 ? GameObject.Find(words[1]) : null;
                        if (field == null || field.GetComponent<UnityEngine.UI.InputField>() == null) { Console.WriteLine("No active text field named " + (words.Length > 1 ? words[1] : "")); return true; }
                        field.GetComponent<UnityEngine.UI.InputField>().text = words.Length > 2 ? words[2] : "";
                        break;
                    }
                case "location":
                    // The user allows the device's location, and the device is at <latitude> <longitude>.
                    Input.location.isEnabledByUser = true;
                    Input.location.lastData = new LocationInfo { latitude = F(1), longitude = F(2) };
                    break;
                case "hold":
                    {
                        // A touch held at a screen point for the given seconds, then lifted.
                        string[] v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Vector2 at = new Vector2(P(v[1]), P(v[2]));
                        int frames = Mathf.Max(1, Mathf.RoundToInt(P(v[3]) * 30f));
                        for (int i = 0; i <= frames; i++)
                        {
                            Input.AddTouch(new Touch { position = at, phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : TouchPhase.Stationary, tapCount = 1 });
                            Engine.Step();
                        }
                        break;
                    }
                case "drag":
                    {
                        // A swipe: the finger goes down at (x0, y0), moves to (x1, y1) over six frames and lifts. As the event
                        // system does, begin, drag and end go to the drag handlers of the object or of its nearest parent with them.
                        string[] v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        GameObject target = v.Length > 1 ? GameObject.Find(v[1]) : null;
                        if (v.Length < 6) { Console.WriteLine("usage: drag <object> <x0> <y0> <x1> <y1>"); return true; }
                        if (target == null) { Console.WriteLine("No active object named " + v[1]); return true; }
                        Vector2 from = new Vector2(P(v[2]), P(v[3])), to = new Vector2(P(v[4]), P(v[5]));
                        Canvas canvas = target.GetComponentInParent<Canvas>();
                        PointerEventData data = new PointerEventData(EventSystem.current)
                        {
                            position = from, pressPosition = from, clickTime = Time.unscaledTime, button = PointerEventData.InputButton.Left,
                            pressEventCamera = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main
                        };
                        const int moves = 6;
                        for (int i = 0; i <= moves + 1; i++)
                        {
                            Vector2 at = Vector2.Lerp(from, to, Mathf.Min(i, moves) / (float)moves);
                            data.delta = at - data.position;
                            data.position = at;
                            Input.mousePosition = at;
                            Input.AddTouch(new Touch { position = at, deltaPosition = data.delta, phase = i == 0 ? TouchPhase.Began : i > moves ? TouchPhase.Ended : TouchPhase.Moved, tapCount = 1 });
                            if (i == 1) Handle<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
                            if (i > 0 && i <= moves) Handle<IDragHandler>(target, h => h.OnDrag(data));
                            if (i > moves) Handle<IEndDragHandler>(target, h => h.OnEndDrag(data));
                            Engine.Step();
                        }
                        break;
                    }
                default:
                    {
                        GameObject target = GameObject.Find(words[0]);
                        if (words.Length < 2) { Console.WriteLine("usage: <object> <method> [argument]"); return true; }
                        if (target == null) { Console.WriteLine("No active object named " + words[0]); return true; }
                        target.SendMessage(words[1], words.Length > 2 ? Argument(words[2]) : null);
                        break;
                    }
            }
            Frames(1f);
            return true;
        }

        /// <summary>Runs frames for the given game time, pausing a moment each frame so that the downloads and
        /// file work running beside the frames (as on a device) move on too.</summary>
        public static void Frames(float seconds)
        {
            for (int i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds * 30f)); i++)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(2);
            }
        }

        static float P(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>A pointer event, as the event system sends it: to the enabled handlers on the object, or else on its
        /// nearest parent that has any; a handler's exception is logged.</summary>
        static void Handle<T>(GameObject go, Action<T> send)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                foreach (T handler in handlers)
                    try { send(handler); } catch (Exception e) { Debug.LogException(e); }
                if (handlers.Length > 0) return;
            }
        }

        /// <summary>"@path" passes a file's text (relative to the current folder or the repository).</summary>
        static string Argument(string arg)
        {
            if (!arg.StartsWith("@")) return arg;
            string path = arg.Substring(1);
            return File.ReadAllText(File.Exists(path) ? path : Path.Combine(Root, path));
        }

        /// <summary>The screen: the active GameObjects, indented by hierarchy, with their components' texts.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.transform.parent == null))
                Show(go.transform, 0, sb);
            return sb.ToString();
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name);
            foreach (Component c in t.GetComponents<Component>())
            {
                PropertyInfo p = c.GetType().GetProperty("text", typeof(string));
                if (p != null && (!(c is Behaviour b) || b.enabled)) sb.Append(" \"").Append(p.GetValue(c)).Append('"');
            }
            sb.AppendLine();
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
        }
    }
}
