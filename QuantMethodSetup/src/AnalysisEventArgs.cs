/*
 * Progress of a deconvolution or compound identification run. A value of -1 marks a field that
 * does not apply: start events carry the total, step events the step, end events neither.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class AnalysisEventArgs : EventArgs
    {
        private int totalSteps;
        private int step;
        private string target;

        public AnalysisEventArgs(int totalSteps, int step)
            : this(totalSteps, step, null)
        {
        }

        public AnalysisEventArgs(int totalSteps, int step, string target)
        {
            this.totalSteps = totalSteps;
            this.step = step;
            this.target = target;
        }

        public int TotalSteps
        {
            get { return totalSteps; }
        }

        public int Step
        {
            get { return step; }
        }

        /// <summary>
        /// What the step works on, as a progress label; null when not given.
        /// </summary>
        public string Target
        {
            get { return target; }
        }
    }
}
