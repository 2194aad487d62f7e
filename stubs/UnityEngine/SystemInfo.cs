// Stand-in for UnityEngine.SystemInfo (Unity engine): the phone the player plays has a gyroscope (Input.gyro holds
// what the player sets); the machine's facts come from .NET; there is no graphics device, so the graphics facts are
// those of a null device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get { return true; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture.ToString(); } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static int maxTextureSize { get { return 0; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.None; } }
    }
}
