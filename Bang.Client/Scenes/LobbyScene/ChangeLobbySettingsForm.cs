/*
 * Shows a form prefilled from a lobby, then sends the edited values to the server as a settings
 * change for that same lobby. SetupForm must run before the done button is pressed, since it
 * stores the lobby whose Id the outgoing message reuses. The form only sends and closes; it does
 * not wait for a reply.
 */
using Bang.Networking.ClientSide;
using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.LobbyScene
{
    internal class ChangeLobbySettingsForm : MonoBehaviour
    {
        [SerializeField] private TMP_InputField lobbyNameInputField;
        [SerializeField] private Slider lobbyCapacitySlider;
        [SerializeField] private TMP_Text lobbyCapacityValueText;
        [SerializeField] private Toggle lobbyPublicToggle;

        private Lobby _originalLobby;
        
        public void SetupForm(Lobby lobby)
        {
            // Kept only for its Id; name, capacity and visibility in the message come from the
            // controls.
            _originalLobby = lobby;
            lobbyNameInputField.text = $"{lobby.Name}";
            lobbyCapacitySlider.value = lobby.Capacity;
            lobbyCapacityValueText.text = $"{lobby.Capacity}";
            lobbyPublicToggle.isOn = lobby.IsPublic;
            gameObject.SetActive(true);
        }

        public void OnBackButtonClick()
        {
            gameObject.SetActive(false);
        }

        public void OnDoneButtonClick()
        {
            // Builds a new Lobby instead of editing _originalLobby, so the stored copy keeps its
            // old values. The slider's float is truncated, so 5.7 would send capacity 5.
            var message = new ChangeLobbySettingsNetworkMessage
            {
                Lobby = new Lobby
                {
                    Id = _originalLobby.Id,
                    Name = lobbyNameInputField.text,
                    Capacity = (int)lobbyCapacitySlider.value,
                    IsPublic = lobbyPublicToggle.isOn
                }
            };
            ClientCommunicationManager.Singleton.SendToServer(message);
            gameObject.SetActive(false);
        }

        public void OnCapacitySliderValueChanged(float value)
        {
            // Truncates the same way as OnDoneButtonClick, so the label matches the capacity that
            // gets sent.
            lobbyCapacityValueText.text = $"{(int)value}";
        }

        private void ShowErrorPopup(string message)
        {
            
        }
    }
}
