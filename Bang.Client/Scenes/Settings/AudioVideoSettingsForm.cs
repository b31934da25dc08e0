/*
 * Shows and stores the audio and video settings. OnEnable and ResetSettings fill the slider,
 * dropdown and toggle from PlayerPrefs, falling back to defaults, and apply the volume and
 * full-screen values at once. The UI callbacks change the mixer or screen live, and SaveSettings
 * writes the current state back to PlayerPrefs. Volume is kept twice: as the slider's 0–1 value
 * and as the mixer's decibel value. The PlayerPrefs Volume key string doubles as the mixer
 * parameter name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bang.Client.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Bang.Client.Scenes.Settings
{
    internal class AudioVideoSettingsForm : MonoBehaviour
    {
        [SerializeField] private Slider volumeSlider;
        [SerializeField] private TMP_Dropdown resolutionDropdown;
        [SerializeField] private Toggle fullScreenToggle;
        [SerializeField] private AudioMixer mainAudioMixer;

        private Resolution[] _resolutions;
        
        private void OnEnable()
        {
            SetupInputs();
        }

        public void SaveSettings()
        {
            // Saves the decibel value from the mixer rather than recomputing it from the slider,
            // so what is stored is what is currently applied.
            mainAudioMixer.GetFloat(PlayerPrefsKeys.Volume, out var dbVolume);
            var volume = volumeSlider.value;
            var resolutionIndex = resolutionDropdown.value;
            var fullScreenOn = fullScreenToggle.isOn;

            PlayerPrefs.SetFloat(PlayerPrefsKeys.DbVolume, dbVolume);
            PlayerPrefs.SetFloat(PlayerPrefsKeys.Volume, volume);
            PlayerPrefs.SetInt(PlayerPrefsKeys.ResolutionIndex, resolutionIndex);
            // The bool is stored as 1 or 0, because PlayerPrefs has no bool type.
            PlayerPrefs.SetInt(PlayerPrefsKeys.FullScreenOn, Convert.ToInt32(fullScreenOn));
            PlayerPrefs.Save();
        }

        public void ResetSettings()
        {
            foreach (var playerPrefsKey in new[]
                     {
                         PlayerPrefsKeys.DbVolume,
                         PlayerPrefsKeys.Volume,
                         PlayerPrefsKeys.ResolutionIndex,
                         PlayerPrefsKeys.FullScreenOn
                     })
            {
                // Only the four audio/video keys are removed; other preferences such as the
                // nickname stay.
                PlayerPrefs.DeleteKey(playerPrefsKey);
            }
            // Re-reads the now missing keys, so every input falls back to its default: volume 1,
            // native resolution, full screen on.
            SetupInputs();
        }
        
        

        public void OnVolumeChange(float volume)
        {
            // Maps the linear slider value to decibels, for example 1 → 0 dB and 0.5 → about −6
            // dB. Zero is special-cased to −80 because Log10(0) is negative infinity.
            var dbVolume = volume == 0 ? -80 : Mathf.Log10(volume) * 20;
            mainAudioMixer.SetFloat("volume", dbVolume);
        }

        public void OnResolutionDropdownValueChanged(int resolutionIndex)
        {
            // The dropdown index lines up with _resolutions because the options were built from
            // that array in the same order; the current full-screen mode is kept.
            Screen.SetResolution(_resolutions[resolutionIndex].width, _resolutions[resolutionIndex].height, Screen.fullScreen);
        }
        
        public void OnFullScreenToggleValueChanged(bool fullScreenOn)
        {
            Screen.fullScreen = fullScreenOn;
        }

        private void SetupInputs()
        {
            VolumeSliderSetup();
            ResolutionDropdownSetup();
            FullScreenToggleSetup();
        }

        private void VolumeSliderSetup()
        {
            // The default of 1 puts the slider at full volume.
            volumeSlider.value = PlayerPrefs.GetFloat(PlayerPrefsKeys.Volume, 1);
            // The default of 0 dB agrees with the default slider value of 1, so a fresh install
            // applies unchanged volume.
            mainAudioMixer.SetFloat(PlayerPrefsKeys.Volume, PlayerPrefs.GetFloat(PlayerPrefsKeys.DbVolume, 0));
        }
        
        private int FindNativeResolutionIndex()
        {
            for (var i = 0; i < _resolutions.Length; ++i)
            {
                // Matches a list entry against the monitor's own pixel size, not against the
                // window's current size.
                if (_resolutions[i].width == Display.main.systemWidth && _resolutions[i].height == Display.main.systemHeight)
                {
                    return i;
                }
            }

            // When no entry matches, the last entry in the filtered list is used.
            return _resolutions.Length - 1;
        }

        private void ResolutionDropdownSetup()
        {
            var resolutionsAsOptionDataList = new List<string>();
            // Keeps only modes at the current refresh rate, so each size is listed once per that
            // rate.
            _resolutions = Screen.resolutions.Where(resolution =>
                resolution.refreshRate == Screen.currentResolution.refreshRate).ToArray();
            resolutionDropdown.ClearOptions();
            foreach (var resolution in _resolutions)
            {
                var option = $"{resolution.width} x {resolution.height}";
                resolutionsAsOptionDataList.Add(option);
            }
            resolutionDropdown.AddOptions(resolutionsAsOptionDataList);
            // A saved index wins; otherwise the dropdown starts at the native resolution.
            resolutionDropdown.value = PlayerPrefs.GetInt(PlayerPrefsKeys.ResolutionIndex, FindNativeResolutionIndex());
            resolutionDropdown.RefreshShownValue();
            
        }
        
        private void FullScreenToggleSetup()
        {
            // Stored as 0 or 1 with a default of 1, so full screen is on unless the player has
            // turned it off.
            var fullScreenOn = Convert.ToBoolean(PlayerPrefs.GetInt(PlayerPrefsKeys.FullScreenOn, 1));
            fullScreenToggle.isOn = fullScreenOn;
            // Applies the stored value straight to the screen instead of waiting for a toggle
            // event.
            OnFullScreenToggleValueChanged(fullScreenOn);
        }
    }
}
