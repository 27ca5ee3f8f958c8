/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: tells a
 * library file's format.
 */
using System.IO;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class LibraryManager
    {
        /// <summary>
        /// Text when the file's first line is the format marker "SpectralLibrary", else Unknown.
        /// </summary>
        public static MSLibraryFormat InferLibraryFormat(string libraryName)
        {
            return File.ReadLines(libraryName).FirstOrDefault() == SpectralLibrary.Marker ?
                MSLibraryFormat.Text : MSLibraryFormat.Unknown;
        }
    }
}
