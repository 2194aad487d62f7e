// Stand-in for UnityEngine.Input (Unity engine): gyro, acceleration, touches, keys and mouse hold what the player
// or a test sets (the Set*/Press members are stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Fixed true here; Unity reports whether the running device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static Compass compass { get; } = new Compass();
        public static LocationService location { get; } = new LocationService();
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        /// <summary>Stand-in only: the key goes down for one frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
        /// <summary>Stand-in only: a touch at a screen point for this frame.</summary>
        public static void AddTouch(Touch t) { touchList.Add(t); }

        internal static void Reset() { LocationService.Reset(); down.Clear(); held.Clear(); up.Clear(); touchList.Clear(); gyro.attitude = Quaternion.identity; acceleration = new Vector3(0, -1, 0); }
        internal static void EndFrame()
        {
            foreach (KeyCode k in down) up.Add(k);
            held.ExceptWith(down);
            down.Clear();
            touchList.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        /// <summary>
        /// Always false here; Unity returns true during the frame a key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        /// <summary>
        /// These three read only the first touch and give false for any button but 0; Unity reads
        /// the mouse, which on phones also follows the first touch by default.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase == TouchPhase.Began; }
        public static bool GetMouseButton(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase != TouchPhase.Ended; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touchList.Count > 0 && touchList[0].phase == TouchPhase.Ended; }
        /// <summary>
        /// Fixed values here: no axis or button is ever read, unlike Unity, which reads the axes
        /// and buttons set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 userAcceleration { get; set; }
        public float updateInterval { get; set; }
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float trueHeading { get; set; }
        public float magneticHeading { get; set; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    /// <summary>The device's one location service: every instance reads and sets the same state.</summary>
    public class LocationService
    {
        static bool enabledByUser;
        static LocationServiceStatus state;
        static LocationInfo data;
        public bool isEnabledByUser { get { return enabledByUser; } set { enabledByUser = value; } }
        public LocationServiceStatus status { get { return state; } }
        public LocationInfo lastData { get { return data; } set { data = value; } }
        /// <summary>
        /// The status jumps straight to Running or Failed; Unity's service passes through
        /// Initializing first.
        /// </summary>
        public void Start() { state = enabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
        public void Stop() { state = LocationServiceStatus.Stopped; }
        internal static void Reset() { enabledByUser = false; state = LocationServiceStatus.Stopped; data = new LocationInfo(); }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public float altitude { get; set; }
        public float horizontalAccuracy { get; set; }
        public double timestamp { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282, LeftShift = 304, Menu = 319,
        Mouse0 = 323, Mouse1 = 324
    }
}
