/*
 * Runs the character choice scene. Before Start, the static Characters and Role must be set. Start
 * then creates one CharacterButton per character under the display and shows the player's role. On
 * confirm, it sends the chosen button's position to the server as the character index, hides the
 * other choices and the confirm button, and switches the prompt to a waiting message.
 */
using System.Collections.Generic;
using Bang.Client.Misc;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.CharacterChoice
{
    internal class CharacterChoiceScreen : MonoBehaviour
    {
        [SerializeField]
        private Button confirmButton;
    
        [SerializeField]
        private GameObject characterButtonPrefab;
    
        [SerializeField]
        private GameObject charactersChoiceDisplay;

        [SerializeField]
        private GameObject chooseCharacterText;

        [SerializeField]
        private GameObject waitingForOthersText;

        [SerializeField]
        private RoleViewer roleViewer;
        
        /// <summary>
        /// Static inputs for the scene; when Characters is null, Start creates no buttons and does
        /// not show the role.
        /// </summary>
        public static List<CharacterType> Characters { get; set; }
        public static RoleType Role { get; set; }

        private void Awake()
        {
            // Clearing existing listeners first keeps the handler from being attached twice.
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
        }

        private void Start()
        {
            if (Characters == null) 
                return;

            // Buttons are created in list order, so each button's sibling index equals its index
            // in Characters, provided the display starts with no other children.
            for (int i = 0; i < Characters.Count; i++)
            {
                CharacterButton prefab = Instantiate(characterButtonPrefab, charactersChoiceDisplay.transform)
                    .GetComponent<CharacterButton>();

                prefab?.SetCharacterAndUpdateSprite(Characters[i]);
            }
            
            roleViewer.ViewRole(Role);
        }

        private void OnConfirmButtonClick()
        {
            // Without a selection, the click does nothing and the screen stays unchanged.
            if (CharacterButton.LastSelectedButton == null)
                return;

            // For example, picking the second button gives sibling index 1, which the server reads
            // as Characters[1].
            int characterIndex = CharacterButton.LastSelectedButton.transform.GetSiblingIndex();

            ChooseCharacterNetworkMessage chooseCharacterNetworkMessage = new ChooseCharacterNetworkMessage
            {
                ChosenCharacterIndex = characterIndex,
            };
            ClientCommunicationManager.Singleton.SendToServer(chooseCharacterNetworkMessage);

            // deactivate other characters
            for (int i = 0; i < charactersChoiceDisplay.transform.childCount; i++)
            {
                Transform child = charactersChoiceDisplay.transform.GetChild(i);
                // Only the chosen card remains visible while waiting for the other players.
                if (child.gameObject != CharacterButton.LastSelectedButton.gameObject)
                {
                    child.gameObject.SetActive(false);
                }
            }
            
            confirmButton.gameObject.SetActive(false);
            chooseCharacterText.SetActive(false);
            waitingForOthersText.SetActive(true);
        }
    }
}
