/*
 * Builds the lobby-list screen from static state read in Start. LobbiesToView becomes one row per
 * lobby. A JoinLobbyStatus other than None shows a localized failure in the overlay and is then
 * reset to None, so it shows once. Buttons open the create and find forms in place of the list,
 * refresh the list or join by messaging the server, or disconnect and return to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;

using System.Collections.Generic;

using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using Bang.Networking.Common;
using Bang.Client.Utils;
using Bang.Client.Scenes.GameField;


namespace Bang.Client.Scenes.LobbiesList
{
    internal class LobbiesListScreen : MonoBehaviour
    {
        [SerializeField] private GameObject lobbyPrefab, lobbiesList, lobbiesListContent;

        [SerializeField] private TableReference localizationTableReference = "LobbiesListLocalizationTable";
        private StringTable _localizationTable;

        [SerializeField] private Button connectButton, createLobbyButton, findLobbyButton, refreshButton, backButton;
        [SerializeField] private CreateLobbyForm createLobbyForm;
        [SerializeField] private FindLobbyForm findLobbyForm;
        [SerializeField] private JoiningLobbyFailedOverlay joiningLobbyFailedOverlay;
        /// <summary>
        /// Read and cleared in Start; None means there is no failure to report.
        /// </summary>
        public static JoinLobbyNetworkMessage.StatusType JoinLobbyStatus { get; set; } = JoinLobbyNetworkMessage.StatusType.None;
        /// <summary>
        /// Null means there is no list to show.
        /// </summary>
        public static ICollection<Lobby> LobbiesToView { get; set; } = null;

        private void Awake()
        {
            // Loaded in Awake so that Start can use it for the failure message.
            _localizationTable = LocalizationSettings.StringDatabase.GetTable(localizationTableReference);
        }

        private void Start()
        {
            if (LobbiesToView != null)
            {
                InstantiateAllLobbies();
            }
            if (JoinLobbyStatus != JoinLobbyNetworkMessage.StatusType.None)
            {
                ViewJoinLobbyFailReason(JoinLobbyStatus);
                JoinLobbyStatus = JoinLobbyNetworkMessage.StatusType.None;
            }
        }

        private void InstantiateAllLobbies()
        {
            foreach (Lobby lobby in LobbiesToView)
            {
                InstantiateLobby(lobby);
            }
        }

        private void ViewJoinLobbyFailReason(JoinLobbyNetworkMessage.StatusType reason)
        {
            StringTableEntry entry = _localizationTable.GetEntry(reason.ToString());
            // A status with no localized entry shows no overlay.
            if (entry != null)
            {
                string errMsg = entry.GetLocalizedString();
                joiningLobbyFailedOverlay.gameObject.SetActive(true);
                joiningLobbyFailedOverlay.ViewErrorMessage(errMsg);
            }
        }

        public void OnConnectButtonClick()
        {
            // Nothing is sent until a row has been selected with a single click.
            if (LobbyPrefab.LastSelectedLobby == null)
            {
                return;
            }
            JoinLobbyNetworkMessage message = new JoinLobbyNetworkMessage()
            {
                LobbyId = LobbyPrefab.LastSelectedLobby.Id
            };
            ClientCommunicationManager.Singleton.SendToServer(message);
        }

        public void OnCreateLobbyButtonClick()
        {
            createLobbyForm.gameObject.SetActive(true);
            lobbiesList.SetActive(false);
        }

        public void OnFindLobbyButtonClick()
        {
            findLobbyForm.gameObject.SetActive(true);
            lobbiesList.SetActive(false);
        }

        public void OnRefreshButtonClick()
        {
            ClientCommunicationManager.Singleton.SendToServer(new ViewLobbiesListNetworkMessage());
        }

        public void OnBackButtonClick()
        {
            ClientCommunicationManager.Singleton.Disconnect();
            // Removes the escape menu, if one exists, before the main menu scene loads.
            if (EscapeMenu.Singleton != null)
            {
                EscapeMenu.Singleton.Destroy();
            }
            SceneManager.LoadScene(ScenesNames.MainMenu);
        }

        private void InstantiateLobby(Lobby lobby)
        {
            // Each row is created under lobbiesListContent and filled from its lobby.
            GameObject lobbyPrefabInstance = Instantiate(lobbyPrefab, lobbiesListContent.transform);
            LobbyPrefab prefabScript = lobbyPrefabInstance.GetComponent<LobbyPrefab>();
            prefabScript.Initialize(lobby);
        }
    }
}
