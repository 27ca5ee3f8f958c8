/*
 * Checks a compound's chromatogram smoothing parameters. The Smoothing column names the function
 * (None, MovingAverage, Function, SavitzkyGolay or Gaussian); SmoothingFunctionWidth is its width
 * in points and SmoothingGaussianWidth the Gaussian's width in points. An empty width counts as 0;
 * an unknown function name as None.
 */
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Checking and reporting are separate steps. CheckSmoothing reads the row's function name and
    /// width and returns the first limit broken. GetSmoothingErrorMessage turns that error back
    /// into text, reading the function name from the row again, so both calls should get the same
    /// row. For each function, a low width is tested before a high one, and for Gaussian both come
    /// before the Gaussian width.
    /// </summary>
    public static class Smoothing
    {
        internal const string NoSmoothing = "None";
        private const string MovingAverage = "MovingAverage";
        private const string Function = "Function";
        private const string SavitzkyGolay = "SavitzkyGolay";
        private const string Gaussian = "Gaussian";
        /// <summary>
        /// All three limits are inclusive: widths 2 to 51 pass, and Savitzky-Golay needs 5 to 51.
        /// </summary>
        private const int MinPoints = 2;
        private const int MinSavitzkyGolayPoints = 5;
        private const int MaxPoints = 51;

        public static SmoothingParameterError CheckSmoothing(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // A null Smoothing column becomes "None", which the switch has no case for, so it
            // reaches the default branch and passes like any unknown name.
            string function = compoundRow.IsSmoothingNull() ? NoSmoothing : compoundRow.Smoothing;
            int width = compoundRow.IsSmoothingFunctionWidthNull() ? 0 : compoundRow.SmoothingFunctionWidth;
            // A C# string switch compares exactly, so a name differing only in letter case, such
            // as "movingaverage", counts as unknown and gets no checks.
            switch (function)
            {
                case MovingAverage:
                    // An empty width counts as 0 and gives AvgPointsLow; width 52 gives
                    // MovAvgWidthHigh; width 2 or 51 gives None.
                    return width < MinPoints ? SmoothingParameterError.AvgPointsLow :
                        width > MaxPoints ? SmoothingParameterError.MovAvgWidthHigh : SmoothingParameterError.None;
                case Function:
                    return width < MinPoints ? SmoothingParameterError.AvgPointsLow :
                        width > MaxPoints ? SmoothingParameterError.FuncWidthHigh : SmoothingParameterError.None;
                case SavitzkyGolay:
                    // Width 3 passes for the other functions but here gives SavGolWidthLow.
                    return width < MinSavitzkyGolayPoints ? SmoothingParameterError.SavGolWidthLow :
                        width > MaxPoints ? SmoothingParameterError.SavGolWidthHigh : SmoothingParameterError.None;
                case Gaussian:
                    double gaussianWidth = compoundRow.IsSmoothingGaussianWidthNull() ? 0 : compoundRow.SmoothingGaussianWidth;
                    // With a function width of 10, a Gaussian width of 12 gives GaussianWidthHigh,
                    // while 10 (equal) or 0.5 gives None. An empty Gaussian width counts as 0 and
                    // gives GaussianWidthLow. A function width of 60 gives AvgPointsHigh whatever
                    // the Gaussian width.
                    return width < MinPoints ? SmoothingParameterError.AvgPointsLow :
                        width > MaxPoints ? SmoothingParameterError.AvgPointsHigh :
                        gaussianWidth <= 0 ? SmoothingParameterError.GaussianWidthLow :
                        gaussianWidth > width ? SmoothingParameterError.GaussianWidthHigh : SmoothingParameterError.None;
                default:
                    return SmoothingParameterError.None;
            }
        }

        /// <summary>
        /// The message for the error found in the compound's parameters; null for None.
        /// </summary>
        public static string GetSmoothingErrorMessage(SmoothingParameterError error, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            string function = compoundRow.IsSmoothingNull() ? NoSmoothing : compoundRow.Smoothing;
            // The message uses the function name as stored in the row, and all four "too high"
            // errors share one text with the limit 51.
            switch (error)
            {
                case SmoothingParameterError.AvgPointsLow:
                    return Format("{0} smoothing needs a function width of at least {1} points", function, MinPoints);
                case SmoothingParameterError.AvgPointsHigh:
                case SmoothingParameterError.MovAvgWidthHigh:
                case SmoothingParameterError.FuncWidthHigh:
                case SmoothingParameterError.SavGolWidthHigh:
                    return Format("{0} smoothing allows a function width of at most {1} points", function, MaxPoints);
                case SmoothingParameterError.SavGolWidthLow:
                    return Format("{0} smoothing needs a function width of at least {1} points", function, MinSavitzkyGolayPoints);
                case SmoothingParameterError.GaussianWidthLow:
                    return "The Gaussian width must be greater than 0";
                case SmoothingParameterError.GaussianWidthHigh:
                    return "The Gaussian width must not exceed the function width";
                default:
                    return null;
            }
        }

        private static string Format(string format, string function, int limit)
        {
            // The limit is formatted in the user's current culture.
            return string.Format(CultureInfo.CurrentCulture, format, function, limit);
        }
    }
}
