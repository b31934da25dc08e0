/*
 * Drives real client processes through a text dump of their screens against a server process that
 * each test starts on a free port with room for 8 players. Act sends one command and returns the
 * screen text that follows it, and Until waits for a screen that matches a predicate and returns
 * it. Connect, EnterServer, CreateLobby and JoinById take a client from the main menu to the
 * server list, the lobbies list and a lobby in that order. Text reads quoted values out of the
 * dump. In the full game, PlayTheShownTurn picks the move for each screen and Move waits for the
 * server's answer to it.
 */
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
        /// <summary>
        /// Returns the text between the quotes that follow the element name, or an empty string
        /// when there is no match, because Groups[1] of a failed match is empty. For example, a
        /// screen line `lobbyIdText ["k3"]` with name "lobbyIdText" gives "k3". Escape keeps names
        /// such as "gameOverOverlay/okButton" literal. Only the first occurrence is read, and a
        /// value ends at its first quote.
        /// </summary>
        private static string Text(string screen, string name) =>
            Regex.Match(screen, Regex.Escape(name) + " \\[\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// A client with the nickname, connected to the local server from its server list.
        /// </summary>
        private static HostProcess Connect(int port, string nickname, params string[] args)
        {
            // The settings file comes from NewSettingsFile, and extra args such as "--bot" are
            // passed through to the client.
            var client = HostProcess.StartClient(HostProcess.NewSettingsFile(), args);
            // The nickname is typed and confirmed in the settings form before playButton opens the
            // server list, where a server named Local is added for the given port. The client is
            // returned on that list, so the next step is usually EnterServer's double click on
            // serverRecord.
            foreach (var action in new[] { "click settingsButton", "type nicknameInputField " + nickname, "click okButton", "click playButton",
                         "type serverNameField Local", $"type serverSocketField 127.0.0.1:{port}", "click addServerDoneButton" })
                client.Act(action);
            return client;
        }

        /// <summary>
        /// The capacity defaults to 4. The returned value is the lobbyIdText of the lobby screen,
        /// which other clients pass to JoinById.
        /// </summary>
        private static string CreateLobby(HostProcess client, string name, int capacity = 4)
        {
            client.Act("click createLobbyButton");
            client.Act("type lobbyNameInputField " + name);
            client.Act("set lobbyCapacitySlider " + capacity);
            client.Act("click doneButton");
            return Text(client.Until(s => s.Contains("[Lobby]")), "lobbyIdText");
        }

        /// <summary>
        /// Returns whichever screen shows up first, so callers must check for themselves whether
        /// they got a lobby, an error or the game.
        /// </summary>
        private static string JoinById(HostProcess client, string lobbyId)
        {
            client.Act("click findLobbyButton");
            client.Act("type lobbyIdInputField " + lobbyId);
            client.Act("click doneButton");
            // A bot that fills a lobby of ready bots may be in the game before its lobby is shown.
            return client.Until(s => s.Contains("[Lobby]") || s.Contains("errorText") || s.Contains("[GameField]"));
        }

        /// <summary>
        /// Double clicks the server in the list and waits for the lobbies list.
        /// </summary>
        private static string EnterServer(HostProcess client)
        {
            // Double clicks the server record, then returns only once the lobbies list is shown,
            // so it hangs until timeout when the server refuses the client.
            client.Act("doubleclick serverRecord");
            return client.Until(s => s.Contains("[LobbiesList]"));
        }

        /// <summary>
        /// Does a move and waits for the server's answer: a new game history, turn phase or turn,
        /// or a rule-violation label, which is then clicked away.
        /// </summary>
        private static string Move(HostProcess human, string screen, string action)
        {
            // Builds a fingerprint of a screen from the turn phase text, whether endTurnButton is
            // present (True/False) and every logText line joined together. For example,
            // "PlayingCardsFromHandTrue" followed by the log lines. A change in any of these parts
            // counts as the server's answer.
            string State(string s) => Text(s, "turnInfoText") + s.Contains("endTurnButton") + string.Concat(Regex.Matches(s, "logText.*").Select(m => m.Value));
            human.Act(action);
            // Compares against the screen passed in, so the caller must pass the screen that was
            // shown before the action, or the wait may end at once.
            string answer = human.Until(s => s.Contains("actionAgainstRulesLabel") || State(s) != State(screen));
            // The label is clicked away so that it does not stay on screen, where it would make
            // the next Move's wait end at once.
            if (answer.Contains("actionAgainstRulesLabel"))
                human.Act("click actionAgainstRulesLabel");
            return answer;
        }

        [Fact]
        public void ConnectingJoinsWithTheSavedNicknameOrShowsWhyNot()
        {
            // The second client uses the same nickname while the first is already on the server.
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var first = Connect(port, "Ann");
            EnterServer(first);
            using var twin = Connect(port, "Ann");
            // This does not go through EnterServer, because the lobbies list never comes for a
            // refused nickname.
            twin.Act("doubleclick serverRecord");
            twin.Until(s => Text(s, "connectionStateText") == "joiningTheServerFailedLocalized: NicknameTaken");
            Assert.Contains("[MainMenu]", twin.Act("click backButton"));
        }

        [Fact]
        public void TheLobbiesListShowsPublicLobbiesAndJoinsOneOrSaysWhyNot()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var host = Connect(port, "Host");
            EnterServer(host);
            CreateLobby(host, "Open", 5);
            using var guest = Connect(port, "Guest");
            string list = EnterServer(guest);
            // Text reads the first match of each element, so this checks the first lobby in the
            // list: the host's lobby with 1 of 5 places taken and the waiting status.
            Assert.Equal(("Open", "1/5", "waitingLocalizedString"), (Text(list, "lobbyNameText"), Text(list, "lobbyOccupancyText"), Text(list, "lobbyStatusText")));

            // An unknown id shows an error with the reason LobbyDoesNotExist, and the overlay's ok
            // button removes the error.
            string refused = JoinById(guest, "nosuchid");
            Assert.Equal("LobbyDoesNotExist", Text(refused, "errorText"));
            Assert.DoesNotContain("errorText", guest.Act("click joiningLobbyFailedOverlay/okButton"));
            // After a refresh, the test waits for the lobby row to come back before selecting it
            // and connecting.
            guest.Act("click refreshButton");
            guest.Until(s => s.Contains("lobbyNameText [\"Open\"]"));
            guest.Act("click lobby");
            guest.Act("click connectButton");
            string lobby = guest.Until(s => s.Contains("[Lobby]"));
            // The nicknames are listed in join order, with the host first.
            Assert.Equal(new[] { "Host", "Guest" }, Regex.Matches(lobby, "nicknameText \\[\"(\\w+)\"").Select(m => m.Groups[1].Value));

            // A third client only enters the lobbies list and backs out to the main menu.
            using var leaving = Connect(port, "Leaving");
            EnterServer(leaving);
            Assert.Contains("[MainMenu]", leaving.Act("click backButton"));
        }

        [Fact]
        public void InTheLobbyPlayersReadyAndTheHostCopiesTheIdChangesSettingsAndLeaves()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var host = Connect(port, "Host");
            EnterServer(host);
            string lobbyId = CreateLobby(host, "Full", 5);
            Assert.Contains("lobbyIdCopiedToClipboardMessage", host.Act("click lobbyIdButton"));
            // Three raw TCP clients take seats by sending join-server, view-list and join-lobby
            // messages in that order, without waiting for replies. With the host they fill 4 of
            // the 5 places, so the guest takes the last one.
            var seats = Enumerable.Range(1, 3).Select(i => new Bang.Networking.ClientSide.BangTcpClient("127.0.0.1", port)).ToList();
            foreach (var (seat, i) in seats.Select((c, i) => (c, i)))
            {
                seat.Connect();
                seat.Send(new Bang.Networking.NetworkMessages.JoinServerNetworkMessage { Nickname = "Seat" + i });
                seat.Send(new Bang.Networking.NetworkMessages.ViewLobbiesListNetworkMessage());
                seat.Send(new Bang.Networking.NetworkMessages.JoinLobbyNetworkMessage { LobbyId = lobbyId });
            }
            using var guest = Connect(port, "Guest");
            EnterServer(guest);
            string joined = JoinById(guest, lobbyId);
            // The guest, not being the host, gets a ready button but no start button.
            Assert.Contains("readyButton [button]", joined);
            Assert.DoesNotContain("startGameButton", joined);

            guest.Act("click readyButton");
            // The pattern depends on the dump's layout: the guest's nickname line must be followed
            // by a green readyIcon line indented by six spaces.
            string ready = host.Until(s => s.Contains("nicknameText [\"Guest\"]\n      readyIcon [image green]"));
            Assert.Contains("startGameButton [button]", ready);
            // The five rows are the host, the three seats and the guest.
            Assert.Equal(5, Regex.Matches(ready, "playerInLobby").Count);

            // The settings form opens with the slider at the lobby's current capacity of 5.
            Assert.Contains("lobbyCapacitySlider [slider 5]", host.Act("click lobbySettingsButton"));
            host.Act("set lobbyCapacitySlider 4");
            host.Act("click changeLobbySettingsForm/doneButton");
            // Lowering the capacity to 4 while 5 players are in the lobby kicks the guest, who is
            // sent back to the lobbies list, and the host sees 4 rows left.
            guest.Until(s => s.Contains("gotKickedPopup"));
            guest.Act("click gotKickedPopup/okButton");
            guest.Until(s => s.Contains("[LobbiesList]"));
            host.Until(s => Regex.Matches(s, "playerInLobby").Count == 4);
            host.Act("click leaveLobbyButton");
            host.Until(s => s.Contains("[LobbiesList]"));
        }

        [Fact]
        public void BotClientsPlayByThemselvesAndTheTurnsOfOneThatQuitsAreSkipped()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            // The four clients run with "--bot" and are not in using declarations, because the
            // fourth is disposed in the middle of the test and the others at its end.
            var bots = Enumerable.Range(1, 4).Select(i => Connect(port, "Bot" + i, "--bot")).ToList();
            EnterServer(bots[0]);
            string lobbyId = CreateLobby(bots[0], "Bots");
            foreach (var bot in bots.Skip(1))
            {
                EnterServer(bot);
                // With the default capacity of 4, the fourth bot fills the lobby, so JoinById may
                // return the game field instead of the lobby.
                JoinById(bot, lobbyId);
            }
            // The test sends no start command, so the bots start the game themselves.
            bots[0].Until(s => s.Contains("[GameField]"));
            // The history is opened so that logText lines appear in the first bot's screen dump.
            bots[0].Act("click gameHistoryButton");
            // Ending the fourth bot's process must show up in the log as a disconnect, and later
            // as its turn being skipped.
            bots[3].Dispose();
            bots[0].Until(s => s.Contains("Bot4 PlayerDisconnected"));
            // The log count is taken when the skip appears, and the next wait needs more than two
            // further lines, which shows that the game goes on after the skip.
            int logs = Regex.Matches(bots[0].Until(s => s.Contains("Bot4 PlayerTurnSkipped")), "logText").Count;
            bots[0].Until(s => Regex.Matches(s, "logText").Count > logs + 2);
            // Only the first three bots are disposed here, because the fourth was disposed above.
            foreach (var bot in bots.Take(3))
                bot.Dispose();
        }

        [Fact]
        public void ATypedPlayerAndThreeBotsPlayAGameToItsEndAndGoBackToTheLobby()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 8);
            using var human = Connect(port, "Human");
            EnterServer(human);
            string lobbyId = CreateLobby(human, "Game");
            var bots = Enumerable.Range(1, 3).Select(i => Connect(port, "Bot" + i, "--bot")).ToList();
            foreach (var bot in bots)
            {
                EnterServer(bot);
                JoinById(bot, lobbyId);
            }
            // Until the typed player has played a card on a target, the game is played again.
            bool playedOnTarget = false;
            // At most four games are played. If none of them has a card played on a target, the
            // assertion after the loop fails.
            for (int game = 0; game < 4 && !playedOnTarget; game++)
            {
                // The three green icons are the bots' ready marks, and the start button is clicked
                // only after all of them appear.
                human.Until(s => Regex.Matches(s, "readyIcon \\[image green\\]").Count == 3);
                human.Act("click startGameButton");
                string choice = human.Until(s => s.Contains("[CharacterChoice]"));
                // The human is dealt one of the four roles and offered two characters, and it
                // picks the second.
                Assert.Matches("roleImage \\[image (sheriff|vice|bandit|renegade)\\]", choice);
                Assert.Equal(2, Regex.Matches(choice, "characterButton \\[clickable\\]").Count);
                human.Act("click characterButton#2");
                human.Act("click confirmButton");
                // If others are still choosing, a waiting text shows first, and the next wait
                // holds until the game field appears.
                human.Until(s => Regex.IsMatch(s, "waitingForOthersText|\\[GameField\\]"));

                string screen = human.Until(s => s.Contains("[GameField]"));
                Assert.Equal(3, Regex.Matches(screen, "opponentInfo \\[clickable\\]").Count);
                // Escape opens the audio/video settings form and a second Escape closes it.
                Assert.Contains("audioVideoSettingsForm", human.Act("key Escape"));
                Assert.DoesNotContain("audioVideoSettingsForm", human.Act("key Escape"));
                // The history stays open so that log lines appear in the screen text, which Move's
                // fingerprint compares.
                Assert.Contains("gameHistoryScrollView", human.Act("click gameHistoryButton"));
                while (!screen.Contains("gameOverOverlay"))
                {
                    // The OR keeps the flag true once it is set, and passing !playedOnTarget stops
                    // further targeting after the first success. Each pass reads a fresh screen
                    // with "show".
                    playedOnTarget |= PlayTheShownTurn(human, screen, !playedOnTarget);
                    screen = human.Act("show");
                }
                // The phase text ends in Victory, for example "OutlawsVictory".
                Assert.EndsWith("Victory", Text(screen, "turnInfoText"));
                // Confirming the game over overlay returns to the lobby, where the next game again
                // waits for the bots' ready marks.
                human.Act("click gameOverOverlay/okButton");
                human.Until(s => s.Contains("[Lobby]"));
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
            // The turn phase shown on screen decides the move. The return value is true only when
            // a targeted card left the target choice.
            string phase = Text(screen, "turnInfoText");
            // A screen without endTurnButton is taken as not this player's move, and the caller
            // reads the next screen and calls again.
            if (!screen.Contains("endTurnButton"))
                return false;
            switch (phase)
            {
                case "Start":
                case "DrawingForEffect":
                    Move(human, screen, "click drawCardButton");
                    return false;
                case "PlayingCardsFromHand":
                    bool played = false;
                    // A second draw in this phase must be refused with CannotDrawNow. Move clicks
                    // the label away, and the refused screen it returns still holds the label's
                    // text.
                    screen = Move(human, screen, "click drawCardButton");
                    Assert.Contains("text [\"CannotDrawNow\"]", screen);
                    // Reads the card names in hand order from the cardImage line under each
                    // cardInHand.
                    var hand = Regex.Matches(screen, "cardInHand\n\\s+cardImage \\[image (\\w+)\\]").Select(m => m.Groups[1].Value).ToList();
                    // Takes the first card of a type that needs a target, or -1 when the hand
                    // holds none.
                    int card = hand.FindIndex(c => c == "bang" || c == "panic" || c == "catBalou" || c == "duel");
                    if (playOnTarget && card != -1)
                    {
                        // The screen's element numbers start at 1, so index 0 becomes
                        // cardInHand#1.
                        screen = Move(human, screen, $"drag cardInHand#{card + 1} CardDropArea");
                        // Opponents are tried in turn while the phase stays ChoosingTarget. For
                        // example, if opponent 1 is out of range, the refusal keeps the phase and
                        // opponent 2 is tried next. Reaching another phase sets played.
                        for (int o = 1; o <= 3 && Text(screen, "turnInfoText") == "ChoosingTarget"; o++)
                        {
                            screen = Move(human, screen, $"click opponentInfo#{o}");
                            played = Text(screen, "turnInfoText") != "ChoosingTarget";
                        }
                    }
                    // Here the button must be clickable, not merely present as in the check above.
                    // If it is not clickable, the turn is left as it is and a later call handles
                    // the next screen.
                    if (screen.Contains("endTurnButton [button]"))
                        Move(human, screen, "click endTurnButton");
                    return played;
                case "DiscardingCards":
                    // Discards the first card in hand. The caller's loop calls again while the
                    // phase stays DiscardingCards.
                    Move(human, screen, "drag cardInHand CardDropArea");
                    return false;
                case "ChoosingCard":
                    // The choice click goes through Act alone, and only the confirming doneButton
                    // waits for the server's answer.
                    human.Act("click cardToChoose");
                    Move(human, screen, "click doneButton");
                    return false;
                case "ChoosingAction":
                    human.Act("click actionToChoose");
                    Move(human, screen, "click doneButton");
                    return false;
                default:
                    // Every other phase reached with endTurnButton on screen is ended through the
                    // screen's handler, which takes the hit when a reaction is asked for.
                    Move(human, screen, "call GameFieldScreen.OnEndTurnButtonClick");
                    return false;
            }
        }
    }
}
