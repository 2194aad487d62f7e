/*
 * Handles a scanned character while it is tracked: on each tracking call it unlocks the
 * character's pin if it is still locked, grants milestone rewards, counts first-time poster scans,
 * updates the tracked panel's header and reveals the model. The character name and faction are
 * looked up through CollectibleData from the GameObject name on every read. The panel and grid
 * layout come in through write-only properties and must be set before a tracking call unlocks
 * anything. A static delegate lets listeners show or hide the unlocked overlay.
 */
using System.Collections.Generic;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Trigger
{
    public class ScanCharacter : MonoBehaviour
    {
        public delegate void OnDisplayUnlockedOverlayEvent(bool newValue);

        /// <summary>
        /// Listeners get true when a new pin unlock is shown and false when tracking is lost.
        /// </summary>
        public static OnDisplayUnlockedOverlayEvent OnDisplayUnlockedOverlay;

        [SerializeField]
        CharacterEffectProfile _effectProfile;

        Trigger.SolviBex.SolviBexWorldCamera _worldCamera;
        TargetTrackedPanel _targetTrackedPanel;
        CollectibleSection _availableSection;
        CollectibleSection _unlockedSection;
        MulitpleGridLayout _multiGridLayout;

        /// <summary>
        /// Looked up again from unlockCollectible on every read, so it follows the current
        /// GameObject name.
        /// </summary>
        private string factionName
        {
            get
            {
                return CollectibleData.GetFactionByCharacterName(unlockCollectible);
            }
        }

        /// <summary>
        /// Character name found from the prefab instance's GameObject name; all collectible lookups
        /// in this class use it as their key.
        /// </summary>
        public string unlockCollectible
        {
            get { return CollectibleData.GetCharacterNameFromPrefab(gameObject.name); }
        }

        /// <summary>
        /// Write-only setters through which the spawning code passes in shared UI objects; this
        /// class does not create them.
        /// </summary>
        public TargetTrackedPanel TargetTrackedPanel
        {
            set
            {
                _targetTrackedPanel = value;
            }
        }

        public CollectibleSection AvailableSection
        {
            set
            {
                _availableSection = value;
            }
        }

        public CollectibleSection UnlockedSection
        {
            set
            {
                _unlockedSection = value;
            }
        }

        public MulitpleGridLayout MultiGridLayout
        {
            set
            {
                _multiGridLayout = value;
            }
        }
        
        void OnEnable()
        {
            // The world camera is found once and cached. This character's effect profile is pushed
            // on every enable, so the most recently enabled character's profile wins.
            if (_worldCamera == null)
            {
                _worldCamera = Object.FindObjectOfType<Trigger.SolviBex.SolviBexWorldCamera>();
            }
            _worldCamera.CharacterProfile = _effectProfile;
        }

        /// <summary>
        /// posterName names the scanned poster. It is used only for the once-per-poster scan
        /// counter below.
        /// </summary>
        public void OnCharacterTracking(string posterName)
        {
            // Pin list of this character's faction. The loop stops at the first item whose name
            // matches, whether or not that item was already unlocked.
            List<CollectibleData.CollectibleItem> items = CollectibleData.Pins[factionName];

            bool isNewItem = false;
            string itemName = string.Empty;
            for (int i = 0; i < items.Count; i++)
            {
                CollectibleData.CollectibleItem item = items[i];
                if (item.characterName == unlockCollectible)
                {
                    if (item.isUnlocked == false)
                    {
                        // Event values use underscores in place of spaces, e.g. the bonus pin
                        // "FIRST SCAN" is reported as "FIRST_SCAN_Pin".
                        SceneLauncher.CyteraEvent("Character_Unlock",
                            item.characterName.Replace(" ", "_"));
                        SceneLauncher.CyteraEvent("Pin_Unlock",
                            item.characterName.Replace(" ", "_") + "_Pin");
                        (Service<AudioService>.I as SolviBexAudioService).PlayPinUnlocked();
                        OnDisplayUnlockedOverlay.Invoke(true);
                        CollectibleData.SaveCollectible(item.characterName, factionName);
                        isNewItem = true;
                        item.isUnlocked = true;
                        _targetTrackedPanel.AddUnlockedPins(item.characterName, factionName);
                        TriggerData.IncrementPinUnlock();

                        // Bonus Rewards Here.
                        int pinUnlockCount = TriggerData.PinUnlockCount;

                        // Milestones at the 1st, 5th, 10th and 15th unlock each unlock one hidden
                        // bonus pin, at indexes 0 to 3 of that list. The 5th, 10th and 15th also
                        // unlock two exclusive items each, save their keys and send one reward
                        // event per item with its localized name. Any other count grants nothing
                        // extra.
                        switch (pinUnlockCount)
                        {
                            case 1:
                                CollectibleData.SaveCollectible("FIRST SCAN", "HIDDEN_BONUS_PINS");
                                CollectibleData.Pins["HIDDEN_BONUS_PINS"][0].isUnlocked = true;
                                SceneLauncher.CyteraEvent("Pin_Unlock",
                                    "FIRST SCAN".Replace(" ", "_") + "_Pin");
                                break;
                            case 5:
                                CollectibleData.SaveCollectible("FIFTH SCAN", "HIDDEN_BONUS_PINS");
                                CollectibleData.Pins["HIDDEN_BONUS_PINS"][1].isUnlocked = true;
                                SceneLauncher.CyteraEvent("Pin_Unlock",
                                    "FIFTH SCAN".Replace(" ", "_") + "_Pin");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4].isUnlocked = true;
                                // The save key is the enum name plus "_unlocked", e.g.
                                // EXCLUSIVE_ITEM_4_unlocked.
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4.ToString() + "_unlocked");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_1].isUnlocked = true;
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_1.ToString() + "_unlocked");

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_4.ToString()).Replace(" ", "_"));

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_1.ToString()).Replace(" ", "_"));
                                break;
                            case 10:
                                CollectibleData.SaveCollectible("TENTH SCAN", "HIDDEN_BONUS_PINS");
                                CollectibleData.Pins["HIDDEN_BONUS_PINS"][2].isUnlocked = true;
                                SceneLauncher.CyteraEvent("Pin_Unlock",
                                    "TENTH SCAN".Replace(" ", "_") + "_Pin");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_5].isUnlocked = true;
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_5.ToString() + "_unlocked");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_2].isUnlocked = true;
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_2.ToString() + "_unlocked");

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_5.ToString()).Replace(" ", "_"));

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_2.ToString()).Replace(" ", "_"));
                                break;
                            case 15:
                                CollectibleData.SaveCollectible("FIFTEENTH SCAN", "HIDDEN_BONUS_PINS");
                                CollectibleData.Pins["HIDDEN_BONUS_PINS"][3].isUnlocked = true;
                                SceneLauncher.CyteraEvent("Pin_Unlock",
                                    "FIFTEENTH SCAN".Replace(" ", "_") + "_Pin");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_6].isUnlocked = true;
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_6.ToString() + "_unlocked");

                                CollectibleData.Exclusives[CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_3].isUnlocked = true;
                                CollectibleData.Save(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_3.ToString() + "_unlocked");

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_6.ToString()).Replace(" ", "_"));

                                SceneLauncher.CyteraEvent("Reward_Earned",
                                    Service<StringService>.I.Get(CollectibleData.ExclusivseType.EXCLUSIVE_ITEM_3.ToString()).Replace(" ", "_"));
                                break;
                        }

                        itemName = item.characterName;

                    }

                    break;
                }
            }

            // A PlayerPrefs flag per poster means the poster scan counter grows only the first
            // time a given poster is scanned, including across app sessions.
            if (PlayerPrefs.GetInt(posterName + "_Scanned", 0) == 0)
            {
                PlayerPrefs.SetInt(posterName + "_Scanned", 1);
                TriggerData.IncrementPosterScan();
            }

            // The last hidden pin, at index 4, needs every poster scanned and at least
            // MaxCollectibles pins unlocked. The IsPinUnlocked check stops it from being granted
            // twice, and the grid is refreshed at once to show it.
            if (TriggerData.PosterScanCount >= TriggerData.MaxPosterCount)
            {
                if (TriggerData.PinUnlockCount >= CollectibleData.MaxCollectibles)
                {
                    if (CollectibleData.IsPinUnlocked("ALL GRAPHICS SCAN", "HIDDEN_BONUS_PINS") == false)
                    {
                        CollectibleData.SaveCollectible("ALL GRAPHICS SCAN", "HIDDEN_BONUS_PINS");
                        CollectibleData.Pins["HIDDEN_BONUS_PINS"][4].isUnlocked = true;
                        SceneLauncher.CyteraEvent("Pin_Unlock",
                            "ALL GRAPHICS SCAN".Replace(" ", "_") + "_Pin");
                        _multiGridLayout.UpdateGroups();
                    }
                }
            }

            if (isNewItem)
            {
                _multiGridLayout.UpdateGroups();
                // The header wording depends on the panel's collectible count: exactly one picks
                // the first header string, and any other count picks the second.
                if (_targetTrackedPanel.GetUnlockableItemCount == 1)
                    _targetTrackedPanel.SetHeaderText(Service<StringService>.I.Get("UNLOCKED_NEWPIN_HEADER1"));
                else
                    _targetTrackedPanel.SetHeaderText(Service<StringService>.I.Get("UNLOCKED_NEWPIN_HEADER2"));

                if (CollectibleData.IsFactionCollectionCompleted(factionName))
                {
                    // Queues a faction-complete message. "%d" in the template becomes the
                    // localized faction name, whose key is "FACTION_" plus the faction with spaces
                    // turned into underscores, e.g. "A B" gives "FACTION_A_B".
                    _targetTrackedPanel.AddQueueToHeaderText(
                        Service<StringService>.I.Get("UNLOCKED_NEWPIN_HEADER3").Replace("%d", Service<StringService>.I.Get("FACTION_" + factionName.Replace(' ', '_')))
                    );
                }
            }

            // Passing true also collects components on inactive children. Every renderer and
            // collider under the character is switched on for the reveal, whether or not anything
            // was unlocked.
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            Collider[] colliders = GetComponentsInChildren<Collider>(true);

            foreach (Renderer item in renderers)
            {
                item.enabled = true;
            }

            foreach (Collider item in colliders)
            {
                item.enabled = true;
            }

            (Service<AudioService>.I as SolviBexAudioService).PlayARReveal();
        }

        public void OnCharacterLostTracking()
        {
            // Only raises the overlay event with false. TargetTrackedPanel.Reset calls this just
            // before destroying the object.
            OnDisplayUnlockedOverlay.Invoke(false);
        }

        /// <summary>
        /// Puts the character at the world origin: regionPos stays zero, and its x and y map to
        /// world X and Z at height 0.
        /// </summary>
        private void SetCharacterPosition(string dataSetTargetName)
        {
            string posterName = CollectibleData.GetTargetPosterNameByDataSetTargetName(dataSetTargetName);
            Vector2 regionPos = Vector2.zero;
            transform.position = new Vector3(regionPos.x, 0.0f, regionPos.y);
        }
    }
}
