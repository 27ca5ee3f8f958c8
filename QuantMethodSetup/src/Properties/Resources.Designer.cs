namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Msg_AreaCorrectionFactorInvalid {
            get {
                return ResourceManager.GetString("Msg_AreaCorrectionFactorInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_AreaCorrectionInvalid {
            get {
                return ResourceManager.GetString("Msg_AreaCorrectionInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_AreaCorrectionMZInvalid {
            get {
                return ResourceManager.GetString("Msg_AreaCorrectionMZInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_BlankConcentrationLimitInvalid {
            get {
                return ResourceManager.GetString("Msg_BlankConcentrationLimitInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_BrokenISTDLink {
            get {
                return ResourceManager.GetString("Msg_BrokenISTDLink", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationSTDPathMismatch {
            get {
                return ResourceManager.GetString("Msg_CalibrationSTDPathMismatch", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationTableEmpty {
            get {
                return ResourceManager.GetString("Msg_CalibrationTableEmpty", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationTableMismatch {
            get {
                return ResourceManager.GetString("Msg_CalibrationTableMismatch", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationTypeInvalid {
            get {
                return ResourceManager.GetString("Msg_CalibrationTypeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationTypeMismatch {
            get {
                return ResourceManager.GetString("Msg_CalibrationTypeMismatch", resourceCulture);
            }
        }
        
        internal static string Msg_CalibrationTypeNull {
            get {
                return ResourceManager.GetString("Msg_CalibrationTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_CCISTDResponseLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_CCISTDResponseLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCMaxElapsedTimeInvalid {
            get {
                return ResourceManager.GetString("Msg_CCMaxElapsedTimeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCMaxResponseFactorInvalid {
            get {
                return ResourceManager.GetString("Msg_CCMaxResponseFactorInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCMinISTDResponseInvalid {
            get {
                return ResourceManager.GetString("Msg_CCMinISTDResponseInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCMinResponseInvalid {
            get {
                return ResourceManager.GetString("Msg_CCMinResponseInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCMinRRFInvalid {
            get {
                return ResourceManager.GetString("Msg_CCMinRRFInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCResponseLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_CCResponseLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CCRetentionTimeWindowInvalid {
            get {
                return ResourceManager.GetString("Msg_CCRetentionTimeWindowInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CollisionEnergyRangeInvalid {
            get {
                return ResourceManager.GetString("Msg_CollisionEnergyRangeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CompoundNameNull {
            get {
                return ResourceManager.GetString("Msg_CompoundNameNull", resourceCulture);
            }
        }
        
        internal static string Msg_CompoundTypeInvalid {
            get {
                return ResourceManager.GetString("Msg_CompoundTypeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CompoundTypeNull {
            get {
                return ResourceManager.GetString("Msg_CompoundTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_CorrelationRTWindowInvalid {
            get {
                return ResourceManager.GetString("Msg_CorrelationRTWindowInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitInvalid {
            get {
                return ResourceManager.GetString("Msg_CurveFitInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitMinimumR2Invalid {
            get {
                return ResourceManager.GetString("Msg_CurveFitMinimumR2Invalid", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitNull {
            get {
                return ResourceManager.GetString("Msg_CurveFitNull", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitOriginInvalid {
            get {
                return ResourceManager.GetString("Msg_CurveFitOriginInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitOriginNull {
            get {
                return ResourceManager.GetString("Msg_CurveFitOriginNull", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitWeightInvalid {
            get {
                return ResourceManager.GetString("Msg_CurveFitWeightInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_CurveFitWeightNull {
            get {
                return ResourceManager.GetString("Msg_CurveFitWeightNull", resourceCulture);
            }
        }
        
        internal static string Msg_CustomCalculationLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_CustomCalculationLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_DADWavelengthInconsistent {
            get {
                return ResourceManager.GetString("Msg_DADWavelengthInconsistent", resourceCulture);
            }
        }
        
        internal static string Msg_DataFileNameNull {
            get {
                return ResourceManager.GetString("Msg_DataFileNameNull", resourceCulture);
            }
        }
        
        internal static string Msg_DataPathNameNull {
            get {
                return ResourceManager.GetString("Msg_DataPathNameNull", resourceCulture);
            }
        }
        
        internal static string Msg_DilutionInvalid {
            get {
                return ResourceManager.GetString("Msg_DilutionInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_DuplicateAreaCorrectionMZ {
            get {
                return ResourceManager.GetString("Msg_DuplicateAreaCorrectionMZ", resourceCulture);
            }
        }
        
        internal static string Msg_DuplicateCompoundName {
            get {
                return ResourceManager.GetString("Msg_DuplicateCompoundName", resourceCulture);
            }
        }
        
        internal static string Msg_DuplicateQualifierMZ {
            get {
                return ResourceManager.GetString("Msg_DuplicateQualifierMZ", resourceCulture);
            }
        }
        
        internal static string Msg_ExcludedMassListInvalid {
            get {
                return ResourceManager.GetString("Msg_ExcludedMassListInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_FragmentorVoltageRangeInvalid {
            get {
                return ResourceManager.GetString("Msg_FragmentorVoltageRangeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_FWHMLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_FWHMLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_IntegratorInvalid {
            get {
                return ResourceManager.GetString("Msg_IntegratorInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_IntegratorNull {
            get {
                return ResourceManager.GetString("Msg_IntegratorNull", resourceCulture);
            }
        }
        
        internal static string Msg_InternalValidationError {
            get {
                return ResourceManager.GetString("Msg_InternalValidationError", resourceCulture);
            }
        }
        
        internal static string Msg_InvalidCCLevel {
            get {
                return ResourceManager.GetString("Msg_InvalidCCLevel", resourceCulture);
            }
        }
        
        internal static string Msg_InvalidLevelReplicate {
            get {
                return ResourceManager.GetString("Msg_InvalidLevelReplicate", resourceCulture);
            }
        }
        
        internal static string Msg_IonPolarityInvalid {
            get {
                return ResourceManager.GetString("Msg_IonPolarityInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_IonPolarityNull {
            get {
                return ResourceManager.GetString("Msg_IonPolarityNull", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDCannotHaveISTD {
            get {
                return ResourceManager.GetString("Msg_ISTDCannotHaveISTD", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDConcentrationInvalid {
            get {
                return ResourceManager.GetString("Msg_ISTDConcentrationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDConcentrationNull {
            get {
                return ResourceManager.GetString("Msg_ISTDConcentrationNull", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDCurveFitOriginInvalid {
            get {
                return ResourceManager.GetString("Msg_ISTDCurveFitOriginInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDFlagInconsistent {
            get {
                return ResourceManager.GetString("Msg_ISTDFlagInconsistent", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDFlagNull {
            get {
                return ResourceManager.GetString("Msg_ISTDFlagNull", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_ISTDLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_ISTDResponseLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_ISTDResponseLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LeftRetentionTimeDeltaInvalid {
            get {
                return ResourceManager.GetString("Msg_LeftRetentionTimeDeltaInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LeftRetentionTimeDeltaNull {
            get {
                return ResourceManager.GetString("Msg_LeftRetentionTimeDeltaNull", resourceCulture);
            }
        }
        
        internal static string Msg_LeftRTDeltaTooSmallForIntegrator {
            get {
                return ResourceManager.GetString("Msg_LeftRTDeltaTooSmallForIntegrator", resourceCulture);
            }
        }
        
        internal static string Msg_LevelAverageCounterNull {
            get {
                return ResourceManager.GetString("Msg_LevelAverageCounterNull", resourceCulture);
            }
        }
        
        internal static string Msg_LevelConcentrationInvalid {
            get {
                return ResourceManager.GetString("Msg_LevelConcentrationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LevelConcentrationNull {
            get {
                return ResourceManager.GetString("Msg_LevelConcentrationNull", resourceCulture);
            }
        }
        
        internal static string Msg_LevelCountInvalid {
            get {
                return ResourceManager.GetString("Msg_LevelCountInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LevelEnableNull {
            get {
                return ResourceManager.GetString("Msg_LevelEnableNull", resourceCulture);
            }
        }
        
        internal static string Msg_LevelNameInvalid {
            get {
                return ResourceManager.GetString("Msg_LevelNameInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LevelNameMismatch {
            get {
                return ResourceManager.GetString("Msg_LevelNameMismatch", resourceCulture);
            }
        }
        
        internal static string Msg_LevelNameNull {
            get {
                return ResourceManager.GetString("Msg_LevelNameNull", resourceCulture);
            }
        }
        
        internal static string Msg_LimitOfDetectionInvalid {
            get {
                return ResourceManager.GetString("Msg_LimitOfDetectionInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_LimitOfQuantitationInvalid {
            get {
                return ResourceManager.GetString("Msg_LimitOfQuantitationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_MatrixLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_MatrixLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixMaxDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_MatrixMaxDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixRecoveryLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_MatrixRecoveryLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixRecoveryLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_MatrixRecoveryLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MatrixRSDLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_MatrixRSDLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_MaxAccuracyDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_MaxAccuracyDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MaxAccuracyMultiplierNull {
            get {
                return ResourceManager.GetString("Msg_MaxAccuracyMultiplierNull", resourceCulture);
            }
        }
        
        internal static string Msg_MaxFWHMInvalid {
            get {
                return ResourceManager.GetString("Msg_MaxFWHMInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MaximumNumberOfHitsNull {
            get {
                return ResourceManager.GetString("Msg_MaximumNumberOfHitsNull", resourceCulture);
            }
        }
        
        internal static string Msg_MaxRelativeRTDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_MaxRelativeRTDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MaxSampleAmountInvalid {
            get {
                return ResourceManager.GetString("Msg_MaxSampleAmountInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MaxSymmetryInvalid {
            get {
                return ResourceManager.GetString("Msg_MaxSymmetryInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MethodOfDetectionInvalid {
            get {
                return ResourceManager.GetString("Msg_MethodOfDetectionInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinFWHMInvalid {
            get {
                return ResourceManager.GetString("Msg_MinFWHMInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinimumAverageRFInvalid {
            get {
                return ResourceManager.GetString("Msg_MinimumAverageRFInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinimumSNRInvalid {
            get {
                return ResourceManager.GetString("Msg_MinimumSNRInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinPercentPurityInvalid {
            get {
                return ResourceManager.GetString("Msg_MinPercentPurityInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinSampleAmountInvalid {
            get {
                return ResourceManager.GetString("Msg_MinSampleAmountInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MinSymmetryInvalid {
            get {
                return ResourceManager.GetString("Msg_MinSymmetryInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MZExtractionWindowFilterLeftInvalid {
            get {
                return ResourceManager.GetString("Msg_MZExtractionWindowFilterLeftInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MZExtractionWindowFilterLeftNull {
            get {
                return ResourceManager.GetString("Msg_MZExtractionWindowFilterLeftNull", resourceCulture);
            }
        }
        
        internal static string Msg_MZExtractionWindowFilterRightInvalid {
            get {
                return ResourceManager.GetString("Msg_MZExtractionWindowFilterRightInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MZExtractionWindowFilterRightNull {
            get {
                return ResourceManager.GetString("Msg_MZExtractionWindowFilterRightNull", resourceCulture);
            }
        }
        
        internal static string Msg_MZExtractionWindowUnitsNull {
            get {
                return ResourceManager.GetString("Msg_MZExtractionWindowUnitsNull", resourceCulture);
            }
        }
        
        internal static string Msg_MZInvalid {
            get {
                return ResourceManager.GetString("Msg_MZInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MZNull {
            get {
                return ResourceManager.GetString("Msg_MZNull", resourceCulture);
            }
        }
        
        internal static string Msg_MZOutOfScanRange {
            get {
                return ResourceManager.GetString("Msg_MZOutOfScanRange", resourceCulture);
            }
        }
        
        internal static string Msg_MZScanRangeHighNull {
            get {
                return ResourceManager.GetString("Msg_MZScanRangeHighNull", resourceCulture);
            }
        }
        
        internal static string Msg_MZScanRangeInvalid {
            get {
                return ResourceManager.GetString("Msg_MZScanRangeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_MZScanRangeLowNull {
            get {
                return ResourceManager.GetString("Msg_MZScanRangeLowNull", resourceCulture);
            }
        }
        
        internal static string Msg_NeutralGainInconsistent {
            get {
                return ResourceManager.GetString("Msg_NeutralGainInconsistent", resourceCulture);
            }
        }
        
        internal static string Msg_NeutralLossGainForMRM {
            get {
                return ResourceManager.GetString("Msg_NeutralLossGainForMRM", resourceCulture);
            }
        }
        
        internal static string Msg_NeutralLossGainNull {
            get {
                return ResourceManager.GetString("Msg_NeutralLossGainNull", resourceCulture);
            }
        }
        
        internal static string Msg_NeutralLossInconsistent {
            get {
                return ResourceManager.GetString("Msg_NeutralLossInconsistent", resourceCulture);
            }
        }
        
        internal static string Msg_NoBracketingWithStdAddition {
            get {
                return ResourceManager.GetString("Msg_NoBracketingWithStdAddition", resourceCulture);
            }
        }
        
        internal static string Msg_NoCompoundsFound {
            get {
                return ResourceManager.GetString("Msg_NoCompoundsFound", resourceCulture);
            }
        }
        
        internal static string Msg_NoCompoundsInSample {
            get {
                return ResourceManager.GetString("Msg_NoCompoundsInSample", resourceCulture);
            }
        }
        
        internal static string Msg_NoiseAlgorithmTypeNull {
            get {
                return ResourceManager.GetString("Msg_NoiseAlgorithmTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_NoiseMultiplierInvalid {
            get {
                return ResourceManager.GetString("Msg_NoiseMultiplierInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_NoiseRegionsInvalid {
            get {
                return ResourceManager.GetString("Msg_NoiseRegionsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_NoiseTypeInvalid {
            get {
                return ResourceManager.GetString("Msg_NoiseTypeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_NoMatchingLevel {
            get {
                return ResourceManager.GetString("Msg_NoMatchingLevel", resourceCulture);
            }
        }
        
        internal static string Msg_NonISTDTimeReference {
            get {
                return ResourceManager.GetString("Msg_NonISTDTimeReference", resourceCulture);
            }
        }
        
        internal static string Msg_NonReferenceRTWindowInvalid {
            get {
                return ResourceManager.GetString("Msg_NonReferenceRTWindowInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_NoSamplesFound {
            get {
                return ResourceManager.GetString("Msg_NoSamplesFound", resourceCulture);
            }
        }
        
        internal static string Msg_OrphanISTD {
            get {
                return ResourceManager.GetString("Msg_OrphanISTD", resourceCulture);
            }
        }
        
        internal static string Msg_QCMaxDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_QCMaxDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_QCMaximumPercentRSDInvalid {
            get {
                return ResourceManager.GetString("Msg_QCMaximumPercentRSDInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_QualifierMZNull {
            get {
                return ResourceManager.GetString("Msg_QualifierMZNull", resourceCulture);
            }
        }
        
        internal static string Msg_QualifierSameAsTarget {
            get {
                return ResourceManager.GetString("Msg_QualifierSameAsTarget", resourceCulture);
            }
        }
        
        internal static string Msg_QualifierTableEmpty {
            get {
                return ResourceManager.GetString("Msg_QualifierTableEmpty", resourceCulture);
            }
        }
        
        internal static string Msg_QuantitateByHeightNull {
            get {
                return ResourceManager.GetString("Msg_QuantitateByHeightNull", resourceCulture);
            }
        }
        
        internal static string Msg_ReferenceRTWindowInvalid {
            get {
                return ResourceManager.GetString("Msg_ReferenceRTWindowInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RelativeResponseInvalid {
            get {
                return ResourceManager.GetString("Msg_RelativeResponseInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RelativeResponseNull {
            get {
                return ResourceManager.GetString("Msg_RelativeResponseNull", resourceCulture);
            }
        }
        
        internal static string Msg_ResponseCheckLimitInvalid {
            get {
                return ResourceManager.GetString("Msg_ResponseCheckLimitInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeDeltaUnitsInvalid {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeDeltaUnitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeDeltaUnitsNull {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeDeltaUnitsNull", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeInvalid {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeNull {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeNull", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeOutOfRange {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeOutOfRange", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeWindowInvalid {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeWindowInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeWindowUnitsInvalid {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeWindowUnitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RetentionTimeWindowUnitsNull {
            get {
                return ResourceManager.GetString("Msg_RetentionTimeWindowUnitsNull", resourceCulture);
            }
        }
        
        internal static string Msg_RFMaxDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_RFMaxDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RightRetentionTimeDeltaInvalid {
            get {
                return ResourceManager.GetString("Msg_RightRetentionTimeDeltaInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RightRetentionTimeDeltaNull {
            get {
                return ResourceManager.GetString("Msg_RightRetentionTimeDeltaNull", resourceCulture);
            }
        }
        
        internal static string Msg_RightRTDeltaTooSmallForIntegrator {
            get {
                return ResourceManager.GetString("Msg_RightRTDeltaTooSmallForIntegrator", resourceCulture);
            }
        }
        
        internal static string Msg_RRFLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_RRFLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_RRFLimitNoISTD_NoEffect {
            get {
                return ResourceManager.GetString("Msg_RRFLimitNoISTD_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_RRFMaxDeviationInvalid {
            get {
                return ResourceManager.GetString("Msg_RRFMaxDeviationInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RRTLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_RRTLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_RRTLimitNoISTD_NoEffect {
            get {
                return ResourceManager.GetString("Msg_RRTLimitNoISTD_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_RxInvalid {
            get {
                return ResourceManager.GetString("Msg_RxInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_RyInvalid {
            get {
                return ResourceManager.GetString("Msg_RyInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SampleAmountInvalid {
            get {
                return ResourceManager.GetString("Msg_SampleAmountInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SampleAmountLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_SampleAmountLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SampleLevelNameNull {
            get {
                return ResourceManager.GetString("Msg_SampleLevelNameNull", resourceCulture);
            }
        }
        
        internal static string Msg_SampleTypeInvalid {
            get {
                return ResourceManager.GetString("Msg_SampleTypeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SampleTypeNull {
            get {
                return ResourceManager.GetString("Msg_SampleTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_ScanRangeForMRM {
            get {
                return ResourceManager.GetString("Msg_ScanRangeForMRM", resourceCulture);
            }
        }
        
        internal static string Msg_ScanTypeInvalid {
            get {
                return ResourceManager.GetString("Msg_ScanTypeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_ScanTypeNull {
            get {
                return ResourceManager.GetString("Msg_ScanTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_SelectedMZInvalid {
            get {
                return ResourceManager.GetString("Msg_SelectedMZInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SelectedMZNull {
            get {
                return ResourceManager.GetString("Msg_SelectedMZNull", resourceCulture);
            }
        }
        
        internal static string Msg_SelectedMZOutOfScanRange {
            get {
                return ResourceManager.GetString("Msg_SelectedMZOutOfScanRange", resourceCulture);
            }
        }
        
        internal static string Msg_SignalInvalid {
            get {
                return ResourceManager.GetString("Msg_SignalInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SignalTypeNull {
            get {
                return ResourceManager.GetString("Msg_SignalTypeNull", resourceCulture);
            }
        }
        
        internal static string Msg_SurrogateLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_SurrogateLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_SurrogateLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_SurrogateLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SurrogateRecoveryLimit_NoEffect {
            get {
                return ResourceManager.GetString("Msg_SurrogateRecoveryLimit_NoEffect", resourceCulture);
            }
        }
        
        internal static string Msg_SurrogateRecoveryLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_SurrogateRecoveryLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_SymmetryLimitsInvalid {
            get {
                return ResourceManager.GetString("Msg_SymmetryLimitsInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_TimeReferenceInvalid {
            get {
                return ResourceManager.GetString("Msg_TimeReferenceInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_TimeSegmentInvalid {
            get {
                return ResourceManager.GetString("Msg_TimeSegmentInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_TimeSegmentNull {
            get {
                return ResourceManager.GetString("Msg_TimeSegmentNull", resourceCulture);
            }
        }
        
        internal static string Msg_TooManyCalibrationRows {
            get {
                return ResourceManager.GetString("Msg_TooManyCalibrationRows", resourceCulture);
            }
        }
        
        internal static string Msg_TooManyQualifiers {
            get {
                return ResourceManager.GetString("Msg_TooManyQualifiers", resourceCulture);
            }
        }
        
        internal static string Msg_TotalSampleAmountInvalid {
            get {
                return ResourceManager.GetString("Msg_TotalSampleAmountInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_UncertaintyInvalid {
            get {
                return ResourceManager.GetString("Msg_UncertaintyInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_UncertaintyModeInvalid {
            get {
                return ResourceManager.GetString("Msg_UncertaintyModeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_UncertaintyRelativeOrAbsoluteNull {
            get {
                return ResourceManager.GetString("Msg_UncertaintyRelativeOrAbsoluteNull", resourceCulture);
            }
        }
        
        internal static string Msg_UncertaintyUndefined {
            get {
                return ResourceManager.GetString("Msg_UncertaintyUndefined", resourceCulture);
            }
        }
        
        internal static string Msg_WavelengthRangeInvalid {
            get {
                return ResourceManager.GetString("Msg_WavelengthRangeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_WavelengthReferenceRangeInvalid {
            get {
                return ResourceManager.GetString("Msg_WavelengthReferenceRangeInvalid", resourceCulture);
            }
        }
        
        internal static string Msg_ZeroConcentrationWithSingularWeighting {
            get {
                return ResourceManager.GetString("Msg_ZeroConcentrationWithSingularWeighting", resourceCulture);
            }
        }
        
        internal static string RelativeISTDMultiplierUsage {
            get {
                return ResourceManager.GetString("RelativeISTDMultiplierUsage", resourceCulture);
            }
        }
        
        internal static string TargetStr_ChromPeak {
            get {
                return ResourceManager.GetString("TargetStr_ChromPeak", resourceCulture);
            }
        }
        
        internal static string TargetStr_Component {
            get {
                return ResourceManager.GetString("TargetStr_Component", resourceCulture);
            }
        }
    }
}
