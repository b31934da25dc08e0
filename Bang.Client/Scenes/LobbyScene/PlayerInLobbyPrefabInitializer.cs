/*
 * Fills one lobby player icon with the player's nickname and colors its ready icon green when the
 * player is ready and red otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Bang.Networking.Common;


namespace Bang.Client.Scenes.LobbyScene
{
    internal class PlayerInLobbyPrefabInitializer : MonoBehaviour
    {
        [SerializeField] private TMP_Text nicknameText;
        [SerializeField] private Image readyIcon;

        public void Initialize(PlayerInLobbyInfo playerInLobbyInfo)
        {
            nicknameText.text = playerInLobbyInfo.Nickname.ToString();
            readyIcon.color = playerInLobbyInfo.IsReady ? Color.green : Color.red;
        }
    }
}
