/*
 * Matches target chromatogram peaks to compounds by scoring, for each target and compound pair,
 * how strongly the compound's peak lists show a peak centred inside the target peak's X range.
 * Callers register lists with AddPeakList and then call GetPeakAssignment. That call fills a
 * targets-by-compounds score matrix (ScorePeaks) and divides each column by its list count plus
 * one (NormalizeScores). It then assigns targets greedily (AssignPeaksToCompounds). Matrix columns
 * follow the order in which compound IDs were first added, and every loop walks m_compoundIDs so
 * that k stays aligned with its compound.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using AQ = Agilent.MassSpectrometry.DataAnalysis.Quantitative;

using Agilent.MassSpectrometry.DataAnalysis;


namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal class PeakTable
    {
        const double SMALL_PEAK_RESPONSE_RATIO = 0.1;
        const double SMALL_PEAK_SCORE_POINT = 0.9;
        /// <summary>
        /// These constants define a piecewise-linear score in which ratio 0.1 maps to 0.9 and ratio
        /// 1.0 maps to 1.0, so SLOPE is 0.1 / 0.9 ≈ 0.111 and the two segments meet at (0.1, 0.9).
        /// </summary>
        const double SLOPE = (1.0 - SMALL_PEAK_SCORE_POINT) / (1.0 - SMALL_PEAK_RESPONSE_RATIO);

        List<IChromPeak> m_targetPeaks;
        /// <summary>
        /// Compound IDs in first-insertion order; index k in m_score and in the assignment arrays
        /// refers to this list, not to the sorted key order of m_peakListTable.
        /// </summary>
        List<short> m_compoundIDs;
        SortedDictionary<short, List<IChromPeakList>> m_peakListTable;
        /// <summary>
        /// Indexed [target j, compound k] and reallocated on every GetPeakAssignment call.
        /// </summary>
        double[,] m_score;
        IComparer<IChromPeak> m_peakComparer;
        bool m_useHeight;

        /// <summary>
        /// Orders peaks ascending by height; equal heights compare as 0.
        /// </summary>
        internal class HeightComparer : IComparer<IChromPeak>
        {
            public int Compare(IChromPeak x, IChromPeak y)
            {
                // On interface-typed operands != is reference inequality, so only the very same
                // object short-circuits to 0.
                if (x != y)
                {
                    if (x.Height < y.Height)
                    {
                        return -1;
                    }
                    else if (x.Height > y.Height)
                    {
                        return 1;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Same ordering as HeightComparer, but by area.
        /// </summary>
        internal class AreaComparer : IComparer<IChromPeak>
        {
            public int Compare(IChromPeak x, IChromPeak y)
            {
                if (x != y)
                {
                    if (x.Area < y.Area)
                    {
                        return -1;
                    }
                    else if (x.Area > y.Area)
                    {
                        return 1;
                    }
                }

                return 0;
            }
        }

        internal PeakTable(List<IChromPeak> targetPeaks, bool useHeight)
        {
            m_targetPeaks = targetPeaks;
            m_peakListTable = new SortedDictionary<short, List<IChromPeakList>>();
            m_compoundIDs = new List<short>();
            m_useHeight = useHeight;

            if (useHeight)
            {
                m_peakComparer = new HeightComparer();
            }
            else
            {
                m_peakComparer = new AreaComparer();
            }
        }

        /// <summary>
        /// Several lists per compound accumulate, but only the first list for an ID appends it to
        /// m_compoundIDs, so each ID gets exactly one matrix column.
        /// </summary>
        internal void AddPeakList(short compoundId, IChromPeakList peakList)
        {
            List<IChromPeakList> peakLists;

            if (m_peakListTable.TryGetValue(compoundId, out peakLists))
            {
                peakLists.Add(peakList);
            }
            else
            {
                peakLists = new List<IChromPeakList>();
                peakLists.Add(peakList);
                m_peakListTable.Add(compoundId, peakLists);
                m_compoundIDs.Add(compoundId);
            }
        }

        internal int NTargets
        {
            get
            {
                return m_targetPeaks.Count;
            }
        }

        internal int NCompounds
        {
            get
            {
                return m_peakListTable.Count;
            }
        }

        /// <summary>
        /// Each call recomputes everything from the current lists. Compounds with no positive score
        /// against any target are left out of the result.
        /// </summary>
        internal Dictionary<short, IChromPeak> GetPeakAssignment()
        {
            m_score = new double[NTargets, NCompounds];

            ScorePeaks();

            NormalizeScores();

            Dictionary<short, int> cpdPeakMap = new Dictionary<short, int>();
            AssignPeaksToCompounds(cpdPeakMap);

            Dictionary<short, IChromPeak> cpdPeakTable = new Dictionary<short, IChromPeak>();
            foreach (short cpdId in m_compoundIDs)
            {
                if (cpdPeakMap.ContainsKey(cpdId))
                {
                    int j = cpdPeakMap[cpdId];
                    if (j >= 0)
                    {
                        cpdPeakTable.Add(cpdId, m_targetPeaks[j]);
                    }
                }
            }

            return cpdPeakTable;
        }

        private void ScorePeaks()
        {
            // Every target's own score is its response relative to the first target peak, so at
            // least one target is required (index 0 throws on an empty list) and targets are
            // compared to that first peak.
            double maxTargetPeakResponse = m_useHeight ? m_targetPeaks[0].Height : m_targetPeaks[0].Area;
            List<IChromPeak> peaksWithinTargetLimit = new List<IChromPeak>();

            for (int j = 0; j < NTargets; j++)
            {
                IChromPeak targetPeak = m_targetPeaks[j];
                DoubleRange targetRange = new DoubleRange(targetPeak.StartX, targetPeak.EndX);
                double targetPeakResponse = m_useHeight ? targetPeak.Height : targetPeak.Area;

                double peakScore = GetPeakScore(targetPeakResponse, maxTargetPeakResponse);

                int k = 0;
                foreach (short cpdId in m_compoundIDs)
                {
                    // Seed the cell with the target's own score; each peak list then adds at most
                    // one term, so the cell sums up to list count plus one terms.
                    m_score[j, k] = peakScore;

                    foreach (IChromPeakList peakList in m_peakListTable[cpdId])
                    {
                        // Each list's chosen peak is scored against that list's own maximum
                        // response, not against the target.
                        double maxResponse = m_useHeight ? peakList.MaxHeight : peakList.MaxArea;
                        peaksWithinTargetLimit.Clear();

                        foreach (IChromPeak peak in peakList)
                        {
                            // A peak counts for this target only when its centre falls in the
                            // target's start-to-end range.
                            if (targetRange.Contains(peak.CenterX))
                            {
                                peaksWithinTargetLimit.Add(peak);
                            }
                        }

                        //
                        // Find the most suitable peak for the compound from the list of peaks 
                        // falling within the specified limits for the target peak
                        //

                        peaksWithinTargetLimit.Sort(m_peakComparer);
                        // Ascending sort followed by Reverse puts the largest response first.
                        // Which of several equal peaks leads is unspecified, but only the response
                        // is used, so the score is unaffected.
                        peaksWithinTargetLimit.Reverse();

                        // A list with no peak in range adds nothing, which pulls the averaged
                        // score down after normalization.
                        if (peaksWithinTargetLimit.Count > 0)
                        {
                            IChromPeak peak = peaksWithinTargetLimit[0];
                            double response = m_useHeight ? peak.Height : peak.Area;
                            double score = GetPeakScore(response, maxResponse);
                            m_score[j, k] += score;
                        }
                    }

                    k++;
                }
            }
        }

        private void NormalizeScores()
        {
            int k = 0;
            foreach (short cpdId in m_compoundIDs)
            {
                // The +1 counts the seeded target term, so the cell becomes a mean. Example: base
                // 0.9 with two lists scoring 1.0 and nothing gives (0.9 + 1.0 + 0) / 3 ≈ 0.63.
                int normalizationCount = m_peakListTable[cpdId].Count + 1;

                for (int j = 0; j < NTargets; j++)
                {
                    m_score[j, k] /= normalizationCount;
                }

                k++;
            }
        }

        /// <summary>
        /// Below ratio 0.1 the score is 9 × ratio; from 0.1 up it is 1 − (1 − ratio) × SLOPE.
        /// Example: ratio 0.05 gives 0.45, and ratio 0.55 gives 1 − 0.45 / 9 = 0.95. A ratio above
        /// 1 gives a score above 1.
        /// </summary>
        private double GetPeakScore(double peakResponse, double maxPeakResponse)
        {
            double peakScore;

            double peakResponseRatio = peakResponse / maxPeakResponse;
            if (peakResponseRatio >= SMALL_PEAK_RESPONSE_RATIO)
            {
                peakScore = 1.0 - (1.0 - peakResponseRatio) * SLOPE;
            }
            else
            {
                peakScore = SMALL_PEAK_SCORE_POINT * peakResponseRatio / SMALL_PEAK_RESPONSE_RATIO;
            }

            return peakScore;
        }

        /// <summary>
        /// Each round takes the best and second-best free targets of every unassigned compound,
        /// assigns one pair, and marks both as taken, so here a target goes to at most one
        /// compound. Rounds stop when compounds or targets run out, or when no positive score
        /// remains.
        /// </summary>
        private void AssignPeaksToCompounds(Dictionary<short, int> cpdPeakMap)
        {
            Dictionary<int, short> peakCpdMap = new Dictionary<int, short>();

            int[] jBest = new int[NCompounds];
            int[] jSecondBest = new int[NCompounds];

            while (cpdPeakMap.Count < NCompounds && peakCpdMap.Count < NTargets)
            {
                int k = 0;
                int kBest = -1;
                double gBest = 0;
                double best;
                double secondBest;

                foreach (short cpdId in m_compoundIDs)
                {
                    // Reset for every compound, so already assigned compounds keep -1 and the
                    // selection step skips them.
                    jBest[k] = jSecondBest[k] = -1;

                    if (!cpdPeakMap.ContainsKey(cpdId))
                    {
                        // Starting at 0 means only strictly positive scores can become best or
                        // second best.
                        best = 0;
                        secondBest = 0;

                        for (int j = 0; j < NTargets; j++)
                        {
                            if (!peakCpdMap.ContainsKey(j))
                            {
                                double score = m_score[j, k];
                                if (score > best)
                                {
                                    secondBest = best;
                                    jSecondBest[k] = jBest[k];
                                    best = score;
                                    jBest[k] = j;
                                }
                                else if (score > secondBest)
                                {
                                    secondBest = score;
                                    jSecondBest[k] = j;
                                }
                            }
                        }

                        // kBest ends as the unassigned compound holding the highest single score;
                        // on a tie the earlier compound is kept.
                        if (best > gBest)
                        {
                            gBest = best;
                            kBest = k;
                        }
                    }

                    k++;
                }

                int jAssigned = SelectPeakAndCompoundToAssign(jBest, jSecondBest, ref kBest);
                // A negative result means no unassigned compound had a positive score with any
                // free target.
                if (jAssigned < 0 || kBest < 0)
                {
                    break;
                }

                peakCpdMap.Add(jAssigned, m_compoundIDs[kBest]);
                cpdPeakMap.Add(m_compoundIDs[kBest], jAssigned);
            }

            HandleUnassignedCompounds(cpdPeakMap);
        }

        /// <summary>
        /// Example: A scores [0.9, 0.2] and B scores [0.95, 0.9], and both prefer peak 0. B holds
        /// the top score, but A's ratio 0.2 / 0.9 ≈ 0.22 is below B's 0.95, so A gets peak 0 and B
        /// takes peak 1 in the next round. A ratio must fall below 1.0 to replace kBest.
        /// </summary>
        private int SelectPeakAndCompoundToAssign(int[] jBest, int[] jSecondBest, ref int kBest)
        {
            //
            // At this point we have found the most suitable peak for each compound 
            // (store in jBest). Now we look at the peaks chosen for each compound
            // and find the peak with with the highest ratio between the score for peak
            // chosen for the compound and the peak with the second highest score
            // for the compund.
            //

            if (kBest < 0 || jBest[kBest] < 0)
            {
                return -1;
            }

            double rBest = 1.0;
            int kBestR = kBest;

            for (int k = 0; k < jBest.Length; k++)
            {
                // Only compounds whose best target matches kBest's and that also have a second
                // choice compete; kBest itself takes part when it has one.
                if (jBest[k] >= 0 && jSecondBest[k] >= 0 && jBest[k] == jBest[kBest])
                {
                    // The denominator is positive because a jBest entry is only set for scores
                    // above zero.
                    double r = m_score[jSecondBest[k], k] / m_score[jBest[k], k];
                    if (r < rBest)
                    {
                        rBest = r;
                        kBestR = k;
                    }
                }
            }

            kBest = kBestR;
            return jBest[kBest];
        }

        /// <summary>
        /// Targets already taken are not excluded here, so after this step one target can be mapped
        /// to several compounds.
        /// </summary>
        private void HandleUnassignedCompounds(Dictionary<short, int> cpdPeakMap)
        {
            if (cpdPeakMap.Count < NCompounds)
            {
                //
                // For each compound still unassigned, don't worry about competition for same peaks:
                // take highest scoring peak for this compound
                //

                int k = 0;
                foreach (short cpdId in m_compoundIDs)
                {
                    if (!cpdPeakMap.ContainsKey(cpdId))
                    {
                        int jBest = -1;
                        double gBest = 0;
                        for (int j = 0; j < NTargets; j++)
                        {
                            double g = m_score[j, k];
                            if (g > gBest)
                            {
                                gBest = g;
                                jBest = j;
                            }
                        }

                        // jBest stays -1 when every score for this compound is zero or less, and
                        // the compound then stays out of the map.
                        if (jBest >= 0)
                        {
                            cpdPeakMap.Add(cpdId, jBest);
                        }
                    }

                    k++;
                }
            }
        }
    }
}
