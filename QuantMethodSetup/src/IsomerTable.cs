/*
 * Finds target compounds that share a transition (scan type, polarity, selected m/z and m/z) and
 * the same retention time to four decimals, and spreads the chromatographic peaks of their shared
 * signal across them. SeparateIsomers drives the whole path inside one BeginChange/EndChange
 * bracket on the method data set. FindIsomersByTransition builds the transition groups, and
 * FindIsomersByRT splits each group by retention time. The private SeparateIsomers builds a
 * PeakTable from the sorted peaks and the qualifier peak lists, and AssignIsomerPeaks writes the
 * chosen peaks back to the rows. HasIsomers reads the transition map, so SeparateIsomers must run
 * first.
 */
using System;
using System.Collections.Generic;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal class IsomerTable
    {
        private CompoundSetup m_compoundSetup;

        /// <summary>
        /// Maps each transition key to the target compound rows that share it. After
        /// FindIsomersByTransition, only keys with two or more rows remain, and the field is null
        /// until that method runs.
        /// </summary>
        private Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>> m_isomersByTransition;

        internal IsomerTable(CompoundSetup compoundSetup)
        {
            m_compoundSetup = compoundSetup;
        }

        private void FindIsomersByTransition()
        {
            m_isomersByTransition = new Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>>();
            List<QuantitationDataSet.TargetCompoundRow> isomerList;
            MSScanType scanType;
            IonPolarity polarity;
            string transitionKey;
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in MethodDataSet.TargetCompound.Rows)
            {
                scanType = Enums.ToMSScanType(Enums.ParseScanType(compoundRow.ScanType));
                // Enum.Parse throws if the row's polarity text names no IonPolarity member, and
                // the exception leaves SeparateIsomers after its finally block runs.
                polarity = (IonPolarity)Enum.Parse(typeof(IonPolarity), compoundRow.IonPolarity);
                // Rows whose four values give the same key fall into one list, in table order.
                transitionKey = Transition.GetKey(scanType, polarity, compoundRow.SelectedMZ, compoundRow.MZ);
                if (m_isomersByTransition.TryGetValue(transitionKey, out isomerList))
                {
                    isomerList.Add(compoundRow);
                }
                else
                {
                    isomerList = new List<QuantitationDataSet.TargetCompoundRow>();
                    isomerList.Add(compoundRow);
                    m_isomersByTransition.Add(transitionKey, isomerList);
                }
            }

            // remove the compounds that have no isomers
            List<string> keysToRemove = new List<string>(m_isomersByTransition.Keys);
            // The keys are copied first because removing entries from a Dictionary while
            // enumerating it throws.
            foreach(string key in keysToRemove)
            {
                isomerList = m_isomersByTransition[key];
                if (isomerList.Count <= 1)
                {
                    m_isomersByTransition.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns an empty map for null or single-row input. Otherwise it groups rows by their
        /// retention time text and keeps only groups with at least two rows.
        /// </summary>
        internal static Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>> FindIsomersByRT(
            List<QuantitationDataSet.TargetCompoundRow> isomersByTransition)
        {
            Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>> isomersByRT = new Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>>();
            if (isomersByTransition != null && isomersByTransition.Count > 1)
            {
                List<QuantitationDataSet.TargetCompoundRow> isomerList;
                string rtKey;
                foreach (QuantitationDataSet.TargetCompoundRow compoundRow in isomersByTransition)
                {
                    // F4 formatting rounds to four decimals, so 5.12344 and 5.12341 both give
                    // 5.1234 and share a group, while 5.1234 and 5.1235 do not.
                    rtKey = compoundRow.RetentionTime.ToString("F4");
                    if (isomersByRT.TryGetValue(rtKey, out isomerList))
                    {
                        isomerList.Add(compoundRow);
                    }
                    else
                    {
                        isomerList = new List<QuantitationDataSet.TargetCompoundRow>();
                        isomerList.Add(compoundRow);
                        isomersByRT.Add(rtKey, isomerList);
                    }
                }

                List<string> keysToRemove = new List<string>(isomersByRT.Keys);
                foreach (string key in keysToRemove)
                {
                    isomerList = isomersByRT[key];
                    if (isomerList.Count <= 1)
                    {
                        isomersByRT.Remove(key);
                    }
                }
            }
            return isomersByRT;
        }

        internal bool HasIsomers { get { return m_isomersByTransition.Count > 0; } }

        internal MethodDataSet MethodDataSet { get { return m_compoundSetup.MethodSetupSession.MethodDataSet; } }

        /// <summary>
        /// The finally block makes EndChange run even if parsing or peak lookup throws partway
        /// through.
        /// </summary>
        internal void SeparateIsomers()
        {
            try
            {
                MethodDataSet.BeginChange();
                FindIsomersByTransition();
                List<QuantitationDataSet.TargetCompoundRow> isomerList;
                Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>> isomerListByRT;
                foreach (string transition in m_isomersByTransition.Keys)
                {
                    isomerList = m_isomersByTransition[transition];
                    isomerListByRT = FindIsomersByRT(isomerList);
                    foreach (string rtKey in isomerListByRT.Keys)
                    {
                        SeparateIsomers(isomerListByRT[rtKey]);
                    }
                }
            }
            finally
            {
                MethodDataSet.EndChange();
            }
        }

        /// <summary>
        /// Peaks come from the first row's compound data. With one peak or none there is nothing to
        /// distribute, and the rows are left as they are.
        /// </summary>
        private void SeparateIsomers(List<QuantitationDataSet.TargetCompoundRow> isomers)
        {
            if (isomers == null || isomers.Count < 2)
            {
                return;
            }
            CompoundData compoundData = m_compoundSetup.GetCompoundData(isomers[0].CompoundID);
            IChromPeakList peakList = compoundData.PeakList;
            if (peakList.Count > 1)
            {
                // The first row's QuantitateByHeight flag picks both the sort key and the table's
                // mode for the whole group.
                bool quantitateByHeight = isomers[0].QuantitateByHeight;
                List<IChromPeak> sortedPeaks = SortPeaksInDecreasingOrder(peakList, quantitateByHeight);
                PeakTable peakTable = new PeakTable(sortedPeaks, quantitateByHeight);
                QuantitationDataSet.TargetQualifierRow[] targetQualifiers;

                QualifierData qualifierData;
                for (int i = 0; i < isomers.Count; i++)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow = isomers[i];
                    targetQualifiers = compoundRow.GetTargetQualifierRows();
                    foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in targetQualifiers)
                    {
                        qualifierData = m_compoundSetup.GetQualifierData(compoundRow.CompoundID, qualifierRow.QualifierID);
                        // Each qualifier's peak list is added under its own compound's ID, so the
                        // table holds the qualifier evidence for every isomer in the group.
                        peakTable.AddPeakList(compoundRow.CompoundID, qualifierData.PeakList);
                    }
                }
                Dictionary<short, IChromPeak> peakMap = peakTable.GetPeakAssignment();
                AssignIsomerPeaks(isomers, peakMap);
            }
        }

        /// <summary>
        /// Rows missing from peakMap, or whose retention time already equals the assigned peak's
        /// CenterX by exact comparison, are not touched. Otherwise the row takes the peak's center
        /// as its retention time and is marked Manual. Its response, and each qualifier's ratio and
        /// response, are then refreshed.
        /// </summary>
        private void AssignIsomerPeaks(List<QuantitationDataSet.TargetCompoundRow> isomers, Dictionary<short, IChromPeak> peakMap)
        {
            short compoundId;
            IChromPeak qualifierPeak;
            IChromPeak newPeak;
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in isomers)
            {
                compoundId = compoundRow.CompoundID;
                if (peakMap.ContainsKey(compoundId))
                {
                    newPeak = peakMap[compoundId];
                    if (compoundRow.RetentionTime != newPeak.CenterX)
                    {
                        compoundRow.RetentionTime = newPeak.CenterX;
                        compoundRow.PeakSelectionCriterion = PeakSelectionCriterion.Manual.ToString();
                        m_compoundSetup.UpdateIonResponseTable(compoundRow, newPeak.Area, newPeak.Height);

                        foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
                        {
                            // The qualifier data is invalidated before the ratio update and the
                            // SelectedPeak read that follow it.
                            m_compoundSetup.InvalidateQualifierData(qualifierRow);
                            m_compoundSetup.UpdateQualifierRatios(compoundRow.CompoundID, qualifierRow.QualifierID);
                            qualifierPeak = m_compoundSetup.GetQualifierData(compoundRow.CompoundID, qualifierRow.QualifierID).SelectedPeak;
                            // A qualifier with no selected peak keeps its previous response.
                            if (qualifierPeak != null)
                            {
                                m_compoundSetup.UpdateIonResponseTable(qualifierRow, qualifierPeak.Area, qualifierPeak.Height);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the peaks into a new list and sorts it by height or area with the PeakTable
        /// comparer. It then reverses the list, so the result runs opposite to the comparer's
        /// order.
        /// </summary>
        private static List<IChromPeak> SortPeaksInDecreasingOrder(IChromPeakList peakList, bool sortByHeight)
        {
            List<IChromPeak> sortedPeaks = new List<IChromPeak>(peakList.Count);
            foreach (IChromPeak peak in peakList)
            {
                sortedPeaks.Add(peak);
            }
            if (sortByHeight)
            {
                sortedPeaks.Sort(new PeakTable.HeightComparer());
            }
            else
            {
                sortedPeaks.Sort(new PeakTable.AreaComparer());
            }
            sortedPeaks.Reverse();
            return sortedPeaks;
        }


    }
}
