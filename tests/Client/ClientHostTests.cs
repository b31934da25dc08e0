/*
 * Drives the ClientHost example program as whole processes through HostProcess: one started as a
 * server, and clients fed text actions on standard input whose printed screens are searched. Each
 * screen begins with the echoed action, "> " followed by the action text, and ScreenAfter cuts a
 * run's output at these echoes. Settings persist in the file from HostProcess.NewSettingsFile, so
 * a second run with the same file checks what the first run saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using Xunit;

namespace Bang.Tests.Client
{
    public class ClientHostTests
    {
        /// <summary>
        /// The screen printed after the action, up to the next action.
        /// </summary>
        private static string ScreenAfter(string output, string action)
        {
            // Only the first echo of the action counts, so for an action done twice, such as click
            // okButton in the settings test, the first screen after it is returned.
            int start = output.IndexOf("> " + action + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, $"no screen after '{action}' in:\n{output}");
            // The cut ends at the next echoed action, or runs to the end of the output after the
            // last one.
            int end = output.IndexOf("\n> ", start + 1, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }

        [Fact]
        public void TheProgramStartedWithTheServerFlagServesClients()
        {
            int port = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 3);
            // This test talks to the server process directly with the project's network client
            // rather than through a client process.
            var client = new BangTcpClient("127.0.0.1", port);
            client.Connect();
            client.Send(new ServerOccupancyNetworkMessage());
            NetworkMessage reply = null;
            // Polls up to 500 times at 10 ms, about five seconds, for the answer.
            for (int i = 0; i < 500 && reply == null; i++)
            {
                System.Threading.Thread.Sleep(10);
                reply = client.GetUnprocessedMessageOrNull();
            }
            var occupancy = Assert.IsType<ServerOccupancyNetworkMessage>(reply);
            // No players yet, and the capacity that was passed on the command line.
            Assert.Equal((0, 3), (occupancy.PlayersCount, occupancy.Capacity));
        }

        [Fact]
        public void SettingsAreSavedResetAndAppliedOnTheNextStart()
        {
            string settings = HostProcess.NewSettingsFile();
            string first = HostProcess.Run(settings, @"click settingsButton
type nicknameInputField Alice
click clearAuthenticatorButton
click generateAuthenticatorButton
set volumeSlider 0.5
set fullScreenToggle false
set resolutionDropdown 0
click copyrightButton
call LocaleSelector.SelectEnglishLocale
click okButton
click settingsButton
show
click okButton
");
            Assert.Contains("authenticatorInputField [input \"\"]", ScreenAfter(first, "click clearAuthenticatorButton"));
            // The generated authenticator is taken from the screen as 16 word characters, then
            // looked for again after settings are reopened and in the second run.
            string generated = Regex.Match(ScreenAfter(first, "click generateAuthenticatorButton"), "authenticatorInputField \\[input \"(\\w{16})\"\\]").Groups[1].Value;
            Assert.NotEmpty(generated);
            Assert.Contains($"authenticatorInputField [input \"{generated}\"]", ScreenAfter(first, "show"));
            Assert.Contains("disclaimers", ScreenAfter(first, "click copyrightButton"));
            // The first okButton closes settings and returns to the main menu.
            Assert.StartsWith("> click okButton\n[MainMenu]", ScreenAfter(first, "click okButton"));

            string second = HostProcess.Run(settings, @"click settingsButton
click resetButton
click okButton
click exitButton
show
");
            // The second run starts from the saved settings: the 0.5 volume slider shows as
            // 20·log10(0.5), about -6.0206 dB.
            Assert.StartsWith("[MainMenu] locale en, volume -6.0206003 dB", second);
            // The first settings screen of this run is read before the reset, so it shows what the
            // first run saved.
            string saved = ScreenAfter(second, "click settingsButton");
            Assert.Contains("nicknameInputField [input \"Alice\"]", saved);
            Assert.Contains($"authenticatorInputField [input \"{generated}\"]", saved);
            Assert.Contains("volumeSlider [slider 0.5]", saved);
            Assert.Contains("fullScreenToggle [toggle off]", saved);
            Assert.Contains("resolutionDropdown [dropdown 0: 1280 x 720, 1920 x 1080]", saved);
            string reset = ScreenAfter(second, "click resetButton");
            Assert.Contains("volumeSlider [slider 1]", reset);
            Assert.Contains("fullScreenToggle [toggle on]", reset);
            // The exit button ends the program, so the show after it is never read and never
            // echoed.
            Assert.DoesNotContain("> show", second);
        }

        [Fact]
        public void TheServerListShowsEachServersPingAndOccupancyAndIsLoadedOnTheNextStart()
        {
            int port = HostProcess.FreePort();
            // A second free port with nothing listening on it, for a server that never answers.
            int silentPort = HostProcess.FreePort();
            using var server = HostProcess.StartServer(port, 5);
            string settings = HostProcess.NewSettingsFile();
            string first = HostProcess.Run(settings, $@"click playButton
type serverNameField Live
type serverSocketField 127.0.0.1:{port}
click addServerDoneButton
type serverNameField NoPort
type serverSocketField 127.0.0.1
click addServerDoneButton
type serverNameField BadPort
type serverSocketField 127.0.0.1:abc
click addServerDoneButton
doubleclick serverRecord#3
click backButton
click playButton
type serverNameField Silent
type serverSocketField 127.0.0.1:{silentPort}
click addServerDoneButton
wait 2
click serverRecord#3
click deleteButton
click serverRecord
click editServerButton
type serverNameField Renamed
click editServerDoneButton
wait 2
click serverRecord#2
click editServerButton
click addServerButton
type serverNameField Added
type serverSocketField 127.0.0.1
click addServerDoneButton
");
            Assert.StartsWith("> click backButton\n[MainMenu]", ScreenAfter(first, "click backButton"));
            string probed = ScreenAfter(first, "wait 2");
            // Only the live server answers: its record shows a ping in milliseconds and occupancy
            // 0/5, players out of the capacity of 5 it was started with.
            Assert.Matches($"ServerName \\[\"Live\"\\]\n.*\n\\s*pingValueText \\[\"\\d+ ms\"\\]\n\\s*serverOccupancyText \\[\"0/5\"\\]", probed);
            // The other three, with no port, with a port that is not a number, and with nobody
            // listening, each show XXX.
            Assert.Equal(3, Regex.Matches(probed, "serverOccupancyText \\[\"XXX\"\\]").Count);

            using var second = HostProcess.StartClient(settings);
            var names = Regex.Matches(second.Act("click playButton"), "ServerName \\[\"(\\w+)\"\\]").Select(m => m.Groups[1].Value);
            // The second process loads the list the first one saved: BadPort gone, Live renamed,
            // and Added placed between NoPort and Silent.
            Assert.Equal(new[] { "Renamed", "NoPort", "Added", "Silent" }, names);
            second.Act("doubleclick serverRecord");
            // The lobby list comes only after the server answers, so Until keeps asking for the
            // screen.
            second.Until(s => s.Contains("[LobbiesList]"));
        }

        [Fact]
        public void BackgroundMusicPlaysEveryClipInShuffledOrderOneAfterAnother()
        {
            // Eight waits of 0.2 s give the music about 1.6 s, in which at least four changes of
            // clip must show.
            string output = HostProcess.Run(HostProcess.NewSettingsFile(), string.Concat(Enumerable.Repeat("wait 0.2\n", 8)));
            var played = new List<string>();
            // Repeated lines for the clip already playing are folded, so played holds each change
            // of clip once.
            foreach (Match match in Regex.Matches(output, "playing (clip\\d)"))
                if (played.Count == 0 || played[^1] != match.Groups[1].Value)
                    played.Add(match.Groups[1].Value);
            Assert.True(played.Count >= 4, string.Join(",", played));
            // The first three entries must be clip1 to clip3 in any order, so every clip plays
            // before any repeats: clip2, clip3, clip1, clip2 passes, while clip2, clip1, clip2
            // fails.
            Assert.Equal(new[] { "clip1", "clip2", "clip3" }, played.Take(3).OrderBy(c => c));
        }
    }
}
