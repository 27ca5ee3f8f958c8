/*
 * STAND-IN for the spectral library search of the mass-spectrometry data-analysis core: scores
 * every entry of a spectral library against a component's spectrum (its ion peaks' heights) by
 * their normalized dot product.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class DotProductSearch : IDisposable
    {
        private SpectralLibrary library;
        private LibrarySearchParams searchParams;

        // The entries with both a retention time and a retention index, by retention time.
        private List<LibraryCompoundInfo> riScale;

        /// <summary>
        /// Opens the library; NotSupportedException when the format is not Text.
        /// </summary>
        public DotProductSearch(string libraryName, MSLibraryFormat format, LibrarySearchParams searchParams)
        {
            if (format != MSLibraryFormat.Text)
            {
                throw new NotSupportedException("Unsupported spectral library format " + format + ": " + libraryName);
            }
            library = new SpectralLibrary(libraryName);
            this.searchParams = searchParams;
            riScale = library.Entries.Where(e => e.RetentionTime > 0 && e.RetentionIndex > 0)
                .OrderBy(e => e.RetentionTime).ToList();
        }

        public INistLibrarySearch Library
        {
            get { return library; }
        }

        /// <summary>
        /// One hit per library entry, best match first (ties in file order).
        /// </summary>
        public List<CandidateHit> Search(Component component)
        {
            Dictionary<long, double> target = Bin(component.SortIonsByAbundance().Select(i => new Peak(i.MZ, i.Height)));
            double targetRI = RetentionIndexAt(component.AssignedRT);
            List<CandidateHit> hits = new List<CandidateHit>();
            for (int k = 0; k < library.Entries.Count; k++)
            {
                LibraryCompoundInfo entry = library.Entries[k];
                Dictionary<long, double> reference = Bin(entry.Peaks);
                double dot = target.Where(t => reference.ContainsKey(t.Key)).Sum(t => t.Value * reference[t.Key]);
                double norms = Math.Sqrt(target.Values.Sum(v => v * v) * reference.Values.Sum(v => v * v));
                hits.Add(new CandidateHit(k + 1, norms == 0 ? 0 : 100 * dot / norms,
                    entry.RetentionTime, entry.RetentionIndex, targetRI));
            }
            return hits.OrderByDescending(h => h.MatchFactor).ToList();
        }

        /// <summary>
        /// Writes the elapsed time and, per component, its retention time, base m/z and hits to the trace.
        /// </summary>
        public void DebugWriteSearchResults(List<Component> components, Dictionary<Component, List<CandidateHit>> results,
            TimeSpan elapsed)
        {
            Trace.WriteLine(string.Format("Library search of {0} components: {1:F2} s", components.Count, elapsed.TotalSeconds));
            foreach (Component component in components)
            {
                Trace.WriteLine(string.Format("Component RT {0:F3}, base m/z {1:F1}, {2} ions:",
                    component.AssignedRT, component.LargestPeak.MZ, component.IonPeakCount));
                foreach (CandidateHit hit in results[component])
                {
                    LibraryCompoundInfo info = library.GetCompoundInfo(hit.SpectrumId);
                    Trace.WriteLine(string.Format("  {0,5:F1}  {1} (CAS {2})", hit.MatchFactor, info.CompoundName, info.ReferenceNumber));
                }
            }
        }

        /// <summary>
        /// Releases the library.
        /// </summary>
        public void Dispose()
        {
            library = null;
        }

        // Abundances summed per m/z bin.
        private Dictionary<long, double> Bin(IEnumerable<IPeak> peaks)
        {
            return peaks.GroupBy(p => (long)Math.Round(p.CenterX / searchParams.MzBinWidth))
                .ToDictionary(g => g.Key, g => g.Sum(p => p.Height));
        }

        private double RetentionIndexAt(double rt)
        {
            for (int i = 1; i < riScale.Count; i++)
            {
                LibraryCompoundInfo a = riScale[i - 1];
                LibraryCompoundInfo b = riScale[i];
                if (a.RetentionTime <= rt && rt <= b.RetentionTime && a.RetentionTime < b.RetentionTime)
                {
                    return a.RetentionIndex + (b.RetentionIndex - a.RetentionIndex) * (rt - a.RetentionTime) / (b.RetentionTime - a.RetentionTime);
                }
            }
            return 0;
        }
    }
}
