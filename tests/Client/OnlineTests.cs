using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Bang.Tests.Client
{
    /// <summary>
    /// Clients started as their users start them, against a server started by the same program.
    /// </summary>
    public class OnlineTests
    {
        private static string Text(string screen, string name) =>
            Regex.Match(screen, Regex.Escape(name) + " \\[\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// A client with the nickname, connected to the local server from its server list.
        /// </summary>
        private static HostProcess Connect(int port, string nickname, params string[] args)
        {
            var client = HostProcess.StartClient(HostProcess.NewSettingsFile(), args);
            foreach (var action in new[] { "click settingsButton", "type nicknameInputField " + nickname, "click okButton", "click playButton",
                         "type serverNameField Local", $"type serverSocketField 127.0.0.1:{port}", "click addServerDoneButton" })
                client.Act(action);
            return client;
        }

        private static string CreateLobby(HostProcess client, string name, int capacity = 4)
        {
            client.Act("click createLobbyButton");
            client.Act("type lobbyNameInputField " + name);
            client.Act("set lobbyCapacitySlider " + capacity);
            string lobby = client.Act("click doneButton");
            Assert.Contains("[Lobby]", lobby);
            return Text(lobby, "lobbyIdText");
        }

        private static string JoinById(HostProcess client, string lobbyId)
        {
            client.Act("click findLobbyButton");
            client.Act("type lobbyIdInputField " + lobbyId);
            return client.Act("click doneButton");
        }

        /// <summary>
        /// Shows the screen until it passes the check.
        /// </summary>
        private static string Until(HostProcess client, Func<string, bool> check, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            string screen;
            while (!check(screen = client.Act("show")))
                Assert.True(DateTime.UtcNow < deadline, "gave up at:\n" + screen);
            return screen;
        }

        [Fact]
        public void ATypedPlayerAndThreeBotsPlayAGameToItsEndAndGoBackToTheLobby()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var human = Connect(port, "Human");
            Assert.Contains("[LobbiesList]", human.Act("doubleclick serverRecord"));
            string lobbyId = CreateLobby(human, "Game");
            var bots = Enumerable.Range(1, 3).Select(i => Connect(port, "Bot" + i, "--bot")).ToList();
            foreach (var bot in bots)
            {
                bot.Act("doubleclick serverRecord");
                JoinById(bot, lobbyId);
            }
            // Until the typed player has played a card on a target, the game is played again.
            bool playedOnTarget = false;
            for (int game = 0; game < 4 && !playedOnTarget; game++)
            {
                Until(human, s => Regex.Matches(s, "readyIcon \\[image green\\]").Count == 3);
                string choice = human.Act("click startGameButton");
                Assert.Contains("[CharacterChoice]", choice);
                Assert.Matches("roleImage \\[image (sheriff|vice|bandit|renegade)\\]", choice);
                Assert.Equal(2, Regex.Matches(choice, "characterButton \\[clickable\\]").Count);
                human.Act("click characterButton#2");
                Assert.Matches("waitingForOthersText|\\[GameField\\]", human.Act("click confirmButton"));

                string screen = Until(human, s => s.Contains("[GameField]"));
                Assert.Equal(3, Regex.Matches(screen, "opponentInfo \\[clickable\\]").Count);
                Assert.Contains("audioVideoSettingsForm", human.Act("key Escape"));
                Assert.DoesNotContain("audioVideoSettingsForm", human.Act("key Escape"));
                Assert.Contains("gameHistoryScrollView", human.Act("click gameHistoryButton"));
                while (!screen.Contains("gameOverOverlay"))
                {
                    playedOnTarget |= PlayTheShownTurn(human, screen, !playedOnTarget);
                    screen = human.Act("show");
                }
                Assert.EndsWith("Victory", Text(screen, "turnInfoText"));
                Assert.Contains("[Lobby]", human.Act("click gameOverOverlay/okButton"));
            }
            Assert.True(playedOnTarget);
        }

        /// <summary>
        /// What the typed player does on the screen shown: nothing out of turn; on its turn it
        /// draws, plays a card on a target (when asked to and it holds one), ends the turn and
        /// discards; when it must react or choose, it takes the first choice or the hit.
        /// </summary>
        private static bool PlayTheShownTurn(HostProcess human, string screen, bool playOnTarget)
        {
            string phase = Text(screen, "turnInfoText");
            if (!screen.Contains("endTurnButton"))
                return false;
            switch (phase)
            {
                case "Start":
                case "DrawingForEffect":
                    human.Act("click drawCardButton");
                    return false;
                case "PlayingCardsFromHand":
                    bool played = false;
                    Assert.Contains("text [\"CannotDrawNow\"]", human.Act("click drawCardButton"));
                    var hand = Regex.Matches(screen, "cardInHand\n\\s+cardImage \\[image (\\w+)\\]").Select(m => m.Groups[1].Value).ToList();
                    int card = hand.FindIndex(c => c == "bang" || c == "panic" || c == "catBalou" || c == "duel");
                    if (playOnTarget && card != -1)
                    {
                        string choosing = human.Act($"drag cardInHand#{card + 1} CardDropArea");
                        for (int o = 1; o <= 3 && Text(choosing, "turnInfoText") == "ChoosingTarget"; o++)
                        {
                            choosing = human.Act($"click opponentInfo#{o}");
                            played = Text(choosing, "turnInfoText") != "ChoosingTarget";
                        }
                    }
                    human.Act("click endTurnButton");
                    return played;
                case "DiscardingCards":
                    human.Act("drag cardInHand CardDropArea");
                    return false;
                case "ChoosingCard":
                    human.Act("click cardToChoose");
                    human.Act("click doneButton");
                    return false;
                case "ChoosingAction":
                    human.Act("click actionToChoose");
                    human.Act("click doneButton");
                    return false;
                default:
                    human.Act("call GameFieldScreen.OnEndTurnButtonClick");
                    return false;
            }
        }
    }
}
