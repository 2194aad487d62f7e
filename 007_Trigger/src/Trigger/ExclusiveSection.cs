/*
 * Binds each CollectibleData exclusive to the ExclusiveItem at the same position and sets its
 * name, sprite and click handler, then lets the item draw itself. A click on an unlocked exclusive
 * opens that item in the collectible item panel and raises a static event.
 */
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class ExclusiveSection : MonoBehaviour
    {
        public delegate void OnUnlockedCollectibleItemPressedEvent();
        public static OnUnlockedCollectibleItemPressedEvent OnUnlockedCollectibleItemPressed;


        [SerializeField] CollectibleItemPanel           _collectibleItemPanel;
        [SerializeField] Transform                      _exclusiveRoot;
        [SerializeField] List<ExclusiveItem>            _exclusiveItems;


        public void Init()
        {
            int index = 0;
            // Pairing is by enumeration position, so _exclusiveItems needs at least as many
            // entries as Exclusives. ExclusiveName is set before the item's Init so the item can
            // resolve its data.
            foreach(KeyValuePair<CollectibleData.ExclusivseType, CollectibleData.ExclusiveData> kvp in CollectibleData.Exclusives)
            {
                var exclusive = kvp.Value;
                _exclusiveItems[index].gameObject.name = Service<StringService>.I.Get(exclusive.iconName.ToString());
                _exclusiveItems[index].ExclusiveName = exclusive.iconName.ToString();

                if(kvp.Value.isUnlocked)
                {
                    // Listeners are replaced only for unlocked entries. The lambda captures the
                    // loop-local exclusive, so each button keeps its own entry.
                    var button = _exclusiveItems[index].gameObject.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => { OnExclusiveClicked(exclusive); });
                }

                var unlockedImage      = _exclusiveItems[index].transform.Find("image-unlocked").GetComponent<Image>();
                var unlockedImageSprite = Service<AssetLoader_Images>.I.GetRewardSpriteByName( exclusive.iconName.ToString().ToLower() );
                unlockedImage.overrideSprite = unlockedImageSprite;
                // The child named "icon" is shown only for video exclusives.
                unlockedImage.transform.FindChild("icon").gameObject.SetActive(exclusive.isVideo);

                _exclusiveItems[index].Init();
                index++;
            }
        }

        void OnExclusiveClicked(CollectibleData.ExclusiveData item)
        {
            if(item.isUnlocked)
            {
                _collectibleItemPanel.GoToItem(item.iconName.ToString());
            }
            if(OnUnlockedCollectibleItemPressed != null)
            {
                OnUnlockedCollectibleItemPressed();
            }
        }


    }

}
