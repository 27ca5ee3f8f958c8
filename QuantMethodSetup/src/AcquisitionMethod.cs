/*
 * The acquisition method of a sample: its time segments and the compounds acquired in them,
 * filled by AcquisitionMethodReader.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class AcquisitionMethod
    {
        private string acquisitionPath;
        private IonPolarity defaultIonPolarity = IonPolarity.UnSpecified;
        private List<ITimeSegment> timeSegments = new List<ITimeSegment>();
        private CompoundMap compoundMap;

        public AcquisitionMethod()
        {
            compoundMap = new CompoundMap(timeSegments);
        }

        internal IonPolarity DefaultIonPolarity
        {
            get { return defaultIonPolarity; }
        }

        /// <summary>
        /// Makes the method that of the sample folder: empty until read from it.
        /// </summary>
        public void SetAcquisitionPath(string path)
        {
            acquisitionPath = path;
            timeSegments.Clear();
            compoundMap = new CompoundMap(timeSegments);
        }

        public ITimeSegment[] GetTimeSegments()
        {
            return timeSegments.ToArray();
        }

        public ITimeSegment GetTimeSegmentByIndex(int index)
        {
            return timeSegments[index];
        }

        /// <summary>
        /// The polarity of the compounds that have none of their own.
        /// </summary>
        public void SetDefaultIonPolarity(IonPolarity polarity)
        {
            defaultIonPolarity = polarity;
        }

        public CompoundMap GetCompoundMap()
        {
            return compoundMap;
        }

        internal void AddTimeSegment(double startTime, double endTime)
        {
            timeSegments.Add(new TimeSegment(timeSegments.Count + 1, startTime, endTime));
        }

        internal void AddCompound(string name, MSScanType scanType, IonPolarity? ionPolarity,
            double precursorIonMz, List<double> productIonMzs, int[] segmentIndexes)
        {
            compoundMap.Add(new AcquisitionCompound(this, name, scanType, ionPolarity, precursorIonMz, productIonMzs), segmentIndexes);
        }
    }
}
