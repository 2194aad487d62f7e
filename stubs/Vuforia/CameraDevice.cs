// Stand-in for the AR tracking SDK's camera device (Vuforia): which camera, running or not, its
// focus mode and torch. There is no camera here: the settings are kept, and a change is accepted
// only while the camera runs, which needs the SDK initialised (behind the licence check).
namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO,
            FOCUS_MODE_INFINITY,
            FOCUS_MODE_MACRO
        }

        public enum CameraDirection
        {
            CAMERA_DEFAULT,
            CAMERA_BACK,
            CAMERA_FRONT
        }

        public static CameraDevice Instance
        {
            get
            {
                if (VuforiaState.Camera == null)
                {
                    VuforiaState.Camera = new CameraDevice();
                }
                return VuforiaState.Camera;
            }
        }

        private CameraDirection direction = CameraDirection.CAMERA_DEFAULT;
        private bool running;
        private FocusMode focusMode = FocusMode.FOCUS_MODE_NORMAL;
        private bool torch;

        public bool Init(CameraDirection cameraDirection)
        {
            if (!VuforiaState.Initialized) return false;

            direction = cameraDirection;
            return true;
        }

        public bool Start()
        {
            running = VuforiaState.Initialized;
            return running;
        }

        public bool Stop()
        {
            bool wasRunning = running;
            running = false;
            return wasRunning;
        }

        public CameraDirection GetCameraDirection()
        {
            return direction;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            if (!running) return false;

            focusMode = mode;
            return true;
        }

        public bool SetFlashTorchMode(bool on)
        {
            if (!running) return false;

            torch = on;
            return true;
        }
    }
}
