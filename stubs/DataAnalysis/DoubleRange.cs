/*
 * STAND-IN for the mass-spectrometry data-analysis core: a closed range [Start, End].
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class DoubleRange : IRange
    {
        public DoubleRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }

        public double End { get; }

        public bool IsValueWithinRange(double value)
        {
            return Start <= value && value <= End;
        }

        /// <summary>
        /// Same as IsValueWithinRange (inclusive at both ends).
        /// </summary>
        public bool Contains(double value)
        {
            return IsValueWithinRange(value);
        }
    }
}
