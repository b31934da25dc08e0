/*
 * Runs the game server inside a Unity scene. Start reads the command-line configuration, builds
 * the message processor with this component as its reply sender, and starts the TCP server. Each
 * frame, Update then drains queued messages and disconnections into the processor on the main
 * thread, and a coroutine regularly asks the processor to skip the turns of idle players.
 */
using System;
using System.Collections;
using Bang.Common.Utils;
using Bang.Networking.NetworkMessages;
using UnityEngine;

namespace Bang.Networking.ServerSide
{
    /// <summary>
    /// The game server of the Server scene: accepts clients on the configured port and hands each
    /// message and disconnection to the ServerMessageProcessor on the main loop.
    /// </summary>
    internal class ServerCommunicationManager : MonoBehaviour, IServerNetworkMessageSender
    {
        /// <summary>
        /// Seconds between two calls to SkipAfkPlayersTurns.
        /// </summary>
        private static readonly float s_skipAfkPlayersTurnsPeriodSeconds = 3;

        private BangTcpServer _tcpServer;
        private ServerMessageProcessor _messageProcessor;

        public void SendToClient(Guid clientGuid, NetworkMessage message)
        {
            _tcpServer.SendToClient(clientGuid, message);
        }

        private void Start()
        {
            var arguments = ConfigCommandLineArguments.Singleton;
            _messageProcessor = new ServerMessageProcessor(arguments.ServerCapacity, this);
            _tcpServer = new BangTcpServer(arguments.ServerPort);
            _tcpServer.Start();
            Debug.Log($"Server listening on port {arguments.ServerPort} for {arguments.ServerCapacity} players.");
            StartCoroutine(SkipAfkPlayersTurnsPeriodically());
        }

        private void Update()
        {
            NetworkMessage message;
            // Drains the whole queue every frame, so all messages received since the last frame
            // are handled before any disconnection queued at the same time.
            while ((message = _tcpServer.GetUnprocessedMessageOrNull()) != null)
            {
                message.GetProcessedBy(_messageProcessor);
            }

            while (_tcpServer.TryGetDisconnectedClient(out Guid clientGuid))
            {
                _messageProcessor.OnPlayerDisconnected(clientGuid);
            }
        }

        private IEnumerator SkipAfkPlayersTurnsPeriodically()
        {
            while (true)
            {
                // The wait comes first, so no turn is skipped until a full period after Start.
                yield return new WaitForSeconds(s_skipAfkPlayersTurnsPeriodSeconds);
                _messageProcessor.SkipAfkPlayersTurns();
            }
        }

        private void OnDestroy()
        {
            // _tcpServer stays null if Start never ran, hence the null-conditional call.
            _tcpServer?.Stop();
        }
    }
}
