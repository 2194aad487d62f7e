/*
 * Runs the panel shown while a scanned target is tracked: a carousel of characters loaded one at a
 * time, a header with a timed message queue, the new-pin icon and the video button states.
 * AddCharacter collects names. UpdateCharacters asks DataSetService for the chosen character; when
 * it arrives, the previous one is replaced and its tracking logic runs. Reset tears all of this
 * down, both when the panel's alpha fades out and shortly after the app regains focus. Two static
 * delegates tell other code when to hide the new-pin header and when a character has finished
 * loading.
 */
using System.Collections;
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    public class TargetTrackedPanel : MonoBehaviour
    {
        public delegate void OnHideNewPinHeaderEvent();
        public static OnHideNewPinHeaderEvent OnHideNewPinHeader;
        public delegate void OnCharacterIsLoadedEvent();
        public static OnCharacterIsLoadedEvent OnCharacterIsLoaded;

        private struct QueueText
        {
            public string text;
            public QueueText(string data)
            {
                text = data;
            }
        }

        [SerializeField]
        Text headerText;
        [SerializeField]
        CollectibleItemPanel collectibleItemPanel;
        [SerializeField]
        CanvasGroup normalBtn;
        [SerializeField]
        CanvasGroup animVidBtn;
        [SerializeField]
        Image fillerVidImage;
        [SerializeField]
        GameObject leftArrow;
        [SerializeField]
        GameObject rightArrow;
        [SerializeField]
        Image _newPinIcon;
        [SerializeField]
        ResourceUnloader _resourceUnloader;
        [SerializeField]
        PanelAlpha _panelAlpha;
        [SerializeField]
        GameObject _lookDownBgGo;
        [SerializeField]
        Text _characterTagName;
        [SerializeField]
        GameObject _loaderGo;

        /// <summary>
        /// ScanCharacter reads this to choose between two header strings.
        /// </summary>
        public int GetUnlockableItemCount
        {
            get { return collectibleItemPanel.CollectibleCount; }
        }

        public string CurrentCharacter
        {
            get
            {
                return _currentItemName;
            }
        }

        List<string> _characterNames = new List<string>();
        List<QueueText> _queues = new List<QueueText>();

        ScanCharacter _scanCharacter;
        string _currentItemName = string.Empty;
        string _currentFactionName = string.Empty;
        Coroutine _checkQueueCoroutine;
        int _currentCharIdx;
        /// <summary>
        /// Cleared when the app loses focus, so a character load that finishes in the background is
        /// discarded. It is set again two frames after focus returns.
        /// </summary>
        bool _appRegainedFocus = true;
        /// <summary>
        /// Stops UpdateCharacters from starting a second load before the first callback has run.
        /// </summary>
        bool _loadingCharacter;
        string _posterName = string.Empty;

        void OnEnable()
        {
            // Subscribe and unsubscribe are paired, so a disabled panel no longer resets on
            // fade-out.
            _panelAlpha.OnAlphaOut += OnAlphaDown;
        }

        void OnDisable()
        {
            _panelAlpha.OnAlphaOut -= OnAlphaDown;
        }

        void OnAlphaDown()
        {
            if (OnHideNewPinHeader != null)
            {
                OnHideNewPinHeader();
            }
            Reset();
        }

        // This is called through ScanCharacter. DO NOT REMOVE!
        public void AddUnlockedPins(string name, string factionName)
        {
            // Bonus pins get no icon. Only faction pins update the current item and the icon.
            if (factionName == "HIDDEN_BONUS_PINS")
                return;

            _currentItemName = name;
            _currentFactionName = factionName;

            // Setting Sprite
            string characterAssetPath = "medals-2d/unlocked/" + _currentItemName.Replace(" ", string.Empty).Replace("-", string.Empty).ToLower();
            Sprite characterIcon = Service<LoaderService>.I.LoadFromBundle<Sprite>(characterAssetPath + ".png", "solvibex_assets");
            _newPinIcon.overrideSprite = characterIcon;
            _resourceUnloader.AddAsset(characterIcon);
        }

        public void SetHeaderText(string text)
        {
            headerText.text = text;
        }

        public void AddQueueToHeaderText(params string[] values)
        {
            foreach (string item in values)
            {
                _queues.Add(new QueueText(item));
            }

            // Restarting keeps the pending texts but restarts the timing. A text that was already
            // taken off the queue is not shown again.
            if( _checkQueueCoroutine != null)
            {
                StopCoroutine(_checkQueueCoroutine);
            }
            _checkQueueCoroutine = StartCoroutine(CheckQueue());
        }

        private IEnumerator CheckQueue()
        {
            // Waits one frame, then shows each queued text for 2 seconds in arrival order, then
            // holds for 3 seconds before clearing the handle. A header set just before queuing is
            // replaced after that one frame.
            yield return null;

            while( _queues.Count > 0)
            {
                QueueText q = _queues[0];
                _queues.RemoveAt(0);
                headerText.text = q.text;
                yield return new WaitForSeconds(2.0f);
            }

            yield return new WaitForSeconds(3.0f);

            _checkQueueCoroutine = null;
        }

        public void EnableAnimVideoButton(bool newValue)
        {
            // Swaps the two buttons by alpha only.
            animVidBtn.alpha = (newValue) ? 1 : 0;
            normalBtn.alpha = (newValue) ? 0 : 1;
        }

        public void UpdateFillerVideoImage(float newValue)
        {
            fillerVidImage.fillAmount = newValue;
        }

        public void AddCharacter(string characterName, string posterName)
        {
            _currentItemName = string.Empty;
            _characterNames.Add(characterName);
            // All added characters share the most recent poster name, which UpdateCharacters
            // passes on. The current item name stays empty until a character loads.
            _posterName = posterName;

            leftArrow.SetActive(_characterNames.Count > 1);
            rightArrow.SetActive(_characterNames.Count > 1);
        }

        public void ButtonEvent_LeftArrow()
        {
            // Left and right wrap around, e.g. with three names, left from index 0 goes to 2.
            _currentCharIdx--;
            if (_currentCharIdx < 0)
            {
                _currentCharIdx = _characterNames.Count - 1;
            }

            UpdateCharacters(_currentCharIdx);
        }

        public void ButtonEvent_RightArrow()
        {
            _currentCharIdx++;
            if (_currentCharIdx > _characterNames.Count - 1)
            {
                _currentCharIdx = 0;
            }

            UpdateCharacters(_currentCharIdx);
        }

        public void UpdateCharacters(int index)
        {
            // Calls are ignored while a load is pending or when no names were added. With a single
            // name, the index is forced to 0.
            if (_loadingCharacter || _characterNames.Count == 0)
                return;
            _loadingCharacter = true;

            if (_characterNames.Count > 1)
            {
                _currentCharIdx = index;
            }
            else
            {
                _currentCharIdx = 0;
            }

            _loaderGo.SetActive(true);
            Service<DataSetService>.I.GetScanCharacterByName(_characterNames[_currentCharIdx],
                (ScanCharacter scanCharacter) =>
                {
                    _loaderGo.SetActive(false);
                    // The previous character is destroyed before the focus check, so even a
                    // discarded load removes what was shown.
                    if (_scanCharacter != null)
                    {
                        Object.Destroy(_scanCharacter.gameObject);
                        Service<LoaderService>.I.Cleanup();
                        _scanCharacter = null;
                    }

                    if (_appRegainedFocus == false || _characterNames.Count == 0)
                        return;

                    _scanCharacter = scanCharacter;
                    _scanCharacter.OnCharacterTracking(_posterName);
                    _currentItemName = _scanCharacter.gameObject.name;

                    if (_characterTagName != null)
                    {
                        // _currentItemName is the loaded GameObject's name. The tag looks up that
                        // name uppercased plus "_CHARACTER", and the background check below turns
                        // underscores into spaces to match the faction data.
                        _characterTagName.text = Service<StringService>.I.Get(_currentItemName.ToUpper() + "_CHARACTER");
                    }

                    string charStrName = _currentItemName.Replace("_", " ").ToUpper();
                    // The look-down background shows only for characters in one faction, with one
                    // named character left out.
                    _lookDownBgGo.SetActive(charStrName != "C-3PO" && CollectibleData.GetFactionByCharacterName(charStrName) == "DROIDS");

                    // Cleared only when a load completes. After an early return above, Reset
                    // clears it, and the focus-regain path always calls Reset.
                    _loadingCharacter = false;

                    if (OnCharacterIsLoaded != null)
                    {
                        OnCharacterIsLoaded();
                    }
                });
        }

        public void Reset()
        {
            if (_scanCharacter != null)
            {
                // Raises the lost-tracking overlay event before the character is destroyed and the
                // loader's assets are cleaned up.
                _scanCharacter.OnCharacterLostTracking();
                Object.Destroy(_scanCharacter.gameObject);
                Service<LoaderService>.I.Cleanup();
                _scanCharacter = null;
            }

            TriggerData.DeleteLingeringCharacters(false, false);

            _characterNames.Clear();
            _currentCharIdx = 0;
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            _characterTagName.text = string.Empty;

            if (_lookDownBgGo != null)
            {
                _lookDownBgGo.SetActive(false);
            }

            _loaderGo.SetActive(false);
            _loadingCharacter = false;
        }

		// This is called through button event. DO NOT REMOVE!
		public void ButtonEvent_NewItemClicked ()
		{
            if (OnHideNewPinHeader != null)
            {
                OnHideNewPinHeader();
            }
            collectibleItemPanel.GoToItem (_currentItemName);
		}

        void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus only clears the flag; the reset waits until focus comes back.
            if (hasFocus == false)
            {
                _appRegainedFocus = false;
            }
            else
            {
                StartCoroutine(OnDelayRegainFocus());
            }
        }

        IEnumerator OnDelayRegainFocus()
        {
            // Waits two frames and resets before allowing loads again, so a load callback that
            // lands in between is still discarded.
            yield return null;
            yield return null;

            Reset();

            _appRegainedFocus = true;
        }
    }
}
