/*
 * Keeps one button per video from the shared data provider and reuses buttons by video ID, so
 * reloads and re-enables update existing buttons instead of adding duplicates. Buttons are
 * refreshed on every provider Loaded event and each time the panel is enabled. While the panel is
 * enabled, a coroutine rechecks not-yet-available buttons every 15 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VideoPanel : MonoBehaviour
{   
    public VideoButton Prefab;
    /// <summary>
    /// Keyed by video ID; a video seen again gets its existing button back.
    /// </summary>
    readonly Dictionary<string, GameObject> buttonList = 
        new Dictionary<string, GameObject>();
    DataProvider provider;

    void Awake()
    {
        provider                            = DataProvider.Instance;
        provider.Loaded                     += ProviderOnLoaded;

        // The prefab is only a template and stays hidden; each clone is activated on its own.
        Prefab.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (provider!=null) provider.Loaded -= ProviderOnLoaded;

        // A coroutine started by name can only be stopped by the same name string.
        StopCoroutine("CheckForUnlocks");
        buttonList.Clear();
    }

    void OnEnable()
    {
        ProviderOnLoaded();

        StartCoroutine("CheckForUnlocks");
    }

    void OnDisable()
    {
        StopCoroutine("CheckForUnlocks");
    }

    IEnumerator CheckForUnlocks()
    {
        while(true)
        {
            // Only buttons still marked NotAvailableYet are refreshed; the others are left
            // unchanged.
            foreach(var btn in buttonList.Values.ToList())
            {
                var button  = btn.GetComponent<VideoButton>();

                if(button.CurrentButtonState == VideoData.State.NotAvailableYet)
                {
                    button.UpdateState();
                }
            }

            yield return new WaitForSeconds(15.0f);
        }
    }

    void ProviderOnLoaded()
    {
        DataProvider provider = DataProvider.Instance;
        
        Debug.Log("VideoPanel: Setting up " + provider.GetVideos().Count() + " videos");

        foreach (var dataVideo in provider.GetVideos())
        {
            GameObject _buttonGO;

            if(!buttonList.ContainsKey(dataVideo.ID))
            {
                _buttonGO                   = (GameObject) Instantiate(Prefab.gameObject, Vector3.zero, Quaternion.identity);
                buttonList[dataVideo.ID]    = _buttonGO;
            }
            else
            {
                _buttonGO                   = buttonList[dataVideo.ID];
                // A reused button is reset to the origin before it is parented again.
                _buttonGO.transform.localPosition = Vector3.zero;
            }

            _buttonGO.SetActive(true);

            // Passing false keeps the button's local position relative to the panel rather than
            // its world position.
            _buttonGO.transform.SetParent(transform, false);

            var button                          = _buttonGO.GetComponent<VideoButton>();
            
            button.Setup(dataVideo);
        }
    }
}
