/*
 * Unity component whose CallQuit logs a message, then calls CloseFeature on CyteraLoader.Instance.
 */
using UnityEngine;

namespace SampleAppLib {
	public class SampleAppButton : MonoBehaviour {

        public void CallQuit()
        {
            Debug.Log("Closing the application");
            ZallaNo.CyteraLoader.Instance.CloseFeature();
        }
	}
}
