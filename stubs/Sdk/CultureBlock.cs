// Stand-in for the host's common helpers (Maps.Common.Utils): a block that runs under the
// invariant culture.
using System;
using System.Globalization;
using System.Threading;

namespace Maps.Common.Utils
{
    public sealed class CultureBlock : IDisposable
    {
        readonly CultureInfo previousCulture;

        CultureBlock()
        {
            previousCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static CultureBlock UseInvariantCulture()
        {
            return new CultureBlock();
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = previousCulture;
        }
    }
}
