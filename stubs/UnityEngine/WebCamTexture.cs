// Stand-in for UnityEngine.WebCamTexture (Unity engine): the device's cameras. This machine has none, so a
// texture made for a device name stays blank.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            width = requestedWidth;
            height = requestedHeight;
        }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
