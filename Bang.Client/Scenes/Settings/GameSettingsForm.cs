using Bang.Client.Utils;
using Bang.Common.Utils;
using Bang.Networking.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.Settings
{
    internal class GameSettingsForm : MonoBehaviour
    {
        // This class is just a wrapper to have properly named PlayerPrefs keys according to
        // Microsoft's naming convention.
        /// <summary>
        /// Wrapper class with properly named static properties for PlayerPrefs Keys.
        /// </summary>
        public static class GameSettings
        {
            /// <summary>
            /// Read from PlayerPrefs only on first access, then served from s_nickname. The
            /// "Player" default is written back, so the key exists after the first read. The cached
            /// value changes in OnNicknameInputFieldEndEdit and SaveSettings.
            /// </summary>
            public static string Nickname
            {
                get
                {
                    if (s_nickname == null)
                    {
                        s_nickname = PlayerPrefs.GetString(PlayerPrefsKeys.Nickname, "Player");
                        PlayerPrefs.SetString(PlayerPrefsKeys.Nickname, s_nickname);
                    }

                    return s_nickname;
                }
            }

            /// <summary>
            /// On first access, a random token of MaxAuthenticatorLength is stored when none
            /// exists, so later launches reuse it. The default is generated on every first read,
            /// and it is discarded when a stored token exists.
            /// </summary>
            public static string Authenticator
            {
                get
                {
                    if (s_authenticator == null)
                    {
                        s_authenticator = PlayerPrefs.GetString(PlayerPrefsKeys.Authenticator,
                            RandomStringGenerator.Generate(Limits.MaxAuthenticatorLength));
                        PlayerPrefs.SetString(PlayerPrefsKeys.Authenticator, s_authenticator);
                    }

                    return s_authenticator;
                }
            }
        }

        private static string s_nickname;
        private static string s_authenticator;

        [SerializeField] private TMP_InputField nicknameInputField;
        [SerializeField] private TMP_InputField authenticatorInputField;
        [SerializeField] private Button generateAuthenticatorButton;
        [SerializeField] private Button clearAuthenticatorButton;

        /// <summary>
        /// Fields are refilled every time the form is enabled, so edits that were not saved are
        /// dropped on reopen.
        /// </summary>
        private void OnEnable()
        {
            SetupInputs();
        }

        /// <summary>
        /// Writes the field texts exactly as shown, and the cached statics with them.
        /// </summary>
        public void SaveSettings()
        {
            string nickname = nicknameInputField.text;
            string authenticator = authenticatorInputField.text;
            s_nickname = nickname;
            s_authenticator = authenticator;

            PlayerPrefs.SetString(PlayerPrefsKeys.Nickname, nickname);
            PlayerPrefs.SetString(PlayerPrefsKeys.Authenticator, authenticator);
            PlayerPrefs.Save();
        }

        public void OnNicknameInputFieldEndEdit(string nickname)
        {
            nicknameInputField.text = nickname;
            s_nickname = nickname;
        }

        public void OnAuthenticatorInputFieldEndEdit(string authenticator)
        {
            authenticatorInputField.text = authenticator;
            s_authenticator = authenticator;
        }

        /// <summary>
        /// Only the field changes here. PlayerPrefs is written only by SaveSettings.
        /// </summary>
        public void OnClearAuthenticatorButtonClick()
        {
            authenticatorInputField.text = "";
        }

        public void OnGenerateAuthenticatorButtonClick()
        {
            string authenticator = RandomStringGenerator.Generate(Limits.MaxAuthenticatorLength);
            authenticatorInputField.text = authenticator;
        }

        private void SetupInputs()
        {
            NicknameInputFieldSetup();
            AuthenticatorInputFieldSetup();
        }

        private void NicknameInputFieldSetup()
        {
            nicknameInputField.text = GameSettings.Nickname;
            nicknameInputField.characterLimit = Limits.MaxNicknameLength;
        }

        private void AuthenticatorInputFieldSetup()
        {
            authenticatorInputField.text = GameSettings.Authenticator;
            authenticatorInputField.characterLimit = Limits.MaxAuthenticatorLength;
        }
    }
}
