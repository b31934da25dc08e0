/*
 * Receives hand cards dropped on the game field and asks the server to play them, or to discard
 * them during the discard phase. One instance is reached through Singleton; drag handlers activate
 * it at drag start and deactivate it at drag end. Accepting a drop sets the card's ParentOnEndDrag
 * to the last-played-card display, so the drag handler moves the card there when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Bang.Client.Scenes.GameField
{
    internal class CardDropArea : MonoBehaviour, IDropHandler
    {
        [SerializeField] private bool enabledByDefault;
        [SerializeField] private GameObject lastPlayedCardDisplay;

        public static CardDropArea Singleton { get; private set; }
        public CardInHandPrefabManager LastDroppedCardManager { get; private set; }


        public void OnDrop(PointerEventData eventData)
        {
            CardInHandPrefabManager cardInHandManager = eventData.pointerDrag.GetComponent<CardInHandPrefabManager>();
            if (cardInHandManager == null)
            {
                return;
            }
            // The drop is ignored while the display holds more than one child or when it is not
            // this client's turn; ParentOnEndDrag then stays null and the card returns to the
            // hand.
            if (ServerProcessingPreviouslyDroppedCard() || !IsPlayerTurn())
            {
                return;
            }
            LastDroppedCardManager = cardInHandManager;
            cardInHandManager.ParentOnEndDrag = lastPlayedCardDisplay;
            // The current turn phase decides whether the server is asked to discard or to play the
            // card.
            if (GameFieldScreen.Singleton.CurrentGameField.TurnPhase == GameLogic.TurnPhase.DiscardingCards)
            {
                DiscardLastDroppedCard();
            }
            else
            {
                PlayLastDroppedCard();
            }
        }

        public void OnCardBeginDrag()
        {
            gameObject.SetActive(true);
        }

        public void OnCardEndDrag()
        {
            gameObject.SetActive(false);
        }


        private void Awake()
        {
            // A second instance destroys only this component and leaves its GameObject.
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }
            Singleton = this;
            gameObject.SetActive(enabledByDefault);
        }


        private bool IsPlayerTurn()
        {
            GameLogic.GameField gameField = GameFieldScreen.Singleton.CurrentGameField;
            return gameField.CurrentPlayerPosition == gameField.ReceiverClientPlayerPosition;
        }

        private bool ServerProcessingPreviouslyDroppedCard()
        {
            return (lastPlayedCardDisplay.transform.childCount > 1);
        }

        private void PlayLastDroppedCard()
        {
            LastDroppedCardManager.PlayCard();
        }

        private void DiscardLastDroppedCard()
        {
            LastDroppedCardManager.DiscardCard();
        }
    }
}
