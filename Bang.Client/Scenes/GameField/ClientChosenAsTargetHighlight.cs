/*
 * Highlights the local player's own area while a target is being chosen, and lets a click send
 * that player as the target. Hover and click check the current turn phase on GameFieldScreen's
 * game field; leaving the area always removes the highlight.
 */
using Bang.GameLogic;
using Bang.Networking.ClientSide;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class ClientChosenAsTargetHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IPointerClickHandler
    {
        [SerializeField]
        private Image chosenHighlight;

        public void OnPointerExit(PointerEventData eventData)
        {
            if (chosenHighlight.enabled)
            {
                chosenHighlight.enabled = false;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            var gameField = GameFieldScreen.Singleton.CurrentGameField;
            // The highlight appears only in the ChoosingTarget phase; in any other phase, hovering
            // shows nothing.
            if (gameField.TurnPhase == TurnPhase.ChoosingTarget)
            {
                chosenHighlight.enabled = true;   
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var gameField = GameFieldScreen.Singleton.CurrentGameField;
            if (gameField.TurnPhase == TurnPhase.ChoosingTarget)
            {
                // The target sent is the receiving client's own position on the field.
                ClientCommunicationManager.Singleton.ChooseTarget(gameField.ReceiverClientPlayerPosition);
            }
        }
    }
}
