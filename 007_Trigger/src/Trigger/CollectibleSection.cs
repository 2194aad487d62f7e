/*
 * Fills one grid of collectible pins for a single category set by type, loads each pin's sprite,
 * and routes pin taps. AddCollectible builds a pin with a hidden image and a disabled button, and
 * records its Loader. InitLoad then runs OnLoad, which starts one sprite load per frame. Each
 * OnResourceCompleted fills the pin at _loaderIndex, shows it and enables its button.
 * OnPinItemClicked uses _isPinClicked to ignore repeated taps once an unlocked pin has opened.
 * Disabling the object or calling RemoveAllCollectibles destroys the pins.
 */
using System.Collections.Generic;
using Trigger;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    // <summary>
    // This is a simple wrapper script that lists out the collectibles
    // and contains some checks for NEW labels
    // </summary>
    public class CollectibleSection : MonoBehaviour
    {
        public delegate void OnLockedCollectibleItemPressedEvent();
        public delegate void OnUnlockedCollectibleItemPressedEvent();
        /// <summary>
        /// Static, so it is shared by every section; it fires after an unlocked pin has opened the
        /// item panel.
        /// </summary>
        public static OnUnlockedCollectibleItemPressedEvent OnUnlockedCollectibleItemPressed;
        /// <summary>
        /// Static like the unlocked event; it fires only when a locked pin's character can be found
        /// on the current day.
        /// </summary>
        public static OnLockedCollectibleItemPressedEvent OnLockedCollectibleItemPressed;

        /// <summary>
        /// Sets which pin art path is requested, whether the NEW badge is set up, and whether the
        /// empty message and tap hint are toggled.
        /// </summary>
        public enum CollectibleType
        {
            AVAILABLE,
            UNLOCKED,
            LOCKED
        }

        [SerializeField]
        CollectibleType type;
        public CollectibleType CType { get { return type; } }

        [SerializeField]
        GridLayoutGroup gridLayout;

        [SerializeField]
        CollectibleItemPanel collectibleItemPanel;

        [SerializeField]
        LockedItemPanel lockedItemPanel;

        /// <summary>
        /// Shown only in an AVAILABLE section that has no pins; the tap hint is its opposite.
        /// </summary>
        [SerializeField]
        GameObject showMessageGo;

        [SerializeField]
        GameObject _textTapForInfoGo;

        /// <summary>
        /// Index of the pin whose sprite load completes next. Each load pairs with the pin at this
        /// index, so sprites land on the right pins only when loads finish in the order OnLoad
        /// started them.
        /// </summary>
        int _loaderIndex = 0;
        /// <summary>
        /// Set when an unlocked pin opens the item panel. While it is set, OnPinItemClicked ignores
        /// every tap until InitLoad or OnRetunedToPanel clears it.
        /// </summary>
        bool _isPinClicked;
        /// <summary>
        /// One Loader per pin, in the order pins were added. Each Loader's parent is the pin root,
        /// and Unload and OnResourceCompleted reach the pin through it.
        /// </summary>
        List<Loader> _loaderPins = new List<Loader>();

        void OnDisable()
        {
            // Stops OnLoad before Unload empties the list, so no further load requests are started
            // for pins that are about to be destroyed.
            StopAllCoroutines();
            Unload();
        }

        void OnRetunedToPanel()
        {
            _isPinClicked = false;
        }

        public void InitLoad()
        {
            // An empty section has nothing to load and keeps its current state.
            if (_loaderPins.Count == 0)
                return;

            // Sprite results are matched from the first pin again, because OnLoad restarts at
            // index 0.
            _loaderIndex = 0;
            _isPinClicked = false;

            StartCoroutine(OnLoad());
        }

        System.Collections.IEnumerator OnLoad()
        {
            for (int i = 0; i < _loaderPins.Count; i++)
            {
                Loader loader = _loaderPins[i];
                loader.LoadObj<Sprite>(OnResourceCompleted);
                // Yielding after each request starts one load per frame rather than all of them in
                // one frame.
                yield return null;
            }
        }

        void OnResourceCompleted(Object obj)
        {
            Sprite sp = obj as Sprite;
            // The loader's parent is the pin root, and child 0 is the pin image that
            // AddingCollectible made transparent.
            Image image = _loaderPins[_loaderIndex].transform.parent.GetChild(0).GetComponent<Image>();
            image.overrideSprite = sp;

            Color col = image.color;
            // Restores full opacity, so a pin stays invisible until its sprite arrives.
            col.a = 1;
            image.color = col;

            // Re-enables the pin's Button, which AddingCollectible disabled, so a pin can only be
            // tapped after its sprite is shown.
            image.transform.parent.GetComponent<Button>().enabled = true;
            _loaderIndex++;
        }

        void Unload()
        {
            for (int i = 0; i < _loaderPins.Count; i++)
            {
                // Destroys the whole pin root, not just the Loader, which removes the pin from the
                // grid.
                Destroy(_loaderPins[i].transform.parent.gameObject);
            }
            _loaderPins.Clear();
        }


        /// <summary>
        /// Generaters a pin with a background based on the type's state
        /// </summary>
        /// <param name="item"></param>
        public void AddCollectible(CollectibleData.CollectibleItem item)
        {
            // Loads the pin prefab from the bundle synchronously on every call, then builds one
            // pin from it.
            GameObject pinPrefab = Service<LoaderService>.I.LoadFromBundle<GameObject>("medals-2d/pin.prefab", "solvibex_assets");
            AddingCollectible(item, pinPrefab);
        }

        void AddingCollectible(CollectibleData.CollectibleItem item, GameObject pinPrefab)
        {
            GameObject pinGo = Instantiate(pinPrefab);
            pinGo.name = item.characterName;

            // Passing false keeps local values, so the grid layout positions the pin.
            pinGo.transform.SetParent(gridLayout.transform, false);

            Image image = pinGo.transform.GetChild(0).GetComponent<Image>();
            Color col = image.color;
            // Alpha 0 hides the image until OnResourceCompleted sets its sprite and restores the
            // alpha.
            col.a = 0;
            image.color = col;

            Loader loader = pinGo.GetComponentInChildren<Loader>();
            loader.gameObject.SetActive(true);
            loader.enabled = true;
            // The path depends on this section's type, so the same character can get different art
            // in different sections.
            loader.ResourcePath = Service<AssetLoader_Images>.I.GetPinsByName(type, item.characterName);

            if (type == CollectibleType.UNLOCKED)
            {
                // Set new state
                pinGo.transform.GetChild(3).gameObject.SetActive(!CollectibleData.IsPinSeen(item.characterName, item.factionName));
                // Child 3 of the pin is the NEW badge. It is shown only while the pin has not been
                // marked as seen.
                pinGo.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = Service<StringService>.I.Get("NEW_LABEL");
                UnlockedPin pin = pinGo.GetComponent<UnlockedPin>();
                pin.Item = item;
                pin.EnableLoader(true);
            }

            if (type == CollectibleType.AVAILABLE)
            {
                // At least one pin exists now, so the empty message is hidden and the tap hint is
                // shown.
                showMessageGo.SetActive(false);
                _textTapForInfoGo.SetActive(true);
            }

            Button button = pinGo.GetComponent<Button>();
            // The lambda captures this item and this pin, so each button reports its own data.
            button.onClick.AddListener(() => OnPinItemClicked(item, pinGo));
            // Disabled until the sprite has loaded.
            button.enabled = false;

            pinGo.transform.SetParent(gridLayout.transform, false);
            _loaderPins.Add(loader);
        }

        /// <summary>
        /// Remove all collectibles for this section
        /// </summary>
        public void RemoveAllCollectibles()
        {
            // Destroy only takes effect at the end of the frame. Detaching each child first makes
            // childCount drop now; otherwise this loop would never end.
            while (gridLayout.transform.childCount > 0)
            {
                Transform child = gridLayout.transform.GetChild(0);
                child.SetParent(null);
                Destroy(child.gameObject);
            }

            while (_loaderPins.Count > 0)
            {
                // The pin objects were already destroyed above; this destroys the Loader
                // components and empties the list.
                Destroy(_loaderPins[0]);
                _loaderPins.RemoveAt(0);
            }

            _loaderPins.Clear();

            if (type == CollectibleType.AVAILABLE)
            {
                // Every child was just detached, so childCount is 0 here. An AVAILABLE section
                // therefore always shows the message and hides the hint at this point, until
                // AddingCollectible reverses that.
                showMessageGo.SetActive(gridLayout.transform.childCount == 0);
                _textTapForInfoGo.SetActive(gridLayout.transform.childCount > 0);
            }
        }

        void OnPinItemClicked(CollectibleData.CollectibleItem item, GameObject pin)
        {
            if (_isPinClicked)
                return;

            if (item.isUnlocked)
            {
                _isPinClicked = true;
                // Either navigate to the variant selection or Details page in unlocked panel
                collectibleItemPanel.GoToItem(item.characterName);

                // Set new state
                if (type == CollectibleType.UNLOCKED)
                {
                    // Updates the badge from the seen state after GoToItem; this uses child 3,
                    // the same badge AddingCollectible sets.
                    pin.transform.GetChild(3).gameObject.SetActive(!CollectibleData.IsPinSeen(item.characterName, item.factionName));
                }

                // The static delegate is null when nobody has subscribed.
                if(OnUnlockedCollectibleItemPressed != null)
                {
                    OnUnlockedCollectibleItemPressed();
                }
            }
            else
            {
                // A locked item counts as available when any of today's targets reports its
                // character as available, the same test CollectiblesPanel uses to fill the
                // AVAILABLE section.
                bool isItemAvailable = false;
                int curDayIdx = TriggerData.GetCurrentDayIdx();

                // Item is locked
                if (item.targets.ContainsKey(curDayIdx))
                {
                    for (int i = 0; i < item.targets[curDayIdx].Count; i++)
                    {
                        if(CollectibleData.IsCharacterAvailable(curDayIdx, item.targets[curDayIdx][i], item.characterName))
                        {
                            isItemAvailable = true;
                            break;
                        }
                    }
                }

                if (isItemAvailable)
                {
                    // Passes the full target list for today, not only the target that matched.
                    lockedItemPanel.UpdateData(item.characterName, item.factionName, item.targets[TriggerData.GetCurrentDayIdx()]);
                    if(OnLockedCollectibleItemPressed != null)
                        OnLockedCollectibleItemPressed.Invoke();
                }
                else
                {
                    // For example, a value of 3 replaces %d to give the "3 days" text, while a
                    // value of 1 or less uses the tomorrow text.
                    int availableDay = CollectibleData.GetNextAvailableDay(item);
                    string availableText = availableDay > 1 ? Service<StringService>.I.Get("PIN_AVAILABLE_DAYS").Replace("%d", availableDay.ToString() ) : Service<StringService>.I.Get("PIN_AVAILABLE_DAY_TOMORROW");

                    // Passing true also finds the message object while it is inactive, and it is
                    // then switched on.
                    PinCollectibleMsg msg = pin.GetComponentInChildren<PinCollectibleMsg>(true);
                    msg.SetText(availableText);
                    msg.gameObject.SetActive(true);
                }
            }

            (Service<AudioService>.I as SolviBexAudioService).PlayButtonClick();

        }


    }
}
