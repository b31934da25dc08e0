/*
 * Shows a role card: its sprite, a localized description, or a face-down backside when the role is
 * Unknown. All instances share one static string table, loaded by whichever instance wakes first.
 * PlayerRole and GameOverOverlay use several viewers to show revealed and hidden roles.
 */
using Bang.Client.SpriteManagers;
using Bang.GameLogic.Roles;
using UnityEngine;
using UnityEngine.UI;
using Bang.Client.Localization;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Bang.Client.Misc
{
    internal class RoleViewer : MonoBehaviour
    {
        [SerializeField]
        private TableReference roleLocalizationTableReference = "RoleLocalizationTable";

        [SerializeField]
        private GameObject roleBackside;

        [SerializeField]
        private Image roleImage;

        [SerializeField]
        private TMP_Text roleDescriptionText;

        [SerializeField]
        private TMP_Text roleNameText;

        /// <summary>
        /// Static, so once set it persists across scenes; the table reference on instances that
        /// wake later is never used.
        /// </summary>
        private static StringTable _roleLocalizationTable;

        private void Awake()
        {
            if (_roleLocalizationTable == null)
            {
                _roleLocalizationTable = LocalizationSettings.StringDatabase.GetTable(roleLocalizationTableReference);
            }
        }

        public void ViewRole(RoleType role)
        {
            // For Unknown, only the backside is shown and the description cleared; the role image
            // keeps whatever sprite it had.
            if (role == RoleType.Unknown)
            {
                roleDescriptionText.text = "";
                roleBackside.SetActive(true);
                return;
            }

            roleBackside.SetActive(false);
            Sprite sprite = RoleSpriteManager.Singleton.GetSprite(role);
            roleImage.sprite = sprite;

            
            // The key is the role name plus "Description", e.g. RoleType.Sheriff looks up
            // "SheriffDescription".
            StringTableEntry localizedDescription = _roleLocalizationTable.GetEntry(role.ToString() + "Description");
            // With no entry, the sprite stays shown but the description is blanked.
            if (localizedDescription == null)
            {
                roleDescriptionText.text = "";
                return;
            }

            roleDescriptionText.text = localizedDescription.GetLocalizedString();
        }
    }
}
