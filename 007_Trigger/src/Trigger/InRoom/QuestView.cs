/*
 * Shows one quest on a holographic panel driven by an Animator. OpenQuest, CloseQuest and
 * ChangeQuest set Animator parameters and swap the current and previous quests. Animation events
 * then call back to clear the previous quest's content and fill in the current one. That fill
 * includes the typed message, images, wayfinder target, panel visibility and voice-over. A quest
 * is reported read when its message finishes typing or when it is changed away from. Other
 * animation event coroutines step two FlickerControllers and a MaterialFlicker through timed
 * values.
 */
using System.Collections;
using Trigger.Service;
using Trigger.Util;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.InRoom
{
    public class QuestView : MonoBehaviour
    {
        public event System.Action<Quest> OnQuestShow = (Quest a) => { };
        public event System.Action<Quest> OnQuestRead = (Quest a) => { };

        public Text MessageHolder;
        public MessageView MessageDisplay;
        public MessageContentView ContentView;

        public Image PortraitHolder;
        public Image WayfinderHolder;
        public Transform WayfinderBackground;
        public Transform WayfinderCodeBackground;

        public Image StoryImageHolder;
        public AudioSource VoiceOverPlayer;

        public Text WayfinderText;

        public Image ObjectiveNumberHolder;
        public Image ObjectiveText;

        public Button ContinueButton;
        public Button ExitButton;

        private Quest _currentQuest;
        private Quest _previousQuest;

        private FlickerController _flicker;
        private FlickerController _matFlicker;
        private Trigger.Util.MaterialFlicker _wayfinderFlicker;

        // Use this for initialization
        protected void Start()
        {
            _flicker = gameObject.GetComponent<FlickerController>();
            _matFlicker = GameObject.Find("FlickerMaterialController").GetComponent<FlickerController>();
            // Looks up both objects by scene name, so those paths must exist when Start runs.
            _wayfinderFlicker = GameObject.Find("group-quest/group-wayfinder").GetComponent<Trigger.Util.MaterialFlicker>();

            // Re-enables the buttons that SetContent disables for undiscovered quests, then
            // reports the current quest as read.
            MessageDisplay.OnDisplayFinished += () =>
            {
                ContinueButton.interactable = true;
                ExitButton.interactable = true;

                if (_currentQuest == null)
                {
                    Debug.LogError("closed quest");
                }
                OnQuestRead(_currentQuest);
            };
        }

        public void OpenQuest(Quest goalQuest)
        {
            _previousQuest = _currentQuest;
            _currentQuest = goalQuest;

            // Pauses target tracking while a quest is open. CloseQuest turns it back on.
            Service<TrackerService>.I.DoTrack = false;
            GetComponent<Animator>().SetBool("ShowQuest", true);
        }

        public void CloseQuest()
        {
            GetComponent<Animator>().SetBool("ShowQuest", false);
            Service<TrackerService>.I.DoTrack = true;

            _previousQuest = _currentQuest;
            _currentQuest = null;
        }

        /// <summary>
        /// Reports the outgoing quest as read before switching, so leaving mid-message still counts
        /// as reading it.
        /// </summary>
        public void ChangeQuest(Quest goalQuest)
        {
            OnQuestRead(_currentQuest);
            GetComponent<Animator>().SetTrigger("DoChange");

            _previousQuest = _currentQuest;
            _currentQuest = goalQuest;
        }

        public void TransitionToQuest(Quest goalQuest)
        {
            if (_currentQuest != null)
            {
                ChangeQuest(goalQuest);
            }
            else
            {
                OpenQuest(goalQuest);
            }
        }

        /// <summary>
        /// Discovered quests display almost instantly. New ones type over the voice-over's length,
        /// with both buttons locked until typing ends. OnQuestShow fires before Discovered is set,
        /// so listeners can still tell a first viewing.
        /// </summary>
        private void SetContent(Quest goalQuest)
        {
            ClearContent();

            if (goalQuest.Discovered)
            {
                MessageDisplay.DisplayMessage(goalQuest.Message, 0.001f, goalQuest.MessageContentImage != null);
            }
            else
            {
                ExitButton.interactable = false;
                ContinueButton.interactable = false;
                MessageDisplay.DisplayMessage(goalQuest.Message, goalQuest.VoiceOver.length, goalQuest.MessageContentImage != null);
            }

            ObjectiveNumberHolder.gameObject.SetActive(!goalQuest.IsLast);
            ObjectiveNumberHolder.sprite = goalQuest.ObjectiveNumberSprite;

            ObjectiveText.gameObject.SetActive(!goalQuest.IsLast);

            // ObjectiveNumber is shown plus one, so quest 0 reads as WAYFINDER 1.
            WayfinderText.text = "WAYFINDER " + (goalQuest.ObjectiveNumber + 1);

            if (goalQuest.NextTarget != null)
            {
                WayfinderHolder.transform.parent.gameObject.SetActive(true);
                SetImage(goalQuest.NextTarget, WayfinderHolder);

                WayfinderBackground.gameObject.SetActive(!goalQuest.ShowCode);
                WayfinderCodeBackground.gameObject.SetActive(goalQuest.ShowCode);

            }
            else
            {
                WayfinderBackground.gameObject.SetActive(false);
                WayfinderHolder.transform.parent.gameObject.SetActive(false);
            }

            foreach (var panel in goalQuest.PanelsToHide)
            {
                panel.gameObject.SetActive(false);
            }

            foreach (var panel in goalQuest.PanelsToShow)
            {
                panel.gameObject.SetActive(true);
            }

            ContentView.SetImage(goalQuest.MessageContentImage);
            SetImage(goalQuest.Portrait, PortraitHolder);
            SetImage(goalQuest.StoryImage, StoryImageHolder);

            VoiceOverPlayer.clip = goalQuest.VoiceOver;
            VoiceOverPlayer.Play();

            OnQuestShow(goalQuest);

            goalQuest.Discovered = true;
        }

        /// <summary>
        /// When given a previous quest, this reverses its panel changes: hidden panels are shown
        /// and shown panels are hidden, before the next quest applies its own.
        /// </summary>
        private void ClearContent(Quest prevQuest = null)
        {
            MessageDisplay.ClearMessage();
            
            ClearImage(PortraitHolder);
            ClearImage(WayfinderHolder);
            ClearImage(StoryImageHolder);

            WayfinderBackground.gameObject.SetActive(false);

            VoiceOverPlayer.Stop();

            if (prevQuest != null)
            {
                foreach (var panel in prevQuest.PanelsToHide)
                {
                    panel.gameObject.SetActive(true);
                }

                foreach (var panel in prevQuest.PanelsToShow)
                {
                    panel.gameObject.SetActive(false);
                }
            }
        }

        private void SetImage(Sprite sprite, Image image)
        {
            image.sprite = sprite;

            Color tempColor = image.color;
            tempColor.a = 1f;
            image.color = tempColor;
        }

        private void ClearImage(Image image)
        {
            image.sprite = null;

            Color tempColor = image.color;
            tempColor.a = 0f;
            image.color = tempColor;
        }

        /// <summary>
        /// Called mid-animation. It does nothing if the quest was closed in the meantime.
        /// </summary>
        private void AnimEvent_ChangeContent()
        {
            if (_currentQuest == null)
            {
                return;
            }

            ClearContent(_previousQuest);
            SetContent(_currentQuest);
        }

        private void AnimEvent_ClearContent()
        {
            ClearContent(_previousQuest);
        }

        public void AnimEvent_PlayPanelRevealSound()
        {
            Service<AudioService>.I.PlayHologramReveal();
        }

        public void AnimEvent_PlayPanelHideSound()
        {
            Service<AudioService>.I.PlayHologramHide();
        }

        public void AnimEvent_QuestOff()
        {
            _flicker.Range = 0;
            _flicker.TargetValue = 0f;

            _matFlicker.Range = 0;
            _matFlicker.TargetValue = 0f;
        }

        /// <summary>
        /// Raises the flicker in two steps, then settles after 0.75 s at a steady 0.8 with the
        /// material flicker off.
        /// </summary>
        public IEnumerator AnimEvent_QuestOffToOn()
        {
            _flicker.Range = 0.25f;
            _flicker.TargetValue = 0.125f;

            _matFlicker.Range = 0.4f;
            _matFlicker.TargetValue = 0.1f;

            yield return new WaitForSeconds(0.25f);

            _flicker.Range = 0.5f;
            _flicker.TargetValue = 0.25f;

            yield return new WaitForSeconds(0.5f);

            _flicker.Range = 0;
            _flicker.TargetValue = 0.8f;

            _matFlicker.Range = 0;
            _matFlicker.TargetValue = 0;

        }

        /// <summary>
        /// Fades the panel flicker to zero over 0.5 s. The material flicker keeps the values set in
        /// the first step.
        /// </summary>
        public IEnumerator AnimEvent_QuestOntoOff()
        {
            _flicker.Range = 1;
            _flicker.TargetValue = 0.5f;

            _matFlicker.Range = 0.4f;
            _matFlicker.TargetValue = 0.3f;

            yield return new WaitForSeconds(0.25f);

            _flicker.Range = 0.5f;
            _flicker.TargetValue = 0.25f;

            yield return new WaitForSeconds(0.25f);

            _flicker.Range = 0;
            _flicker.TargetValue = 0;

        }

        /// <summary>
        /// Toggles the wayfinder offset to 0.5 for one second, starting one second after the panel
        /// is on.
        /// </summary>
        public IEnumerator AnimEvent_QuestOn()
        {

            _flicker.Range = 0;
            _flicker.TargetValue = 0.8f;

            _matFlicker.Range = 0;
            _matFlicker.TargetValue = 0;

            _wayfinderFlicker.Offset = 0f;
            yield return new WaitForSeconds(1f);
            _wayfinderFlicker.Offset = 0.5f;
            yield return new WaitForSeconds(1f);
            _wayfinderFlicker.Offset = 0f;

        }

        /// <summary>
        /// Dips the panel flicker to zero for 0.1 s between two bursts, ending at 0.8 after about
        /// 0.6 s.
        /// </summary>
        public IEnumerator AnimEvent_QuestChange()
        {
            _flicker.Range = 0.4f;
            _flicker.TargetValue = 0.4f;

            _matFlicker.Range = 0.45f;
            _matFlicker.TargetValue = 0.33f;

            yield return new WaitForSeconds(0.25f);

            _flicker.Range = 0f;
            _flicker.TargetValue = 0f;

            _matFlicker.Range = 0.3f;

            yield return new WaitForSeconds(0.1f);

            _flicker.Range = 0.4f;
            _flicker.TargetValue = 0.4f;

            yield return new WaitForSeconds(0.25f);

            _flicker.Range = 0;
            _flicker.TargetValue = 0.8f;

            _matFlicker.Range = 0.15f;

        }

    }
}
