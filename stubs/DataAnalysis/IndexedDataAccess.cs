/*
 * STAND-IN for the mass-spectrometry data-analysis core: the raw data of a sample folder
 * "<name>.d", read whole from AcqData/scans.txt when opened. Lines (fields separated by blanks,
 * '.' as decimal point; blank lines and lines starting with '#' are skipped):
 *   separation GC|LC                      separation technique (default Unspecified)
 *   segment START END                     a time segment in minutes, one line each, in order
 *   signal DEVICE ORDINAL RT:VALUE ...    a non-MS signal trace, e.g. "signal DAD 1 0.5:12 0.6:14"
 *   RT TYPE +|- PRECURSOR MZ:ABUNDANCE ... a scan: retention time (minutes), MSScanType name,
 *                                          polarity, precursor m/z (0 for Scan and SelectedIon)
 * Scans with the same retention time are one scan cycle: a chromatogram has one point per cycle
 * (their sum) and a spectrum averages over cycles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgilentLCMS.DataAccess.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.IndexedData
{
    public class IndexedDataAccess : IDataAccess
    {
        private List<Scan> scans = new List<Scan>();
        private RangeCollection timeSegments = new RangeCollection();
        private List<Signal> signals = new List<Signal>();
        private List<IChromatogram> signalTraces = new List<IChromatogram>();

        /// <summary>
        /// Reads samplePath/AcqData/scans.txt; FormatException names the line that is wrong.
        /// </summary>
        public IndexedDataAccess(string samplePath)
        {
            string file = Path.Combine(samplePath, "AcqData", "scans.txt");
            SeparationTechnique separation = SeparationTechnique.Unspecified;
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] f = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (f.Length == 0 || f[0].StartsWith("#"))
                    {
                        continue;
                    }
                    switch (f[0])
                    {
                        case "separation":
                            separation = (SeparationTechnique)Enum.Parse(typeof(SeparationTechnique), f[1]);
                            break;
                        case "segment":
                            timeSegments.Add(new DoubleRange(Scan.Number(f[1]), Scan.Number(f[2])));
                            break;
                        case "signal":
                            string[][] points = f.Skip(3).Select(p => p.Split(':')).ToArray();
                            signals.Add(new Signal(f[1], int.Parse(f[2])));
                            signalTraces.Add(new Chromatogram(points.Select(p => Scan.Number(p[0])).ToArray(),
                                points.Select(p => Scan.Number(p[1])).ToArray()));
                            break;
                        default:
                            scans.Add(new Scan(f));
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw new FormatException(string.Format("{0}, line {1}: {2}", file, i + 1, e.Message), e);
                }
            }
            scans = scans.OrderBy(s => s.RetentionTime).ToList();
            if (timeSegments.Count == 0 && scans.Count > 0)
            {
                timeSegments.Add(GetChromatographicRange());
            }
            FileInformation = new SampleFileInformation(separation, scans);
        }

        public IBDAFileInformation FileInformation { get; }

        /// <summary>
        /// The polarities of the scans of that type, in order of appearance.
        /// </summary>
        public IEnumerable<IonPolarity> GetPolarities(MSScanType scanType)
        {
            return scans.Where(s => (s.ScanType & scanType) != 0).Select(s => s.Polarity).Distinct().ToList();
        }

        /// <summary>
        /// The precursor m/z values of the scans of that type, in order of appearance.
        /// </summary>
        public List<double> GetSelectedMZs(MSScanType scanType)
        {
            return scans.Where(s => (s.ScanType & scanType) != 0).Select(s => s.PrecursorMz).Distinct().ToList();
        }

        /// <summary>
        /// The m/z values of the scans of that type and polarity whose precursor m/z is selectedMz
        /// (0 for SIM), in order of appearance.
        /// </summary>
        public List<double> GetMZs(MSScanType scanType, IonPolarity polarity, double selectedMz)
        {
            return scans.Where(s => (s.ScanType & scanType) != 0 && s.Polarity == polarity && s.PrecursorMz == selectedMz)
                .SelectMany(s => s.Mzs).Distinct().ToList();
        }

        public IChromatogram GetChromatogram(IPSetExtractChrom paramSet)
        {
            List<IGrouping<double, Scan>> cycles = scans.Where(s => s.Matches(paramSet)).GroupBy(s => s.RetentionTime).ToList();
            return new Chromatogram(cycles.Select(c => c.Key).ToArray(),
                cycles.Select(c => c.Sum(s => Enumerable.Range(0, s.Mzs.Length)
                    .Where(i => paramSet.MzRanges.Count == 0 || paramSet.MzRanges.Any(r => r.IsValueWithinRange(s.Mzs[i])))
                    .Sum(i => s.Abundances[i]))).ToArray());
        }

        public IChromatogram GetTIC()
        {
            return GetChromatogram(new PSetExtractChrom());
        }

        public IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal)
        {
            if (signal.DeviceName == "MS" && signal.OrdinalNumber == 1 && scans.Count > 0)
            {
                return GetChromatogram(new PSetExtractChrom { TimeRange = new DoubleRange(rtMin, rtMax) });
            }
            int k = signals.FindIndex(s => s.DeviceName == signal.DeviceName && s.OrdinalNumber == signal.OrdinalNumber);
            if (k < 0)
            {
                throw new ArgumentException("The sample has no signal " + signal.DeviceName + " " + signal.OrdinalNumber);
            }
            IChromatogram trace = signalTraces[k];
            int[] inRange = Enumerable.Range(0, trace.Count)
                .Where(i => rtMin <= trace.XValues[i] && trace.XValues[i] <= rtMax).ToArray();
            return new Chromatogram(inRange.Select(i => trace.XValues[i]).ToArray(), inRange.Select(i => trace.YValues[i]).ToArray());
        }

        public Signal[] GetAcquiredSignals()
        {
            return (scans.Count > 0 ? new[] { new Signal("MS", 1) } : new Signal[0]).Concat(signals).ToArray();
        }

        public ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet)
        {
            List<Scan> used = scans.Where(s => s.Matches(paramSet)).ToList();
            SortedDictionary<double, double> sums = new SortedDictionary<double, double>();
            foreach (Scan s in used)
            {
                for (int i = 0; i < s.Mzs.Length; i++)
                {
                    double sum;
                    sums.TryGetValue(s.Mzs[i], out sum);
                    sums[s.Mzs[i]] = sum + s.Abundances[i];
                }
            }
            int cycles = used.Select(s => s.RetentionTime).Distinct().Count();
            return new Spectrum(sums.Keys.ToArray(), sums.Values.Select(v => v / cycles).ToArray());
        }

        public IRange GetChromatographicRange()
        {
            return scans.Count == 0 ? null : new DoubleRange(scans[0].RetentionTime, scans[scans.Count - 1].RetentionTime);
        }

        public RangeCollection GetTimeSegmentRanges()
        {
            return timeSegments;
        }
    }
}
