/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: a library
 * entry scored against a component.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class CandidateHit
    {
        internal CandidateHit(int spectrumId, double matchFactor, double libraryRetentionTime,
            double libraryRetentionIndex, double targetRetentionIndex)
        {
            SpectrumId = spectrumId;
            MatchFactor = matchFactor;
            LibraryRetentionTime = libraryRetentionTime;
            LibraryRetentionIndex = libraryRetentionIndex;
            TargetRetentionIndex = targetRetentionIndex;
        }

        /// <summary>
        /// The entry's position in the library file, from 1.
        /// </summary>
        public int SpectrumId { get; }

        /// <summary>
        /// 100 x the normalized dot product (cosine) of the component's and the entry's spectra.
        /// </summary>
        public double MatchFactor { get; }

        /// <summary>
        /// The entry's retention time (minutes); 0 when it has none.
        /// </summary>
        public double LibraryRetentionTime { get; }

        /// <summary>
        /// The entry's retention index; 0 when it has none.
        /// </summary>
        public double LibraryRetentionIndex { get; }

        /// <summary>
        /// The component's retention index, interpolated linearly at its retention time between
        /// the library entries that have both; 0 outside them.
        /// </summary>
        public double TargetRetentionIndex { get; }
    }
}
