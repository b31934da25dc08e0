/*
 * Main menu that applies the saved volume to the audio mixer and sends each button to another
 * scene; a StartServer command-line flag skips straight to the server scene.
 */
using Bang.Client.Utils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Bang.Common.Utils;

namespace Bang.Client.Scenes.MainMenu
{
    internal class MainMenuScreen : MonoBehaviour
    {
        [SerializeField] private AudioMixer mainAudioMixer;

        private void Start()
        {
            // The saved decibel value is written to the mixer parameter named by
            // PlayerPrefsKeys.Volume; with no saved value GetFloat returns 0.
            mainAudioMixer.SetFloat(PlayerPrefsKeys.Volume, PlayerPrefs.GetFloat(PlayerPrefsKeys.DbVolume));

            if (ConfigCommandLineArguments.Singleton.StartServer)
            {
                SceneManager.LoadScene(ScenesNames.Server);
            }
        }

        public void OnPlayButtonClick() => SceneManager.LoadScene(ScenesNames.ServerList);
        public void OnSettingsButtonClick() => SceneManager.LoadScene(ScenesNames.Settings);
        public void OnExitButtonClick() => Application.Quit();
    }
}
