/*
 * Mutes the main audio mixer in the server scene by setting its volume parameter to -80 dB, the
 * mixer's lowest level.
 */
using Bang.Client.Utils;
using UnityEngine;
using UnityEngine.Audio;

namespace Bang.Client.Scenes.ServerScene
{
    internal class ServerScreen : MonoBehaviour
    {
        [SerializeField] private AudioMixer mainAudioMixer;

        private void Start()
        {
            mainAudioMixer.SetFloat(PlayerPrefsKeys.Volume, -80);
        }
    }
}
