/*
 * Tracks quest progress, meaning how many waypoints have been found and how many quests have been
 * read, and keeps both in Store. Awake loads progress and marks the quests already read as
 * discovered. Start fills the collection tray. Scanning a target either advances progress or
 * reopens an earlier quest through OnQuestTransition. QuestView's show and read events update the
 * tray and persist the read count.
 */
using System.Collections.Generic;
using Trigger.Service;
using UnityEngine;

namespace Trigger.InRoom
{
    public class QuestManager : MonoBehaviour
    {
        public event System.Action<int> OnQuestTransition = (int a) => { };
        public event System.Action OnNewQuestShown = () => { };

        public QuestView			View;
        public CollectionTrayView	TrayView;

        public List<Quest> Quests;

        [HideInInspector]
        public bool IsFirstRun;

        /// <summary>
        /// The 1-based number of the next waypoint to find. It also indexes Quests as
        /// _waypointsFound - 1.
        /// </summary>
        private int _waypointsFound = 1;

        public static bool ScannedFirstTarget = false;

        protected void Awake()
        {
            _waypointsFound = Store.WaypointsFound;

            // With nothing read yet, this is a first run and progress restarts at waypoint 1,
            // whatever Store held.
            if (Store.QuestsRead <= 0)
            {
                IsFirstRun = true;
                _waypointsFound = 1;
            }

            Store.WaypointsFound = _waypointsFound;

            var questsRead = Store.QuestsRead;
            // Assumes Quests has at least as many entries as the stored read count.
            for (int i = 0; i < questsRead; i++)
            {
                Quests[i].Discovered = true;
            }
        }

        protected void Start()
        {
            View.OnQuestShow += OnQuestShowHandler;
            View.OnQuestRead += OnQuestReadHandler;

            int questsRead = Store.QuestsRead;

            if (questsRead >= 1)
            {
                TrayView.SetObjectiveContent(Quests[_waypointsFound-1], _waypointsFound);
                TrayView.UpdateTray(_waypointsFound);
            }
            else
            {
                TrayView.ClearObjectiveContent();
                TrayView.UpdateTray(questsRead);
            }
        }

        /// <summary>
        /// The target matching the next waypoint advances progress and records an analytics event.
        /// A lower target only replays its quest, and a higher one is ignored. For example, with
        /// _waypointsFound = 3, scanning 3 moves to 4, scanning 2 just transitions, and scanning 5
        /// does nothing.
        /// </summary>
        public void ScannedQuestTarget(int targetIndex)
        {
            int nextQuestNumber = _waypointsFound;

            if (targetIndex == nextQuestNumber)
            {
                _waypointsFound++;
                Store.WaypointsFound = _waypointsFound;
                // Analytics for waypoint found
                InRoomApp.DisneyEvent("Wayfinder_Found", targetIndex);
            }
            else if(targetIndex > nextQuestNumber)
            {
                return;
            }

            Service<AudioService>.I.PlayDetect();
            Service<TrackerService>.I.DoTrack = false;

            OnQuestTransition(targetIndex);
        }

        public void TransitionToQuest(int targetIndex)
        {
            if (targetIndex < 0)
            {
                return;
            }

            View.TransitionToQuest(Quests[targetIndex]);
        }

        private void OnQuestShowHandler(Quest quest)
        {
            quest.Discovered = true;

            // Only the newest objective updates the tray. OnNewQuestShown fires only while fewer
            // than six waypoints are found.
            if (quest.ObjectiveNumber == _waypointsFound)
            {
                TrayView.SetObjectiveContent(quest,_waypointsFound);

                if (_waypointsFound < 6)
                {
                    OnNewQuestShown();
                }
            }
        }

        /// <summary>
        /// The read count is saved only when the quest being read is the current objective, so
        /// rereading older quests does not change it.
        /// </summary>
        private void OnQuestReadHandler(Quest quest)
        {
            if (quest.ObjectiveNumber == _waypointsFound)
            {
                Store.QuestsRead = _waypointsFound;

                TrayView.UpdateTray(_waypointsFound);
            }
        }
    }
}
