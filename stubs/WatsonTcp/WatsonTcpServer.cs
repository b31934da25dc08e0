// Part of the working replacement of the WatsonTcp package (not served here), written from the
// project's callers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WatsonTcp
{
    public class WatsonTcpServerEvents
    {
        public EventHandler<ConnectionEventArgs> ClientConnected;
        public EventHandler<DisconnectionEventArgs> ClientDisconnected;
        /// <summary>
        /// Raised on the sending client's reading thread, one call per message.
        /// </summary>
        public EventHandler<StreamReceivedEventArgs> StreamReceived;
    }

    public class WatsonTcpServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly ConcurrentDictionary<Guid, Connection> _connections = new ConcurrentDictionary<Guid, Connection>();

        public WatsonTcpServerEvents Events { get; } = new WatsonTcpServerEvents();
        public WatsonTcpSettings Settings { get; } = new WatsonTcpSettings();

        /// <summary>
        /// A null listener address listens on every interface.
        /// </summary>
        public WatsonTcpServer(string listenerIp, int listenerPort)
        {
            _listener = new TcpListener(listenerIp == null ? IPAddress.Any : IPAddress.Parse(listenerIp), listenerPort);
        }

        public void Start()
        {
            _listener.Start();
            var thread = new Thread(AcceptClients);
            thread.IsBackground = true;
            thread.Start();
        }

        public bool Send(Guid clientGuid, long contentLength, Stream stream)
        {
            return _connections.TryGetValue(clientGuid, out Connection connection) && connection.Send(contentLength, stream);
        }

        public void Stop()
        {
            _listener.Stop();
            foreach (var connection in _connections.Values)
                connection.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    var connection = new Connection(_listener.AcceptTcpClient());
                    _connections[connection.Guid] = connection;
                    Events.ClientConnected?.Invoke(this, new ConnectionEventArgs(connection.Guid));
                    connection.StartReading(
                        (c, stream) => Events.StreamReceived?.Invoke(this, new StreamReceivedEventArgs(c.Guid, stream)),
                        c =>
                        {
                            _connections.TryRemove(c.Guid, out _);
                            Events.ClientDisconnected?.Invoke(this, new DisconnectionEventArgs(c.Guid));
                        },
                        Settings.Logger);
                }
            }
            catch (SocketException e)
            {
                Settings.Logger?.Invoke(Severity.Info, $"Listener stopped: {e.Message}");
            }
        }
    }
}
