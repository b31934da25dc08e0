/*
 * Shows the localized description text for a character. The string table is resolved once in Awake
 * from a serialized table reference, and each ViewDescription call looks up the character's enum
 * name as its key.
 */
using Bang.GameLogic.Characters;
using UnityEngine;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Bang.Client.Misc
{
    internal class CharacterDescription : MonoBehaviour 
    {
        [SerializeField] 
        private TableReference characterLocalizationTableReference = "CharacterLocalizationTable";
    
        [SerializeField]
        private TMP_Text characterDescriptionText;
    
        [SerializeField]
        private GameObject descriptionScrollView;

        private StringTable _characterLocalizationTable;

        private void Awake()
        {
            // The guard means the table is fetched only once, even if Awake logic is triggered
            // again.
            if (_characterLocalizationTable == null)
            {
                _characterLocalizationTable = LocalizationSettings.StringDatabase
                    .GetTable(characterLocalizationTableReference);
            }
        }

        public void ViewDescription(CharacterType characterType)
        {
            // For example, CharacterType.X needs an entry keyed "X" in this table.
            StringTableEntry localizedText = _characterLocalizationTable.GetEntry(characterType.ToString());
            // A missing entry clears the text instead of leaving the previous character's
            // description visible.
            if (localizedText == null)
            {
                characterDescriptionText.text = "";
                return;
            }

            characterDescriptionText.text = localizedText.GetLocalizedString();
        }
    }                
}
