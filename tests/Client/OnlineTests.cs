using System;
using System.Linq;
using System.Text.RegularExpressions;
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
        public void ConnectingJoinsWithTheSavedNicknameOrShowsWhyNot()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var first = Connect(port, "Ann");
            Assert.Contains("[LobbiesList]", first.Act("doubleclick serverRecord"));
            using var twin = Connect(port, "Ann");
            twin.Act("doubleclick serverRecord");
            Until(twin, s => Text(s, "connectionStateText") == "joiningTheServerFailedLocalized: NicknameTaken", 10);
            Assert.Contains("[MainMenu]", twin.Act("click backButton"));
        }

        [Fact]
        public void TheLobbiesListShowsPublicLobbiesAndJoinsOneOrSaysWhyNot()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var host = Connect(port, "Host");
            host.Act("doubleclick serverRecord");
            CreateLobby(host, "Open", 5);
            using var guest = Connect(port, "Guest");
            string list = guest.Act("doubleclick serverRecord");
            Assert.Equal(("Open", "1/5", "waitingLocalizedString"), (Text(list, "lobbyNameText"), Text(list, "lobbyOccupancyText"), Text(list, "lobbyStatusText")));

            string refused = JoinById(guest, "nosuchid");
            Assert.Equal("LobbyDoesNotExist", Text(refused, "errorText"));
            Assert.DoesNotContain("errorText", guest.Act("click joiningLobbyFailedOverlay/okButton"));
            Assert.Contains("lobbyNameText [\"Open\"]", guest.Act("click refreshButton"));
            guest.Act("click lobby");
            string lobby = guest.Act("click connectButton");
            Assert.Equal(new[] { "Host", "Guest" }, Regex.Matches(lobby, "nicknameText \\[\"(\\w+)\"").Select(m => m.Groups[1].Value));

            using var leaving = Connect(port, "Leaving");
            leaving.Act("doubleclick serverRecord");
            Assert.Contains("[MainMenu]", leaving.Act("click backButton"));
        }

        [Fact]
        public void InTheLobbyPlayersReadyAndTheHostCopiesTheIdChangesSettingsAndLeaves()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var host = Connect(port, "Host");
            host.Act("doubleclick serverRecord");
            string lobbyId = CreateLobby(host, "Full", 5);
            Assert.Contains("lobbyIdCopiedToClipboardMessage", host.Act("click lobbyIdButton"));
            var seats = Enumerable.Range(1, 3).Select(i => new Bang.Networking.ClientSide.BangTcpClient("127.0.0.1", port)).ToList();
            foreach (var (seat, i) in seats.Select((c, i) => (c, i)))
            {
                seat.Connect();
                seat.Send(new Bang.Networking.NetworkMessages.JoinServerNetworkMessage { Nickname = "Seat" + i });
                seat.Send(new Bang.Networking.NetworkMessages.ViewLobbiesListNetworkMessage());
                seat.Send(new Bang.Networking.NetworkMessages.JoinLobbyNetworkMessage { LobbyId = lobbyId });
            }
            using var guest = Connect(port, "Guest");
            guest.Act("doubleclick serverRecord");
            string joined = JoinById(guest, lobbyId);
            Assert.Contains("readyButton [button]", joined);
            Assert.DoesNotContain("startGameButton", joined);

            guest.Act("click readyButton");
            string ready = Until(host, s => s.Contains("nicknameText [\"Guest\"]\n      readyIcon [image green]"), 10);
            Assert.Contains("startGameButton [button]", ready);
            Assert.Equal(5, Regex.Matches(ready, "playerInLobby").Count);

            Assert.Contains("lobbyCapacitySlider [slider 5]", host.Act("click lobbySettingsButton"));
            host.Act("set lobbyCapacitySlider 4");
            host.Act("click changeLobbySettingsForm/doneButton");
            Until(guest, s => s.Contains("gotKickedPopup"), 10);
            Assert.Contains("[LobbiesList]", guest.Act("click gotKickedPopup/okButton"));
            Assert.Equal(4, Regex.Matches(Until(host, s => Regex.Matches(s, "playerInLobby").Count == 4, 10), "playerInLobby").Count);
            Assert.Contains("[LobbiesList]", host.Act("click leaveLobbyButton"));
        }

        [Fact]
        public void BotClientsPlayByThemselvesAndTheTurnsOfOneThatQuitsAreSkipped()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            var bots = Enumerable.Range(1, 4).Select(i => Connect(port, "Bot" + i, "--bot")).ToList();
            bots[0].Act("doubleclick serverRecord");
            string lobbyId = CreateLobby(bots[0], "Bots");
            foreach (var bot in bots.Skip(1))
            {
                bot.Act("doubleclick serverRecord");
                JoinById(bot, lobbyId);
            }
            Until(bots[0], s => s.Contains("[GameField]"), 30);
            bots[0].Act("click gameHistoryButton");
            bots[3].Dispose();
            Until(bots[0], s => s.Contains("Bot4 PlayerDisconnected"), 30);
            int logs = Regex.Matches(Until(bots[0], s => s.Contains("Bot4 PlayerTurnSkipped"), 60), "logText").Count;
            Until(bots[0], s => Regex.Matches(s, "logText").Count > logs + 2, 60);
            foreach (var bot in bots.Take(3))
                bot.Dispose();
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
