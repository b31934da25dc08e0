/*
 * Groups a hand card's drag handler and viewer behind one component. It exposes the viewed card,
 * its drop target and its hand index, and asks the client communication manager to play or discard
 * the card by that index.
 */
using UnityEngine;

using Bang.Networking.ClientSide;
using Bang.GameLogic.Cards;


namespace Bang.Client.Scenes.GameField
{
    internal class CardInHandPrefabManager : MonoBehaviour
    {
        [SerializeField] private CardDragHandler cardDragHandler;
        [SerializeField] private CardViewer cardViewer;
        public GameObject ParentOnEndDrag { get { return cardDragHandler.ParentOnEndDrag; } set { cardDragHandler.ParentOnEndDrag = value; } }
        public Card Card { get { return cardViewer.ViewedCard; } }
        /// <summary>
        /// Recorded at drag start, so it is the card's slot before it left the hand.
        /// </summary>
        public int CardIndexInHand { get { return cardDragHandler.CardIndexInHand; } }


        public void PlayCard()
        {
            ClientCommunicationManager.Singleton.PlayCardFromHand(CardIndexInHand);
        }

        public void DiscardCard()
        {
            ClientCommunicationManager.Singleton.DiscardFromHand(CardIndexInHand);
        }
    }
}
