/*
 * Shows one exclusive reward as locked or unlocked. The exclusive is looked up lazily from a name
 * string, and Init waits one frame before switching the two images and filling the two labels from
 * that data.
 */
using System.Collections;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class ExclusiveItem : BaseItem
    {
        [SerializeField] GameObject               unlockedImageGo;
        [SerializeField] GameObject               lockedImageGo;
        [SerializeField] Text                     _lockedText;
        [SerializeField] Text                     _unlockedText;
        [SerializeField] string                   _exclusiveName = string.Empty;

        public string ExclusiveName { set { _exclusiveName = value; } }

        CollectibleData.ExclusiveData _exclusiveData;
        public CollectibleData.ExclusiveData ExclusiveData 
        {
            get
            {
                // Resolves from the name only on the first read. Once the value is resolved or
                // assigned, it is kept even if ExclusiveName is set again, and it stays null while
                // the name is empty.
                if(_exclusiveName != string.Empty && _exclusiveData == null)
                {
                    _exclusiveData = CollectibleData.GetExclusiveByName(CollectibleData.GetExclusivseTypeByName(_exclusiveName));
                }
                return _exclusiveData;
            }
            set { _exclusiveData = value; }
        }
        
        public void Init()
        {
            StartCoroutine(OnDelayInitialize());
        }

        IEnumerator OnDelayInitialize()
        {
            // Waits one frame before reading the data. If the data resolves to null, nothing is
            // changed.
            yield return null;

            if(ExclusiveData != null)
            {
                if(lockedImageGo != null)
                    lockedImageGo.SetActive(!ExclusiveData.isUnlocked);

                if(unlockedImageGo)
                    unlockedImageGo.SetActive(ExclusiveData.isUnlocked);

                if(_lockedText != null)
                {
                    if(!ExclusiveData.isUnlocked)
                    {
                        // For example, a numToUnlock of 5 turns "%d" in the localized text into
                        // "5". Video exclusives get an empty unlocked label.
                        _lockedText.text =  Service<StringService>.I.Get("FIND_CHIPS_TO_UNLOCK").Replace("%d", ExclusiveData.numToUnlock.ToString());
                    }
                    else
                        _lockedText.text = string.Empty;
                }

                if(_unlockedText != null)
                {
                    _unlockedText.text = !ExclusiveData.isVideo ? Service<StringService>.I.Get(ExclusiveData.iconName.ToString()) : string.Empty; 
                }
            }
            
        }


    }
}
