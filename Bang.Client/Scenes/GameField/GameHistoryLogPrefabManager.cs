/*
 * Fills one game-history entry with a sentence built from a GameLog. It starts as the localized
 * player word, the nickname and the localized log type. Choosing a target adds the target's
 * nickname, choosing an action adds the localized action name, and card logs add the card. Every
 * other log type ends with a full stop. Nicknames come from GameFieldScreen's current field, with
 * the log's positions used as indices into Players.
 */
using Bang.Client.Localization;
using Bang.GameLogic.Cards;
using Bang.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Bang.Client.Scenes.GameField
{
    internal class GameHistoryLogPrefabManager : MonoBehaviour
    {
        [SerializeField] private TableReference localizationTableReference = "GameLogLocalizationTable";

        [SerializeField] private TMP_Text logText;

        [SerializeField] private LocalizedString playerLocalizedString;
        [SerializeField] private LocalizedString unknownCardLocalizedString;

        /// <summary>
        /// Static and loaded on the first ViewLog, so every entry reuses the same table.
        /// </summary>
        private static StringTable s_localizationTable;


        public void ViewLog(GameLog log)
        {
            SetupLocalizationTable();

            Bang.GameLogic.GameField gameField = GameFieldScreen.Singleton.CurrentGameField;

            var playerNickname = gameField.Players[log.PlayerPosition].Nickname;

            // The log type's enum name is the table key.
            string logTypeLocalizedString = s_localizationTable.GetEntry(log.LogType.ToString()).GetLocalizedString();

            var complexLogTextBegin = playerLocalizedString.GetLocalizedString() + " " + playerNickname + " " +
                                      logTypeLocalizedString;

            if (log.LogType == GameLogType.ChooseTarget)
            {
                string targetNickname = gameField.Players[log.TargetPosition].Nickname;
                logText.text = complexLogTextBegin + ": " + targetNickname + ".";
            }
            else if (log.LogType == GameLogType.ChooseGameAction)
            {
                logText.text = complexLogTextBegin + ": " +
                               GameActionLocalization.GetLocalizedString(log.GameActionType) + ".";
            }
            else if (log.LogType == GameLogType.PlayCardFromHand
                     || log.LogType == GameLogType.UseCardInFront
                     || log.LogType == GameLogType.ChooseCard
                     || log.LogType == GameLogType.DiscardFromHand)
            {
                // CardType.None is written as the localized unknown-card text. Any other type is
                // written as its enum name, without localization.
                if (log.CardType == CardType.None)
                {
                    logText.text = complexLogTextBegin + ": " + unknownCardLocalizedString.GetLocalizedString();
                }
                else
                {
                    logText.text = complexLogTextBegin + ": " + log.CardType.ToString();
                }
            }
            else
            {
                logText.text = complexLogTextBegin + ".";
            }
        }

        private void SetupLocalizationTable()
        {
            if (s_localizationTable == null)
            {
                s_localizationTable = LocalizationSettings.StringDatabase.GetTable(localizationTableReference);
            }
        }
    }
}
