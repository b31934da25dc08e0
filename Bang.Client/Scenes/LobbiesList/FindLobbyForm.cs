/*
 * Sends a request to join the lobby whose id the user types, with input limited to the lobby id
 * length. The done button hides after sending and shows again whenever the form is re-enabled. The
 * back button returns to the lobby list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Bang.Networking.Common;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;


namespace Bang.Client.Scenes.LobbiesList
{
    internal class FindLobbyForm : MonoBehaviour
    {
        [SerializeField] private GameObject lobbiesList;
        [SerializeField] private TMP_InputField lobbyIdInputField;
        [SerializeField] private Button doneButton;

        private void Start()
        {
            // Set once in Start, unlike the button, which resets on every enable.
            lobbyIdInputField.characterLimit = Limits.LobbyIdLength;
        }

        private void OnEnable()
        {
            doneButton.gameObject.SetActive(true);
        }

        public void OnDoneButtonClick()
        {
            doneButton.gameObject.SetActive(false);
            JoinLobbyNetworkMessage message = new JoinLobbyNetworkMessage()
            {
                LobbyId = lobbyIdInputField.text
            };
            ClientCommunicationManager.Singleton.SendToServer(message);
        }

        public void OnBackButtonClick()
        {
            lobbiesList.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
