// Stand-in for the AR tracking SDK's scene components (Vuforia): VuforiaBehaviour on the AR
// camera, the video background plane and the SDK sample's WireframeBehaviour. They hold state
// only; nothing is drawn.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance { get { return FindObjectOfType<VuforiaBehaviour>(); } }

        public Camera PrimaryCamera { get; set; }

        public void SetAppLicenseKey(string licenseKey)
        {
            VuforiaAbstractConfiguration.Instance.Vuforia.LicenseKey = licenseKey;
        }

        /// <summary>
        /// Without delayed initialisation the SDK starts with the AR camera.
        /// </summary>
        protected void Start()
        {
            if (!VuforiaAbstractConfiguration.Instance.Vuforia.DelayedInitialization)
            {
                VuforiaRuntime.Instance.InitVuforia();
            }
        }
    }

    public class BackgroundPlaneBehaviour : MonoBehaviour
    {
    }

    public class WireframeBehaviour : MonoBehaviour
    {
    }
}
