/*
 * Tests the protocol's readiness check against a Tcl script that plays the tool's command
 * listener. xUnit starts one ToolListener for the whole class. Each test gets a fresh shared
 * folder and settings that point both hosts at 127.0.0.1. Dispose checks that no test file is left
 * in the folder before deleting it. The cases cover matching and differing folders, no listener,
 * replies with port forwarding and a cancelled token.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Maps.Avizo.Common;
using Maps.Avizo.Common.Helpers;
using Maps.Common.TcpConnection;
using Maps.Common.TcpConnection.Interfaces;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.StandIns;
using Xunit;

namespace Maps.Avizo.Common.Tests
{
    /// <summary>
    /// Runs the Tcl stand-in of the tool's command listener on a free port of 127.0.0.1.
    /// </summary>
    public sealed class ToolListener : IDisposable
    {
        readonly Process process;

        public ToolListener()
        {
            // Port's initializer has already run when this body starts, so the script gets the
            // chosen port. tclsh must be on the PATH, and the script must be in the test output
            // folder.
            process = Process.Start(new ProcessStartInfo("tclsh", "avizo-listener.tcl " + Port) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false });
            // Waits up to 100 × 50 ms, about 5 s, for the script to accept a connection; if it
            // never does, the constructor returns anyway.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
        }

        public int Port { get; } = FreePort();

        /// <summary>
        /// Lets the system pick a free loopback port, reads the number and releases the port for
        /// the caller.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }

    public class ExchangeProtocolTests : IClassFixture<ToolListener>, IDisposable
    {
        /// <summary>
        /// The folder name contains a space.
        /// </summary>
        readonly string sharedFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + " shared");
        readonly ConnectionSettings settings;
        readonly BaseExchangeProtocol<ConnectionSettings> protocol;

        public ExchangeProtocolTests(ToolListener listener)
        {
            // The host registers its TCP connection factory; the protocol finds it through FactoryLocator.
            ServiceLocator.Register<ITcpConnectionFactory>(new TcpConnectionFactory());
            Directory.CreateDirectory(sharedFolder);
            settings = new ConnectionSettings
            {
                MapsHost = "127.0.0.1", AvizoHost = "127.0.0.1", AvizoPort = listener.Port, MapsPort = ToolListener.FreePort(),
                MapsHostSharedPath = sharedFolder, AvizoHostSharedPath = sharedFolder
            };
            protocol = new BaseExchangeProtocol<ConnectionSettings>("Avizo", settings);
        }

        public void Dispose()
        {
            // The check's test file must be gone. Directory.Delete without recursion also fails if
            // anything else is left in the folder.
            Assert.False(File.Exists(Path.Combine(sharedFolder, Constants.TestFileName)));
            Directory.Delete(sharedFolder);
        }

        [Fact]
        public void ConnectionIsReadyWhenBothSeeTheSameFolder()
        {
            Assert.True(protocol.IsConnectionReady(CancellationConnection.GetToken(), TimeSpan.FromSeconds(5), out string message));
            Assert.Contains("are pointing to the same path", message);
        }

        [Fact]
        public void ConnectionIsNotReadyWhenTheToolSeesAnotherFolder()
        {
            // The tool's side now names a different folder, a subfolder that is never created, so
            // the two paths are reported as different.
            settings.AvizoHostSharedPath = Path.Combine(sharedFolder, "elsewhere");

            Assert.False(protocol.IsConnectionReady(out string message));
            Assert.Contains("are NOT pointing to the same path", message);
        }

        [Fact]
        public void NothingListeningGivesFalse()
        {
            // Nothing listens on a port that was just released, so both checks give false.
            settings.AvizoPort = ToolListener.FreePort();

            Assert.False(protocol.IsConnectionReady(out string message));
            Assert.NotEmpty(message);
            Assert.False(protocol.CanConnectToAvizo(CancellationToken.None, 5));
        }

        [Fact]
        public void ReplyComesOnMapsPortWithPortForwarding()
        {
            // With port forwarding, the reply comes back on MapsPort.
            Assert.True(protocol.IsConnectionReady(out string message, withPortForwarding: true));

            // With MapsPort taken by another listener, the reply has nowhere to come.
            var taken = new TcpListener(IPAddress.Any, settings.MapsPort);
            taken.Start();
            try
            {
                Assert.False(protocol.IsConnectionReady(out message, withPortForwarding: true));
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void CancelledTokenEndsTheCheckAtOnce()
        {
            // A token taken before Cancel is cancelled. GetToken called afterwards hands out a
            // live token, as the final call shows.
            CancellationToken cancelled = CancellationConnection.GetToken();
            CancellationConnection.Cancel();
            var watch = Stopwatch.StartNew();

            Assert.False(protocol.CanConnectToAvizo(cancelled, 5));
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(1));
            Assert.True(protocol.CanConnectToAvizo(CancellationConnection.GetToken(), 5));
        }
    }
}
