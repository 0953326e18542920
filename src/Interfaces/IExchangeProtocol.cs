/*
 * Defines checks on the Avizo link, such as shared-folder compatibility, reachability and
 * connection readiness. Readiness also returns a message through an out parameter.
 */
using System;
using System.Threading;

namespace Maps.Avizo.Common.Interfaces
{
    public interface IExchangeProtocol
    {
        bool AreSharedFolderCompatible(int timeout, bool withPortForwarding = false);

        bool CanConnectToAvizo(CancellationToken cancelToken, int timeout);
        bool IsConnectionReady(CancellationToken cancelToken, TimeSpan timeout, out string msgConnection, bool withPortForwarding = false);
        bool IsConnectionReady(out string msgConnection, bool withPortForwarding = false);
    }
}
