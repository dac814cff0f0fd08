/*
 * Shows short messages one at a time by fading a canvas group in, holding, and fading out. Pending
 * messages are kept on a stack, so the most recently added one is shown next. A single coroutine
 * drains the stack and clears its handle when done, so ShowMessage starts a new coroutine only if
 * none is running.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
    public class ToastMessage : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TMP_Text textObject;
        public float ShowDuration = 3.0f;
        public float FadeDuration = 0.2f;

        /// <summary>
        /// Last in, first out: if "a" and then "b" are added while another message shows, "b"
        /// appears before "a".
        /// </summary>
        private Stack<string> messageQueue = new Stack<string>();
        private string currentMessage = string.Empty;
        private Coroutine queueCoroutine;

        private void Start()
        {
            canvasGroup.alpha = 0.0f;
            currentMessage = string.Empty;
        }

        /// <summary>
        /// Only the message currently on screen is compared, so the same text still waiting on the
        /// stack can be pushed again.
        /// </summary>
        public void ShowMessage(string message)
        {
            if (string.IsNullOrEmpty(message) || currentMessage == message)
            {
                return;
            }

            messageQueue.Push(message);

            if (queueCoroutine == null)
            {
                queueCoroutine = StartCoroutine(MessageQueueCor());
            }
        }

        /// <summary>
        /// Each message takes FadeDuration to fade in, ShowDuration to hold and FadeDuration to
        /// fade out; with the defaults that is about 0.2 + 3 + 0.2 = 3.4 seconds.
        /// </summary>
        private IEnumerator MessageQueueCor()
        {
            if (messageQueue.Count == 0)
            {
                yield break;
            }

            currentMessage = messageQueue.Pop();
            while (!string.IsNullOrEmpty(currentMessage))
            {
                canvasGroup.alpha = 0.0f;
                textObject.text = currentMessage;

                float delta = 0.0f;
                while (delta < FadeDuration)
                {
                    yield return new WaitForEndOfFrame();

                    delta += Time.deltaTime;
                    canvasGroup.alpha = Mathf.Clamp01(delta / FadeDuration);
                }

                yield return new WaitForSeconds(ShowDuration);

                delta = 0.0f;
                while (delta < FadeDuration)
                {
                    yield return new WaitForEndOfFrame();

                    delta += Time.deltaTime;
                    canvasGroup.alpha = Mathf.Clamp01(1.0f - (delta / FadeDuration));
                }

                // An empty currentMessage ends the loop and also lets a message equal to the last
                // shown one be accepted again.
                currentMessage = messageQueue.Count > 0 ? messageQueue.Pop() : string.Empty;
            }

            // Clearing the handle lets the next ShowMessage start a fresh coroutine.
            queueCoroutine = null;
        }
    }
}
