/*
 * Lets the in-turn player pick one of several game actions. StartGameActionChoice creates one
 * GameActionToChoosePrefab per action under the display, or hides the overlay when there are none.
 * The done button is shown only on this client's turn. It sends the selected prefab's sibling
 * index, which is read from GameActionToChoosePrefab's static selection, as the chosen action
 * index.
 */
using System.Collections.Generic;
using Bang.Client.Localization;
using Bang.GameLogic;
using Bang.Networking.ClientSide;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class ChooseGameActionOverlay : MonoBehaviour
    {
        [SerializeField]
        private GameObject actionToChoosePrefab;
        [SerializeField]
        private GameObject actionsToChooseDisplay;
        [SerializeField]
        private Button doneButton;

        private void Awake()
        {
            // Needs GameFieldScreen.Singleton and its current game field to exist when this
            // overlay wakes.
            GameLogic.GameField gameField = GameFieldScreen.Singleton.CurrentGameField;
            doneButton.gameObject.SetActive(gameField.IsReceiverClientTurn());
        }

        public void StartGameActionChoice(List<GameAction> actions)
        {
            // Null and empty lists are treated alike: the overlay simply hides.
            if (actions == null || actions.Count == 0)
            {
                Debug.Log("Deactivating choose game action overlay");
                gameObject.SetActive(false);
                return;
            }

            // Prefabs are added in list order, so each sibling index matches the action's index in
            // actions as long as the display starts empty.
            for (int i = 0; i < actions.Count; i++)
            {
                GameActionToChoosePrefab prefab = Instantiate(actionToChoosePrefab, 
                    actionsToChooseDisplay.transform)
                    .GetComponent<GameActionToChoosePrefab>();
                if (prefab != null)
                {
                    prefab.Initialize(actions[i]);
                }
            }
        }

        public void OnDoneButtonClick()
        {
            // Clicking done with nothing selected does nothing.
            if (GameActionToChoosePrefab.LastSelectedPrefab == null)
            {
                return;
            }

            int indexOfSelectedPrefab = GameActionToChoosePrefab.LastSelectedPrefab.transform.GetSiblingIndex();
            ClientCommunicationManager.Singleton.ChooseAction(indexOfSelectedPrefab);
            // Hiding the button after sending prevents a second choice from being submitted.
            doneButton.gameObject.SetActive(false);
        }
    }
}
