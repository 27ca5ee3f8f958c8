/*
 * STAND-IN for the mass-spectrometry data-analysis core: one scan of the sample data, read from a
 * line of AcqData/scans.txt: "rt scanType polarity precursorMz mz:abundance ...".
 */
using System;
using System.Globalization;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal class Scan
    {
        public Scan(string[] fields)
        {
            RetentionTime = Number(fields[0]);
            ScanType = (MSScanType)Enum.Parse(typeof(MSScanType), fields[1]);
            if (fields[2] != "+" && fields[2] != "-")
            {
                throw new FormatException("polarity must be + or -: " + fields[2]);
            }
            Polarity = fields[2] == "+" ? IonPolarity.Positive : IonPolarity.Negative;
            PrecursorMz = Number(fields[3]);
            string[][] pairs = fields.Skip(4).Select(f => f.Split(':')).ToArray();
            Mzs = pairs.Select(p => Number(p[0])).ToArray();
            Abundances = pairs.Select(p => Number(p[1])).ToArray();
        }

        public double RetentionTime { get; }

        public MSScanType ScanType { get; }

        public IonPolarity Polarity { get; }

        public double PrecursorMz { get; }

        public double[] Mzs { get; }

        public double[] Abundances { get; }

        public bool Matches(IPSetExtractSpectrum p)
        {
            return (p.ScanType == MSScanType.Unspecified || (p.ScanType & ScanType) != 0) &&
                (p.Polarity == IonPolarity.UnSpecified || p.Polarity == IonPolarity.DontCare || p.Polarity == Polarity) &&
                (p.PrecursorMz == 0 || Math.Abs(p.PrecursorMz - PrecursorMz) <= 0.01) &&
                (p.TimeRange == null || p.TimeRange.IsValueWithinRange(RetentionTime));
        }

        public static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
