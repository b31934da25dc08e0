/*
 * Wraps a WatsonTcp client so the game can send NetworkMessage objects to a server and collect the
 * ones it receives. Outgoing messages are serialized into a memory stream and handed to the
 * library along with their byte length, either blocking or awaited. Incoming streams arrive
 * through the library's StreamReceived event, are parsed by the shared NetworkMessageParser and
 * put on a concurrent queue. The game then drains that queue by polling
 * GetUnprocessedMessageOrNull.
 */
using System;
using WatsonTcp;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Bang.Networking.NetworkMessages;
using System.IO;

namespace Bang.Networking.ClientSide
{
    public class BangTcpClient
    {
        WatsonTcpClient _tcpClient;
        public bool Connected => _tcpClient.Connected;

        /// <summary>
        /// Written by the receive callback and read by GetUnprocessedMessageOrNull, which may run
        /// on different threads, so a ConcurrentQueue is used instead of a plain queue.
        /// </summary>
        ConcurrentQueue<NetworkMessage> _messagesQueue = new ConcurrentQueue<NetworkMessage>();

        public BangTcpClient(string ip, int port)
        {
            _tcpClient = new WatsonTcpClient(ip, port);
            _tcpClient.Events.ServerConnected += OnServerConnected;
            _tcpClient.Events.ServerDisconnected += OnServerDisconnected;
            _tcpClient.Events.StreamReceived += OnStreamReceived;
            _tcpClient.Settings.Logger += Logger;
        }

        public void Connect()
        {
            try
            {
                _tcpClient.Connect();
            }
            catch(Exception)
            {
                // nothing special happens in here
                // if we weren't able to connect, stuff just won't be sent; not much we're gonna do about that
            }
        }

        public async Task<bool> SendAsync(NetworkMessage message)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                message.Serialize(writer);
                writer.Flush();
                // Rewind after writing, otherwise the library would start reading at the end of
                // the stream and find nothing to send.
                ms.Position = 0;

                // The await stays inside the using blocks so the stream isn't disposed before the
                // send finishes; the bool is the library's send result.
                return await _tcpClient.SendAsync(ms.Length, ms);
            }
        }

        public void Send(NetworkMessage message)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                message.Serialize(writer);
                writer.Flush();
                ms.Position = 0;

                _tcpClient.Send(ms.Length, ms);
            }
        }

        /// <summary>
        /// Returns messages in arrival order, one per call, and null once the queue is empty, so
        /// callers loop until they get null.
        /// </summary>
        public NetworkMessage GetUnprocessedMessageOrNull()
        {
            if (_messagesQueue.TryDequeue(out NetworkMessage message))
            {
                return message;
            }

            return null;
        }

        public void Disconnect()
        {
            _tcpClient.Disconnect(true);
        }

        public void Dispose()
        {
            _tcpClient.Dispose();
        }

        private void OnServerConnected(object sender, ConnectionEventArgs args)
        {
        }

        private void OnServerDisconnected(object sender, DisconnectionEventArgs args)
        {
        }

        private void OnStreamReceived(object sender, StreamReceivedEventArgs args)
        {
            try
            {
                // A null or unreadable stream is skipped without enqueuing anything.
                if(args.DataStream == null || !args.DataStream.CanRead)
                {
                    return;
                }
                using (BinaryReader reader = new BinaryReader(args.DataStream))
                {
                    // The client-side Parse overload gives back an InvalidNetworkMessage for an
                    // unknown type rather than null, so the queue never holds null.
                    NetworkMessage message = NetworkMessageParser.Singleton.Parse(reader);
                    _messagesQueue.Enqueue(message);
                }
            }
            catch (Exception e)
            {
                // A message that fails to parse is only printed and then dropped.
                Console.WriteLine(e);
            }
        }

        private void Logger(Severity sev, string msg)
        {
        }
    }
}
