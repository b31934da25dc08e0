/*
 * Keeps a single escape menu across scene loads that opens and closes the audio/video settings
 * form together with its overlay. The Escape key and the settings icon both toggle it, and every
 * close saves the settings. Disconnecting goes through a yes/no popup. Confirming disconnects from
 * the server, destroys this menu and any game history viewer, then loads the main menu.
 */
using Bang.Client.Scenes.Settings;
using Bang.Client.Utils;
using Bang.Networking.ClientSide;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bang.Client.Scenes.GameField
{
    internal class EscapeMenu : MonoBehaviour
    {
        [SerializeField] private AudioVideoSettingsForm audioVideoSettingsForm;
        [SerializeField] private GameObject overlay;
        [SerializeField] private GameObject areYouSureToDisconnectPopup;

        public static EscapeMenu Singleton { get; private set; }


        private void Awake()
        {
            // A second copy, for example one that comes from loading the scene again, destroys its
            // own object so the first registered menu stays in charge.
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            if (Singleton == null)
            {
                Singleton = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ToggleEscapeMenu();
            }
        }

        public void Destroy()
        {
            // This destroys the registered instance's object, which may not be the object this
            // method was called on.
            Destroy(Singleton.gameObject);
        }

        public void OnSettingsIconButtonClick()
        {
            ToggleEscapeMenu();
        }

        public void OnOkButtonClick()
        {
            CloseEscapeMenu();
        }

        public void OnDisconnectButtonClick()
        {
            // Popup appears whether the player is sure to disconnect from the game.
            areYouSureToDisconnectPopup.gameObject.SetActive(true);
        }

        public void OnYesButtonClick()
        {
            ClientCommunicationManager.Singleton.Disconnect();
            // The menu is destroyed before the main menu loads, because DontDestroyOnLoad would
            // otherwise carry it into that scene.
            Destroy();

            // Destroy game history viewer (if exists).
            if (GameHistoryViewer.Singleton != null)
            {
                GameHistoryViewer.Singleton.Destroy();
            }

            SceneManager.LoadScene(ScenesNames.MainMenu);
        }

        public void OnNoButtonClick()
        {
            // Close popup.
            areYouSureToDisconnectPopup.gameObject.SetActive(false);
        }

        private void ToggleEscapeMenu()
        {
            // Whether the menu is open is read only from the settings form's active state; the
            // overlay is not consulted.
            if (audioVideoSettingsForm.gameObject.activeSelf)
            {
                CloseEscapeMenu();
            }
            else
            {
                OpenEscapeMenu();
            }
        }

        private void CloseEscapeMenu()
        {
            audioVideoSettingsForm.gameObject.SetActive(false);
            overlay.SetActive(false);
            // Settings are saved on every close, whether it comes from OK, Escape or the settings
            // icon.
            audioVideoSettingsForm.SaveSettings();
        }

        private void OpenEscapeMenu()
        {
            audioVideoSettingsForm.gameObject.SetActive(true);
            overlay.SetActive(true);
        }
    }
}
