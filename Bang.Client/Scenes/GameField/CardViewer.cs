/*
 * Draws a card on a UI prefab. A backside card makes both images transparent and clears the value.
 * A visible card gets its sprite and, unless it is a Bang card, a suit sprite and a value label.
 * Because the same viewer can show different cards, each path resets the colors and visibility of
 * the elements it relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Bang.Client.SpriteManagers;
using Bang.GameLogic.Cards;


namespace Bang.Client.Scenes.GameField
{
    internal class CardViewer : MonoBehaviour
    {
        [SerializeField] private Image cardImage, suitImage, localizedCardNameCover;
        [SerializeField] private TMP_Text valueText;
        public Card ViewedCard { get; private set; }


        public void ViewCard(Card card)
        {
            // A hidden card leaves ViewedCard unchanged, so it still holds the last visible card
            // shown.
            if (card.CardType == CardType.Backside)
            {
                ViewHiddenCard();
            }
            else
            {
                ViewVisibleCard(card);
            }
        }

        private void ViewHiddenCard()
        {
            Color transparent = new Color(0, 0, 0, 0);
            Sprite hiddenCardSprite = CardSpriteManager.Singleton.GetSprite(CardType.Backside);

            cardImage.sprite = hiddenCardSprite;
            cardImage.color = transparent;
            suitImage.sprite = hiddenCardSprite;
            suitImage.color = transparent;
            valueText.text = "";
            localizedCardNameCover.gameObject.SetActive(false);
        }

        private void ViewVisibleCard(Card card)
        {
            ViewedCard = card;
            Sprite cardSprite = CardSpriteManager.Singleton.GetSprite(card.CardType);
            cardImage.sprite = cardSprite;
            // A hidden card shown before left both images transparent.
            cardImage.color = Color.white;
            suitImage.color = Color.white;

            // Bang cards show no suit, value or name cover.
            if (card.CardType == CardType.Bang)
            {
                valueText.text = "";
                suitImage.gameObject.SetActive(false);
                localizedCardNameCover.gameObject.SetActive(false);
                return;
            }

            Sprite suitSprite = CardSpriteManager.Singleton.GetSprite(card.Suit);
            int value = (int)card.Value;
            // Maps the numeric value to a label: 1 gives "A"; 11, 12 and 13 give "J", "Q" and "K";
            // 7 gives "7"; anything outside 1 to 13 gives an empty string.
            string valueString = value switch
            {
                1 => "A",
                11 => "J",
                12 => "Q",
                13 => "K",
                _ when value >= 2 && value <= 10 => value.ToString(),
                _ => "",
            };
            suitImage.sprite = suitSprite;
            valueText.text = valueString;
            // A Bang card shown before turned these off, a hidden one the name cover.
            suitImage.gameObject.SetActive(true);
            localizedCardNameCover.gameObject.SetActive(true);
        }
    }
}
