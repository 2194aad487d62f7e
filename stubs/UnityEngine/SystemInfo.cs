// Stand-in for UnityEngine.SystemInfo (Unity engine): the phone the player plays has a gyroscope (Input.gyro holds
// what the player sets).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsGyroscope { get { return true; } }
    }
}
