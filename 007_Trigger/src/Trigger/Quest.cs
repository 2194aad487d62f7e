/*
 * Data for one quest step, filled in from the Inspector. It holds the images, message text and
 * voice-over that QuestView shows, the panels to toggle, and flags for the last quest and for
 * displaying a code. Discovered is set at runtime once the quest has been shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    [System.Serializable]
    public class Quest
    {
        public Sprite   Portrait;
        public Sprite   NextTarget;
        public Transform NextOutline;
        public Sprite   StoryImage;
        public Sprite   ObjectiveNumberSprite;

        public Image MessageContentImage;

        public AudioClip	VoiceOver;
        
        public string	Message;
        public string	Objective;

        public int		ObjectiveNumber;

        public bool		ShowCode;

        public Transform[] PanelsToShow;
        public Transform[] PanelsToHide;

        public bool IsLast;

        [HideInInspector]
        public bool Discovered = false;
    }
}
