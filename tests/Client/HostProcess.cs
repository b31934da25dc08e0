using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

        public string SettingsFile { get; }

        private HostProcess(string settingsFile, params string[] args)
        {
            SettingsFile = settingsFile;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(typeof(Bang.Examples.ClientHost.Program).Assembly.Location);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["BANG_PLAYER_PREFS"] = settingsFile;
            _process = Process.Start(start);
        }

        public static string NewSettingsFile() => Path.Combine(Path.GetTempPath(), "bang-" + Guid.NewGuid() + ".json");

        public static int FreePort()
        {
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
            while ((line = server._process.StandardError.ReadLine()) != null && !line.StartsWith("Server listening"))
            {
            }
            Assert.NotNull(line);
            return server;
        }

        public static HostProcess StartClient(string settingsFile, params string[] args) => new HostProcess(settingsFile, args);

        public void Send(string actions)
        {
            _process.StandardInput.Write(actions.Replace("\r", ""));
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Ends the input and returns all that the client printed.
        /// </summary>
        public string Finish()
        {
            _process.StandardInput.Close();
            string output = _process.StandardOutput.ReadToEnd();
            Assert.True(_process.WaitForExit(60000));
            return output;
        }

        /// <summary>
        /// A client run from start to end with these actions.
        /// </summary>
        public static string Run(string settingsFile, string actions, params string[] args)
        {
            using var client = StartClient(settingsFile, args);
            client.Send(actions);
            return client.Finish();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill(true);
            _process.Dispose();
        }
    }
}
