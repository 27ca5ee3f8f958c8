/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: a component,
 * the ion peaks whose apexes coincide; its spectrum is their heights.
 */
using System.Collections.Generic;
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Component
    {
        private List<IonPeak> ions;

        internal Component(List<IonPeak> ions)
        {
            this.ions = ions;
            LargestPeak = ions.OrderByDescending(i => i.Height).First();
        }

        /// <summary>
        /// The apex retention time of the largest peak.
        /// </summary>
        public double AssignedRT
        {
            get { return LargestPeak.InterpolatedRT; }
        }

        /// <summary>
        /// The ion peak with the largest height.
        /// </summary>
        public IonPeak LargestPeak { get; }

        public int IonPeakCount
        {
            get { return ions.Count; }
        }

        /// <summary>
        /// A new list of the ion peaks by ascending height.
        /// </summary>
        public List<IonPeak> SortIonsByAbundance()
        {
            return ions.OrderBy(i => i.Height).ToList();
        }
    }
}
