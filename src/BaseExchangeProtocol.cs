/*
 * Tests the link to a remote Avizo application over TCP and checks whether the two hosts' shared
 * folders point at the same storage. It creates a test file in the Maps shared folder, sends a Tcl
 * request asking whether that file exists under the Avizo host's shared path, and reads the
 * integer reply as a boolean. IsConnectionReady wraps this check, turning the result or any
 * exception into a message for the user. CanConnectToAvizo only tests that a TCP connection opens.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Maps.Avizo.Common.Helpers;
using Maps.Avizo.Common.Interfaces;
using Maps.Avizo.Common.Locator;
using Maps.Common.TcpConnection.Interfaces;

namespace Maps.Avizo.Common
{
    public class BaseExchangeProtocol<T> : IExchangeProtocol where T : IConnectionSettings
    {
        /// <summary>
        /// A static field of a generic class, so it is shared by all instances that use the same
        /// settings type T and serialises their shared-folder checks.
        /// </summary>
        static readonly object sharedFolderLocker = new object();
        protected readonly string avizoAppName;
        protected readonly T settings;
        protected readonly ITcpConnectionFactory tcpConnectionFactory;

        public BaseExchangeProtocol(string avizoAppName, T settings)
        {
            this.avizoAppName = avizoAppName;
            this.settings = settings;
            // Resolved once at construction, so any custom provider must be registered on
            // FactoryLocator before this object is created.
            tcpConnectionFactory = FactoryLocator.Current.GetService<ITcpConnectionFactory>();
        }

        public bool AreSharedFolderCompatible(CancellationToken cancelToken, TimeSpan timeout, bool withPortForwarding = false)
        {
            // The same file name is placed under the Maps-side root and the Avizo-side root. They
            // name one file only if both roots point to the same storage.
            var mapsTestFile = Path.Combine(settings.MapsHostSharedPath, Constants.TestFileName);
            var avizoTestFile = Path.Combine(settings.AvizoHostSharedPath, Constants.TestFileName);

            lock (sharedFolderLocker)
            {
                // The file is created inside the lock, so a concurrent check cannot delete it
                // first; it is deleted in the finally block whether or not the exchange succeeds.
                File.Create(mapsTestFile).Close();
                try
                {
                    using (ITcpConnection conn = tcpConnectionFactory.CreateTcpConnection(settings.AvizoHost, settings.AvizoPort, cancelToken, timeout))
                    {
                        // With port forwarding, a listener on any address at the configured Maps
                        // port is supplied; otherwise null is passed. The returned port is sent so
                        // Avizo knows where to reply.
                        int port = conn.StartListening(withPortForwarding ? new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, settings.MapsPort) : null);
                        // The Avizo path is sent with forward slashes and escaped spaces.
                        conn.SendData(TclCommands.GetSharedFileExists, AvizoAppHelper.UpdatePathFormat(avizoTestFile), settings.MapsHost, port);
                        if (!conn.TryReceiveMessage(out var replyMsgFromAvizo))
                        {
                            throw new CommunicationException("Connectivity issue: Maps did not receive any reply from " + avizoAppName + "." + Environment.NewLine + "Please verify connection settings.");
                        }

                        // Anything other than an integer reply, including an empty or whitespace
                        // reply, is treated as a communication failure.
                        if (string.IsNullOrWhiteSpace(replyMsgFromAvizo) || !int.TryParse(replyMsgFromAvizo.Trim(), out _))
                        {
                            throw new CommunicationException("Connectivity issue: Maps did not receive a correct reply from " + avizoAppName + "." + Environment.NewLine + "Please verify connection settings.");
                        }

                        // 0 maps to false and any other value maps to true; for example "1" gives
                        // true.
                        return Convert.ToBoolean(Convert.ToInt16(replyMsgFromAvizo.Trim()));
                    }
                }
                finally
                {
                    File.Delete(mapsTestFile);
                }
            }
        }

        /// <summary>
        /// Here `timeout` is in seconds, and the check cannot be cancelled.
        /// </summary>
        public bool AreSharedFolderCompatible(int timeout, bool withPortForwarding = false)
        {
            return AreSharedFolderCompatible(CancellationToken.None, TimeSpan.FromSeconds(timeout), withPortForwarding);
        }

        public bool CanConnectToAvizo(CancellationToken cancelToken, int timeout)
        {
            // `timeout` is given in seconds.
            using (ITcpConnection conn = tcpConnectionFactory.CreateTcpConnection(settings.AvizoHost, settings.AvizoPort, cancelToken, TimeSpan.FromSeconds(timeout)))
            {
                return conn.TryConnection();
            }
        }

        /// <summary>
        /// Never throws. Any failure, whether no reply, a bad reply or a connection error, returns
        /// false, and the exception message becomes `msgConnection`.
        /// </summary>
        public virtual bool IsConnectionReady(CancellationToken cancelToken, TimeSpan timeout, out string msgConnection, bool withPortForwarding = false)
        {
            msgConnection = string.Empty;
            bool result;
            try
            {
                result = AreSharedFolderCompatible(cancelToken, timeout, withPortForwarding);
                if (result)
                {
                    msgConnection = "Connection enabled to " + settings.AvizoHost + " and shared folder from Maps and " + avizoAppName + " PCs are pointing to the same path.";
                }
                else
                {
                    msgConnection = "Connection enabled to " + settings.AvizoHost + " but shared folder from Maps and " + avizoAppName + " PCs are NOT pointing to the same path." + Environment.NewLine + "Please verify your shared folder configuration.";
                }
            }
            catch (Exception e)
            {
                msgConnection = msgConnection + e.Message;
                result = false;
            }

            return result;
        }

        public virtual bool IsConnectionReady(out string msgConnection, bool withPortForwarding = false)
        {
            // Uses a fixed 5-second timeout with no cancellation.
            return IsConnectionReady(CancellationToken.None, TimeSpan.FromSeconds(5), out msgConnection, withPortForwarding);
        }
    }
}
