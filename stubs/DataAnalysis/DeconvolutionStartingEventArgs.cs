/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: the event
 * ChromData raises once before it deconvolutes, with the number of steps (m/z traces).
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public delegate void DeconvolutionStartingEventHandler(object sender, DeconvolutionStartingEventArgs e);

    public class DeconvolutionStartingEventArgs : EventArgs
    {
        public DeconvolutionStartingEventArgs(int numSteps)
        {
            NumSteps = numSteps;
        }

        public int NumSteps { get; }
    }
}
