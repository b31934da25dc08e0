/*
 * Shows the lobby the client is in, from the static LobbyToView: its id, one icon per player and
 * buttons chosen by the local player's role. The first four players go in the upper row and the
 * rest below. The local player is found by matching nicknames against the settings nickname. The
 * host gets start and settings buttons; others get a ready toggle labelled with their current
 * state. Buttons send start, ready and leave messages to the server. Singleton holds one instance
 * and is cleared when that instance is destroyed.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using TMPro;

using Bang.Networking.Common;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using Bang.Client.Scenes.Settings;


namespace Bang.Client.Scenes.LobbyScene
{
    internal class LobbyScreen : MonoBehaviour
    {
        /// <summary>
        /// Players at index 0 to 3 go to the upper group; with six players, indices 4 and 5 go to
        /// the lower group.
        /// </summary>
        private static readonly int _upperPlayersGroupLimit = 4;

        [SerializeField] private GameObject playerInLobbyPrefab;
        [SerializeField] private HorizontalLayoutGroup upperPlayersGroup, lowerPlayersGroup;
        [SerializeField] private TMP_Text lobbyIdText, readyButtonText;
        [SerializeField] private Button lobbySettingsButton, lobbyIdButton, startGameButton, readyButton, leaveLobbyButton;
        [SerializeField] private ChangeLobbySettingsForm changeLobbySettingsForm;
        [SerializeField] private GotKickedPopup gotKickedPopup;
        [SerializeField] private LobbyIdCopiedToClipboardMessage lobbyIdCopiedToClipboardMessage;

        [SerializeField] private LocalizedString readyLocalizedString, notReadyLocalizedString;

        /// <summary>
        /// Only this class can read it; other code can only assign it.
        /// </summary>
        public static Lobby LobbyToView { private get; set; }

        public static LobbyScreen Singleton { get; private set; }


        public void ViewGotKickedPopup()
        {
            gotKickedPopup.gameObject.SetActive(true);
        }

        public void OnLobbySettingsButtonClick()
        {
            changeLobbySettingsForm.SetupForm(LobbyToView);
        }

        public void OnLobbyIdButtonClick()
        {
            // Copies the displayed id text to the system clipboard and shows a confirmation.
            GUIUtility.systemCopyBuffer = lobbyIdText.text;
            lobbyIdCopiedToClipboardMessage.gameObject.SetActive(true);
        }

        public void OnStartGameButtonClick()
        {
            ClientCommunicationManager.Singleton.SendToServer(new StartCharacterChoiceNetworkMessage());
        }

        public void OnReadyButtonClick()
        {
            // Ready state comes from the lobby data, so the request asks for the opposite of what
            // was last received.
            int i = LobbyToView.Players.FindIndex((player) => player.Nickname == GameSettingsForm.GameSettings.Nickname);
            if (i == -1)
            {
                Debug.LogError("LobbyScreen.OnReadyButtonClick(): Could not find player " + GameSettingsForm.GameSettings.Nickname + ".");
                return;
            }
            PlayerInLobbyInfo playerInfo = LobbyToView.Players[i];
            ClientCommunicationManager.Singleton.SendToServer(new ReadyInLobbyNetworkMessage() { IsReady = !playerInfo.IsReady });
        }

        public void OnLeaveLobbyButtonClick()
        {
            ClientCommunicationManager.Singleton.SendToServer(new LeaveLobbyNetworkMessage());
        }


        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                // Only the duplicate component is destroyed; its GameObject stays.
                Destroy(this);
                return;
            }
            Singleton = this;
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        private void Start()
        {
            // With no lobby set, the screen stays empty.
            if (LobbyToView != null)
            {
                ViewLobby(LobbyToView);
            }
        }


        private void ViewLobby(Lobby lobby)
        {
            ViewLobbyId(lobby.Id);
            ViewPlayerIcons(lobby.Players);
            ViewButtons();
        }

        private void ViewLobbyId(string id)
        {
            lobbyIdText.text = id;
        }

        private void ViewPlayerIcons(System.Collections.Generic.List<PlayerInLobbyInfo> players)
        {
            for (int i = 0; i < players.Count; i++)
            {
                HorizontalLayoutGroup parent = (i < _upperPlayersGroupLimit) ? upperPlayersGroup : lowerPlayersGroup;
                GameObject lobbyPlayerPrefabInstance = Instantiate(playerInLobbyPrefab, parent.transform);
                PlayerInLobbyPrefabInitializer initializer = lobbyPlayerPrefabInstance.GetComponent<PlayerInLobbyPrefabInitializer>();
                // A prefab without the initializer is still placed, just left unfilled.
                initializer?.Initialize(players[i]);
            }
        }

        private void ViewButtons()
        {
            // If the nickname is not in the list, an error is logged and no role buttons are
            // shown.
            int i = LobbyToView.Players.FindIndex((player) => player.Nickname == GameSettingsForm.GameSettings.Nickname);
            if (i == -1)
            {
                Debug.LogError("LobbyScreen.ViewButtons(): Could not find player " + GameSettingsForm.GameSettings.Nickname + ".");
                return;
            }
            PlayerInLobbyInfo playerInfo = LobbyToView.Players[i];
            if (playerInfo.IsHost)
            {
                ViewHostButtons();
            }
            else
            {
                ViewClientButtons(playerInfo);
            }
        }

        private void ViewClientButtons(PlayerInLobbyInfo client)
        {
            // Buttons are only switched on here; none are hidden.
            readyButton.gameObject.SetActive(true);
            readyButtonText.text = client.IsReady ? readyLocalizedString.GetLocalizedString() : notReadyLocalizedString.GetLocalizedString();
        }

        private void ViewHostButtons()
        {
            startGameButton.gameObject.SetActive(true);
            lobbySettingsButton.gameObject.SetActive(true);
        }
    }
}
