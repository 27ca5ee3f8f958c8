/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: the
 * formats of a library file (see LibraryManager.InferLibraryFormat).
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum MSLibraryFormat
    {
        Unknown,
        Text,
    }
}
