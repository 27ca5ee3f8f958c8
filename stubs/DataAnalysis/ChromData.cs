/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core. It
 * deconvolutes the full-scan and SIM scans (those without a precursor) of a retention time range
 * into components: the ions are the peaks of each polarity's spectrum over the range (found by the
 * factory's spectrum peak finder); each ion's m/z trace is extracted and its chromatographic peaks
 * found (ChromPeakFinder, default PSetClaireIntegrator); then, tallest first, each ion peak not yet
 * taken starts a component holding every untaken peak of its polarity whose apex lies within
 * ApexTolerance of its own. Components come back by retention time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AgilentLCMS.DataAccess.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ChromData
    {
        private const MSScanType scanTypes = MSScanType.Scan | MSScanType.SelectedIon;

        private IDataAccess dataAccess;
        private ICoreAlgorithmFactory factory;

        public ChromData(IDataAccess dataAccess, ICoreAlgorithmFactory factory)
        {
            this.dataAccess = dataAccess;
            this.factory = factory;
        }

        /// <summary>
        /// Raised once, when the ions are known: one step per m/z trace.
        /// </summary>
        public event DeconvolutionStartingEventHandler DeconvolutionStarting;

        /// <summary>
        /// Raised after the peaks of each m/z trace are found.
        /// </summary>
        public event DeconvolutionStepDoneEventHandler DeconvolutionStepDone;

        public List<Component> RunDeconvolution(ComponentPerceptionParams p)
        {
            DoubleRange range = new DoubleRange(p.ChromRangeLow, p.ChromRangeHigh);
            List<PSetExtractChrom> traces = new List<PSetExtractChrom>();
            List<double> mzs = new List<double>();
            foreach (IonPolarity polarity in new[] { IonPolarity.Positive, IonPolarity.Negative })
            {
                ISpectrum spectrum = dataAccess.GetSpectrum(
                    new PSetExtractSpectrum { ScanType = scanTypes, Polarity = polarity, TimeRange = range });
                IPeakList ions;
                factory.CreateSpectrumPeakFinder().FindPeaks(spectrum, new FindPeaksMSParameters(), out ions);
                foreach (IPeak ion in ions)
                {
                    PSetExtractChrom trace = new PSetExtractChrom { ScanType = scanTypes, Polarity = polarity, TimeRange = range };
                    trace.MzRanges.Add(new DoubleRange(ion.CenterX - p.MzTolerance, ion.CenterX + p.MzTolerance));
                    traces.Add(trace);
                    mzs.Add(ion.CenterX);
                }
            }
            if (DeconvolutionStarting != null)
            {
                DeconvolutionStarting(this, new DeconvolutionStartingEventArgs(traces.Count));
            }

            ChromPeakFinder finder = new ChromPeakFinder(new PSetClaireIntegrator());
            List<IonPeak> ionPeaks = new List<IonPeak>();
            for (int step = 0; step < traces.Count; step++)
            {
                PSetExtractChrom trace = traces[step];
                double mz = mzs[step];
                IChromatogram chromatogram = dataAccess.GetChromatogram(trace);
                foreach (IChromPeak peak in finder.FindPeaks(chromatogram))
                {
                    ionPeaks.Add(new IonPeak(mz, trace.PrecursorMz, peak.Height, peak.Area,
                        InterpolateApex(chromatogram, peak.CenterX), trace.Polarity));
                }
                if (DeconvolutionStepDone != null)
                {
                    DeconvolutionStepDone(this, new DeconvolutionStepDoneEventArgs(step, mz));
                }
            }

            List<Component> components = new List<Component>();
            List<IonPeak> left = ionPeaks.OrderByDescending(i => i.Height).ToList();
            while (left.Count > 0)
            {
                IonPeak seed = left[0];
                List<IonPeak> members = left.Where(i => i.Polarity == seed.Polarity &&
                    Math.Abs(i.InterpolatedRT - seed.InterpolatedRT) <= p.ApexTolerance).ToList();
                left.RemoveAll(members.Contains);
                components.Add(new Component(members));
            }
            return components.OrderBy(c => c.AssignedRT).ToList();
        }

        // The vertex of the parabola through the apex point and its two neighbours (the apex point's
        // time at the chromatogram's ends or on a flat top).
        private static double InterpolateApex(IChromatogram chromatogram, double apexX)
        {
            double[] x = chromatogram.XValues;
            double[] y = chromatogram.YValues;
            int i = Array.IndexOf(x, apexX);
            if (i <= 0 || i >= x.Length - 1)
            {
                return apexX;
            }
            double curvature = y[i - 1] - 2 * y[i] + y[i + 1];
            if (curvature >= 0)
            {
                return apexX;
            }
            double offset = Math.Max(-0.5, Math.Min(0.5, (y[i - 1] - y[i + 1]) / (2 * curvature)));
            return apexX + offset * (offset < 0 ? x[i] - x[i - 1] : x[i + 1] - x[i]);
        }
    }
}
