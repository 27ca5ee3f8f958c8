/*
 * STAND-IN for the mass-spectrometry data-analysis core: x/y points, the base of Chromatogram and
 * Spectrum.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public abstract class FXData : IFXData
    {
        protected FXData(double[] xValues, double[] yValues)
        {
            XValues = xValues;
            YValues = yValues;
        }

        public int Count
        {
            get { return XValues.Length; }
        }

        public double[] XValues { get; }

        public double[] YValues { get; }
    }
}
