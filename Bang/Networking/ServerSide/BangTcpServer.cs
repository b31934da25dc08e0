using System;
using WatsonTcp;
using System.Collections.Concurrent;
using Bang.Networking.NetworkMessages;
using System.IO;

namespace Bang.Networking.ServerSide
{
    /// <summary>
    /// Wraps WatsonTcpServer. It sends serialized messages to clients and queues incoming messages
    /// and disconnections for the server's main loop to poll.
    /// </summary>
    public class BangTcpServer : IServerNetworkMessageSender
    {
        WatsonTcpServer _tcpServer;

        /// <summary>
        /// Filled on WatsonTcp's receive threads and drained by the main loop, hence the concurrent
        /// queues.
        /// </summary>
        ConcurrentQueue<NetworkMessage> _messagesQueue = new ConcurrentQueue<NetworkMessage>();
        ConcurrentQueue<Guid> _disconnectedClientsQueue = new ConcurrentQueue<Guid>();

        /// <summary>
        /// Listens on every interface of this machine.
        /// </summary>
        public BangTcpServer(int port)
        {
            _tcpServer = new WatsonTcpServer(null, port);
            _tcpServer.Events.ClientDisconnected += OnClientDisconnected;
            _tcpServer.Events.StreamReceived += OnStreamReceived;
        }

        public void Start()
        {
            _tcpServer.Start();
        }

        public void Stop()
        {
            _tcpServer.Stop();
        }

        /// <summary>
        /// Serializes at once, so a message object that the caller changes afterwards (such as the
        /// game field sent to each seat) goes out as it was when given.
        /// </summary>
        public void SendToClient(Guid clientGuid, NetworkMessage message)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                message.Serialize(writer);
                writer.Flush();
                ms.Position = 0;

                _tcpServer.Send(clientGuid, ms.Length, ms);
            }
        }

        /// <summary>
        /// Never blocks. Messages come out in arrival order, each stamped with its sender, and null
        /// means the queue is empty right now.
        /// </summary>
        public NetworkMessage GetUnprocessedMessageOrNull()
        {
            return _messagesQueue.TryDequeue(out NetworkMessage message) ? message : null;
        }

        public bool TryGetDisconnectedClient(out Guid clientGuid)
        {
            return _disconnectedClientsQueue.TryDequeue(out clientGuid);
        }

        private void OnClientDisconnected(object sender, DisconnectionEventArgs args)
        {
            _disconnectedClientsQueue.Enqueue(args.ClientGuid);
        }

        private void OnStreamReceived(object sender, StreamReceivedEventArgs args)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(args.DataStream))
                {
                    _messagesQueue.Enqueue(NetworkMessageParser.Singleton.Parse(reader, args.ClientGuid));
                }
            }
            catch (Exception e)
            {
                // A message that fails to parse is logged and dropped, so one bad client cannot
                // stop the receive thread.
                Console.Error.WriteLine(e);
            }
        }
    }
}
