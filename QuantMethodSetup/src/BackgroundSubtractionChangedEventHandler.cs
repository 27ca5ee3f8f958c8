/*
 * Raised when a batch's dynamic background subtraction is switched on or off.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public delegate void BackgroundSubtractionChangedEventHandler(object sender, EventArgs e);
}
