/*
 * Declares the calibration-level operations of a method setup: creating levels per compound or
 * from calibration samples, reading them from a file, copying them between compounds, and
 * validating dilution patterns and the whole setup.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface ICalibrationSetup
    {
        void CreateCalibrationLevels(Int16 compoundId);

        void CreateCalibrationLevels(Int16 compoundId, Int16 numberOfLevels, string levelNamePrefix);

        void CreateCalibrationLevelsFromCalSamples(BatchDataSet dataSet, Int16 batchId);

        void ReadCalibrationLevelsFromFile(string filePath);

        void ApplyLevelsToAllCompounds(Int16 compoundId);

        void CopyCalibrationLevels(Int16 fromCompoundId, Int16 toCompoundId);

        string[] GetPredefinedDilutionPatterns();

        string ValidateDilutionPattern(string dilutionPattern);

        string ValidateSetup();
    }
}
