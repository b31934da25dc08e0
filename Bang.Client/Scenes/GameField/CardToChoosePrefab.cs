/*
 * Shows one card offered for choosing. A click during this client's turn marks it as the single
 * selected card with a green outline and removes the outline from the previous choice.
 */
using UnityEngine;
using UnityEngine.UI;

using Bang.GameLogic.Cards;


namespace Bang.Client.Scenes.GameField
{
    internal class CardToChoosePrefab : MonoBehaviour
    {
        [SerializeField] private CardViewer cardViewer;
        /// <summary>
        /// Shared by all instances, so only one card is selected at a time.
        /// </summary>
        public static CardToChoosePrefab LastSelectedCard { get; private set; } = null;


        public void Initialize(Card card)
        {
            cardViewer.ViewCard(card);
        }

        public void OnClick()
        {
            // Clicks outside this client's turn change nothing.
            if (!GameFieldScreen.Singleton.CurrentGameField.IsReceiverClientTurn())
            {
                return;
            }
            if (LastSelectedCard != null)
            {
                Destroy(LastSelectedCard.cardViewer.GetComponent<Outline>());
            }
            LastSelectedCard = this;
            Outline outline = LastSelectedCard.cardViewer.gameObject.AddComponent<Outline>();
            outline.effectColor = Color.green;
            outline.effectDistance = new Vector2(4, 4);
        }
    }
}
