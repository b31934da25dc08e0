/*
 * Fills one server-list row and probes its server with Unity's Ping and with a TCP connection that
 * asks for the player count. Initialize sets the texts and calls Refresh, which starts both probes
 * and a 1500 ms timer. Update then polls until both results arrive or the timer ends, and disables
 * itself. TCP work runs on thread-pool tasks and WatsonTcp callbacks, so the occupancy text goes
 * through MainThreadDispatcher.
 */
using System.IO;
using System.Threading.Tasks;
using Bang.Client.Utils;
using Bang.Networking.NetworkMessages;
using UnityEngine;
using TMPro;
using WatsonTcp;

namespace Bang.Client.Scenes.ServerList
{
    internal class ServerRecordPrefabInitializer : MonoBehaviour
    {
        /// <summary>
        /// Shared time limit for both probes; if both results are not in after this many
        /// milliseconds, the row shows XXX.
        /// </summary>
        private static readonly int s_maxPingMs = 1500;
        [SerializeField] private TMP_Text pingValueText;
        [SerializeField] private TMP_Text serverOccupancyText;
        [SerializeField] private TMP_Text serverSocketText;
        [SerializeField] private TMP_Text serverNameText;

        private WatsonTcpClient _tcpClient;
        private ServerRecord _serverRecord;
        private Ping _ping;
        private Task _timeout;
        private bool _isPingFinished;
        private bool _receivedServerOccupancy;
        private bool _initialized;

        public void Initialize(ServerRecord serverRecord)
        {
            // Marks the row as set up so Refresh will run, and enables Update, which Awake turned
            // off.
            _initialized = true;
            enabled = true;
            _serverRecord = serverRecord;
            InitializeServerNameText();
            InitializeServerSocketText();
            Refresh();
        }

        public void Refresh()
        {
            if (!_initialized)
            {
                return;
            }

            // Re-enables Update and resets both flags so a refresh repeats the whole probe. The
            // timer starts after the probes, so each refresh gets a full 1500 ms.
            enabled = true;
            pingValueText.SetText("... ms");
            serverOccupancyText.SetText(".../...");
            _isPingFinished = false;
            _receivedServerOccupancy = false;
            StartPinging();
            StartGettingServerOccupancy();
            _timeout = Task.Delay(s_maxPingMs);
        }

        private void InitializeServerNameText()
        {
            string serverName = _serverRecord.Name;
            serverNameText.SetText(serverName);
        }

        private void InitializeServerSocketText()
        {
            string serverSocket = _serverRecord.Port.Length > 0
                ? $"{_serverRecord.Ip}:{_serverRecord.Port}"
                : _serverRecord.Ip;
            serverSocketText.SetText(serverSocket);
        }

        private void StartPinging()
        {
            _ping = new Ping(_serverRecord.Ip);
        }

        private void StartGettingServerOccupancy()
        {
            // Attempts to connect to the server
            int port;
            // A port that is not an integer, including an empty one, shows XXX and opens no
            // connection; Update then ends through the timeout.
            if (!int.TryParse(_serverRecord.Port, out port))
            {
                SetOccupancyText("XXX");
                return;
            }

            Debug.Log($"Connecting to {_serverRecord.Ip}:{port}");
            Task.Run(() =>
            {
                // make sure no tcpClient objects remain open
                if (_tcpClient != null)
                {
                    _tcpClient.Disconnect();
                    _tcpClient.Dispose();
                }

                // Handlers are attached before Connect so they are in place when the connection
                // opens; a failed connect is only logged, and the row waits for the timeout.
                _tcpClient = new WatsonTcpClient(_serverRecord.Ip, port);
                _tcpClient.Events.ServerConnected += OnWatsonTcpClientConnected;
                _tcpClient.Events.StreamReceived += OnWatsonTcpClientStreamReceived;
                try
                {
                    _tcpClient.Connect();
                }
                catch (System.Exception)
                {
                    Debug.Log($"Connecting to {_serverRecord.Ip}:{port} failed.");
                }
            });
        }

        private void Awake()
        {
            // Update must not run before Initialize, because it reads _ping and _timeout, which
            // only Refresh creates.
            enabled = false;
        }

        private void OnDestroy()
        {
            Task.Run(() =>
            {
                if (_tcpClient == null)
                {
                    return;
                }

                _tcpClient.Disconnect();
                _tcpClient.Dispose();
            });
        }

        private void SetPingField(string text)
        {
            pingValueText.SetText(text ?? "");
        }

        private void SetOccupancyText(string text)
        {
            serverOccupancyText.text = text;
        }

        private void UpdateForPingValueField()
        {
            if (_ping.isDone)
            {
                SetPingField($"{_ping.time} ms");
                _isPingFinished = true;
            }
        }

        private void OnWatsonTcpClientConnected(object sender, ConnectionEventArgs args)
        {
            // Once connected, asks for occupancy; OnWatsonTcpClientStreamReceived parses the
            // reply.
            SendToServer(new ServerOccupancyNetworkMessage());
        }

        private void OnWatsonTcpClientStreamReceived(object sender, StreamReceivedEventArgs args)
        {
            using var reader = new BinaryReader(args.DataStream);
            var message = NetworkMessageParser.Singleton.Parse(reader);
            if (message is ServerOccupancyNetworkMessage occupancyMessage)
            {
                // Runs on a WatsonTcp thread, so the text change is scheduled for the main thread;
                // 3 players of 8 show as 3/8.
                MainThreadDispatcher.Singleton.Schedule(() =>
                    SetOccupancyText($"{occupancyMessage.PlayersCount}/{occupancyMessage.Capacity}"));
                _receivedServerOccupancy = true;
            }
        }

        private void SendToServer(NetworkMessage message)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            message.Serialize(writer);
            writer.Flush();
            // Rewinds after writing so Send reads the message from its first byte, and Length
            // gives the number of bytes written.
            stream.Position = 0;
            _tcpClient.Send(stream.Length, stream);
        }

        private void OnTimeout()
        {
            SetPingField("XXX");
            SetOccupancyText("XXX");
        }

        private void Update()
        {
            if (!_isPingFinished)
            {
                UpdateForPingValueField();
            }

            // With both results in, polling stops. Otherwise the timeout decides, so a row whose
            // ping finished but whose occupancy never came still ends there.
            if (_isPingFinished && _receivedServerOccupancy)
            {
                enabled = false;
            }
            else if (_timeout.IsCompleted)
            {
                OnTimeout();
                enabled = false;
            }
        }
    }
}
