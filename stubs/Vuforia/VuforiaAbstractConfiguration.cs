// Stand-in for the AR tracking SDK's configuration asset (Vuforia): the licence key and the
// delayed-initialisation setting that the apps set before starting the SDK.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaAbstractConfiguration : ScriptableObject
    {
        internal static VuforiaAbstractConfiguration instance;

        public static VuforiaAbstractConfiguration Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VuforiaAbstractConfiguration();
                }
                return instance;
            }
        }

        private readonly GenericVuforiaConfiguration vuforia = new GenericVuforiaConfiguration();

        public GenericVuforiaConfiguration Vuforia { get { return vuforia; } }

        public class GenericVuforiaConfiguration
        {
            public string LicenseKey = string.Empty;
            public bool DelayedInitialization;
        }
    }
}
