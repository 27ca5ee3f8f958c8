/*
 * The choices of a compound's calibration curve fit, stored by name in the TargetCompound columns
 * CurveFit, CurveFitOrigin and CurveFitWeight.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public enum CurveFitType
    {
        Linear,
    }

    public enum CurveFitOrigin
    {
        ForceZero,
    }

    public enum CurveFitWeighting
    {
        Off,
        CalculatedSingular,
        ManualSingular,
        PredictedSingular,
    }
}
