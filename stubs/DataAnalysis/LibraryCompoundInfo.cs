/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: one entry
 * of a spectral library.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class LibraryCompoundInfo
    {
        internal LibraryCompoundInfo(string compoundName)
        {
            CompoundName = compoundName;
            ReferenceNumber = "";
            Peaks = new List<IPeak>();
        }

        public string CompoundName { get; }

        /// <summary>
        /// The CAS number; empty when the entry has none.
        /// </summary>
        public string ReferenceNumber { get; internal set; }

        /// <summary>
        /// Tells compounds apart: the CAS number, or the name when there is none.
        /// </summary>
        public string UniqueKey
        {
            get { return ReferenceNumber.Length > 0 ? ReferenceNumber : CompoundName; }
        }

        /// <summary>
        /// Minutes; 0 when absent.
        /// </summary>
        internal double RetentionTime { get; set; }

        /// <summary>
        /// 0 when absent.
        /// </summary>
        internal double RetentionIndex { get; set; }

        /// <summary>
        /// The spectrum: CenterX m/z, Height abundance.
        /// </summary>
        internal List<IPeak> Peaks { get; }
    }
}
