/*
 * STAND-IN for the mass-spectrometry data-analysis core: a spectrum peak.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Peak : IPeak
    {
        public Peak(double centerX, double height)
        {
            CenterX = centerX;
            Height = height;
        }

        public double CenterX { get; }

        public double Height { get; }
    }
}
