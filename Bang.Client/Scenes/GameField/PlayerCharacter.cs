/*
 * Shows a player's character on the game field. Initialize shifts the card sideways by health,
 * marks whose turn it is with an hourglass and outline, and shows the character. A click asks the
 * server to use the character's ability.
 */
using Bang.Client.Misc;
using Bang.GameLogic;
using Bang.GameLogic.Characters;
using Bang.Networking.ClientSide;
using UnityEngine;
using UnityEngine.UI;

namespace Bang.Client.Scenes.GameField
{
    internal class PlayerCharacter : MonoBehaviour
    {
        [SerializeField]
        private CharacterViewer characterViewer;
    
        [SerializeField]
        private int xPositionDifferencePerHealth = 40;

        [SerializeField]
        private Image backImage;

        [SerializeField]
        private Outline inTurnOutline;

        [SerializeField]
        private Image hourglassIcon;

        public void Initialize(Player player, bool isPlayersTurn)
        {
            // Runs before the in-turn reparenting, so the health shift is applied under the
            // original parent.
            ViewHealth(player.CurrentHealth);
            hourglassIcon.gameObject.SetActive(isPlayersTurn);
            ViewCharacterSprite(player.Character.CharacterType, isPlayersTurn);
        }

        public void OnClick()
        {
            ClientCommunicationManager.Singleton.UseCharacterAbility();
        }

        private void ViewCharacterSprite(CharacterType characterType, bool isPlayersTurn)
        {
            characterViewer.ViewCharacter(characterType, isPlayersTurn);

            if (isPlayersTurn)
            {
                // The in-turn player's card moves to the root and becomes its last child, so it is
                // drawn above its siblings. SetParent with one argument keeps the world position.
                transform.SetParent(transform.root);
                transform.SetAsLastSibling();
            }
        }

        private void ViewHealth(int health)
        {
            // The offset grows with health: with the default 40 and health 4, the card and
            // hourglass move 160 units left. The offset is subtracted from the current position,
            // so each call shifts them further.
            Vector3 xDifference = new Vector3(xPositionDifferencePerHealth * health, 0);
            characterViewer.gameObject.transform.localPosition -= xDifference;
            hourglassIcon.gameObject.transform.localPosition -= xDifference;
        }
    }
}
