/*
 * A time segment of an acquisition method: the retention-time span, in minutes, that acquires a
 * set of compounds.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface ITimeSegment
    {
        /// <summary>
        /// The segment's position in the acquisition method, from 1 (a compound's TimeSegment).
        /// </summary>
        int Number { get; }

        double StartTime { get; }

        double EndTime { get; }

        /// <summary>
        /// True when rt lies in the segment, ends included.
        /// </summary>
        bool Contains(double rt);
    }
}
