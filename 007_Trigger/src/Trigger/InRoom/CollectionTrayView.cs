/*
 * Drives the objective tray UI. It lights tray icons for found waypoints and shows the current
 * quest's objective icon in a small and a big wayfinder, along with an outline and a reticle.
 * Start records each wayfinder holder's resting anchored position, and UpdateWayfinder uses that
 * as the base for its offsets, so Start must run before SetObjectiveContent. SetObjectiveContent
 * keeps the outline it showed in _LastOutline so the next call can hide it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.InRoom
{
    public class CollectionTrayView : MonoBehaviour
    {
        [System.Serializable]
        public class WayfinderInfo
        {
            public Transform ObjectiveBackground;
            public Transform ObjectiveCodeBackground;
            public float CodeYOffset;
            public Text ObjectiveIconText;
            public RectTransform ObjectiveHolder;
            public Image ObjectiveIcon;
            [HideInInspector]
            public Vector2 anchoredPos;
        }

        public GameObject[] TrayIcons;

        public WayfinderInfo SmallWayfinder;
        public WayfinderInfo BigWayfinder;

        public Transform ReticleGroup;

        private Transform _LastOutline;

        void Start()
        {
            SmallWayfinder.anchoredPos = SmallWayfinder.ObjectiveHolder.anchoredPosition;
            BigWayfinder.anchoredPos = BigWayfinder.ObjectiveHolder.anchoredPosition;
        }

        /// <summary>
        /// Activates icons 0 to WaypointsFound-1 and never deactivates any. A count above
        /// TrayIcons.Length throws IndexOutOfRangeException.
        /// </summary>
        public void UpdateTray(int WaypointsFound)
        {
            for (int i = 0; i < WaypointsFound; i++)
            {
                TrayIcons[i].SetActive(true);
            }
        }

        public void ClearObjectiveContent()
        {
            ReticleGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the big wayfinder passes moveY true, so only it shifts for code objectives. Both
        /// calls pass moveX false, so neither moves sideways.
        /// </summary>
        public void SetObjectiveContent(Quest quest, int index)
        {
            // Look at quest.NextTarget and quest.ShowCode values to determine which objective image/icon to show

            UpdateWayfinder(quest, index, SmallWayfinder, false, false);
            UpdateWayfinder(quest, index, BigWayfinder, false, true);

            // Hides the previous quest's outline before the new one is shown.
            if (_LastOutline != null)
            {
                _LastOutline.gameObject.SetActive(false);
                ReticleGroup.gameObject.SetActive(!quest.IsLast);
            }

            // With no outline the reticle is hidden. On the last quest the outline and reticle are
            // both hidden.
            if (quest.NextOutline != null)
            {
                quest.NextOutline.gameObject.SetActive(!quest.IsLast);
                ReticleGroup.gameObject.SetActive(!quest.IsLast);
            }
            else
            {
                ReticleGroup.gameObject.SetActive(false);
            }

            _LastOutline = quest.NextOutline;
        }

        /// <summary>
        /// Hides the holder when NextTarget is null and swaps between the plain background and the
        /// code background.
        /// </summary>
        private void UpdateWayfinder(Quest quest, int index, WayfinderInfo wayfinder, bool moveX, bool moveY)
        {
            wayfinder.ObjectiveHolder.gameObject.SetActive(quest.NextTarget != null);
            wayfinder.ObjectiveIcon.sprite = quest.NextTarget;
            var anchoredPos = wayfinder.ObjectiveHolder.anchoredPosition;

            // The y offset is added to the stored Start position, not the current one, so repeated
            // calls never stack it. For example, a stored y of 40 with CodeYOffset -30 gives 10
            // when shown, and 40 again otherwise.
            anchoredPos.x = moveX ? wayfinder.anchoredPos.x + (90 * index) : anchoredPos.x;
            anchoredPos.y = moveY && quest.ShowCode ? wayfinder.anchoredPos.y + wayfinder.CodeYOffset : wayfinder.anchoredPos.y;
            wayfinder.ObjectiveBackground.gameObject.SetActive(!quest.ShowCode);
            wayfinder.ObjectiveCodeBackground.gameObject.SetActive(quest.ShowCode);

            wayfinder.ObjectiveHolder.anchoredPosition = anchoredPos;
        }
    }
}
