/*
 * Shows a player's role as two flippable faces. The front viewer shows the actual role. The back
 * viewer shows the Sheriff card for a sheriff and a face-down Unknown card for every other role.
 * Clicking either face swaps which one is visible.
 */
using Bang.Client.Misc;
using Bang.GameLogic;
using Bang.GameLogic.Roles;
using UnityEngine;

namespace Bang.Client.Scenes.GameField
{
    internal class PlayerRole : MonoBehaviour
    {
        [SerializeField]
        private RoleViewer frontsideRoleViewer;

        [SerializeField]
        private RoleViewer backsideRoleViewer;
        
        public void Initialize(Player player)
        {
            ViewRoleSprite(player.Role);
        }

        public void OnFrontImageClick()
        {
            backsideRoleViewer.gameObject.SetActive(true);
            frontsideRoleViewer.gameObject.SetActive(false);
        }

        public void OnBackImageClick()
        {
            frontsideRoleViewer.gameObject.SetActive(true);
            backsideRoleViewer.gameObject.SetActive(false);
        }

        private void ViewRoleSprite(RoleType roleType)
        {
            frontsideRoleViewer.ViewRole(roleType);
            // Only the sheriff's role is shown on both faces; every other role gets the face-down
            // Unknown card on the back.
            if (roleType == RoleType.Sheriff)
            {
                backsideRoleViewer.ViewRole(roleType);
            }
            else
            {
                backsideRoleViewer.ViewRole(RoleType.Unknown);
            }
        }
    }
}
