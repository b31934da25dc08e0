/*
 * Shows the draw step where a card is drawn to decide an effect. StartDrawForEffect shows the
 * drawn card when there is one. On this client's turn it also moves the drawing deck and the
 * client's character into the overlay, and shows the OK button once a card has been drawn. It then
 * shows what the draw is for: the character ability if one is in effect, otherwise the card in
 * effect.
 */
using Bang.Client.SpriteManagers;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class DrawForEffectOverlay : MonoBehaviour
    { 
        [SerializeField]
        private GameObject drawingDeck;

        [SerializeField]
        private GameObject clientCharacter;

        [SerializeField]
        private Button okButton;

        [SerializeField]
        private CardViewer cardToDrawFor;

        [SerializeField]
        private Image characterAbilityToDrawFor;

        [SerializeField] 
        private CardViewer drawnCardViewer;

        [SerializeField] 
        private GameObject drawnCardContainer;

        public void StartDrawForEffect(GameLogic.GameField gameField)
        {
            bool isCardDrawnForEffectShown = TryViewDrawnCard(gameField.CardDrawnForEffect);
            // Only the in-turn client gets the deck, its character, and the OK button; other
            // clients see just the drawn card and its reason.
            if (gameField.IsReceiverClientTurn())
            {
                ViewDrawingDeck();
                ViewClientCharacter();
                if (isCardDrawnForEffectShown)
                {
                    // The OK button appears only after a real card has been drawn.
                    okButton.gameObject.SetActive(true);
                }
            }
            
            // A character ability takes precedence: when one is set, the card in effect is not
            // shown.
            if (gameField.CharacterAbilityInEffect != null)
            {
                ViewCharacterAbilityToDrawFor(gameField.CharacterAbilityInEffect);
                return;
            }

            if (gameField.CardInEffect != null)
            {
                ViewCardToDrawFor(gameField.CardInEffect);
            }
        }

        private void ViewCardToDrawFor(Card card)
        {
            cardToDrawFor.gameObject.SetActive(true);
            cardToDrawFor.ViewCard(card);
        }

        private void ViewCharacterAbilityToDrawFor(Character character)
        {
            characterAbilityToDrawFor.gameObject.SetActive(true);
            Sprite characterAbilitySprite = CharacterSpriteManager.Singleton.GetSprite(character);
            characterAbilityToDrawFor.sprite = characterAbilitySprite;
        }

        private bool TryViewDrawnCard(Card card)
        {
            // NoneCard is handled like null, meaning no card has been drawn yet.
            if (card == null || card is NoneCard)
            {
                return false;
            }

            drawnCardContainer.SetActive(true);
            drawnCardViewer.ViewCard(card);
            return true;
        }

        private void ViewDrawingDeck()
        {
            // SetParent with true keeps the deck's world position while it moves under the
            // overlay.
            drawingDeck.transform.SetParent(transform, true);
            drawingDeck.transform.SetSiblingIndex(1);
        }

        private void ViewClientCharacter()
        {
            clientCharacter.transform.SetParent(transform, true);
            // Runs after ViewDrawingDeck, so the character takes index 1 and pushes the deck to
            // index 2.
            clientCharacter.transform.SetSiblingIndex(1);
        }
    }
}
