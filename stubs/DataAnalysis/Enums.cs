/*
 * STAND-IN for the mass-spectrometry data-analysis core, which cannot be had here: the enums of
 * scan types, polarities, separation techniques and noise algorithms that its data and the
 * method setup library share.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The kinds of MS scan; a file's scan types combine as flags.
    /// </summary>
    [Flags]
    public enum MSScanType
    {
        Unspecified = 0,
        Scan = 1,
        SelectedIon = 2,
        MultipleReaction = 4,
        ProductIon = 8,
        NeutralLoss = 16,
    }

    /// <summary>
    /// Ion polarity of a scan; UnSpecified and DontCare match either polarity when extracting.
    /// </summary>
    public enum IonPolarity
    {
        Positive,
        Negative,
        UnSpecified,
        DontCare,
    }

    public enum SeparationTechnique
    {
        Unspecified,
        GC,
        LC,
    }

    /// <summary>
    /// How SNRCalculator measures the noise of a noise region: PeakToPeak is the largest minus the
    /// smallest abundance, RMS the root mean square deviation from the region's mean.
    /// </summary>
    public enum NoiseType
    {
        PeakToPeak,
        RMS,
    }
}
