/*
 * Notice that fades out linearly after each activation and then hides itself; a click hides it
 * early.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.LobbyScene
{
    internal class LobbyIdCopiedToClipboardMessage : MonoBehaviour
    {
        [SerializeField] private Image messageBackground;
        [SerializeField] private TMP_Text messageText;

        /// <summary>
        /// Length of the fade in milliseconds. The notice is fully opaque at activation and is
        /// hidden once this much time has passed.
        /// </summary>
        public double disableDelayMs = 2000; // 2 seconds

        private DateTime _enabledTime;

        private void OnEnable()
        {
            // Reset on every activation, so showing the notice again replays the whole fade.
            _enabledTime = DateTime.Now;
        }
        
        private void Update()
        {
            TimeSpan difference = DateTime.Now - _enabledTime;
            double differenceMs = difference.TotalMilliseconds;
            if (differenceMs >= disableDelayMs)
            {
                gameObject.SetActive(false);
                return;
            }

            // Linear fade from 1 to 0. With the default 2000 ms, 500 ms after activation gives 1 -
            // 500/2000 = 0.75, and background and text get the same alpha.
            float alpha = (float)(1 - (differenceMs / disableDelayMs));
            Color newBackgroundColor = messageBackground.color;
            newBackgroundColor.a = alpha;
            messageBackground.color = newBackgroundColor;

            Color newTextColor = messageText.color;
            newTextColor.a = alpha;
            messageText.color = newTextColor;
        }

        public void OnClick()
        {
            gameObject.SetActive(false);
        }
    }
}
