/*
 * Fills the sibling UI Text with the string that StringService returns for _key, each time the
 * object is enabled and whenever SetKey changes the key.
 */
using UnityEngine;
using System.Collections;

namespace Trigger
{
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class LocalizationText : MonoBehaviour
    {
        [SerializeField]
        private string _key = string.Empty;
        
        void OnEnable()
        {
            StartCoroutine(OnSetText());
        }

        private IEnumerator OnSetText()
        {
            // Waits one frame before the lookup, so the text changes on the frame after enabling
            // or after SetKey.
            yield return null;
            GetComponent<UnityEngine.UI.Text>().text = Service.StringService.I.Get(_key);
        }

        public void SetKey(string key)
        {
            _key = key;
            StartCoroutine(OnSetText());
        }

    }
}
