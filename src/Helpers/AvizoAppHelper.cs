/*
 * Converts a path on the Maps host into the path Avizo uses for the same file in the shared
 * folder, and formats it for a Tcl command.
 */
using System;
using System.IO;
using Maps.Avizo.Common.Interfaces;

namespace Maps.Avizo.Common.Helpers
{
    public static class AvizoAppHelper
    {
        /// <summary>
        /// Unless `isLocal` is set, the full path must contain the Maps shared root, and that root
        /// is swapped for the Avizo root. For example, with roots D:\share and E:\avizo,
        /// D:\share\img 1.tif becomes E:/avizo/img\ 1.tif. The match is case-sensitive.
        /// </summary>
        public static string ConvertForAvizoSharedFolder(IConnectionSettings settings, string inputPath, string errorMessage, bool isLocal = false)
        {
            string fullPath = Path.GetFullPath(inputPath);
            if (isLocal) return UpdatePathFormat(fullPath);

            if (!fullPath.Contains(GetFullPathWithEndingSlashes(settings.MapsHostSharedPath)))
                throw new InvalidOperationException("Input path is not defined from shared folder." + errorMessage);
            return UpdatePathFormat(fullPath.Replace(GetFullPathWithEndingSlashes(settings.MapsHostSharedPath), GetFullPathWithEndingSlashes(settings.AvizoHostSharedPath)));
        }

        public static string UpdatePathFormat(string path)
        {
            // Backslashes become forward slashes, and each space is escaped with a backslash.
            return path.Replace(@"\", "/").Replace(" ", @"\ ");
        }

        private static string GetFullPathWithEndingSlashes(string input)
        {
            // Normalises the path to end in exactly one separator, so a root such as D:\share does
            // not match inside D:\shared2.
            return Path.GetFullPath(input).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
