/*
 * Shows the end-of-game result: a localized victory message and the role cards of the winning
 * side. StartGameOver uses the game-over turn phase both as the text key and to choose which role
 * viewers to show. The OK button tells the server the player has seen the result.
 */
using Bang.Client.Misc;
using Bang.GameLogic;
using Bang.GameLogic.Roles;
using Bang.Networking.ClientSide;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Bang.Client.Scenes.GameField
{
    internal class GameOverOverlay : MonoBehaviour
    { 
        [SerializeField]
        private RoleViewer sheriffViewer;

        [SerializeField]
        private RoleViewer outlawViewer;

        [SerializeField]
        private RoleViewer renegadeViewer;

        [SerializeField]
        private RoleViewer deputyViewer;

        [SerializeField]
        private TMP_Text victoryText;

        [SerializeField]
        private TableReference localizationTableReference = "GameFieldLocalizationTable";
        private StringTable _localizationTable;

        private void Awake()
        {
            // Must run before StartGameOver, which reads this table.
            _localizationTable = LocalizationSettings.StringDatabase.GetTable(localizationTableReference);
        }

        public void StartGameOver(TurnPhase gameOverTurnPhase)
        {
            ViewLocalizedVictoryText(gameOverTurnPhase);
            ViewRoleThatWon(gameOverTurnPhase);
        }

        public void OnOkButtonClick()
        {
            ClientCommunicationManager.Singleton.ConfirmGameOver();
        }

        private void ViewLocalizedVictoryText(TurnPhase turnPhase)
        {
            // The key is the turn phase name, e.g. TurnPhase.OutlawsVictory looks up
            // "OutlawsVictory"; with no entry, the whole overlay hides.
            StringTableEntry localizedText = _localizationTable.GetEntry(turnPhase.ToString());
            if (localizedText == null)
            {
                gameObject.SetActive(false);
                return;
            }

            victoryText.text = localizedText.GetLocalizedString();
        }

        private void ViewRoleThatWon(TurnPhase turnPhase)
        {
            if (turnPhase == TurnPhase.OutlawsVictory)
            {
                outlawViewer.gameObject.SetActive(true);
            } 
            else if (turnPhase == TurnPhase.RenegadeVictory)
            {
                renegadeViewer.gameObject.SetActive(true);
            }
            else if (turnPhase == TurnPhase.SheriffAndDeputiesVictory)
            {
                // A sheriff-side win shows two cards, the sheriff and the deputy.
                sheriffViewer.gameObject.SetActive(true);
                deputyViewer.gameObject.SetActive(true);
            }
            else
            {
                // Any phase that is not one of the three victory phases hides the overlay.
                gameObject.SetActive(false);
            }
        }
    }
}
