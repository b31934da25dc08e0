// Part of the working replacement of the WatsonTcp package (not served here), written from the
// project's callers: one framed message per Send over System.Net.Sockets.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace WatsonTcp
{
    /// <summary>
    /// One TCP connection. A frame is the payload length as 8 bytes, then the payload. Frames are
    /// read on a background thread, which raises the callbacks.
    /// </summary>
    internal sealed class Connection
    {
        private readonly TcpClient _tcpClient;
        private readonly NetworkStream _stream;
        private readonly object _sendLock = new object();
        private int _closed;

        public Guid Guid { get; } = Guid.NewGuid();
        public bool IsOpen => _closed == 0;

        public Connection(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
            _tcpClient.NoDelay = true;
            _stream = tcpClient.GetStream();
        }

        public bool Send(long contentLength, Stream stream)
        {
            var payload = new byte[contentLength];
            stream.ReadExactly(payload, 0, payload.Length);
            lock (_sendLock)
            {
                try
                {
                    _stream.Write(BitConverter.GetBytes(contentLength));
                    _stream.Write(payload);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        public void StartReading(Action<Connection, MemoryStream> received, Action<Connection> closed, Action<Severity, string> logger)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    var header = new byte[sizeof(long)];
                    while (true)
                    {
                        _stream.ReadExactly(header, 0, header.Length);
                        var payload = new byte[BitConverter.ToInt64(header, 0)];
                        _stream.ReadExactly(payload, 0, payload.Length);
                        received(this, new MemoryStream(payload));
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is OverflowException)
                {
                    // An OverflowException is a frame length that no array can hold: a peer that
                    // does not speak this protocol.
                    logger?.Invoke(Severity.Debug, $"Connection {Guid} closed: {e.Message}");
                }
                if (Close())
                    closed(this);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Returns true only for the call that actually closed the connection.
        /// </summary>
        public bool Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 1)
                return false;
            _tcpClient.Close();
            return true;
        }
    }

    public enum Severity
    {
        Debug,
        Info,
        Warn,
        Error
    }

    public class ConnectionEventArgs : EventArgs
    {
        public Guid ClientGuid { get; }

        public ConnectionEventArgs(Guid clientGuid)
        {
            ClientGuid = clientGuid;
        }
    }

    public class DisconnectionEventArgs : EventArgs
    {
        public Guid ClientGuid { get; }

        public DisconnectionEventArgs(Guid clientGuid)
        {
            ClientGuid = clientGuid;
        }
    }

    public class StreamReceivedEventArgs : EventArgs
    {
        public Guid ClientGuid { get; }
        public Stream DataStream { get; }

        public StreamReceivedEventArgs(Guid clientGuid, Stream dataStream)
        {
            ClientGuid = clientGuid;
            DataStream = dataStream;
        }
    }
}
