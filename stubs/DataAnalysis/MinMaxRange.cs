/*
 * STAND-IN for the mass-spectrometry data-analysis core: a closed range given by its minimum and
 * maximum (Start = min, End = max).
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class MinMaxRange : DoubleRange
    {
        public MinMaxRange(double min, double max)
            : base(min, max)
        {
        }
    }
}
