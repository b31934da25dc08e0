/*
 * Keeps a single scrolling list of game-log entries across scene loads. AddNewLog appends an entry
 * rendered by GameHistoryLogPrefabManager and trims the oldest one once the count is over the
 * limit. It keeps the view pinned to the newest entry only if the reader was already at the bottom
 * or no scrollbar was showing. Pinning waits for the end of the frame, rebuilds the layout, waits
 * one more frame, and then sets the position.
 */
using System.Collections;
using Bang.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class GameHistoryViewer : MonoBehaviour
    {
        [SerializeField] private ScrollRect gameHistoryScrollView;

        [SerializeField] private GameObject gameHistoryLogPrefab;

        /// <summary>
        /// The entry count above which the oldest entry is removed; at most one entry is removed
        /// per added log.
        /// </summary>
        [SerializeField] private int maxGameLogs = 500;

        public static GameHistoryViewer Singleton { get; private set; }


        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            if (Singleton == null)
            {
                Singleton = this;
                DontDestroyOnLoad(gameObject);
                // A new history starts scrolled to the bottom.
                SnapScrollbarToBottom();
            }
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        public void Destroy()
        {
            Destroy(Singleton.gameObject);
        }

        public void OnGameHistoryButtonClick()
        {
            bool gameHistoryActiveNow = gameHistoryScrollView.gameObject.activeSelf;
            gameHistoryScrollView.gameObject.SetActive(!gameHistoryActiveNow);
            // The list snaps to the bottom on every toggle, whether it is being opened or closed.
            SnapScrollbarToBottom();
        }

        public void AddNewLog(GameLog log)
        {
            RectTransform content = gameHistoryScrollView.content;

            if (content.childCount > maxGameLogs)
            // Delete first log after content's childCount hits maximum (handle overflow too).
            {
                Destroy(content.GetChild(0).gameObject);
            }

            // I used scrollbar bool conditions before resizing content below (because right after we instantiate new log,
            // scrollbar position and active state gets changed)
            bool scrollbarAtBottom = gameHistoryScrollView.verticalNormalizedPosition < 0.000001;
            // A ScrollRect's vertical normalized position of 0 is the bottom, so the tiny
            // threshold above checks whether the reader is at the bottom. A hidden scrollbar means
            // the content did not overflow.
            bool scrollbarIsActive = gameHistoryScrollView.verticalScrollbar.gameObject.activeSelf;

            GameObject gameLogGameObject = Instantiate(gameHistoryLogPrefab, gameHistoryScrollView.content);
            var gameHistoryLogPrefabManager = gameLogGameObject.GetComponent<GameHistoryLogPrefabManager>();
            gameHistoryLogPrefabManager.ViewLog(log);

            // Positions scrollbar correctly after all content resizing.
            StartCoroutine(OnNewLogAddedCoroutine(scrollbarAtBottom, scrollbarIsActive));
        }

        private IEnumerator OnNewLogAddedCoroutine(bool scrollbarAtBottom, bool scrollbarActiveBeforeAddingLog)
        {
            // Waiting for the end of the frame lets the new entry exist before the layout is
            // forced to its final size.
            yield return new WaitForEndOfFrame();

            LayoutRebuilder.ForceRebuildLayoutImmediate(gameHistoryScrollView.content);

            // Snaps when the scrollbar was hidden or the reader was at the bottom. Otherwise the
            // position the reader scrolled to is kept.
            if (!scrollbarActiveBeforeAddingLog | scrollbarAtBottom) // stick scrollbar to bottom
            {
                // The snap is delayed one more end of frame, so it applies after the rebuilt
                // layout has settled.
                StartCoroutine(SnapScrollbarToBottomCoroutine());
            }
        }

        private IEnumerator SnapScrollbarToBottomCoroutine()
        {
            yield return new WaitForEndOfFrame();

            SnapScrollbarToBottom();
        }

        private void SnapScrollbarToBottom()
        {
            gameHistoryScrollView.verticalNormalizedPosition = 0.0f;
        }
    }
}
