/*
 * Draws one opponent's seat: nickname, role, a character portrait shifted by current health, an
 * hourglass on their turn, cards in front, and hand cards up to a limit, plus a hover count of the
 * whole hand. GameFieldScreen creates one per opponent and calls Initialize. The highlight follows
 * the pointer. A click sends this opponent's position as the target, but only during the
 * target-choosing phase.
 */
using System.Collections.Generic;
using Bang.Client.Misc;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.Networking.ClientSide;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class OpponentInfoPrefabManager : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        /// <summary>
        ///     How much image is moving in x position for every next health.
        /// </summary>
        [SerializeField] private int xPositionDifferencePerHealth = 25;

        /// <summary>
        /// The limit applies only to hand cards; cards in front are all drawn.
        /// </summary>
        public int cardsInHandRenderLimit = 4;

        [SerializeField] private GameObject cardPrefab;

        [SerializeField] private CharacterViewer characterViewer;

        [SerializeField] private RoleViewer roleViewer;

        [SerializeField] private GameObject cardsInHand;
        [SerializeField] private GameObject cardsInFront;
        [SerializeField] private GameObject allCards;

        [SerializeField] private GameObject chosenHighlight;

        [SerializeField] private TMP_Text nicknameText;

        [SerializeField] private Image hourglassIcon;

        [SerializeField] private OpponentCardsInHandCountViewer cardsInHandCountViewer;
        
        public Player Opponent { get; private set; }


        public void Initialize(Player opponent, bool isInTurn)
        {
            hourglassIcon.gameObject.SetActive(isInTurn);
            
            Opponent = opponent;
            
            ViewHealth(opponent.CurrentHealth);
            ViewCharacterImage(opponent.Character, isInTurn);
            ViewRole(opponent.Role);
            
            // The count text shows the full hand size, even when fewer cards are drawn.
            cardsInHandCountViewer.SetCardsCountText(opponent.CardsInHand.Count);

            // An opponent with no cards at all gets the whole card area hidden instead of two
            // empty rows.
            if (opponent.CardsInFront.Count == 0 && opponent.CardsInHand.Count == 0)
            {
                allCards.SetActive(false);
            }
            else
            {
                ViewCardsInFront(opponent.CardsInFront);
                ViewCardsInHand(opponent.CardsInHand);
            }

            ViewNickname(opponent.Nickname);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            chosenHighlight.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            chosenHighlight.SetActive(true);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks in any other phase are ignored.
            if (GameFieldScreen.Singleton.CurrentGameField.TurnPhase != TurnPhase.ChoosingTarget) return;

            ClientCommunicationManager.Singleton.ChooseTarget(Opponent.PositionInGameField);
        }

        private void ViewHealth(int health)
        {
            // With the default 25 per health and 4 health, the portrait and hourglass move 100
            // units left. Because the shift is subtracted from their current position, each call
            // moves them again.
            var movement = new Vector3(xPositionDifferencePerHealth * health, 0);

            //We need to subtract from current position, because we've used .localPosition.
            characterViewer.gameObject.transform.localPosition -= movement;
            hourglassIcon.gameObject.transform.localPosition -= movement;
        }

        private void ViewCharacterImage(Character character, bool isInTurn)
        {
            characterViewer.ViewCharacter(character.CharacterType, isInTurn);
            
            // The current player's panel is moved out of its seat slot to the root and made the
            // last sibling, so it draws on top of the other UI under that root.
            if (isInTurn)
            {
                transform.SetParent(transform.root);
                transform.SetAsLastSibling();
            }
        }

        private void ViewRole(RoleType role)
        {
            roleViewer.ViewRole(role);
        }

        private void ViewNickname(string nickname)
        {
            nicknameText.text = nickname;
        }

        private void ViewCardsInFront(List<Card> cards)
        {
            // int.MaxValue means no limit for cards in front.
            InstantiateCards(cards, cardsInFront.transform, int.MaxValue);
        }

        private void ViewCardsInHand(List<Card> cards)
        {
            InstantiateCards(cards, cardsInHand.transform, cardsInHandRenderLimit);
        }

        private void InstantiateCards(List<Card> cards, Transform parent, int countLimit = int.MaxValue)
        {
            for (var i = 0; i < cards.Count; i++)
            {
                // Drawing stops at the limit. With six hand cards and a limit of 4, only the first
                // four are created.
                if (i >= countLimit) break;

                Card card = cards[i];

                GameObject cardInHand = Instantiate(cardPrefab, parent);
                CardViewer cardViewer = cardInHand.GetComponentInChildren<CardViewer>();

                if (cardViewer != null)
                {
                    cardViewer.ViewCard(card);
                }
            }
        }
    }
}
