/*
 * Holds one compound's chromatogram, spectrum, peak list and chosen peak for a sample, plus a
 * retention-time step worked out once from the chromatogram at construction. The peak list,
 * selected peak and spectrum can be replaced later through the internal setters, while the
 * chromatogram and step stay fixed. The dirty flag starts false and is only set by callers; the
 * setters here do not touch it.
 */
using System;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Class to fetch and save per-compound info for an existing sample
    /// </summary>
    public class CompoundData
    {
        private short compoundId;

        private IChromatogram chromatogram;

        private ISpectrum spectrum;

        private IChromPeakList peakList;

        private IChromPeak selectedPeak;

        private double rtStep;

        private bool dirty;

        internal CompoundData(short compoundId,
                              IChromatogram chromatogram,
                              ISpectrum spectrum,
                              IChromPeakList peakList,
                              IChromPeak selectedPeak)
        {
            this.compoundId = compoundId;
            this.chromatogram = chromatogram;
            this.spectrum = spectrum;
            this.peakList = peakList;
            this.selectedPeak = selectedPeak;
            // The step is taken from the constructor's chromatogram, which has no setter, so it
            // never needs recomputing.
            this.rtStep = GetRetentionTimeStep(chromatogram);
            this.dirty = false;
        }

        /// <summary>
        /// All data references start null, so the null check in GetRetentionTimeStep gives this
        /// object a step of 0.0.
        /// </summary>
        internal CompoundData(short compoundId)
            : this(compoundId, null, null, null, null)
        {
        }

        public short CompoundId
        {
            get { return this.compoundId; }
        }

        public IChromatogram Chromatogram
        {
            get { return this.chromatogram; }
        }

        public ISpectrum Spectrum
        {
            get { return this.spectrum; }
        }

        public IChromPeakList PeakList
        {
            get { return this.peakList; }
        }

        public IChromPeak SelectedPeak
        {
            get { return this.selectedPeak; }
        }

        public double RetentionTimeStep
        {
            get { return this.rtStep; }
        }

        internal void SetPeakList(IChromPeakList peakList)
        {
            this.peakList = peakList;
        }

        internal void SetSelectedPeak(IChromPeak selectedPeak)
        {
            this.selectedPeak = selectedPeak;
        }

        internal void SetSpectrum(ISpectrum spectrum)
        {
            this.spectrum = spectrum;
        }

        static internal double GetRetentionTimeStep(IChromatogram chrom)
        {
            double rtStep = 0.0;
            // A null, empty or single-point chromatogram has no interval to divide by, so the step
            // stays 0.0 rather than dividing by zero.
            if (null != chrom && 1 < chrom.Count)
            {
                // This is the average point spacing; for example, limits 2.0 to 4.0 over 5 points
                // give (4.0 - 2.0) / 4 = 0.5.
                rtStep = (chrom.Limits.XMax - chrom.Limits.XMin) / (chrom.Count - 1);
            }
            return rtStep;
        }

        internal bool Dirty
        {
            get { return this.dirty; }
            set { this.dirty = value; }
        }
    }
}
