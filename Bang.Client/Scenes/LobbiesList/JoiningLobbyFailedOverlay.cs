/*
 * Shows why joining a lobby failed; dismissing it requests a fresh lobby list from the server and
 * hides the overlay.
 */
using UnityEngine;
using TMPro;

using Bang.Networking.NetworkMessages;
using Bang.Networking.ClientSide;


namespace Bang.Client.Scenes.LobbiesList
{
    internal class JoiningLobbyFailedOverlay : MonoBehaviour
    {
        [SerializeField] private TMP_Text errorText;

        public void ViewErrorMessage(string msg)
        {
            errorText.text = msg;
        }

        public void OnOkButtonClick()
        {
            ClientCommunicationManager.Singleton.SendToServer(new ViewLobbiesListNetworkMessage());
            gameObject.SetActive(false);
        }
    }
}
