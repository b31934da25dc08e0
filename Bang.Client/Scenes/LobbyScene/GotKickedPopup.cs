/*
 * Popup whose OK button asks the server for the lobby list and then switches to the lobbies-list
 * scene.
 */
using Bang.Client.Utils;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bang.Client.Scenes.LobbyScene
{
    internal class GotKickedPopup : MonoBehaviour
    {
        [SerializeField] private Button okButton;

        private void Awake()
        {
            // Clearing first leaves OnOkButtonClick as the only listener, so one press sends one
            // message.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(OnOkButtonClick);
        }

        private void OnOkButtonClick()
        {
            ClientCommunicationManager.Singleton.SendToServer(
                new ViewLobbiesListNetworkMessage());
            SceneManager.LoadScene(ScenesNames.LobbiesList);
        }
    }
}
