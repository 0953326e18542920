namespace Maps.Avizo.Common.Helpers
{
    /// <summary>
    /// Names of objects in output data produced by the Measure Shape Analysis module of Avizo
    /// </summary>
    public static class MeasureShapeAnalysisFields
    {
        /// <summary>
        /// These must appear, as substrings, in the header cells of the exported file or reading
        /// fails.
        /// </summary>
        public const string BarycenterX = "BaryCenterX";
        public const string BarycenterY = "BaryCenterY";
        public const string Vector1X = "EigenVec1X";
        public const string Vector1Y = "EigenVec1Y";
        public const string ExtentMax1 = "ExtentMax1";
        public const string ExtentMax2 = "ExtentMax2";
        public const string ExtentMin1 = "ExtentMin1";
        public const string ExtentMin2 = "ExtentMin2";
    }
}
