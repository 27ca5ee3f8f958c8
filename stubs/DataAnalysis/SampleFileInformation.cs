/*
 * STAND-IN for the mass-spectrometry data-analysis core: the file information of a sample,
 * worked out from its scans.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CommandContext;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal class SampleFileInformation : IBDAFileInformation, IBDAMSScanFileInformation
    {
        public SampleFileInformation(SeparationTechnique separationTechnique, List<Scan> scans)
        {
            SeparationTechnique = separationTechnique;
            ScanTypes = scans.Aggregate(MSScanType.Unspecified, (t, s) => t | s.ScanType);
            List<IonPolarity> polarities = scans.Select(s => s.Polarity).Distinct().ToList();
            IonPolarity = polarities.Count == 1 ? polarities[0] : IonPolarity.UnSpecified;
            MRMTransitions = scans.Where(s => s.ScanType == MSScanType.MultipleReaction)
                .SelectMany(s => s.Mzs.Select(mz => new { s.PrecursorMz, mz })).Distinct()
                .Select(t => (IRange)new DoubleRange(t.PrecursorMz, t.mz)).ToArray();
            SIMIons = scans.Where(s => s.ScanType == MSScanType.SelectedIon).SelectMany(s => s.Mzs).Distinct().ToArray();
        }

        public SeparationTechnique SeparationTechnique { get; }

        public ChromatographyType ChromatographyType
        {
            get { return SeparationTechnique == SeparationTechnique.GC ? ChromatographyType.GC : ChromatographyType.LC; }
        }

        public IBDAMSScanFileInformation MSScanFileInformation
        {
            get { return this; }
        }

        public MSScanType ScanTypes { get; }

        public IonPolarity IonPolarity { get; }

        public IRange[] MRMTransitions { get; }

        public double[] SIMIons { get; }
    }
}
