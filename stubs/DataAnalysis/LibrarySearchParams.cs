/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: the
 * parameters of DotProductSearch, read from an optional XML file whose root element may hold
 * mzBinWidth; an absent value keeps its default.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class LibrarySearchParams
    {
        public LibrarySearchParams(string configFileName)
        {
            MzBinWidth = ConfigFile.Read(ConfigFile.Load(configFileName), "mzBinWidth", 1);
        }

        /// <summary>
        /// Spectra are compared after each m/z is rounded to a multiple of this width (1: nominal
        /// mass); abundances that fall together are summed.
        /// </summary>
        public double MzBinWidth { get; set; }
    }
}
