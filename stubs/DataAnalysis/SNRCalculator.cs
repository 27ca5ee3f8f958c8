/*
 * STAND-IN for the mass-spectrometry data-analysis core: signal-to-noise of chromatogram peaks.
 * The noise regions are the stretches of the chromatogram between its peaks; the noise is the
 * mean of the regions' noise (NoiseType) over the regions holding two points or more, and a
 * peak's signal-to-noise is its height / (noise x multiplier), infinite when that is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class SNRCalculator
    {
        /// <summary>
        /// The ranges from the chromatogram's start to the first peak's start, between one peak's end
        /// and the next peak's start, and from the last peak's end to the chromatogram's end.
        /// </summary>
        public static RangeCollection GetNoiseRegions(IChromatogram chromatogram)
        {
            RangeCollection regions = new RangeCollection();
            double from = chromatogram.Limits.XMin;
            IEnumerable<IChromPeak> peaks = chromatogram.PeakList == null ?
                Enumerable.Empty<IChromPeak>() : chromatogram.PeakList.Cast<IChromPeak>().OrderBy(p => p.StartX);
            foreach (IChromPeak peak in peaks)
            {
                if (peak.StartX > from)
                {
                    regions.Add(new DoubleRange(from, peak.StartX));
                }
                from = Math.Max(from, peak.EndX);
            }
            if (chromatogram.Limits.XMax > from)
            {
                regions.Add(new DoubleRange(from, chromatogram.Limits.XMax));
            }
            return regions;
        }

        /// <summary>
        /// Sets SignalToNoise of every peak of chromatogram.PeakList.
        /// </summary>
        public static void ComputeSignalToNoise(IChromatogram chromatogram, RangeCollection noiseRegions,
            NoiseType noiseType, double noiseMultiplier)
        {
            List<double> noises = new List<double>();
            foreach (IRange region in noiseRegions)
            {
                double[] y = Enumerable.Range(0, chromatogram.Count)
                    .Where(i => region.IsValueWithinRange(chromatogram.XValues[i]))
                    .Select(i => chromatogram.YValues[i]).ToArray();
                if (y.Length >= 2)
                {
                    double mean = y.Average();
                    noises.Add(noiseType == NoiseType.PeakToPeak ?
                        y.Max() - y.Min() : Math.Sqrt(y.Average(v => (v - mean) * (v - mean))));
                }
            }
            double noise = noises.Count == 0 ? 0 : noises.Average() * noiseMultiplier;
            foreach (ChromPeak peak in chromatogram.PeakList)
            {
                peak.SignalToNoise = noise > 0 ? peak.Height / noise : double.PositiveInfinity;
            }
        }
    }
}
