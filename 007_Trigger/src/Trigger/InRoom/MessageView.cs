/*
 * Types a message into a UI Text one character at a time, or shows it all at once. A '@' in the
 * message marks where the content image goes. At that point the text makes room for the image, the
 * MessageContentView reveal plays, and typing pauses until the reveal finishes. Every frame the
 * text scrolls up toward its full preferred height, unless the user has dragged it away.
 * Auto-scroll resumes when a drag ends near the bottom. OnDisplayFinished tells QuestView the
 * whole message is shown.
 */
using System.Collections;
using System.Text;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.InRoom
{
    public class MessageView : MonoBehaviour
    {
        public event System.Action OnDisplayFinished = () => { };

        public Text MessageText;
        public RectTransform MessageContainer;
        public Text MessageCursor;

        public MessageContentView ContentView;

        public DragHandler Dragger;
        /// <summary>
        /// MaxSpeed and MinScrollDist both act on the quarter-distance step in MoveTowardsGoal.
        /// With the defaults 4 and 10, a step is either clamped to 4 or dropped to 0.
        /// </summary>
        public float MaxSpeed = 4;
        public float MinScrollDist = 10;

        private string _goalText;
        private StringBuilder _currentText = new StringBuilder();

        private Coroutine _displayMessageCo;

        /// <summary>
        /// When false, MoveTowardsGoal leaves the text where it is. Dragging sets it false, and
        /// DisplayMessage or a drag ending near the bottom sets it true again.
        /// </summary>
        private bool _scrollTowardsGoal = true;

        private const float _contentRevealDuration = 1.0f;
        private const char _contentImageIdentifier = '@';

        private bool _paused;

        protected void Start()
        {
            Dragger.OnDragStart += ()=> { _scrollTowardsGoal = false; };
            Dragger.OnDragEnd += DragEnded;
        }

        protected void Update()
        {
            MoveTowardsGoal();
        }

        /// <summary>
        /// Resets the typed text, the scroll position and the content image, and stops any running
        /// display coroutine. DisplayMessage calls this first, so a new message never mixes with an
        /// old one.
        /// </summary>
        public void ClearMessage()
        {
            _currentText.Remove(0, _currentText.Length);
            MessageText.text = string.Empty;
            _goalText = string.Empty;

            var pos = MessageText.rectTransform.anchoredPosition;
            pos.y = 0;
            MessageText.rectTransform.anchoredPosition = pos;

            ContentView.HideContent();

            _paused = false;

            if (_displayMessageCo != null)
            {
                StopCoroutine(_displayMessageCo);
            }
        }

        /// <summary>
        /// One second is taken off the duration when the message has an image. If the result is not
        /// positive, the instant path runs. For example, a duration of 0.001 with an image becomes
        /// -0.999 and shows instantly. Without an image it stays 0.001 and goes through the typing
        /// coroutine.
        /// </summary>
        public void DisplayMessage(string message, float duration, bool containsContent)
        {
            ClearMessage();

            _goalText = message;

            _scrollTowardsGoal = true;

            if (containsContent)
            {
                duration-=1;
            }

            if (duration > 0)
            {
                _displayMessageCo = StartCoroutine(Co_DisplayMessage(duration, containsContent));
            }
            else
            {
                _displayMessageCo = StartCoroutine(Co_DisplayMessageInstant( containsContent));
            }
        }

        /// <summary>
        /// Accumulates elapsed time, except while paused, and prints as many characters as it
        /// covers. The timestamp is refreshed even while paused, so time spent on the image reveal
        /// is not caught up afterwards. With 4 s and 40 characters, each character takes 0.1 s.
        /// With 0.001 s, the whole text prints in the second frame.
        /// </summary>
        private IEnumerator Co_DisplayMessage(float duration, bool containsContent)
        {
            float timePerCharacter = duration / _goalText.Length;
            float timeUntilNextCharacter = 0;

            float timeStamp = Time.time;

            int index = 0;
            
            MessageCursor.gameObject.SetActive(true);

            while (index < _goalText.Length)
            {
                float delta = Time.time - timeStamp;
                if(!_paused) timeUntilNextCharacter += delta;
                timeStamp = Time.time;

                while (timeUntilNextCharacter > timePerCharacter)
                {
                    // Durations under one second turn off auto-scroll, so near-instant messages do
                    // not drift upward.
                    if (duration < 1f)
                    {
                        _scrollTowardsGoal = false;
                    }
                    PrintCharacter(index);
                    UpdateCursor();
                    index++;

                    timeUntilNextCharacter -= timePerCharacter;

                    if (index > _goalText.Length - 1)
                    {
                        OnDisplayFinished();
                        MessageCursor.gameObject.SetActive(false);

                        yield break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Only the text before the first '@' and the text between the first and second '@' are
        /// shown. The image reveal starts, but this path does not wait for it.
        /// </summary>
        private IEnumerator Co_DisplayMessageInstant(bool containsContent)
        {
            _scrollTowardsGoal = false;

            MessageCursor.gameObject.SetActive(true);
            var sections = _goalText.Split(_contentImageIdentifier);

            _currentText.Append(sections[0]);
            MessageText.text = sections[0];

            if (sections.Length > 1)
            {
                DisplayContentImage();

                _currentText.Append(sections[1]);
                MessageText.text = _currentText.ToString();
            }

            OnDisplayFinished();

            yield break;
        }

        private void PrintCharacter(int index)
        {
            char currentChar = _goalText[index];
            if (currentChar == _contentImageIdentifier)
            {
                DisplayContentImage();
            }
            else
            {
                _currentText.Append(_goalText[index]);
                MessageText.text = _currentText.ToString();
            }
        }

        /// <summary>
        /// First appends a line break and places the content view at the cursor's y position for
        /// the text so far. It then appends four more line breaks, leaving blank space under the
        /// image before typing continues.
        /// </summary>
        void DisplayContentImage()
        {
            _currentText.Append("\n");
            MessageText.text = _currentText.ToString();

            RectTransform rectTransform = ContentView.GetComponent<RectTransform>();
            Vector2 pos = rectTransform.anchoredPosition;

            pos.y = DecodeController.GetCursorPos(MessageText.text.Length, MessageText, true, true).y;
            rectTransform.anchoredPosition = pos;

            MessageText.text = _currentText.ToString();

            for (int i = 0; i < 4; i++)
            {
                _currentText.Append("\n");
            }

            MessageText.text = _currentText.ToString();

            // The handler unsubscribes itself when called, so each image reveal clears the pause
            // exactly once.
            ContentView.OnContentRevealed += OnContentRevealed;
            ContentView.PlayContentReveal(false);
            _paused = true;
        }

        private void OnContentRevealed()
        {
            _paused = false;
            ContentView.OnContentRevealed -= OnContentRevealed;
        }

        /// <summary>
        /// Auto-scroll resumes only when the text overflows the container and sits within 40 units
        /// of its bottom. For example, with a text height of 500 and a container of 300, a position
        /// of 160 or more resumes it.
        /// </summary>
        private void DragEnded()
        {
            float containerHeight = MessageContainer.rect.height;
            float textHeight = MessageText.preferredHeight;
            float textPos = MessageText.rectTransform.anchoredPosition.y;

            const float bottomTolerance = 40;

            if (textHeight > containerHeight	
                && textPos >= (textHeight - containerHeight - bottomTolerance))
            {
                _scrollTowardsGoal = true;
            }
        }

        /// <summary>
        /// Scrolls only when the gap to the goal height exceeds 20. The gap is quartered and
        /// clamped by MaxSpeed and MinScrollDist. For example, a gap of 100 gives 25, clamped to 4,
        /// which moves 4 × 0.025 × 60 = 6 units times Time.deltaTime per frame.
        /// </summary>
        private void MoveTowardsGoal()
        {
            if (!_scrollTowardsGoal)
                return;
            
            float currentHeight = MessageText.rectTransform.anchoredPosition.y;
            float goalHeight = MessageText.preferredHeight;

            float deltaHeight = goalHeight - currentHeight;
            
            const float fixedGoal = 20;
            if (deltaHeight > fixedGoal)
            {
                float divisor = 4;
                deltaHeight /= divisor;

                if (deltaHeight > MaxSpeed)
                {
                    deltaHeight = MaxSpeed;
                }
                else if(deltaHeight < MinScrollDist)
                {
                    deltaHeight = 0;
                }

                MessageText.transform.Translate(0, deltaHeight * 0.025f * 60 * Time.deltaTime, 0);
            }
        }

        /// <summary>
        /// The cursor text and its position both come from DecodeController, based on how many
        /// characters are currently displayed.
        /// </summary>
        private void UpdateCursor()
        {
            MessageCursor.text = DecodeController.GetCursorText(MessageText.text.Length, _goalText);

            MessageCursor.rectTransform.anchoredPosition = DecodeController.GetCursorPos(MessageText.text.Length, MessageText, true, false);
        }
    }
}
