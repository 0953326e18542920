/*
 * Keeps one process-wide cancellation source; Cancel signals every token handed out so far, then
 * replaces the source so later tokens start uncancelled.
 */
using System.Threading;

namespace Maps.Avizo.Common.Helpers
{
    public static class CancellationConnection
    {
        static CancellationTokenSource Source = new CancellationTokenSource();

        public static void Cancel()
        {
            Source.Cancel();
            Source.Dispose();
            Source = new CancellationTokenSource();
        }

        public static CancellationToken GetToken()
        {
            return Source.Token;
        }
    }
}
