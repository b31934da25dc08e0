/*
 * Holds a lobby's settings and player list, and writes and reads the lobby in a binary form.
 * Players are appended in join order, and whoever ends up first is treated as host: removing
 * anyone makes the new first player host and clears its ready flag. Serialize and Deserialize must
 * stay in the same field order. The player list is optional in that form, and the in-game flag is
 * worked out from the local Game's phase when writing but stored in IsInGame when reading.
 */
using Bang.GameLogic;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bang.Networking.Common
{
    public class Lobby
    {
        public string Name { get; set; } = "";
        public string Id { get; set; } = "";
        public int Capacity { get; set; }
        public int Occupancy { get; set; }
        public List<PlayerInLobbyInfo> Players { get; set; } = new List<PlayerInLobbyInfo>();
        public Game Game { get; private set; } = new Game();
        public bool IsPublic { get; set; }
        public bool IsInGame { get; set; }

        public Lobby() { }

        public Lobby(BinaryReader reader)
        {
            Deserialize(reader);
        }

        public void AddPlayer(PlayerInLobbyInfo playerInLobbyInfo)
        {
            Players.Add(playerInLobbyInfo);
        }

        /// <summary>
        /// Removes matching entries, then promotes Players[0] even if the host stayed; with A as
        /// host and B, C ready, removing C leaves A host but marked not ready.
        /// </summary>
        public void RemovePlayer(string nickname)
        {
            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].Nickname == nickname)
                {
                    Players.RemoveAt(i);
                }
            }
            if (Players.Count > 0)
            {
                Players[0].IsHost = true;
                Players[0].IsReady = false;
            }
        }

        public bool TryGetPlayerInfo(string nickname, out PlayerInLobbyInfo playerInfo)
        {
            int index = Players.FindIndex(player => player.Nickname == nickname);

            if (index == -1)
            {
                playerInfo = null;
                return false;
            }                

            playerInfo = Players[index];
            return true;
        }

        /// <summary>
        /// Copies only Name, IsPublic and Capacity; Id, the player list and game state are left
        /// alone.
        /// </summary>
        public void ChangeSettings(Lobby lobby)
        {
            Name = lobby.Name;
            IsPublic = lobby.IsPublic;
            Capacity = lobby.Capacity;
        }

        /// <summary>
        /// Returns true for an empty list, and the host's ready flag is never looked at.
        /// </summary>
        public bool AllNonHostPlayersReady()
        {
            foreach (var player in Players)
            {
                if (!player.IsHost && !player.IsReady)
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasPlayer(string nickname)
        {
            return Players.FindIndex(p => p.Nickname == nickname) != -1;
        }

        public void Serialize(BinaryWriter writer, bool serializePlayers)
        {
            // Read back as Occupancy, so the receiver learns the player count even when the list
            // itself isn't sent.
            writer.Write(Players.Count);
            writer.Write(Name);
            writer.Write(Id);
            writer.Write(Capacity);
            writer.Write(IsPublic);
            writer.Write(serializePlayers);
            if (serializePlayers)
            {
                // When players are included the count is written twice: once above as occupancy
                // and once here as the list length.
                writer.Write(Players.Count);
                foreach (var player in Players)
                {
                    player.Serialize(writer);
                }
            }
            // Any phase other than WaitingInLobby reads back as IsInGame being true.
            writer.Write(Game.GamePhase != GamePhase.WaitingInLobby);
        }

        public void Deserialize(BinaryReader reader)
        {
            Occupancy = reader.ReadInt32();
            Name = reader.ReadString();
            Id = reader.ReadString();
            Capacity = reader.ReadInt32();
            IsPublic = reader.ReadBoolean();
            if (reader.ReadBoolean())
            {
                int count = reader.ReadInt32();

                // A negative count is treated as corrupt input and stops the read with
                // InvalidDataException.
                if (count < 0)
                {
                    throw new InvalidDataException($"Invalid player count {count}");
                }

                // A fresh list replaces the old one, so earlier entries are dropped; when no list
                // was sent, the current Players stay as they were.
                Players = new List<PlayerInLobbyInfo>();

                for (int i = 0; i < count; i++)
                {
                    Players.Add(new PlayerInLobbyInfo(reader));
                }               
            }
            IsInGame = reader.ReadBoolean();
        }
    }
}
