/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: an opened
 * spectral library.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface INistLibrarySearch
    {
        /// <summary>
        /// The entry of a hit's SpectrumId (the entry's position in the file, from 1).
        /// </summary>
        LibraryCompoundInfo GetCompoundInfo(int spectrumId);
    }
}
