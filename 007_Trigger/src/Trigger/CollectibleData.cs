/*
 * Holds the static catalogue of scannable collectible pins, a per-day table of which character
 * each poster target yields, and the exclusive rewards, and keeps their unlock and seen flags in
 * PlayerPrefs. The static constructor builds all three tables before first use with every
 * isUnlocked false. The Awake of a scene instance then overwrites those flags from PlayerPrefs, so
 * the in-memory flags match saved progress only after a component has awoken. SaveCollectible
 * writes both the in-memory flag and the key that Awake later reads, while the IsPin and seen
 * helpers read PlayerPrefs directly. Availability checks pick an entry from the day table, and for
 * the post-event index they rotate through entries 1 to 3 by calendar date; GetNextAvailableDay
 * turns an item's target days into a count of days to wait.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace Trigger
{
    /// <summary>
    /// All shared data lives in static members; the only instance members are Awake and
    /// LoadCollectibleSaveData, so a component instance is needed only to load saved flags into
    /// those statics.
    /// </summary>
    public class CollectibleData : MonoBehaviour
    {
        #region CONST
        // CHARACTER IDs
        // Droids
        public const string DroidCharacter_Blue_BB = "BLUE BB";
        /// <summary>
        /// These strings go into PlayerPrefs keys such as "BB-H8_DROIDS_isUnlocked", so renaming
        /// one means its old key is no longer read and that character shows as locked again.
        /// </summary>
        public const string DroidCharacter_BB_H8 = "BB-H8";
        public const string DroidCharacter_BB_8 = "BB-8";
        public const string DroidCharacter_C_3PO = "C-3PO";
        public const string DroidCharacter_R2_D2 = "R2-D2";

        // Resistance
        public const string ResistanceCharacter_Rey = "REY";
        public const string ResistanceCharacter_Admiral_Ackbar = "ADMIRAL ACKBAR";
        public const string ResistanceCharacter_Chewbacca = "CHEWBACCA";
        public const string ResistanceCharacter_Maz = "MAZ";
        public const string ResistanceCharacter_Porgs = "PORGS";

        // FirstOrder
        public const string FirstOrderCharacter_Kylo = "KYLO";
        public const string FirstOrderCharacter_Captain_Phasma = "CAPTAIN PHASMA";
        public const string FirstOrderCharacter_Storm_Trooper = "STORM TROOPER";
        public const string FirstOrderCharacter_Executioner = "EXECUTIONER";
        public const string FirstOrderCharacter_Red_Guard = "RED GUARD";

        /// <summary>
        /// Medal names are used as the characterName of items under Faction_HiddenBonusMedal and
        /// are also switch cases in GetFactionByCharacterName.
        /// </summary>
        public const string FirstScanMedal = "FIRST SCAN";
        public const string FifthScanMedal = "FIFTH SCAN";
        public const string TenthScanMedal = "TENTH SCAN";
        public const string FifteenthScanMedal = "FIFTEENTH SCAN";
        public const string AllGraphicsMedal = "ALL GRAPHICS SCAN";

        // FACITONS
        public const string Faction_Droids = "DROIDS";
        /// <summary>
        /// Faction strings are the keys of Pins and the middle part of every pin key in
        /// PlayerPrefs, between the character name and the suffix.
        /// </summary>
        public const string Faction_Resistance = "RESISTANCE";
        public const string Faction_FirstOrder = "FIRST ORDER";
        public const string Faction_HiddenBonusMedal = "HIDDEN_BONUS_PINS";

        // TARGETS
        public const string Target_Rey = "REY_TARGET";
        /// <summary>
        /// Target names key the CharacterMatrixTarget entries of the day table and the switch cases
        /// of GetUnlockablesByPosterName and GetTargetHeight;
        /// GetTargetPosterNameByDataSetTargetName maps raw target strings onto them.
        /// </summary>
        public const string Target_Kylo = "KYLO_TARGET";
        public const string Target_PoeBB = "POE&BB_TARGET";
        public const string Target_Executioner = "EXECUTIONER_TARGET";
        public const string Target_RedGuard = "REDGUARD_TARGET";
        public const string Target_ReyV2 = "REYV2_TARGET";
        public const string Target_Finn = "FINN_TARGET";
        public const string Target_Rose = "ROSE_TARGET";
        #endregion

        /// <summary>
        /// Not read in this file; the static constructor creates 5 items in each of the three
        /// character factions, 15 in all, plus 5 more under the medal faction.
        /// </summary>
        public static int MaxCollectibles = 15;

        /// <summary>
        /// One pin, shared by reference from Pins, so every helper that returns or changes one acts
        /// on the same object. isUnlocked lives only in memory and is filled by
        /// LoadCollectibleSaveData or set by SaveCollectible.
        /// </summary>
        public class CollectibleItem
        {
            /// <summary>
            /// Maps a day index from TriggerData to the target names on which the item can be found
            /// that day; GetNextAvailableDay reads only the keys. Medal items leave this null.
            /// </summary>
            public Dictionary<int, List<string>> targets;
            public string characterName;
            public string factionName;
            public bool isUnlocked;
        }

        /// <summary>
        /// The non-video entries built below carry gifUrl and emojiSequencesPath, and the video
        /// entries leave both null, so check isVideo before using either.
        /// </summary>
        [System.Serializable]
        public class ExclusiveData
        {
            /// <summary>
            /// Matches the dictionary key it is stored under. Its enum name plus "_unlocked" forms
            /// the PlayerPrefs key read at load, for example "EXCLUSIVE_ITEM_4_unlocked".
            /// </summary>
            public ExclusivseType iconName;
            /// <summary>
            /// The values set below are 5, 10 and 15, and each is used by one video entry and one
            /// non-video entry.
            /// </summary>
            public int numToUnlock;
            public bool isVideo;
            public bool isUnlocked;
            public string localAssetPath;
            public string gifUrl;
            public string emojiSequencesPath;
        }

        /// <summary>
        /// NONE is the fallback from GetExclusivseTypeByName and has no entry in Exclusives, so
        /// GetExclusiveByName returns null for it.
        /// </summary>
        public enum ExclusivseType
        {
            EXCLUSIVE_ITEM_1,
            EXCLUSIVE_ITEM_2,
            EXCLUSIVE_ITEM_3,
            EXCLUSIVE_ITEM_4,
            EXCLUSIVE_ITEM_5,
            EXCLUSIVE_ITEM_6,
            NONE
        }

        public static ExclusivseType GetExclusivseTypeByName(string name)
        {
            // Enum.IsDefined with a string matches member names exactly, case included, so
            // "exclusive_item_1" yields NONE, not EXCLUSIVE_ITEM_1. A null name makes IsDefined
            // throw ArgumentNullException and does not fall back to NONE.
            if (Enum.IsDefined(typeof(ExclusivseType), name))
                return (ExclusivseType)Enum.Parse(typeof(ExclusivseType), name);
            else
                return ExclusivseType.NONE;
        }

        #region MESSY STUFF

        /// <summary>
        /// Faction name to its item list, assigned only in the static constructor. After that only
        /// the items' isUnlocked flags change.
        /// </summary>
        private static Dictionary<string, List<CollectibleItem>> pins;
        /// <summary>
        /// Hands out the live dictionary, not a copy, so any change a caller makes to a list or an
        /// item is seen by every helper here.
        /// </summary>
        public static Dictionary<string, List<CollectibleItem>> Pins
        {
            get { return pins; }
        }

        /// <summary>
        /// One pairing in a day entry: on that day IsCharacterAvailable returns true for exactly
        /// this target and character together.
        /// </summary>
        public struct CharacterMatrixTarget
        {
            public string targetName;
            public string character;
        }
        private struct CharacterPositionTarget
        {
            public string characterName;
            public Vector2 position;
        }
        public struct CharacterMatrixTargetTime
        {
            public DateTime startDate;
            public DateTime endDate;
            public string targetName;
        }

        /// <summary>
        /// One entry of the day table. startDate and endDate come from TriggerData and are not read
        /// in this file; as built below, each numbered day's endDate is the next day's startDate.
        /// </summary>
        public struct CharacterMatrixTime
        {
            public DateTime startDate;
            public DateTime endDate;
            public List<CharacterMatrixTarget> characters;
        }

        /// <summary>
        /// Keys built below are -1 and 1 to 3. The post-event rotation in IsCharacterAvailable and
        /// GetNextAvailableDay only ever indexes 1 to 3.
        /// </summary>
        private static Dictionary<int, CharacterMatrixTime> characterUnlocks;
        public static Dictionary<int, CharacterMatrixTime> CharacterUnlocks
        {
            get { return characterUnlocks; }
        }

        /// <summary>
        /// Exclusive rewards keyed by type. Their isUnlocked flags are loaded from PlayerPrefs in
        /// LoadCollectibleSaveData.
        /// </summary>
        private static Dictionary<ExclusivseType, ExclusiveData> _exclusives;
        public static Dictionary<ExclusivseType, ExclusiveData> Exclusives
        {
            get { return _exclusives; }
        }
    #endregion

    #region HELPER_METHODS

        /// <summary>
        /// Sets a generic flag key to 1 and calls PlayerPrefs.Save at once, which writes pending
        /// prefs to disk instead of waiting for the application to quit.
        /// </summary>
        public static void Save(string key)
        {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the in-memory flags, so it reflects saved progress only after
        /// LoadCollectibleSaveData has run. An unknown faction throws KeyNotFoundException from the
        /// indexer, and a faction with an empty list counts as complete.
        /// </summary>
        public static bool IsFactionCollectionCompleted(string factionName)
        {
            List<CollectibleItem> list = pins[factionName];
            bool complete = true;

            // Stops at the first locked item; e.g. if the second of five droids is locked, the
            // remaining three are not examined.
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].isUnlocked == false)
                {
                    complete = false;
                    break;
                }
            }

            return complete;
        }

        /// <summary>
        /// Finds the item by a linear search on characterName within the given faction. An unknown
        /// character leaves memory and PlayerPrefs untouched, and an unknown faction throws
        /// KeyNotFoundException.
        /// </summary>
        public static void SaveCollectible(string characterName, string factionName)
        {
            // Get Collectible Index in Dictionary
            int collectibleIndex = -1;
            for (int i = 0; i < pins[factionName].Count; ++i)
            {
                if (pins[factionName][i].characterName == characterName)
                {
                    collectibleIndex = i;
                    break;
                }
            }

            if (collectibleIndex != -1)
            {
                pins[factionName][collectibleIndex].isUnlocked = true;

                // This key format must match LoadCollectibleSaveData and IsPinUnlocked; for REY in
                // RESISTANCE it is "REY_RESISTANCE_isUnlocked".
                PlayerPrefs.SetInt(characterName + "_" + factionName + "_isUnlocked", 1);
                PlayerPrefs.Save();
            }

            // There is no need to set isSeen, default value for new collectibles are unseen
        }

        /// <summary>
        /// Clears only the in-memory flags, and the PlayerPrefs keys stay. IsPinUnlocked still
        /// returns true afterwards, and the next LoadCollectibleSaveData restores every saved
        /// unlock.
        /// </summary>
        public static void LockAllCollectibles()
        {
            foreach (KeyValuePair<string, List<CollectibleItem>> item in pins)
            {
                for (int i = 0; i < item.Value.Count; ++i)
                {
                    pins[item.Key][i].isUnlocked = false;
                }
            }
        }

        /// <summary>
        /// Overwrites every flag in both directions from PlayerPrefs, so an in-memory unlock that
        /// was not saved through SaveCollectible is cleared here.
        /// </summary>
        private void LoadCollectibleSaveData()
        {
            foreach (KeyValuePair<string, List<CollectibleItem>> item in pins)
            {
                for (int i = 0; i < item.Value.Count; ++i)
                {
                    // A missing key falls back to 0, so on a first run every pin reads as locked.
                    if (PlayerPrefs.GetInt(pins[item.Key][i].characterName + "_" + item.Key + "_isUnlocked", 0) == 1)
                    {
                        pins[item.Key][i].isUnlocked = true;
                    }
                    else
                    {
                        pins[item.Key][i].isUnlocked = false;
                    }
                }
            }

            foreach (KeyValuePair<ExclusivseType, ExclusiveData> item in _exclusives)
            {
                // Concatenating the enum uses its member name, so EXCLUSIVE_ITEM_2 gives
                // "EXCLUSIVE_ITEM_2_unlocked". This overload returns 0 when the key is missing,
                // which leaves the exclusive locked.
                if (PlayerPrefs.GetInt(item.Value.iconName + "_unlocked") == 1)
                    item.Value.isUnlocked = true;
                else
                    item.Value.isUnlocked = false;
            }

        }

        /// <summary>
        /// Returns the shared instance held in Pins, or null when no item in that faction has the
        /// name. Setting fields on the result changes the shared state; an unknown faction throws.
        /// </summary>
        public static CollectibleItem GetCollectibleItemByName(string itemName, string factionName)
        {
            for (int i = 0; i < pins[factionName].Count; ++i)
            {
                if (pins[factionName][i].characterName == itemName)
                {
                    return pins[factionName][i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads PlayerPrefs rather than the in-memory flag, so it can disagree with isUnlocked
        /// after LockAllCollectibles or before Awake has loaded.
        /// </summary>
        public static bool IsPinUnlocked( string characterName, string factionName )
        {
            return PlayerPrefs.GetInt(characterName + "_" + factionName + "_isUnlocked", 0) == 1;
        }

        /// <summary>
        /// The seen key differs from the unlock key only in its suffix; for BB-8 it is
        /// "BB-8_DROIDS_isSeen".
        /// </summary>
        public static bool IsPinSeen(string characterName, string factionName)
        {
            return PlayerPrefs.GetInt(characterName + "_" + factionName + "_isSeen", 0) == 1;
        }

        public static void SetIsPinSeen(string characterName, string factionName)
        {
            PlayerPrefs.SetInt(characterName + "_" + factionName + "_isSeen", 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// This key is the raw name plus "_isSeen" with no faction part, unlike the pin keys, so
        /// whichever string a caller passes here must be the same one passed to SetIsExclusiveSeen.
        /// </summary>
        public static bool IsExclusiveSeen(string exclusiveName)
        {
            return PlayerPrefs.GetInt(exclusiveName + "_isSeen", 0) == 1;
        }

        public static void SetIsExclusiveSeen(string exclusiveName)
        {
            PlayerPrefs.SetInt(exclusiveName + "_isSeen", 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Checks only whether the day's list mentions the target, whatever the character. A day
        /// with no entry, such as 0 or 4, gives false. Entry 1 lists all eight target names, so any
        /// of them returns true for day 1, while entry -1 matches only Target_ReyV2.
        /// </summary>
        public static bool PosterContainsCurrentDayCharacters(int day, string targetName)
        {
            if (!characterUnlocks.ContainsKey(day))
                return false;

            List<CharacterMatrixTarget> chars = characterUnlocks[day].characters;
            for (int i = 0; i < chars.Count; i++)
            {
                if (chars[i].targetName == targetName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Has three cases by day index. The post-event index picks one of entries 1 to 3 by a
        /// three-day calendar rotation. The ongoing index accepts the pair from any entry. Any
        /// other index must itself be a key of the table and hold the exact pair.
        /// </summary>
        public static bool IsCharacterAvailable(int day, string targetName, string character)
        {
            if (day == TriggerData.PostSolviBexIndex)
            {
                DateTime currentDate;
                // When DebugPanel.IsDebug is set, DebugPanel.debugDateTime replaces the service
                // time, and that date shifts which rotation entry is used below.
                if (DebugPanel.IsDebug)
                {
                    currentDate = DebugPanel.debugDateTime;
                }
                else
                {
                    currentDate = Service<TimeService>.I.Time;
                }

                // Counts whole calendar days between the post-event week start and the current
                // date. Example: start on the 10th and today the 14th gives 4 days passed.
                int daysPassedSinceFirstPostSolviBex = (currentDate.Date - TriggerData.PostSolviBexWeekStart.Date).Days;
                // Modulo 3 plus 1 maps day counts 0, 1, 2, 3, 4 to entries 1, 2, 3, 1, 2. A date
                // one day before the week start gives -1 % 3 + 1 = 0, which has no entry, so the
                // check below logs and returns false.
                int postSolviBexDayToUse = daysPassedSinceFirstPostSolviBex % 3 + 1;

                if (!characterUnlocks.ContainsKey(postSolviBexDayToUse))
                {
                    Debug.Log("CharacterUnlocks index is out of range: " + postSolviBexDayToUse);
                    return false;
                }

                List<CharacterMatrixTarget> chars = characterUnlocks[postSolviBexDayToUse].characters;
                for (int i = 0; i < chars.Count; i++)
                {
                    if (chars[i].targetName == targetName && chars[i].character == character)
                        return true;
                }

            }
            else if (day == TriggerData.OnGoingSolviBexIndex)
            {
                List<CharacterMatrixTarget> chars;
                // Walks every entry, including -1, so a pair listed on any day returns true; the
                // first match ends the search.
                foreach (KeyValuePair<int, CollectibleData.CharacterMatrixTime> charList in characterUnlocks)
                {

                    chars = characterUnlocks[charList.Key].characters;

                    for (int i = 0; i < chars.Count; i++)
                    {
                        if (chars[i].targetName == targetName && chars[i].character == character)
                            return true;
                    }
                }
            }
            else
            {
                // For a plain day index, a key missing from the table is logged and treated as
                // unavailable rather than throwing.
                if (!characterUnlocks.ContainsKey(day))
                {
                    Debug.Log("CharacterUnlocks index is out of range: " + day);
                    return false;
                }

                List<CharacterMatrixTarget> chars = characterUnlocks[day].characters;
                for (int i = 0; i < chars.Count; i++)
                {
                    // Both the target and the character must match; the nested ifs act like a
                    // single && test.
                    if (chars[i].targetName == targetName)
                        if (chars[i].character == character)
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns how many days remain until the item can next be found, based on the first of its
        /// target days that lies past today. The post-event index uses the same three-day rotation
        /// as IsCharacterAvailable. The item must have a non-null targets map: medal items have
        /// none and throw NullReferenceException at the foreach.
        /// </summary>
        public static int GetNextAvailableDay(CollectibleItem item)
        {
            DateTime currentDate = (DebugPanel.IsDebug ? DebugPanel.debugDateTime : Service<TimeService>.I.Time);
            // -2 marks that no later day was found. It then drops into the else branch below,
            // which counts days until OnGoingSolviBexStart.
            int nextDayToUnlock = -2;

            // Takes the first key, in the dictionary's enumeration order, that is past
            // TriggerData.GetCurrentDayIdx() or equals the post-event index; later keys are not
            // considered.
            foreach (KeyValuePair<int, List<string>> target in item.targets)
            {
                if (target.Key > TriggerData.GetCurrentDayIdx() || target.Key == TriggerData.PostSolviBexIndex)
                {
                    nextDayToUnlock = target.Key;
                    break;
                }
            }

            if (nextDayToUnlock == TriggerData.PostSolviBexIndex)
            {

                // Starts at -1 but is always replaced by one of the two branches below, which give
                // the whole days between the two dates.
                int daysPassedSinceFirstPostSolviBex = -1;
                // Whole calendar days as in IsCharacterAvailable, but taken as an absolute
                // difference, so a date before the week start is never negative here.
                if (currentDate.Date > TriggerData.PostSolviBexWeekStart.Date)
                {
                    daysPassedSinceFirstPostSolviBex = (currentDate.Date - TriggerData.PostSolviBexWeekStart.Date).Days;
                }
                else
                {
                    daysPassedSinceFirstPostSolviBex = (TriggerData.PostSolviBexWeekStart.Date - currentDate.Date).Days;
                }

                int postSolviBexDayToUse = 1;
                bool foundCharacterInCharacterMatrix = false;
                // Finds the first of entries 1 to 3 that names this character as the unlocked one,
                // whatever the target; e.g. MAZ appears only in entry 3. If none does, the loop
                // leaves the value at 4. Keys 1 to 3 all exist, so the indexer cannot throw here.
                for (postSolviBexDayToUse = 1; postSolviBexDayToUse < 4; ++postSolviBexDayToUse)
                {
                    List<CharacterMatrixTarget> chars = characterUnlocks[postSolviBexDayToUse].characters;
                    for (int i = 0; i < chars.Count; i++)
                    {
                        if (chars[i].character == item.characterName)
                        {
                            foundCharacterInCharacterMatrix = true;
                            break;
                        }
                    }

                    if (foundCharacterInCharacterMatrix)
                    {
                        break;
                    }
                }

                if (TriggerData.GetCurrentDayIdx() == TriggerData.PostSolviBexIndex)
                {
                    // leftOver is today's rotation entry minus one. Example: BLUE BB is in entry
                    // 1. With 4 days passed, leftOver is 1; 1 <= 1 and leftOver is not 2, so next
                    // is 1 + 1 + 1 = 3 and 2 is returned, reaching 6 days passed, which is entry 1
                    // again. With 5 days passed, leftOver is 2, next is 2 and 1 is returned.
                    int leftOver = daysPassedSinceFirstPostSolviBex % 3;

                    if (postSolviBexDayToUse <= leftOver)
                    {
                        if (leftOver == 2)
                        {
                            nextDayToUnlock = postSolviBexDayToUse + 1;
                        }
                        else
                        {
                            nextDayToUnlock = postSolviBexDayToUse + leftOver + 1;
                        }
                    }
                    else if (postSolviBexDayToUse > leftOver)
                    {
                        // The character's entry is still ahead in the current cycle, or is today.
                        // Example: REY is in entry 2; with 4 days passed, leftOver is 1, next is 2
                        // - 1 = 1, and 0 is returned, since entry 2 is today's.
                        nextDayToUnlock = postSolviBexDayToUse - leftOver;
                    }

                }
                else
                {
                    // When today is not the post-event index, the result after the final minus one
                    // is the rotation entry itself, e.g. 3 for MAZ.
                    nextDayToUnlock = postSolviBexDayToUse + 1;
                }
            }
            else
            {
                // Picks the start date that matches the chosen day index. Any other value,
                // including the -2 marker, uses OnGoingSolviBexStart.
                DateTime dateTime = DateTime.MinValue;
                if (nextDayToUnlock == TriggerData.SolviBexOneIndex)
                    dateTime = TriggerData.SolviBexDay1;
                else if (nextDayToUnlock == TriggerData.SolviBexTwoIndex)
                    dateTime = TriggerData.SolviBexDay2;
                else if (nextDayToUnlock == TriggerData.SolviBexThreeIndex)
                    dateTime = TriggerData.SolviBexDay3;
                else
                    dateTime = TriggerData.OnGoingSolviBexStart;

                // Counts the span's whole days plus 1 (not its day of month, which wraps after a
                // month). Example: a 2.5-day span gives 3, and 2 is returned after the final
                // subtraction. A negative span makes the DateTime constructor throw
                // ArgumentOutOfRangeException.
                DateTime dateDiff = new DateTime((dateTime - currentDate).Ticks);
                nextDayToUnlock = (int)(dateDiff.Ticks / TimeSpan.TicksPerDay) + 1;
                
            }

            return (nextDayToUnlock - 1);
        }

        /// <summary>
        /// Looks up by enum value, not by string. NONE, or any type not added in the static
        /// constructor, returns null.
        /// </summary>
        public static ExclusiveData GetExclusiveByName(ExclusivseType exclusivetype)
        {
            if (_exclusives.ContainsKey(exclusivetype))
            {
                return _exclusives[exclusivetype];
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order and the first match wins. STORMTROOPER, BB8, PRAETORIAN and
        /// REYDIGITAL are found as substrings of the input. For Rey, Kylo, Finn and Rose the test
        /// is the other way round: the input must occur within the constant, so "KYLO" maps to
        /// Target_Kylo. When nothing matches, the result is null.
        /// </summary>
        public static string GetTargetPosterNameByDataSetTargetName(string characterTarget)
        {
            if (Target_Rey.Contains(characterTarget) && !characterTarget.Contains("REYDIGITAL"))
                return CollectibleData.Target_Rey;
            else if (characterTarget.Contains("STORMTROOPER"))
                return CollectibleData.Target_Executioner;
            else if (characterTarget.Contains("BB8"))
                return CollectibleData.Target_PoeBB;
            else if (characterTarget.Contains("PRAETORIAN"))
                return CollectibleData.Target_RedGuard;
            else if (CollectibleData.Target_Kylo.Contains(characterTarget))
                return CollectibleData.Target_Kylo;
            else if (characterTarget.Contains("REYDIGITAL"))
                return CollectibleData.Target_ReyV2;
            else if (CollectibleData.Target_Finn.Contains(characterTarget))
                return CollectibleData.Target_Finn;
            else if (Target_Rose.Contains(characterTarget))
                return Target_Rose;
            else 
                return null;

        }

        /// <summary>
        /// Runs once, before the first use of any static member, so Pins, CharacterUnlocks and
        /// Exclusives are set whenever they are read. It builds defaults only; saved flags arrive
        /// later through Awake.
        /// </summary>
        static CollectibleData()
        {
            Dictionary<string, List<CollectibleItem>> pinsByFaction = new Dictionary<string, List<CollectibleItem>>();


            #region Droids
            List<CollectibleItem> droidsList = new List<CollectibleItem>();

            // BLUE BB COLLECTIBLE
            CollectibleItem blueBB = new CollectibleItem();
            // targets drives GetNextAvailableDay, while the day table built further down drives
            // IsCharacterAvailable. Here BLUE BB pairs with Target_Rey, as it does in entry 1 of
            // that table; editing one does not update the other.
            blueBB.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexOneIndex, new List<string>() { Target_Rey } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Rey } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Rey } }
            };
            blueBB.characterName = DroidCharacter_Blue_BB;
            blueBB.factionName = Faction_Droids;
            blueBB.isUnlocked = false;
            droidsList.Add(blueBB);

            // BB-H8 COLLECTIBLE
            CollectibleItem bbh8 = new CollectibleItem();
            bbh8.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexOneIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } }
            };
            bbh8.characterName = DroidCharacter_BB_H8;
            bbh8.factionName = Faction_Droids;
            bbh8.isUnlocked = false;
            droidsList.Add(bbh8);

            // BB8 COLLECTIBLE
            CollectibleItem bb8 = new CollectibleItem();
            bb8.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } }
            };
            bb8.characterName = DroidCharacter_BB_8;
            bb8.factionName = Faction_Droids;
            bb8.isUnlocked = false;
            droidsList.Add(bb8);

            // C3PO COLLECTIBLE
            CollectibleItem c3po = new CollectibleItem();
            c3po.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_Executioner } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Executioner } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Executioner } }
            };
            c3po.characterName = DroidCharacter_C_3PO;
            c3po.factionName = Faction_Droids;
            c3po.isUnlocked = false;
            droidsList.Add(c3po);

            // R2D2 COLLECTIBLE
            CollectibleItem r2d2 = new CollectibleItem();
            r2d2.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_RedGuard, Target_Rose } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_RedGuard, Target_Rose } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_RedGuard, Target_Rose } }
            };
            r2d2.characterName = DroidCharacter_R2_D2;
            r2d2.factionName = Faction_Droids;
            r2d2.isUnlocked = false;
            droidsList.Add(r2d2);

            // The four faction keys added in this constructor are the only ones Pins holds, and a
            // lookup with any other faction string throws KeyNotFoundException.
            pinsByFaction.Add(Faction_Droids, droidsList);
            #endregion

            #region Resistance
            List<CollectibleItem> resistanceList = new List<CollectibleItem>();

            // REY COLLECTIBLE
            CollectibleItem rey = new CollectibleItem();
            rey.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_Rey } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Rey } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Rey } }
            };
            rey.characterName = ResistanceCharacter_Rey;
            rey.factionName = Faction_Resistance;
            rey.isUnlocked = false;
            resistanceList.Add(rey);

            // Admiral Ackbar COLLECTIBLE
            CollectibleItem ackbar = new CollectibleItem();
            ackbar.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexThreeIndex, new List<string>() { Target_Rey } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Rey } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Rey } }
            };
            ackbar.characterName = ResistanceCharacter_Admiral_Ackbar;
            ackbar.factionName = Faction_Resistance;
            ackbar.isUnlocked = false;
            resistanceList.Add(ackbar);

            // CHEWBACCA COLLECTIBLE
            CollectibleItem chewbacca = new CollectibleItem();
            chewbacca.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexOneIndex, new List<string>() { Target_Kylo } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Kylo } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Kylo } }
            };
            chewbacca.characterName = ResistanceCharacter_Chewbacca;
            chewbacca.factionName = Faction_Resistance;
            chewbacca.isUnlocked = false;
            resistanceList.Add(chewbacca);

            // MAZ COLLECTIBLE
            CollectibleItem maz = new CollectibleItem();
            maz.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexThreeIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_PoeBB, Target_Finn } }
            };
            maz.characterName = ResistanceCharacter_Maz;
            maz.factionName = Faction_Resistance;
            maz.isUnlocked = false;
            resistanceList.Add(maz);

            // PORGS COLLECTIBLE
            CollectibleItem porgs = new CollectibleItem();
            // PORGS is the only item with a PreSolviBexIndex key and the only one with three
            // targets on the later days. This matches its pairing with Target_ReyV2 in every table
            // entry and with Target_RedGuard and Target_Rose in entry 3.
            porgs.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.PreSolviBexIndex, new List<string>() { Target_ReyV2 } },
                { TriggerData.SolviBexOneIndex, new List<string>() { Target_ReyV2} },
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_ReyV2 } },
                { TriggerData.SolviBexThreeIndex, new List<string>() { Target_RedGuard, Target_ReyV2, Target_Rose } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_RedGuard, Target_ReyV2, Target_Rose } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_RedGuard, Target_ReyV2, Target_Rose } }
            };
            porgs.characterName = ResistanceCharacter_Porgs;
            porgs.factionName = Faction_Resistance;
            porgs.isUnlocked = false;
            resistanceList.Add(porgs);

            pinsByFaction.Add(Faction_Resistance, resistanceList);
            #endregion

            #region FirstOrder
            List<CollectibleItem> firstOrderList = new List<CollectibleItem>();

            // Kylo COLLECTIBLE
            CollectibleItem kylo = new CollectibleItem();
            kylo.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexTwoIndex, new List<string>() { Target_Kylo } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Kylo } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Kylo } }
            };
            kylo.characterName = FirstOrderCharacter_Kylo;
            kylo.factionName = Faction_FirstOrder;
            kylo.isUnlocked = false;
            firstOrderList.Add(kylo);

            // Phasma COLLECTIBLE
            CollectibleItem phasma = new CollectibleItem();
            phasma.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexThreeIndex, new List<string>() { Target_Kylo } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Kylo } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Kylo } }
            };
            phasma.characterName = FirstOrderCharacter_Captain_Phasma;
            phasma.factionName = Faction_FirstOrder;
            phasma.isUnlocked = false;
            firstOrderList.Add(phasma);

            // Storm Trooper COLLECTIBLE
            CollectibleItem stormtrooper = new CollectibleItem();
            stormtrooper.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexThreeIndex, new List<string>() { Target_Executioner } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Executioner } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Executioner } }
            };
            stormtrooper.characterName = FirstOrderCharacter_Storm_Trooper;
            stormtrooper.factionName = Faction_FirstOrder;
            stormtrooper.isUnlocked = false;
            firstOrderList.Add(stormtrooper);

            // Executioner COLLECTIBLE
            CollectibleItem executioner = new CollectibleItem();
            executioner.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexOneIndex, new List<string>() { Target_Executioner } },
                { TriggerData.PostSolviBexIndex, new List<string>() { Target_Executioner } },
                { TriggerData.OnGoingSolviBexIndex, new List<string>() { Target_Executioner } }
            };
            executioner.characterName = FirstOrderCharacter_Executioner;
            executioner.factionName = Faction_FirstOrder;
            executioner.isUnlocked = false;
            firstOrderList.Add(executioner);

            // Red Guard COLLECTIBLE
            CollectibleItem redGuard = new CollectibleItem();
            redGuard.targets = new Dictionary<int, List<string>>()
            {
                { TriggerData.SolviBexOneIndex , new List<string>() {Target_RedGuard, Target_Rose }},
                { TriggerData.PostSolviBexIndex , new List<string>() {Target_RedGuard, Target_Rose }},
                { TriggerData.OnGoingSolviBexIndex , new List<string>() {Target_RedGuard, Target_Rose }}
            };
            redGuard.characterName = FirstOrderCharacter_Red_Guard;
            redGuard.factionName = Faction_FirstOrder;
            redGuard.isUnlocked = false;
            firstOrderList.Add(redGuard);

            pinsByFaction.Add(Faction_FirstOrder, firstOrderList);
            #endregion

            #region MEDALS
            // Medal items set no targets, so they must not be passed to GetNextAvailableDay. They
            // still take part in saving, loading and IsFactionCollectionCompleted.
            List<CollectibleItem> medalList = new List<CollectibleItem>();

            CollectibleItem firstScan = new CollectibleItem();
            firstScan.characterName = FirstScanMedal;
            firstScan.factionName = Faction_HiddenBonusMedal;
            firstScan.isUnlocked = false;
            medalList.Add(firstScan);

            CollectibleItem fifthScan = new CollectibleItem();
            fifthScan.characterName = FifthScanMedal;
            fifthScan.factionName = Faction_HiddenBonusMedal;
            fifthScan.isUnlocked = false;
            medalList.Add(fifthScan);

            CollectibleItem tenthScan = new CollectibleItem();
            tenthScan.characterName = TenthScanMedal;
            tenthScan.factionName = Faction_HiddenBonusMedal;
            tenthScan.isUnlocked = false;
            medalList.Add(tenthScan);

            CollectibleItem fifteenthScan = new CollectibleItem();
            fifteenthScan.characterName = FifteenthScanMedal;
            fifteenthScan.factionName = Faction_HiddenBonusMedal;
            fifteenthScan.isUnlocked = false;
            medalList.Add(fifteenthScan);

            CollectibleItem allGraphics = new CollectibleItem();
            allGraphics.characterName = AllGraphicsMedal;
            allGraphics.factionName = Faction_HiddenBonusMedal;
            allGraphics.isUnlocked = false;
            medalList.Add(allGraphics);

            pinsByFaction.Add(Faction_HiddenBonusMedal, medalList);
            #endregion

            // Assigned only after every faction is added, so no reader sees a half-built
            // dictionary.
            pins = pinsByFaction;

            Dictionary<int, CharacterMatrixTime> unlocksByDay = new Dictionary<int, CharacterMatrixTime>();

            // Key -1 holds the pre-event week. It lists only Target_ReyV2 with PORGS, which
            // IsCharacterAvailable(-1, ...) accepts.
            unlocksByDay.Add(-1, new CharacterMatrixTime()
            {
                startDate = TriggerData.PreSolviBexWeekStart,
                endDate = TriggerData.PreSolviBexWeekEnd,
                characters = new List<CharacterMatrixTarget>()
                {
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_ReyV2, character = ResistanceCharacter_Porgs}
                }
            });

            // Each numbered entry lists all eight targets once. Target_Finn repeats Target_PoeBB's
            // character and Target_Rose repeats Target_RedGuard's, the same pairing
            // GetUnlockablesByPosterName uses.
            unlocksByDay.Add(1, new CharacterMatrixTime()
            {
                startDate = TriggerData.SolviBexDay1,
                endDate = TriggerData.SolviBexDay2,
                characters = new List<CharacterMatrixTarget>()
                {
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rey, character = CollectibleData.DroidCharacter_Blue_BB},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Kylo, character = CollectibleData.ResistanceCharacter_Chewbacca},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_PoeBB, character = CollectibleData.DroidCharacter_BB_H8},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Executioner, character = CollectibleData.FirstOrderCharacter_Executioner},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_RedGuard, character = CollectibleData.FirstOrderCharacter_Red_Guard},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_ReyV2, character = CollectibleData.ResistanceCharacter_Porgs},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Finn, character = CollectibleData.DroidCharacter_BB_H8},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rose, character = CollectibleData.FirstOrderCharacter_Red_Guard}
                }
            });

            unlocksByDay.Add(2, new CharacterMatrixTime()
            {
                startDate = TriggerData.SolviBexDay2,
                endDate = TriggerData.SolviBexDay3,
                characters = new List<CharacterMatrixTarget>()
                {
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rey, character = CollectibleData.ResistanceCharacter_Rey},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Kylo, character = CollectibleData.FirstOrderCharacter_Kylo},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_PoeBB, character = CollectibleData.DroidCharacter_BB_8},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Executioner, character = CollectibleData.DroidCharacter_C_3PO},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_RedGuard, character = CollectibleData.DroidCharacter_R2_D2},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_ReyV2, character = CollectibleData.ResistanceCharacter_Porgs},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Finn, character = CollectibleData.DroidCharacter_BB_8},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rose, character = CollectibleData.DroidCharacter_R2_D2}
                }
            });

            // Entry 3 ends at PostSolviBexWeekStart, which is the same date the post-event
            // rotation counts days from.
            unlocksByDay.Add(3, new CharacterMatrixTime()
            {
                startDate = TriggerData.SolviBexDay3,
                endDate = TriggerData.PostSolviBexWeekStart,
                characters = new List<CharacterMatrixTarget>()
                {
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rey, character = CollectibleData.ResistanceCharacter_Admiral_Ackbar},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Kylo, character = CollectibleData.FirstOrderCharacter_Captain_Phasma},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_PoeBB, character = CollectibleData.ResistanceCharacter_Maz},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Executioner, character = CollectibleData.FirstOrderCharacter_Storm_Trooper},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_RedGuard, character = CollectibleData.ResistanceCharacter_Porgs},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_ReyV2, character = CollectibleData.ResistanceCharacter_Porgs},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Finn, character = CollectibleData.ResistanceCharacter_Maz},
                    new CharacterMatrixTarget() {targetName = CollectibleData.Target_Rose, character = CollectibleData.ResistanceCharacter_Porgs}
                }
            });

            // Holds one pre-event entry and three numbered entries. GetNextAvailableDay indexes 1
            // to 3 without checking, so those keys must stay.
            characterUnlocks = unlocksByDay;

            Dictionary<ExclusivseType, ExclusiveData> exclusivesByType = new Dictionary<ExclusivseType, ExclusiveData>();
            // Entries are added by rising numToUnlock, a video entry before a non-video entry at
            // each of 5, 10 and 15.
            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_4, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_4,
                isVideo = true,
                localAssetPath = "movies/104_heyYou_DOM.mp4",
                isUnlocked = false,
                numToUnlock = 5
            });

            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_1, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_1,
                isVideo = false,
                localAssetPath = "gifs/bb_9e_final.gif",
                isUnlocked = false,
                numToUnlock = 5,
                gifUrl = "https://media-assets.example/amps/api/downloadasset/RenneZoHubApp/cross_solvibex_bb9e_2017_07_26?language=ge&screenSize=1536x2048&assetQuality=hq&deviceModel=iphone&assetVersion=1",
                emojiSequencesPath = "emoji-sequences/bb-9e/bb-9e-alpha"
            });

            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_5, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_5,
                isVideo = true,
                localAssetPath = "movies/107_fanDroids_DOM.mp4",
                isUnlocked = false,
                numToUnlock = 10
            });

            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_2, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_2,
                isVideo = false,
                localAssetPath = "gifs/porg_final.gif",
                isUnlocked = false,
                numToUnlock = 10,
                gifUrl = "https://media-assets.example/amps/api/downloadasset/RenneZoHubApp/cross_solvibex_porg_2017_07_26?language=ge&screenSize=1536x2048&assetQuality=hq&deviceModel=iphone&assetVersion=1",
                emojiSequencesPath = "emoji-sequences/porg/porg-alpha"
            });

            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_6, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_6,
                isVideo = true,
                localAssetPath = "movies/108_Stowaway_DOM.mp4",
                isUnlocked = false,
                numToUnlock = 15
            });

            exclusivesByType.Add(ExclusivseType.EXCLUSIVE_ITEM_3, new ExclusiveData()
            {
                iconName = ExclusivseType.EXCLUSIVE_ITEM_3,
                isVideo = false,
                localAssetPath = "gifs/guard_final.gif",
                isUnlocked = false,
                numToUnlock = 15,
                gifUrl = "https://media-assets.example/amps/api/downloadasset/RenneZoHubApp/cross_solvibex_guard_2017_07_26?language=ge&screenSize=1536x2048&assetQuality=hq&deviceModel=iphone&assetVersion=1",
                emojiSequencesPath = "emoji-sequences/guard/guard-alpha"
            });
            _exclusives = exclusivesByType;
        }
        #endregion

        /// <summary>
        /// Unity calls this when the component awakes. By then the static constructor has already
        /// built the tables, so the loop over them finds every item.
        /// </summary>
        private void Awake()
        {
            LoadCollectibleSaveData();
        }

        /// <summary>
        /// For each poster, lists the character paired with it in entries 1, 2 and 3 of the day
        /// table, in that order. Target_ReyV2 lists only PORGS because every entry pairs it with
        /// PORGS. A null or unknown poster name gives an empty list, never null.
        /// </summary>
        public static List<string> GetUnlockablesByPosterName(string posterName)
        {
            var unlockables = new List<string>();
            if (posterName != null)
            {
                switch (posterName)
                {
                    case Target_Rey:
                        unlockables.Add(DroidCharacter_Blue_BB);
                        unlockables.Add(ResistanceCharacter_Rey);
                        unlockables.Add(ResistanceCharacter_Admiral_Ackbar);
                        break;
                    case Target_Kylo:
                        unlockables.Add(ResistanceCharacter_Chewbacca);
                        unlockables.Add(FirstOrderCharacter_Kylo);
                        unlockables.Add(FirstOrderCharacter_Captain_Phasma);
                        break;
                    case Target_PoeBB:
                        unlockables.Add(DroidCharacter_BB_H8);
                        unlockables.Add(DroidCharacter_BB_8);
                        unlockables.Add(ResistanceCharacter_Maz);
                        break;
                    case Target_Executioner:
                        unlockables.Add(FirstOrderCharacter_Executioner);
                        unlockables.Add(DroidCharacter_C_3PO);
                        unlockables.Add(FirstOrderCharacter_Storm_Trooper);
                        break;
                    case Target_RedGuard:
                        unlockables.Add(FirstOrderCharacter_Red_Guard);
                        unlockables.Add(DroidCharacter_R2_D2);
                        unlockables.Add(ResistanceCharacter_Porgs);
                        break;
                    case Target_ReyV2:
                        unlockables.Add(ResistanceCharacter_Porgs);
                        break;
                    //same as PoeBB
                    case Target_Finn:
                        unlockables.Add(DroidCharacter_BB_H8);
                        unlockables.Add(DroidCharacter_BB_8);
                        unlockables.Add(ResistanceCharacter_Maz);
                        break;
                    //same as RedGuard
                    case Target_Rose:
                        unlockables.Add(FirstOrderCharacter_Red_Guard);
                        unlockables.Add(DroidCharacter_R2_D2);
                        unlockables.Add(ResistanceCharacter_Porgs);
                        break;
                }
            }
            return unlockables;
        }

        /// <summary>
        /// Upper-cases the name and turns underscores into spaces, e.g. "captain_phasma" gives
        /// "CAPTAIN PHASMA", which matches the constant. A null prefabName throws
        /// NullReferenceException.
        /// </summary>
        public static string GetCharacterNameFromPrefab(string prefabName)
        {
            return prefabName.ToUpper().Replace("_", " ");
        }

        /// <summary>
        /// Maps each of the 20 character and medal constants to its faction. A null or unknown name
        /// returns string.Empty, which is not a key of Pins, so passing that result on to the
        /// lookups here throws.
        /// </summary>
        public static string GetFactionByCharacterName(string character)
        {
            if (character != null)
            {
                switch (character)
			    {
                    //DROIDS
                    case DroidCharacter_BB_8:
                    case DroidCharacter_BB_H8:
                    case DroidCharacter_C_3PO:
                    case DroidCharacter_R2_D2:
                    case DroidCharacter_Blue_BB:
                        return Faction_Droids;
                    //RESISTANCE
                    case ResistanceCharacter_Rey:
                    case ResistanceCharacter_Maz:
                    case ResistanceCharacter_Porgs:
                    case ResistanceCharacter_Chewbacca:
                    case ResistanceCharacter_Admiral_Ackbar:
                        return Faction_Resistance;
                    //FIRST_ORDER
                    case FirstOrderCharacter_Kylo:
                    case FirstOrderCharacter_Executioner:
                    case FirstOrderCharacter_Storm_Trooper:
                    case FirstOrderCharacter_Captain_Phasma:
                    case FirstOrderCharacter_Red_Guard:
                        return Faction_FirstOrder;
                    //BONUS MEDALS
                    case FirstScanMedal:
                    case FifthScanMedal:
                    case FifteenthScanMedal:
                    case AllGraphicsMedal:
                    case TenthScanMedal:
                        return Faction_HiddenBonusMedal;
			    }
			    
            }
            
            return string.Empty;
            
        }
        
        /// <summary>
        /// Returns a fixed value per target, with the same pairs as elsewhere: PoeBB with Finn, and
        /// RedGuard with Rose and ReyV2.
        /// </summary>
        public static float GetTargetHeight(string dataSetTarget)
        {
            if (dataSetTarget != null)
            {
                switch (dataSetTarget)
                {
                    case Target_PoeBB:
                    case Target_Finn:
                        return 10;
                    case Target_RedGuard:    
                    case Target_Rose:
                    case Target_ReyV2:
                        return 32;
                    case Target_Rey:
                        return 30;
                    case Target_Executioner:
                        return 38.375f;
                    case Target_Kylo:
                        return 36.125f;
                }
            }

            // A null or unknown target reaches this line, logs a warning and gets 0, so callers
            // cannot tell it apart from a real height by the value alone.
            Debug.LogWarning("trying to get height for an unknown target: " + dataSetTarget);

            return 0;
        }
    }
}
