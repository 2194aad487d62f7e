/*
 * Wraps Vuforia camera-device settings as a service: a flash torch toggle that records whether the
 * device accepted the change, and a focus setup that falls back through focus modes until one is
 * accepted.
 */
using UnityEngine;
using Vuforia;

namespace Trigger.Service
{
    public class CameraService : Service<CameraService>
    {

        bool _torchMode;

        public bool TorchMode
        {
            get
            {
                return _torchMode;
            }

            set
            {
                if (_torchMode != value)
                {
                    // The device is called only on a real change; if it refuses, false is stored
                    // whatever was requested.
                    _torchMode = CameraDevice.Instance.SetFlashTorchMode(value) ? value : false;
                }
            }
        }

        protected override void InitService()
        {

        }

        public void SetContinuousAutoFocus()
        {
            // Tries continuous auto, then trigger auto, then infinity, stopping at the first
            // accepted mode; normal is the last attempt and its result is not checked.
            if(CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO) == false)
            {
                if(CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO) == false)
                {
                    if(CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_INFINITY) == false)
                    {
                        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
                    }
                }
            }
        }
    }
}
