/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: one ion's
 * chromatographic peak, as ChromData finds it on the ion's m/z trace.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class IonPeak
    {
        internal IonPeak(double mz, double mzOfInterest, double height, double area, double interpolatedRT,
            IonPolarity polarity)
        {
            MZ = mz;
            MzOfInterest = mzOfInterest;
            Height = height;
            Area = area;
            InterpolatedRT = interpolatedRT;
            Polarity = polarity;
        }

        public double MZ { get; }

        /// <summary>
        /// The precursor m/z of the scans the trace was extracted from; 0 for scans without one.
        /// </summary>
        public double MzOfInterest { get; }

        /// <summary>
        /// Apex abundance above the peak's baseline; the ion's abundance in its component.
        /// </summary>
        public double Height { get; }

        public double Area { get; }

        /// <summary>
        /// Apex retention time, interpolated by a parabola through the apex point and its
        /// neighbours.
        /// </summary>
        public double InterpolatedRT { get; }

        public IonPolarity Polarity { get; }
    }
}
