/*
 * STAND-IN for the mass-spectrometry data-analysis core, which cannot be had here: the enums of
 * scan types, polarities and chromatography that its data and the method setup library share.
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

    public enum IonPolarity
    {
        Positive,
        Negative,
        UnSpecified,
        DontCare,
    }

    public enum ChromatographyType
    {
        GC,
        LC,
    }

    public enum SeparationTechnique
    {
        Unspecified,
        GC,
        LC,
    }
}
