/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: the event
 * ChromData raises after each step, the peak finding on one m/z trace (steps count from 0).
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public delegate void DeconvolutionStepDoneEventHandler(object sender, DeconvolutionStepDoneEventArgs e);

    public class DeconvolutionStepDoneEventArgs : EventArgs
    {
        public DeconvolutionStepDoneEventArgs(int step, double mz)
        {
            Step = step;
            MZ = mz;
        }

        public int Step { get; }

        public double MZ { get; }
    }
}
