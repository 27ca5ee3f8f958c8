/*
 * STAND-IN for the mass-spectrometry data-analysis core: the scans and m/z ranges a chromatogram
 * is summed from; by default every scan and every m/z (the TIC).
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class PSetExtractChrom : PSetExtractSpectrum, IPSetExtractChrom
    {
        public PSetExtractChrom()
        {
            MzRanges = new RangeCollection();
        }

        public RangeCollection MzRanges { get; }
    }
}
