/*
 * Shows one character card: its sprite from the shared CharacterSpriteManager, an outline marking
 * whether that player is in turn, and the localized description. Other screens call ViewCharacter
 * to fill the card and SetOutlineEnabled to change only the highlight.
 */
using Bang.Client.SpriteManagers;
using Bang.GameLogic.Characters;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Misc
{
    internal class CharacterViewer : MonoBehaviour
    {
        [SerializeField]
        private Image characterImage;
    
        [SerializeField]
        private CharacterDescription description;

        [SerializeField]
        private Outline inTurnOutline;

        public void ViewCharacter(CharacterType characterType, bool isInTurn)
        {
            ViewCharacterSprite(CharacterSpriteManager.Singleton.GetSprite(characterType));
            ViewInTurnOutline(isInTurn);
            description.ViewDescription(characterType);
        }

        /// <summary>
        /// Changes only the outline, leaving the sprite and description as they are;
        /// CharacterButton uses this to move the selection highlight.
        /// </summary>
        public void SetOutlineEnabled(bool value)
        {
            inTurnOutline.enabled = value;
        }

        private void ViewCharacterSprite(Sprite sprite)
        {
            characterImage.sprite = sprite;
        }

        private void ViewInTurnOutline(bool isInTurn)
        {
            inTurnOutline.enabled = isInTurn;
        }
    }
}
