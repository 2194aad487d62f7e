/*
 * Shows a message with SetText; each time the object is enabled, it hides itself two seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PinCollectibleMsg : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    /// <summary>
    /// Cached once and reused on every enable.
    /// </summary>
    private WaitForSeconds _waitForSeconds = new WaitForSeconds(2);

    private void OnEnable()
    {
            StartCoroutine(OnDisplayMsgCounter());
    }
    IEnumerator OnDisplayMsgCounter()
    {
        yield return _waitForSeconds;
        gameObject.SetActive(false);
    } 
    public void SetText(string text)
    {
        _text.text = text;
    }
}
