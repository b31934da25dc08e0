using System.Collections.Generic;
using Bang.Client.Scenes.CharacterChoice;
using Bang.Client.Scenes.GameField;
using Bang.Client.Scenes.LobbiesList;
using Bang.Client.Scenes.LobbyScene;
using Bang.Client.Utils;
using Bang.GameLogic;
using Bang.GameLogic.Cards;
using Bang.GameLogic.Characters;
using Bang.GameLogic.Roles;
using Bang.Networking.Common;
using Bang.Networking.NetworkMessages;
using UnityEngine.SceneManagement;


namespace Bang.Networking.ClientSide
{
    /// <summary>
    /// Moves the client between screens in response to server data. Most methods first store the
    /// data in a static field of the target screen and then load that screen's scene, so the new
    /// screen can read the value once it starts. The kick popup, rule messages and game log go
    /// instead to the screen instance that is already live.
    /// </summary>
    internal static class ClientView
    {

        public static void ViewMainMenu()
        {
            SceneManager.LoadScene(ScenesNames.MainMenu);
        }

        public static void ViewLobbiesList(ICollection<Lobby>? lobbies)
        {
            // Must be set before LoadScene so that the lobbies list screen finds the data when it
            // loads; a null collection is passed on unchanged.
            LobbiesListScreen.LobbiesToView = lobbies;
            SceneManager.LoadScene(ScenesNames.LobbiesList);
        }

        public static void ViewConnectingToServerScreen()
        {
            SceneManager.LoadScene(ScenesNames.ConnectingToServer);
        }

        public static void ViewLobby(Lobby? lobby)
        {
            LobbyScreen.LobbyToView = lobby;

            // Returning to the lobby removes the game-history viewer left over from a game.
            if (GameHistoryViewer.Singleton != null)
            {
                GameHistoryViewer.Singleton.Destroy();
            }

            SceneManager.LoadScene(ScenesNames.Lobby);
        }
        
        public static void ViewJoiningLobbyFailed(JoinLobbyNetworkMessage.StatusType reason)
        {
            LobbiesListScreen.JoinLobbyStatus = reason;
            // The status is stored before the list scene reloads, so the reloaded screen can
            // report why joining failed.
            SceneManager.LoadScene(ScenesNames.LobbiesList);
        }

        public static void ViewGotKickedPopup()
        {
            // Only valid while the lobby screen is live, because its singleton is dereferenced
            // without a check.
            LobbyScreen.Singleton!.ViewGotKickedPopup();
        }

        public static void ViewCharacterChoiceScreen(List<CharacterType> characterTypes, RoleType role)
        {
            CharacterChoiceScreen.Characters = characterTypes;
            CharacterChoiceScreen.Role = role;
            SceneManager.LoadScene(ScenesNames.CharacterChoice);
        }

        public static void ViewGameField(GameField? gameField)
        {
            GameFieldScreen.GameFieldToView = gameField;
            SceneManager.LoadScene(ScenesNames.GameField);
        }

        public static void ViewLastActionAgainstRules(RulesCheckResult reason)
        {
            // When the game-field screen is not loaded, the message is silently dropped.
            if (GameFieldScreen.Singleton != null)
            {
                GameFieldScreen.Singleton.ViewActionAgainstRulesMessage(reason);
            }
        }

        public static void ViewGameLog(GameLog log)
        {
            // Requires the history viewer to exist; without it this throws.
            GameHistoryViewer.Singleton!.AddNewLog(log);
        }
    }
}
