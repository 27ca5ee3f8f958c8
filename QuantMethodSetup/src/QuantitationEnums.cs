/*
 * The value sets of the quantitation tables. Their names are stored as strings in the table
 * columns (SampleType, CalibrationType, CompoundType, ScanType, ...). Where the code knows one
 * value under two names, the second name is an alias of the first.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public enum SampleType
    {
        Unspecified,
        Calibration,
        BlankCalibration,
        CalibrationCheck,
        QC,
        StdAddition,
    }

    public enum CalibrationType
    {
        Amount,
        SingleLevel,
        DefinedLevels,
        DefinedStartingLevel,
        MatrixMix,
        MatrixMixSameConc,
        UseDefault,
    }

    public enum CompoundType
    {
        Target,
        ISTD,
        SpikeMatrix,
        Surrogate,
        Regular = Target,
        Internal_Standard = ISTD,
    }

    /// <summary>
    /// The scan type of a compound's quant ion.
    /// </summary>
    public enum ScanType
    {
        Scan,
        SIM,
        MRM,
        ProductIon,
        Precursor,
        NeutralLoss,
        PrecursorNeutralLoss,
        ProductNeutralLoss,
        ConstantNeutralLoss,
        ConstantNeutralGain,
        QQQParent,
    }

    public enum PeakSelectionCriterion
    {
        LargestPeak,
        AutoSelectRT,
        RT,
        Offset,
        TimeAndHeight,
        Manual,
    }

    public enum IntegratorType
    {
        CLAIR,
    }

    public enum UncertaintyMode
    {
        Absolute,
        Relative,
    }

    public enum RTRecognitionWindowUnits
    {
        AbsoluteMin,
        PercentOfRetentionTime,
    }

    public enum BracketingType
    {
        None,
    }

    /// <summary>
    /// Kinds of numeric column, each shown with its own number format.
    /// </summary>
    public enum NumericColumnCategory
    {
        RT,
        Mass,
        RetTime = RT,
    }
}
