/*
 * STAND-IN for the mass-spectrometry data-analysis core: a closed range of retention times or m/z
 * values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IRange
    {
        double Start { get; }

        double End { get; }

        /// <summary>
        /// True when Start &lt;= value &lt;= End.
        /// </summary>
        bool IsValueWithinRange(double value);
    }
}
