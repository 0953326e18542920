namespace Maps.Avizo.Common.Helpers
{
    /* Background
     * Tool Command Language
     * These constants are only the TCL commands
     */
    public class TclCommands
    {
        #region Check file existence

        /// <summary>
        /// The placeholders are the path to check, then the two values passed to app send after the
        /// result.
        /// </summary>
        public const string GetSharedFileExists = "set s [file exists [file normalize {0}]]; app send $s {1} {2};";

        #endregion

    }
}
