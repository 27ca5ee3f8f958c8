/*
 * The compounds of an acquisition method, each with the time segments it is acquired in.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class CompoundMap
    {
        private List<ITimeSegment> timeSegments;
        private List<IAcquisitionCompound> compounds = new List<IAcquisitionCompound>();
        private List<int[]> compoundSegments = new List<int[]>();

        internal CompoundMap(List<ITimeSegment> timeSegments)
        {
            this.timeSegments = timeSegments;
        }

        public int Count
        {
            get { return compounds.Count; }
        }

        public IAcquisitionCompound this[int index]
        {
            get { return compounds[index]; }
        }

        /// <summary>
        /// True when a time segment starts before the one before it ends.
        /// </summary>
        public bool OverlappedTimeSegments
        {
            get
            {
                for (int i = 1; i < timeSegments.Count; i++)
                {
                    if (timeSegments[i].StartTime < timeSegments[i - 1].EndTime)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The indexes, ascending, of the acquisition method's time segments that acquire the
        /// compound.
        /// </summary>
        public int[] GetTimeSegmentsForCompoundByIndex(int index)
        {
            return compoundSegments[index];
        }

        internal void Add(IAcquisitionCompound compound, int[] segmentIndexes)
        {
            compounds.Add(compound);
            compoundSegments.Add(segmentIndexes);
        }
    }
}
