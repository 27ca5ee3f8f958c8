/*
 * Declares the per-compound operations of method setup: getting compound and qualifier data,
 * extracting chromatograms and spectra from the acquired data, manual integration and peak
 * selection, retention time and qualifier ratio updates, and mass assignment. Compounds are
 * addressed by a 16-bit id, and qualifiers by a second id within their compound. It also exposes
 * an auto-setup assistant and the file information.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface ICompoundSetup
    {
        CompoundData GetCompoundData(Int16 compoundId);

        QualifierData GetQualifierData(Int16 compoundId, Int16 qualifierId);

        IChromatogram GetTotalIonChromatogram();

        IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal);

        Signal[] GetAcquiredSignals();

        IChromatogram GetChromatogram(IPSetExtractChrom paramSet);

        ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet);

        /// <summary>
        /// Overload that takes a retention time range instead of a parameter set.
        /// </summary>
        ISpectrum GetSpectrum(double rtStart, double rtEnd);

        void ManuallyIntegratePeak(Int16 compoundId, double xStart, double yStart, double xEnd, double yEnd);
        
        void ManuallyIntegrateQualifierPeak(Int16 compoundId, Int16 qualifierId, double xStart, double yStart, double xEnd, double yEnd);

        void SelectPrimaryPeak(Int16 compoundId, Int16 peakIndex);

        void SelectQualifierPeak(Int16 compoundId, Int16 qualifierId, Int16 peakIndex);

        void UpdateRetentionTime(Int16 compoundId);

        void AverageRetentionTime(Int16 compoundId);

        void ShiftRetentionTime(Int16 compoundId, double shift, double scale);

        void UpdateQualifierRatios(Int16 compoundId, Int16 qualifierId);

        void AverageQualifierRatios(BatchDataSet batchDataSet, Int16 batchId, Int16 compoundId, Int16 qualifierId, bool useCals, bool useQCs);

        AutoSetupAssistant AutoSetup { get; }

        IBDAFileInformation FileInformation { get; }
        
        void UpdateMassAssignment(Int16 compoundId);
    }
}
