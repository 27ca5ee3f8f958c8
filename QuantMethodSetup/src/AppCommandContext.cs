/*
 * The context a host program works in: its batch data set, the method being edited and the
 * number formats. The On... methods raise the context's events, to which the host subscribes
 * for progress and bulk-change notices.
 */
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class AppCommandContext
    {
        private BatchDataSet batchDataSet;
        private MethodDataSet methodDataSet;
        private NumberFormat numberFormat = new NumberFormat();

        /// <summary>
        /// Raised by StartMethodEditing and EndMethodEditing unless called silent.
        /// </summary>
        public event EventHandler MethodEditingStarted;
        public event EventHandler MethodEditingEnded;
        public event EventHandler LargeDataSetChangeStart;
        public event EventHandler LargeDataSetChangeEnd;
        public event EventHandler<AnalysisEventArgs> DeconvolutionStart;
        public event EventHandler<AnalysisEventArgs> DeconvolutionStep;
        public event EventHandler<AnalysisEventArgs> DeconvolutionEnd;
        public event EventHandler<AnalysisEventArgs> CompoundIdentificationStart;
        public event EventHandler<AnalysisEventArgs> CompoundIdentificationStep;
        public event EventHandler<AnalysisEventArgs> CompoundIdentificationEnd;

        /// <summary>
        /// A context with an empty batch data set and no method being edited.
        /// </summary>
        public AppCommandContext()
        {
            batchDataSet = new BatchDataSet(this);
        }

        public BatchDataSet BatchDataSet
        {
            get { return batchDataSet; }
        }

        /// <summary>
        /// The method being edited; null outside StartMethodEditing/EndMethodEditing.
        /// </summary>
        public MethodDataSet MethodDataSet
        {
            get { return methodDataSet; }
        }

        public IEnumerable<BatchFile> BatchFiles
        {
            get { return batchDataSet.BatchFiles; }
        }

        public NumberFormat NumberFormat
        {
            get { return numberFormat; }
            set { numberFormat = value; }
        }

        /// <summary>
        /// Starts editing a new, empty method.
        /// </summary>
        public void StartMethodEditing(bool silent)
        {
            methodDataSet = new MethodDataSet(this);
            Raise(silent ? null : MethodEditingStarted, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the method being edited.
        /// </summary>
        public void EndMethodEditing(bool silent)
        {
            methodDataSet = null;
            Raise(silent ? null : MethodEditingEnded, EventArgs.Empty);
        }

        public void OnLargeDataSetChangeStart(EventArgs e)
        {
            Raise(LargeDataSetChangeStart, e);
        }

        public void OnLargeDataSetChangeEnd(EventArgs e)
        {
            Raise(LargeDataSetChangeEnd, e);
        }

        public void OnDeconvolutionStart(AnalysisEventArgs e)
        {
            Raise(DeconvolutionStart, e);
        }

        public void OnDeconvolutionStep(AnalysisEventArgs e)
        {
            Raise(DeconvolutionStep, e);
        }

        public void OnDeconvolutionEnd(AnalysisEventArgs e)
        {
            Raise(DeconvolutionEnd, e);
        }

        public void OnCompoundIdentificationStart(AnalysisEventArgs e)
        {
            Raise(CompoundIdentificationStart, e);
        }

        public void OnCompoundIdentificationStep(AnalysisEventArgs e)
        {
            Raise(CompoundIdentificationStep, e);
        }

        public void OnCompoundIdentificationEnd(AnalysisEventArgs e)
        {
            Raise(CompoundIdentificationEnd, e);
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Raise(EventHandler<AnalysisEventArgs> handler, AnalysisEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
