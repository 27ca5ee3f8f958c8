/*
 * STAND-IN for the mass-spectrometry data-analysis core: what a sample data file holds.
 */
using Agilent.CommandContext;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IBDAFileInformation
    {
        SeparationTechnique SeparationTechnique { get; }

        /// <summary>
        /// GC for GC data, LC otherwise.
        /// </summary>
        ChromatographyType ChromatographyType { get; }

        IBDAMSScanFileInformation MSScanFileInformation { get; }
    }

    public interface IBDAMSScanFileInformation
    {
        /// <summary>
        /// The scan types of all scans, combined.
        /// </summary>
        MSScanType ScanTypes { get; }

        /// <summary>
        /// The polarity all scans share; UnSpecified when they differ or there are none.
        /// </summary>
        IonPolarity IonPolarity { get; }

        /// <summary>
        /// The distinct MRM transitions in order of appearance: Start = precursor m/z, End = product m/z.
        /// </summary>
        IRange[] MRMTransitions { get; }

        /// <summary>
        /// The distinct m/z values of the SIM scans in order of appearance.
        /// </summary>
        double[] SIMIons { get; }
    }
}
