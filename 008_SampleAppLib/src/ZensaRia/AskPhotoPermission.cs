/*
 * On iPhone players, waits a second after enabling, asks the plugin for photo permission, then
 * removes this component; on other platforms it removes itself immediately.
 */
using UnityEngine;
using System.Collections;

namespace ZensaRia
{
    public class AskPhotoPermission : MonoBehaviour
    {
        void OnEnable()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                StartCoroutine(AskAndDestroy());
            }
            else
            {
                // Destroys only this component, leaving its GameObject in place.
                Destroy(this);
            }
        }

        IEnumerator AskAndDestroy()
        {
            yield return new WaitForSeconds(1f);
            RalvevikPlugin.Instance.AskForPhotoPermission();
            Destroy(this);
        }
    }
}
