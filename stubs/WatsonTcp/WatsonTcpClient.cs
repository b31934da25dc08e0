// Part of the working replacement of the WatsonTcp package (not served here), written from the
// project's callers.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace WatsonTcp
{
    public class WatsonTcpClientEvents
    {
        public EventHandler<ConnectionEventArgs> ServerConnected;
        public EventHandler<DisconnectionEventArgs> ServerDisconnected;
        /// <summary>
        /// Raised on the connection's reading thread, one call per message.
        /// </summary>
        public EventHandler<StreamReceivedEventArgs> StreamReceived;
    }

    public class WatsonTcpSettings
    {
        public Action<Severity, string> Logger;
    }

    public class WatsonTcpClient : IDisposable
    {
        private readonly string _serverIp;
        private readonly int _serverPort;
        private Connection _connection;

        public WatsonTcpClientEvents Events { get; } = new WatsonTcpClientEvents();
        public WatsonTcpSettings Settings { get; } = new WatsonTcpSettings();
        public bool Connected => _connection != null && _connection.IsOpen;

        public WatsonTcpClient(string serverIp, int serverPort)
        {
            _serverIp = serverIp;
            _serverPort = serverPort;
        }

        /// <summary>
        /// Blocks until connected and throws a SocketException when the server cannot be reached.
        /// </summary>
        public void Connect()
        {
            var tcpClient = new TcpClient();
            tcpClient.Connect(_serverIp, _serverPort);
            _connection = new Connection(tcpClient);
            _connection.StartReading(
                (connection, stream) => Events.StreamReceived?.Invoke(this, new StreamReceivedEventArgs(connection.Guid, stream)),
                connection => Events.ServerDisconnected?.Invoke(this, new DisconnectionEventArgs(connection.Guid)),
                Settings.Logger);
            Events.ServerConnected?.Invoke(this, new ConnectionEventArgs(_connection.Guid));
        }

        public bool Send(long contentLength, Stream stream)
        {
            return Connected && _connection.Send(contentLength, stream);
        }

        /// <summary>
        /// Sends before returning, so messages leave in the order they were given.
        /// </summary>
        public Task<bool> SendAsync(long contentLength, Stream stream)
        {
            return Task.FromResult(Send(contentLength, stream));
        }

        public void Disconnect(bool sendNotice = true)
        {
            _connection?.Close();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
