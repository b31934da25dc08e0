/*
 * Shows the cards a player may pick from and sends the pick to the server by position.
 * GameFieldScreen activates the overlay and calls StartCardChoice with the current field's list.
 * Each card becomes a child of the container, and the Done button reports the sibling index of the
 * card last selected through CardToChoosePrefab.
 */
using System.Collections.Generic;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.Networking.ClientSide;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class ChooseCardOverlay : MonoBehaviour
    {
        [SerializeField] private GameObject cardToChoosePrefab;
        [SerializeField] private GameObject cardsToChoose;

        [SerializeField] private Button doneButton;

        private GameObject _lastSelectedCard;


        private void Awake()
        {
            Bang.GameLogic.GameField gameField = GameFieldScreen.Singleton.CurrentGameField;
            // The Done button is shown only on the receiving client's turn, so other players see
            // the choices but cannot submit one.
            doneButton.gameObject.SetActive(gameField.IsReceiverClientTurn());
        }

        public void StartCardChoice(List<Card> cards)
        {
            // A null or empty list hides the overlay again, even though GameFieldScreen has just
            // activated it.
            if (cards == null || cards.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            for (var i = 0; i < cards.Count; i++)
            {
                GameObject cardObject = Instantiate(cardToChoosePrefab, cardsToChoose.transform);
                var prefabManager = cardObject.GetComponent<CardToChoosePrefab>();

                if (prefabManager != null)
                {
                    prefabManager.Initialize(cards[i]);
                }
            }
        }

        public void OnDoneButtonClick()
        {
            if (CardToChoosePrefab.LastSelectedCard == null) return;

            // The sibling index is used as the list index, so this relies on the container's
            // children being in the same order as the list given to StartCardChoice.
            int indexInCardsToChooseList = CardToChoosePrefab.LastSelectedCard.transform.GetSiblingIndex();
            ClientCommunicationManager.Singleton.ChooseCard(indexInCardsToChooseList);

            doneButton.gameObject.SetActive(false);
        }
    }
}
