/*
 * Drives the connect-and-join step before the lobby list. Start opens a connection to the server
 * picked on the server list screen. Update polls until the connection is up, then sends one join
 * request with the saved nickname and authenticator. Networking code then calls OnJoinSuccess,
 * which asks for the lobby list, or OnJoinFailure, which shows a localized reason. The back button
 * disconnects and returns to the main menu.
 */
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

namespace Bang.Client.Scenes.ConnectingToServer
{
    internal class ConnectingToServerScreen : MonoBehaviour
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private TMP_Text connectionStateText;

        [SerializeField]
        private TableReference localizationTableReference = "ConnectingToServerLocalizationTable";

        [SerializeField]
        private LocalizedString joiningTheServerFailedLocalized;
    
        public static ConnectingToServerScreen Singleton { get; private set; }

        /// <summary>
        /// Makes sure the join request is sent once per visit to this screen, even though Update
        /// runs every frame.
        /// </summary>
        private bool _joinServerRequestSent;
        private StringTable _localizationTable;

        public void OnJoinSuccess()
        {
            ClientCommunicationManager.Singleton.SendToServer(new ViewLobbiesListNetworkMessage());
        }

        public void OnJoinFailure(JoinServerNetworkMessage.FailReasonType failReason)
        {
            // Shows the failure prefix, ": ", and the reason text looked up by the enum name. If
            // that entry is missing, the null-conditional leaves only the prefix and ": ".
            connectionStateText.text = joiningTheServerFailedLocalized.GetLocalizedString() + ": " +
                                       _localizationTable.GetEntry(failReason.ToString())?.GetLocalizedString();
        }

        public void OnBackButtonClick()
        {
            ClientCommunicationManager.Singleton.Disconnect();
            ClientView.ViewMainMenu();
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                // Unlike CreditsViewer, only this component is destroyed, not its GameObject.
                Destroy(this);
                return;
            }

            Singleton = this;
            // Loaded in Awake, which runs before Start, so the table is ready before a connection
            // is attempted.
            _localizationTable = LocalizationSettings.StringDatabase.GetTable(localizationTableReference);
        }

        private void Start()
        {
            ClientCommunicationManager.Singleton.Connect(Scenes.ServerList.ServerListScreen.SelectedServerRecord);
            // Reset here so a freshly loaded screen always sends its own join request.
            _joinServerRequestSent = false;
        }

        private void Update()
        {
            // The join request waits until Connected reports true, so it is never sent before the
            // connection is open.
            if (ClientCommunicationManager.Singleton.Connected && !_joinServerRequestSent)
            {
                ClientCommunicationManager.Singleton.SendToServer(new JoinServerNetworkMessage
                {
                    Nickname = Scenes.Settings.GameSettingsForm.GameSettings.Nickname,
                    Authenticator = Scenes.Settings.GameSettingsForm.GameSettings.Authenticator,
                });
                _joinServerRequestSent = true;
            }
        }
    } 
}            
