/*
 * Settings scene whose OK button saves both settings forms and returns to the main menu; the reset
 * button resets only the audio-video form.
 */
using Bang.Client.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bang.Client.Scenes.Settings
{
    internal class SettingsScreen : MonoBehaviour
    {
        [SerializeField] private Button resetButton;
        [SerializeField] private Button okButton;

        [SerializeField] private AudioVideoSettingsForm audioVideoSettingsForm;
        [SerializeField] private GameSettingsForm gameSettingsForm;

        private Resolution[] _resolutions;

        public void OnResetButtonClick()
        {
            audioVideoSettingsForm.ResetSettings();
        }

        public void OnOkButtonClick()
        {
            // Saving runs before the scene load, which would destroy the forms along with their
            // unsaved field values.
            SaveSettings();
            SceneManager.LoadScene(ScenesNames.MainMenu);
        }

        private void SaveSettings()
        {
            audioVideoSettingsForm.SaveSettings();
            gameSettingsForm.SaveSettings();
        }
    }
}
