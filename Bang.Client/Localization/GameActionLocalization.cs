/*
 * Maps a game action type to its text in the current language. It looks the action's enum name up
 * as a key in one shared string table, which is fetched once when the class is first used.
 */
using Bang.Client.Localization;
using Bang.GameLogic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Bang.Client.Localization
{
    public static class GameActionLocalization
    {
        private static readonly string TABLE_NAME = "GameActionsLocalizationTable";
        /// <summary>
        /// Runs once, in the static initializer, so every later call reuses this same table object.
        /// </summary>
        private static StringTable s_localizationTable = LocalizationSettings.StringDatabase.GetTable(TABLE_NAME);

        public static string GetLocalizedString(GameActionType gameActionType)
        {
            // The key is the enum member's name, so a GameActionType value needs a table entry
            // whose key is spelled exactly the same.
            return s_localizationTable.GetEntry(gameActionType.ToString()).GetLocalizedString();
        }
    }
}
