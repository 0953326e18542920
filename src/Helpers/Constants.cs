/*
 * Shared constants: the shared-folder test file name and the default micrometre unit.
 */
using Fei.Types;

namespace Maps.Avizo.Common.Helpers
{
    public class Constants
    {
        public const string TestFileName = "test.csv";
        public static readonly LinearUnit DefaultUnit = LinearUnit.Micrometers;
    }
}
