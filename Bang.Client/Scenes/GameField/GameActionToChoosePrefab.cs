/*
 * One selectable entry in ChooseGameActionOverlay. Initialize shows the action's localized name.
 * OnClick, allowed only on this client's turn, moves a green outline from the previous selection
 * to this entry. It also stores the entry in the static LastSelectedPrefab, which the overlay's
 * done button reads.
 */
using Bang.Client.Localization;
using Bang.GameLogic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class GameActionToChoosePrefab : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text actionText;

        /// <summary>
        /// Static and shared by all entries, so only one action can be selected at a time.
        /// </summary>
        public static GameActionToChoosePrefab LastSelectedPrefab { get; private set; }

        public void Initialize(GameAction action)
        {
            actionText.text = GameActionLocalization.GetLocalizedString(action.ActionType);
        }

        public void OnClick()
        {
            GameLogic.GameField gameField = GameFieldScreen.Singleton.CurrentGameField;
            // Clicks during another player's turn are ignored, leaving the selection unchanged.
            if (!gameField.IsReceiverClientTurn())
            {
                return;
            }

            if (LastSelectedPrefab != null)
            {
                Destroy(LastSelectedPrefab.GetComponent<Outline>());
            }
            LastSelectedPrefab = this;

            // The selection is marked by adding an Outline component, a 4 by 4 pixel green edge,
            // and is cleared by destroying that component.
            Outline outline = LastSelectedPrefab.gameObject.AddComponent<Outline>();
            outline.effectColor = Color.green;
            outline.effectDistance = new Vector2(4, 4);
        }
    }
}
