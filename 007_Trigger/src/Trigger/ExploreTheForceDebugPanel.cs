/*
 * Debug screen whose buttons flip a global static debug flag, cycle the product type used for a
 * quiz shortcut, jump straight into the scan flow with that type, and wipe saved preferences.
 * Awake writes the current state into the three labels, and each handler refreshes only its own
 * label afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class ExploreTheForceDebugPanel : MonoBehaviour
    {
        [SerializeField] private Text debugText;
        [SerializeField] private Text _gmProductText;
        [SerializeField] private Text _appVersionText;
        [SerializeField] private ExploreTheForceApp _exploreTheForceApp;
        [SerializeField] private ScanProductPanel _scanProductPanel;

        private ProductType _debugProductType;
        /// <summary>
        /// Static, so it is shared by every instance and readable from other classes; nothing here
        /// persists it, so it starts false again on each launch.
        /// </summary>
        public static bool IsDebug;

        private void Awake()
        {
            debugText.text = "Debug: " + IsDebug;
            _appVersionText.text = "Version: " + Application.version;
            _gmProductText.text = "Product: " + _debugProductType;
        }

        public void OnIsDebugPressed()
        {
            IsDebug = !IsDebug;
            debugText.text = "Debug: " + IsDebug;
        }

        public void OnSetGMProduct()
        {
            var value = (int)_debugProductType + 1;
            // Wraps after 2, so repeated presses cycle 0, 1, 2, 0; from 2 the next value 3 becomes
            // 0.
            if (value > 2) value = 0;

            _debugProductType = (ProductType) value;
            _gmProductText.text = "Product: " + _debugProductType;
        }

        public void GoToQuiz()
        {
            // The panel is given the type and initialized before the app moves on to scanning.
            _scanProductPanel.ProductType = _debugProductType;
            _scanProductPanel.Initialize();
            _exploreTheForceApp.DoScanProduct();
        }

        public void Reset()
        {
            // Removes every saved key, including the quiz-taken and side-chosen flags that
            // ProductData keeps, and writes the change to disk at once.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
