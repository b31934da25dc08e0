/*
 * Starts the ClientHost example under dotnet as a separate process and talks to it through
 * redirected standard streams. A background thread copies standard output into a shared buffer
 * under a lock; Act and Until cut that buffer into screens separated by blank lines, and Finish
 * returns all of it once input is closed. StartServer waits on standard error for the listening
 * line instead. Each process is given its settings file through the BANG_PLAYER_PREFS variable,
 * and Dispose kills a process that is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Bang.Tests.Client
{
    /// <summary>
    /// Runs examples/ClientHost as its user does: a process with its own settings file, actions on
    /// standard input, the screens on standard output.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly Thread _reader;
        private int _screensTaken;

        private HostProcess(string settingsFile, params string[] args)
        {
            // Standard error is redirected as well; only StartServer reads it.
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The host's assembly, found through a type compiled into it, is run by its path with
            // dotnet.
            start.ArgumentList.Add(typeof(Bang.Examples.ClientHost.Program).Assembly.Location);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["BANG_PLAYER_PREFS"] = settingsFile;
            _process = Process.Start(start);
            _reader = new Thread(() =>
            {
                var buffer = new char[4096];
                int count;
                // Read returns 0 only at the end of the stream, when the process closes its
                // output, and the thread then ends; the lock is shared with Act and Finish, which
                // copy the buffer while this thread appends to it.
                while ((count = _process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (_output)
                        _output.Append(buffer, 0, count);
            });
            _reader.Start();
        }

        /// <summary>
        /// A fresh path in the temp folder for each call; no file is created here.
        /// </summary>
        public static string NewSettingsFile() => Path.Combine(Path.GetTempPath(), "bang-" + Guid.NewGuid() + ".json");

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, and the listener is stopped right away so
            // that the port can be handed to another process.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The program started with the server flag, once it listens.
        /// </summary>
        public static HostProcess StartServer(int port, int capacity)
        {
            var server = new HostProcess(NewSettingsFile(), "--server", "--port", port.ToString(), "--capacity", capacity.ToString());
            string line;
            // Lines are read until the announcement; a null line means standard error closed
            // before it, and the assertion then fails.
            while ((line = server._process.StandardError.ReadLine()) != null && !line.StartsWith("Server listening"))
            {
            }
            Assert.NotNull(line);
            return server;
        }

        public static HostProcess StartClient(string settingsFile, params string[] args) => new HostProcess(settingsFile, args);

        public void Send(string actions)
        {
            // Carriage returns are dropped, so verbatim strings in the tests send the same lines
            // on any platform.
            _process.StandardInput.Write(actions.Replace("\r", ""));
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Does one action and returns the screen printed after it.
        /// </summary>
        public string Act(string action)
        {
            Send(action + "\n");
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                string[] screens;
                lock (_output)
                    screens = _output.ToString().Split("\n\n");
                // The last piece may still be printing, so it is skipped; _screensTaken starts the
                // search after the screen returned last, so an action done again matches its new
                // screen and not an old one.
                for (int i = _screensTaken; i < screens.Length - 1; i++)
                {
                    if (screens[i].StartsWith("> " + action + "\n"))
                    {
                        _screensTaken = i + 1;
                        return screens[i];
                    }
                }
                // Polls every 20 ms until the 30 s deadline.
                Thread.Sleep(20);
            }
            throw new TimeoutException($"no screen after '{action}'");
        }

        /// <summary>
        /// Shows the screen until it passes the check: for a screen that only the server's answer
        /// brings.
        /// </summary>
        public string Until(Func<string, bool> check)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            string screen;
            // Each try sends show and waits for its screen; after a failing screen the loop stops
            // with an assertion once 60 s have passed.
            while (!check(screen = Act("show")))
                Assert.True(DateTime.UtcNow < deadline, "gave up at:\n" + screen);
            return screen;
        }

        /// <summary>
        /// Ends the input and returns all that the client printed.
        /// </summary>
        public string Finish()
        {
            // Closing input marks the end of the actions for the program.
            _process.StandardInput.Close();
            // Waits up to 60 s for the program to exit.
            Assert.True(_process.WaitForExit(60000));
            // Joining the reader makes sure the last output is in the buffer before it is read.
            _reader.Join();
            lock (_output)
                return _output.ToString();
        }

        /// <summary>
        /// A client run from start to end with these actions.
        /// </summary>
        public static string Run(string settingsFile, string actions, params string[] args)
        {
            // The using disposes the process after Finish, and Dispose kills it only if it is
            // still running.
            using var client = StartClient(settingsFile, args);
            client.Send(actions);
            return client.Finish();
        }

        public void Dispose()
        {
            // Kill(true) also ends any child processes of the one started.
            if (!_process.HasExited)
                _process.Kill(true);
            _process.Dispose();
        }
    }
}
