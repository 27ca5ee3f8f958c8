/*
 * A time segment read from a sample's acquisition method.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Holds a segment's number and its start and end retention times, all fixed at construction,
    /// and tells whether a given retention time falls inside the segment.
    /// </summary>
    internal class TimeSegment : ITimeSegment
    {
        private int number;
        private double startTime;
        private double endTime;

        internal TimeSegment(int number, double startTime, double endTime)
        {
            this.number = number;
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public int Number
        {
            get { return number; }
        }

        public double StartTime
        {
            get { return startTime; }
        }

        public double EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// Both ends are inclusive, so a time equal to one segment's end and the next segment's
        /// start lies in both; if the start is after the end, no time is contained.
        /// </summary>
        public bool Contains(double rt)
        {
            return startTime <= rt && rt <= endTime;
        }
    }
}
