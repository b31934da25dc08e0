/*
 * Runs the server's TCP side and its message processor inside the test process on a free loopback
 * port, with no thread of its own driving the processor. Every TestClient.Receive call pumps the
 * server on the test thread: queued messages go to the processor and then disconnects are
 * reported. A TestClient collects what reaches its own socket into an inbox, and Expect pumps
 * until a matching message turns up. The server must be created and started before any client
 * connects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bang.Networking.ClientSide;
using Bang.Networking.NetworkMessages;
using Bang.Networking.ServerSide;
using Xunit;

namespace Bang.Tests.Networking
{
    /// <summary>
    /// The server's TCP side and message processor on a free loopback port, drained the way the
    /// server's main loop drains them.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        public BangTcpServer Tcp { get; }
        public ServerMessageProcessor Processor { get; }
        public int Port { get; }

        public LoopbackServer(int capacity)
        {
            // Port 0 lets the system choose a free port. The listener is stopped before
            // BangTcpServer binds that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Tcp = new BangTcpServer(Port);
            Processor = new ServerMessageProcessor(capacity, Tcp);
            Tcp.Start();
        }

        public void Pump()
        {
            NetworkMessage message;
            // Every queued message is handled before the disconnects, so a client's last messages
            // are processed before its disconnect is reported.
            while ((message = Tcp.GetUnprocessedMessageOrNull()) != null)
                message.GetProcessedBy(Processor);
            while (Tcp.TryGetDisconnectedClient(out Guid guid))
                Processor.OnPlayerDisconnected(guid);
        }

        public TestClient Connect()
        {
            var client = new TestClient(this);
            client.Tcp.Connect();
            Assert.True(client.Tcp.Connected);
            return client;
        }

        /// <summary>
        /// A connected client that joined the server with the nickname.
        /// </summary>
        public TestClient Join(string nickname)
        {
            var client = Connect();
            client.Tcp.Send(new JoinServerNetworkMessage { Nickname = nickname, Authenticator = "auth" });
            // Joining must succeed, and the lobbies list answer is awaited, so the returned client
            // is in the same state as one that entered the server through the UI.
            Assert.True(client.Expect<JoinServerNetworkMessage>().Success);
            client.Tcp.Send(new ViewLobbiesListNetworkMessage());
            client.Expect<ViewLobbiesListNetworkMessage>();
            return client;
        }

        public void Dispose()
        {
            Tcp.Stop();
        }
    }

    public sealed class TestClient
    {
        private readonly LoopbackServer _server;
        private readonly List<NetworkMessage> _inbox = new List<NetworkMessage>();

        public BangTcpClient Tcp { get; }

        public TestClient(LoopbackServer server)
        {
            _server = server;
            Tcp = new BangTcpClient("127.0.0.1", server.Port);
        }

        /// <summary>
        /// Pumps the server until a message of the type arrives; it and everything before it leave
        /// the inbox.
        /// </summary>
        public T Expect<T>(Func<T, bool> match = null) where T : NetworkMessage
        {
            // Each pass pumps for about 5 ms, so the search is repeated for up to 10 seconds
            // before giving up.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                Receive(5);
                // Takes the first message of the type that passes the optional filter. It and
                // everything before it are removed, and later messages stay for the next call.
                int index = _inbox.FindIndex(m => m is T t && (match == null || match(t)));
                if (index != -1)
                {
                    var found = (T)_inbox[index];
                    _inbox.RemoveRange(0, index + 1);
                    return found;
                }
            }
            throw new TimeoutException($"No {typeof(T).Name} arrived");
        }

        /// <summary>
        /// Pumps for a while and returns what arrived.
        /// </summary>
        public List<NetworkMessage> Receive(int milliseconds = 300)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            // The do-while pumps at least once, even when the time has already run out.
            do
            {
                _server.Pump();
                NetworkMessage message;
                while ((message = Tcp.GetUnprocessedMessageOrNull()) != null)
                    _inbox.Add(message);
                Thread.Sleep(1);
            } while (DateTime.UtcNow < deadline);
            // Returns a copy of the whole inbox, including messages from earlier calls that Expect
            // has not removed.
            return _inbox.ToList();
        }

        public void Clear()
        {
            // Pumps for the default 300 ms before emptying the inbox, so that replies already on
            // their way are dropped too.
            Receive();
            _inbox.Clear();
        }
    }
}
