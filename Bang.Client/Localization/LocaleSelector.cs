/*
 * Picks the interface language and remembers it between sessions. On Awake it reapplies the index
 * stored in PlayerPrefs, using Czech when nothing is stored; the two public methods are meant for
 * UI buttons. Every change runs as a coroutine that waits for the localization system to finish
 * initializing, then selects the locale and saves the index.
 */
using System.Collections;
using Bang.Client.Utils;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace Bang.Client.Localization
{        
    internal class LocaleSelector : MonoBehaviour
    { 
        /// <summary>
        /// Both indices are positions in LocalizationSettings.AvailableLocales.Locales, so they
        /// depend on the order the locales are listed there.
        /// </summary>
        private const int CZECH_LOCALE_INDEX = 0;
        private const int ENGLISH_LOCALE_INDEX = 1;
        /// <summary>
        /// Set while a change coroutine is running; a request that arrives during that time is
        /// dropped, not queued.
        /// </summary>
        private bool active = false;

        private void Awake()
        {
            int index = PlayerPrefs.GetInt(PlayerPrefsKeys.Locale, CZECH_LOCALE_INDEX);
            ChangeLocale(index);
        }
    
        public void SelectCzechLocale()
        {
            ChangeLocale(CZECH_LOCALE_INDEX);
        }

        public void SelectEnglishLocale()
        {
            ChangeLocale(ENGLISH_LOCALE_INDEX);
        }
    
        private void ChangeLocale(int localeIndex)
        { 
            if (active)
            {
                return;
            }
            StartCoroutine(ChangeLocaleCoroutine(localeIndex));
        }
    
        private IEnumerator ChangeLocaleCoroutine(int index) {
            active = true;
            
            // Wait for initialization of localization system
            yield return LocalizationSettings.InitializationOperation;
            // Setting SelectedLocale before the initialization operation completes could be
            // overwritten by the startup locale choice, so this must come after the yield.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];

            PlayerPrefs.SetInt(PlayerPrefsKeys.Locale, index);
            active = false;
        }
    }
}
