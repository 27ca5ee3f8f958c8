/*
 * STAND-IN for the mass-spectrometry data-analysis core: a chromatogram peak as ChromPeakFinder
 * finds or integrates it.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class ChromPeak : Peak, IChromPeak
    {
        public ChromPeak(double startX, double centerX, double endX, double height, double area)
            : base(centerX, height)
        {
            StartX = startX;
            EndX = endX;
            Area = area;
        }

        public double StartX { get; }

        public double EndX { get; }

        public double Area { get; }

        public double SignalToNoise { get; internal set; }
    }
}
