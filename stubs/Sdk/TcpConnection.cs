// Stand-in for the host's TCP connection library (Maps.Common.TcpConnection): sends a command to
// host:port and waits for one reply on a listener, on System.Net.Sockets.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Maps.Common.TcpConnection.Interfaces;

namespace Maps.Common.TcpConnection.Interfaces
{
    public interface ITcpConnectionFactory
    {
        ITcpConnection CreateTcpConnection(string host, int port, CancellationToken cancelToken, TimeSpan timeout);
    }

    public interface ITcpConnection : IDisposable
    {
        bool TryConnection();
        int StartListening(TcpListener listener);
        void SendData(string format, params object[] args);
        bool TryReceiveMessage(out string message);
    }
}

namespace Maps.Common.TcpConnection
{
    public class TcpConnectionFactory : ITcpConnectionFactory
    {
        public ITcpConnection CreateTcpConnection(string host, int port, CancellationToken cancelToken, TimeSpan timeout)
        {
            return new SocketConnection(host, port, cancelToken, timeout);
        }
    }

    /// <summary>
    /// Every wait ends within the timeout, and at once when the token is cancelled.
    /// </summary>
    public class SocketConnection : ITcpConnection
    {
        readonly string host;
        readonly int port;
        readonly CancellationToken cancelToken;
        readonly int timeoutMilliseconds;
        TcpListener listener;

        public SocketConnection(string host, int port, CancellationToken cancelToken, TimeSpan timeout)
        {
            this.host = host;
            this.port = port;
            this.cancelToken = cancelToken;
            timeoutMilliseconds = (int)timeout.TotalMilliseconds;
        }

        public bool TryConnection()
        {
            using (var client = new TcpClient())
            {
                try
                {
                    return Wait(client.ConnectAsync(host, port));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Without a listener, one of its own listens on a free port of every interface.
        /// </summary>
        public int StartListening(TcpListener tcpListener)
        {
            listener = tcpListener ?? new TcpListener(IPAddress.Any, 0);
            listener.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// The connection is closed after the data, so the data ends with the stream.
        /// </summary>
        public void SendData(string format, params object[] args)
        {
            using (var client = new TcpClient())
            {
                if (!Wait(client.ConnectAsync(host, port))) throw new TimeoutException("No connection to " + host + ":" + port + " within the timeout.");
                byte[] data = Encoding.UTF8.GetBytes(string.Format(format, args));
                client.GetStream().Write(data, 0, data.Length);
            }
        }

        public bool TryReceiveMessage(out string message)
        {
            message = null;
            Task<TcpClient> accept = listener.AcceptTcpClientAsync();
            try
            {
                if (!Wait(accept)) return false;
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            using (TcpClient client = accept.Result)
            using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
            {
                client.ReceiveTimeout = timeoutMilliseconds;
                message = reader.ReadToEnd();
                return true;
            }
        }

        public void Dispose()
        {
            listener?.Stop();
        }

        bool Wait(Task task)
        {
            cancelToken.ThrowIfCancellationRequested();
            try
            {
                return task.Wait(timeoutMilliseconds, cancelToken);
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }
    }
}
