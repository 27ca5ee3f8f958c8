/*
 * Extends the compound data with the id of one qualifier, so the qualifier's chromatogram,
 * spectrum, peak list and selected peak are held together with both ids.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class QualifierData : CompoundData
    {
        private Int16 qualifierId;

        internal QualifierData(Int16 compoundId, Int16 qualifierId, IChromatogram chromatogram, ISpectrum spectrum, IChromPeakList peakList, IChromPeak selectedPeak) :
            base(compoundId, chromatogram, spectrum, peakList, selectedPeak)
        {
            this.qualifierId = qualifierId;
        }

        /// <summary>
        /// Builds a record holding only the two ids; all four data references are null.
        /// </summary>
        internal QualifierData(Int16 compoundId, Int16 qualifierId) :
            this(compoundId, qualifierId, null, null, null, null)
        { }

        public Int16 QualifierId
        {
            get
            {
                return this.qualifierId;
            }
        }
    }
}
