/*
 * One row of the lobby list, showing a lobby's name, its occupancy as occupancy/capacity and a
 * localized waiting or in-game status. A single click outlines the row and makes it the shared
 * selection that LobbiesListScreen's connect button reads. A double click sends a join request for
 * this row's lobby directly. Static fields keep one selection across all rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Localization;
using TMPro;

using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using Bang.Networking.ClientSide;


namespace Bang.Client.Scenes.LobbiesList
{
    internal class LobbyPrefab : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TMP_Text lobbyNameText, lobbyOccupancyText, lobbyStatusText;
        [SerializeField] private LocalizedString waitingLocalizedString, inGameLocalizedString;
        private Lobby _lobby;

        private static LobbyPrefab s_lastSelectedPrefab;
        public static Lobby LastSelectedLobby { get; private set; } = null;


        public void Initialize(Lobby lobby)
        {
            _lobby = lobby;
            // A null name shows as empty.
            lobbyNameText.text = lobby.Name ?? "";
            // For example, 3 players in a lobby of 4 shows "3/4".
            lobbyOccupancyText.text = $"{lobby.Occupancy}/{lobby.Capacity}";
            lobbyStatusText.text = lobby.IsInGame ? inGameLocalizedString.GetLocalizedString() : waitingLocalizedString.GetLocalizedString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // clickCount counts quick successive clicks, so a double click arrives first as 1 and
            // then as 2; the row is selected before the join is sent.
            switch (eventData.clickCount)
            {
                case 1:
                    OnSingleClick();
                    break;
                case 2:
                    OnDoubleClick();
                    break;
                default:
                    break;
            }
        }

        private void OnSingleClick()
        {
            if (s_lastSelectedPrefab != null)
            {
                // Removes the highlight from the previously selected row before outlining this
                // one.
                Destroy(s_lastSelectedPrefab.GetComponent<Outline>());
            }
            gameObject.AddComponent<Outline>();
            LastSelectedLobby = _lobby;
            s_lastSelectedPrefab = this;
        }

        /// <summary>
        /// The selection goes with its row, so a reloaded list starts with none.
        /// </summary>
        private void OnDestroy()
        {
            if (s_lastSelectedPrefab == this)
            {
                s_lastSelectedPrefab = null;
                LastSelectedLobby = null;
            }
        }

        private void OnDoubleClick()
        {
            JoinLobbyNetworkMessage message = new JoinLobbyNetworkMessage()
            {
                LobbyId = _lobby.Id
            };
            ClientCommunicationManager.Singleton.SendToServer(message);
        }
    }
}
