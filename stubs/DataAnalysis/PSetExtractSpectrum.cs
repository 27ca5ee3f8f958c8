/*
 * STAND-IN for the mass-spectrometry data-analysis core: the scans a spectrum is averaged from;
 * by default every scan of the run.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class PSetExtractSpectrum : IPSetExtractSpectrum
    {
        public PSetExtractSpectrum()
        {
            Polarity = IonPolarity.DontCare;
        }

        public MSScanType ScanType { get; set; }

        public IonPolarity Polarity { get; set; }

        public double PrecursorMz { get; set; }

        public IRange TimeRange { get; set; }
    }
}
