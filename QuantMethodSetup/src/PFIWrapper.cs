/*
 * Turns a manually integrated peak into CLAIR integrator parameters under which the integrator
 * finds that peak by itself.
 */
using System;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class PFIWrapper
    {
        /// <summary>
        /// The compound's parameters with detection limited to the detected range and the
        /// threshold lowered, when needed, to the rise of the range's highest point above the
        /// higher of its end points (in percent of the chromatogram's abundance range).
        /// </summary>
        public PSetClaireIntegrator ProcessManualIntegrationResultForClaire(
            QuantitationDataSet.TargetCompoundRow compoundRow, IChromatogram chromatogram, MinMaxRange detectedRange)
        {
            PSetClaireIntegrator parameters = IntegratorFactory.GetClaireParameters(compoundRow);
            parameters.DetectionStart = detectedRange.Start;
            parameters.DetectionEnd = detectedRange.End;
            double[] y = chromatogram.YValues;
            double[] peak = Enumerable.Range(0, chromatogram.Count)
                .Where(i => detectedRange.IsValueWithinRange(chromatogram.XValues[i])).Select(i => y[i]).ToArray();
            double rise = peak.Length == 0 ? 0 : peak.Max() - Math.Max(peak[0], peak[peak.Length - 1]);
            if (rise > 0)
            {
                parameters.PeakThreshold = Math.Min(parameters.PeakThreshold, 100 * rise / (y.Max() - y.Min()));
            }
            return parameters;
        }
    }
}
