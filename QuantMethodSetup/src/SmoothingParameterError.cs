/*
 * What Smoothing.CheckSmoothing finds wrong with a compound's smoothing parameters.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public enum SmoothingParameterError
    {
        None,
        AvgPointsLow,
        AvgPointsHigh,
        MovAvgWidthHigh,
        FuncWidthHigh,
        SavGolWidthLow,
        SavGolWidthHigh,
        GaussianWidthLow,
        GaussianWidthHigh,
    }
}
