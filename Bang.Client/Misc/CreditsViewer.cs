/*
 * Keeps one credits panel alive across scene loads and lets a button show or hide its disclaimers.
 * A second instance that wakes while one is registered destroys its whole GameObject. The static
 * reference is cleared only when the registered instance itself is destroyed.
 */
using UnityEngine;

namespace Bang.Client.Misc
{
    internal class CreditsViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject disclaimers;
        
        public static CreditsViewer Singleton { get; private set; }
        
        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            
            // Reached only when Singleton is null or already this object, so DontDestroyOnLoad is
            // applied once, on first registration.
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

        public void OnCopyrightButtonClick()
        {
            // Toggles the panel: a visible panel becomes hidden and a hidden one becomes visible.
            bool visible = disclaimers.activeSelf;
            disclaimers.SetActive(!visible);
        }
    }            
}
