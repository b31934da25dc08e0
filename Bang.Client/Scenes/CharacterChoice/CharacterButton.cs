/*
 * One selectable character on the character choice screen. SetCharacterAndUpdateSprite fills the
 * card. OnClick moves the selection highlight from the previously chosen button to this one and
 * records the choice in static properties, which CharacterChoiceScreen reads when the player
 * confirms.
 */
using Bang.Client.Misc;
using Bang.GameLogic.Characters;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.CharacterChoice
{
    internal class CharacterButton : MonoBehaviour
    {
        [SerializeField]
        private CharacterViewer characterViewer;

        /// <summary>
        /// Static, so there is a single selection shared by all buttons; it keeps its value until
        /// another button is clicked.
        /// </summary>
        public static CharacterType SelectedCharacter { get; private set; }
        public static CharacterButton LastSelectedButton { get; private set; }
        private CharacterType _character;

        public void SetCharacterAndUpdateSprite(CharacterType character)
        {
            _character = character;
            characterViewer.ViewCharacter(character, false);
        }

        public void OnClick()
        {
            if (LastSelectedButton != null)
            {
                // Removes any Outline component on the previous button's own GameObject, then
                // turns off that button's viewer outline, so only one card looks selected.
                Destroy(LastSelectedButton.GetComponent<Outline>());
                LastSelectedButton.characterViewer.SetOutlineEnabled(false);
            }

            characterViewer.SetOutlineEnabled(true);
            LastSelectedButton = this;
            SelectedCharacter = _character;
        }
    }        
}
