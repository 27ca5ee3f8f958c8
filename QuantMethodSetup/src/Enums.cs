/*
 * Conversions between the quantitation enums, their stored names and the scan types of the data.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class Enums
    {
        /// <summary>
        /// The kind of MS scan that acquires ions of the quant scan type; Unspecified for a
        /// precursor scan, which has no kind of its own.
        /// </summary>
        public static MSScanType ToMSScanType(ScanType scanType)
        {
            switch (scanType)
            {
                case ScanType.Scan:
                case ScanType.QQQParent:
                    return MSScanType.Scan;
                case ScanType.SIM:
                    return MSScanType.SelectedIon;
                case ScanType.MRM:
                    return MSScanType.MultipleReaction;
                case ScanType.ProductIon:
                    return MSScanType.ProductIon;
                case ScanType.NeutralLoss:
                case ScanType.PrecursorNeutralLoss:
                case ScanType.ProductNeutralLoss:
                case ScanType.ConstantNeutralLoss:
                case ScanType.ConstantNeutralGain:
                    return MSScanType.NeutralLoss;
                default:
                    return MSScanType.Unspecified;
            }
        }

        /// <summary>
        /// The quant scan type of data of one MS scan kind; Scan for anything else.
        /// </summary>
        public static ScanType ToScanType(MSScanType scanType)
        {
            switch (scanType)
            {
                case MSScanType.SelectedIon:
                    return ScanType.SIM;
                case MSScanType.MultipleReaction:
                    return ScanType.MRM;
                case MSScanType.ProductIon:
                    return ScanType.ProductIon;
                case MSScanType.NeutralLoss:
                    return ScanType.NeutralLoss;
                default:
                    return ScanType.Scan;
            }
        }

        /// <summary>
        /// The scan type of a stored name; ArgumentException when it names none.
        /// </summary>
        public static ScanType ParseScanType(string s)
        {
            return (ScanType)Enum.Parse(typeof(ScanType), s);
        }

        /// <summary>
        /// The criterion of a configured name, in any case; ArgumentException when it names none.
        /// </summary>
        public static PeakSelectionCriterion ParsePeakSelectionCriterion(string s)
        {
            return (PeakSelectionCriterion)Enum.Parse(typeof(PeakSelectionCriterion), s, true);
        }

        public static bool IsCalibrationOrQCOrCCSample(string sampleType)
        {
            return sampleType == SampleType.Calibration.ToString() || sampleType == SampleType.QC.ToString() ||
                sampleType == SampleType.CalibrationCheck.ToString();
        }
    }
}
