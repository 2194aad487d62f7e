/*
 * Drives the animated reveal of an image embedded in a quest message. One image from ContentImages
 * is activated, and the reveal is started or hidden through two Animator bools. Animation events
 * relay the end of the reveal as OnContentRevealed, which MessageView listens to so it can resume
 * typing. Other animation events push a sequence of values into the MaterialPropertyAnimator under
 * the first MessageContentView found in the scene.
 */
using System.Collections;
using Trigger.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.InRoom
{
    public class MessageContentView : MonoBehaviour
    {
        public event System.Action OnContentRevealed = () => { };

        public Image[] ContentImages;

        /// <summary>
        /// Deactivates every entry in ContentImages before activating the given image, so only that
        /// one stays visible. The given image is activated even if it is not in the array.
        /// </summary>
        public void SetImage(Image image)
        {
            foreach(Image curImage in ContentImages)
            {
                curImage.gameObject.SetActive(false);
            }

            image.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets IsRevealed to true and sets IsInstantRevealed to the argument, so the Animator can
        /// pick between the animated and the immediate reveal.
        /// </summary>
        public void PlayContentReveal(bool instant)
        {
            SetReveal(true);
            SetInstantReveal(instant);
        }

        public void HideContent()
        {
            SetReveal(false);
        }

        /// <summary>
        /// Called from the reveal animation. It forwards to subscribers, so the end of the reveal
        /// is tied to the animation clip rather than to a timer.
        /// </summary>
        public void AnimEvent_ContentRevealed()
        {
            OnContentRevealed();
        }

        private void SetReveal(bool yesNo)
        {
            GetComponent<Animator>().SetBool("IsRevealed", yesNo);
        }

        private void SetInstantReveal(bool yesNo)
        {
            GetComponent<Animator>().SetBool("IsInstantRevealed", yesNo);
        }

        /// <summary>
        /// Looks up the first MessageContentView in the scene rather than this component, then
        /// writes the value to the MaterialPropertyAnimator among that object's children.
        /// </summary>
        private void AnimEvent_MsgContentOff()
        {
            MessageContentView contentView = GameObject.FindObjectOfType<MessageContentView>();

            contentView.GetComponentInChildren<MaterialPropertyAnimator>().Value = 1;

        }

        private void AnimEvent_MsgContentOn()
        {
            MessageContentView contentView = GameObject.FindObjectOfType<MessageContentView>();

            contentView.GetComponentInChildren<MaterialPropertyAnimator>().Value = -0.27f;

        }
        
        /// <summary>
        /// Starts five independent coroutines, each waiting its own delay from now, so the values
        /// land at about 0.58 s, 0.75 s, 0.92 s, 1.08 s and 1.17 s, ending at 1. Passing true to
        /// GetComponentInChildren also finds an inactive animator.
        /// </summary>
        private void AnimEvent_MsgContentOffToOn()
        {
            MessageContentView contentView = GameObject.FindObjectOfType<MessageContentView>();
            MaterialPropertyAnimator matPropValue = contentView.GetComponentInChildren<MaterialPropertyAnimator>(true);

            StartCoroutine(SetMatPropValues(matPropValue, (7.0f/12.0f), 0.6f));
            StartCoroutine(SetMatPropValues(matPropValue, (9.0f/12.0f), 0.49f));
            StartCoroutine(SetMatPropValues(matPropValue, (11.0f/12.0f), 0.32f));
            StartCoroutine(SetMatPropValues(matPropValue, (13.0f/12.0f), 0.6f));
            StartCoroutine(SetMatPropValues(matPropValue, (14.0f/12.0f), 1));
        }

        private IEnumerator SetMatPropValues(MaterialPropertyAnimator matPropValue, float timer, float value)
        {
            yield return new WaitForSeconds(timer);
            
            matPropValue.Value = value;
        }
    }
}
