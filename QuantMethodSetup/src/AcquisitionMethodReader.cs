/*
 * Reads the acquisition method a sample folder holds, <sample>.d/AcqData/AcquisitionMethod.xml
 * (README, "Acquisition method"), into an AcquisitionMethod.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class AcquisitionMethodReader : IDisposable
    {
        private AcquisitionMethod acqMethod;

        public AcquisitionMethodReader(AcquisitionMethod acqMethod)
        {
            this.acqMethod = acqMethod;
        }

        /// <summary>
        /// Replaces the method by the sample's; ApplicationException when the sample has none.
        /// </summary>
        public void ReadFromSample(string sampleDirPath)
        {
            string file = Path.Combine(sampleDirPath, "AcqData", "AcquisitionMethod.xml");
            if (!File.Exists(file))
            {
                throw new ApplicationException(string.Format(CultureInfo.CurrentCulture,
                    "The sample {0} has no acquisition method ({1}).", sampleDirPath, file));
            }
            XElement root = XDocument.Load(file).Root;
            acqMethod.SetAcquisitionPath(sampleDirPath);
            // Only direct children of the root are read, in document order; a missing Start or End
            // attribute makes the double cast throw.
            foreach (XElement segment in root.Elements("TimeSegment"))
            {
                acqMethod.AddTimeSegment((double)segment.Attribute("Start"), (double)segment.Attribute("End"));
            }
            foreach (XElement compound in root.Elements("Compound"))
            {
                string polarity = (string)compound.Attribute("Polarity");
                // A compound without a TimeSegments attribute is given an empty segment index
                // array.
                string segments = (string)compound.Attribute("TimeSegments") ?? "";
                // Segment numbers in the file are 1-based and space-separated; they become sorted
                // 0-based indexes, so "3 1" gives [0, 2]. An absent Polarity passes null, while
                // ScanType and Polarity names are parsed case-sensitively and an unknown name
                // throws.
                acqMethod.AddCompound((string)compound.Attribute("Name"),
                    (MSScanType)Enum.Parse(typeof(MSScanType), (string)compound.Attribute("ScanType")),
                    polarity == null ? (IonPolarity?)null : (IonPolarity)Enum.Parse(typeof(IonPolarity), polarity),
                    (double)compound.Attribute("PrecursorMZ"),
                    compound.Elements("ProductIon").Select(ion => (double)ion.Attribute("MZ")).ToList(),
                    segments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n, CultureInfo.InvariantCulture) - 1).OrderBy(i => i).ToArray());
            }
        }

        public void Dispose()
        {
            // Only the reference is dropped; the AcquisitionMethod passed in keeps whatever was
            // added, and a later ReadFromSample on this reader fails.
            acqMethod = null;
        }
    }
}
