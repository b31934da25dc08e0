/*
 * Collects a lobby name, capacity and public flag and sends them to the server as a lobby creation
 * request. Each time the form is shown, its fields reset to an empty name, a capacity of 4 and
 * public, and the done button reappears. The button is hidden after sending, so the request goes
 * out once per opening.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using Bang.Networking.Common;


namespace Bang.Client.Scenes.LobbiesList
{
    internal class CreateLobbyForm : MonoBehaviour
    {
        [SerializeField] private GameObject lobbiesList;
        [SerializeField] private TMP_InputField lobbyNameInputField;
        [SerializeField] private Slider lobbyCapacitySlider;
        [SerializeField] private TMP_Text lobbyCapacityValueText;
        [SerializeField] private Toggle lobbyPublicToggle;
        [SerializeField] private Button doneButton;


        private void OnEnable()
        {
            lobbyNameInputField.characterLimit = Limits.MaxLobbyNameLength;
            doneButton.gameObject.SetActive(true);
            lobbyNameInputField.text = "";
            lobbyCapacitySlider.value = 4;
            lobbyPublicToggle.isOn = true;
        }

        public void OnBackButtonClick()
        {
            lobbiesList.SetActive(true);
            gameObject.SetActive(false);
        }

        private void ShowErrorPopup(string message)
        {
        }

        public void OnDoneButtonClick()
        {
            CreateLobbyNetworkMessage message = new CreateLobbyNetworkMessage()
            {
                LobbyName = lobbyNameInputField.text,
                LobbyCapacity = (int)lobbyCapacitySlider.value,
                LobbyIsPublic = lobbyPublicToggle.isOn
            };

            doneButton.gameObject.SetActive(false);

            ClientCommunicationManager.Singleton.SendToServer(message);
        }

        public void OnCapacitySliderValueChanged()
        {
            // Shows the slider value as a whole number; for example, 5.0 is shown as 5.
            lobbyCapacityValueText.text = ((int)lobbyCapacitySlider.value).ToString();
        }
    }
}
