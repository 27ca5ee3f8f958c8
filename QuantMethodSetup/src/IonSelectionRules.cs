/*
 * Chooses which ion peaks of a component to use: the first ion visited above the m/z floor becomes
 * the lead ion, and later ions become qualifiers only if they share its MzOfInterest and lie
 * outside the isotope cluster window of every ion already chosen. The parameterless constructor
 * uses the public constants as the rules.
 */
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal class IonSelectionRules
    {
        public const int NUM_QUALIFIERS_PER_COMPOUND = 2;
        public const double MIN_MZ = 33.0;
        public const double ISOTOPE_CLUSTER_SIZE = 1.0;

        private double minMz;
        private double isotopeClusterSize;
        private int numQualifiersPerCompound;

        internal IonSelectionRules()
            : this(MIN_MZ, ISOTOPE_CLUSTER_SIZE, NUM_QUALIFIERS_PER_COMPOUND)
        {
        }

        internal IonSelectionRules(double minMz, double isotopeClusterSize, int numQualifiersPerCompound)
        {
            this.minMz = minMz;
            this.isotopeClusterSize = isotopeClusterSize;
            this.numQualifiersPerCompound = numQualifiersPerCompound;
        }

        internal List<IonPeak> SelectIons(Component component)
        {
            List<IonPeak> selectedIons = new List<IonPeak>();
            List<IonPeak> byAbundance = component.SortIonsByAbundance();
            // Reverses the order returned by SortIonsByAbundance, so the loop starts from that
            // list's last ion.
            byAbundance.Reverse();
            foreach (IonPeak ionPeak in byAbundance)
            {
                // The comparison is strict, so an ion at exactly minMz is skipped.
                if (ionPeak.MZ > minMz)
                {
                    if (selectedIons.Count == 0)
                    {
                        selectedIons.Add(ionPeak);
                        continue;
                    }
                    // The count check allows the lead ion plus numQualifiersPerCompound
                    // qualifiers. With 2, counts of 1 and 2 pass and a count of 3 fails, so at
                    // most three ions are returned.
                    if (selectedIons.Count <= numQualifiersPerCompound && IsAcceptableQualifier(ionPeak, selectedIons))
                    {
                        selectedIons.Add(ionPeak);
                    }
                }
            }
            return selectedIons;
        }

        private bool IsAcceptableQualifier(IonPeak ionPeak, List<IonPeak> selectedIons)
        {
            bool retVal = selectedIons[0].MzOfInterest == ionPeak.MzOfInterest;
            if (retVal)
            {
                foreach (IonPeak selectedPeak in selectedIons)
                {
                    // With a cluster size of 1.0 and a chosen ion at 100.0, a candidate at 101.0
                    // is rejected (difference 1.0) and one at 101.5 is accepted.
                    if (Math.Abs(ionPeak.MZ - selectedPeak.MZ) <= isotopeClusterSize)
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
