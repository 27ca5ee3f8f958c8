/*
 * Rules of the method data set that the method setup jobs rest on: change brackets, free IDs and
 * lookups.
 */
using System;
using System.Data;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    public class MethodDataSetRulesTests
    {
        private readonly MethodDataSet m_method;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from its own context and
        /// an empty method data set.
        /// </summary>
        public MethodDataSetRulesTests()
        {
            AppCommandContext context = new AppCommandContext();
            context.StartMethodEditing(true);
            m_method = context.MethodDataSet;
        }

        /// <summary>
        /// Method rows use -1 for BatchID and SampleID, the same keys the lookups below pass.
        /// InitTargetCompoundRow runs on the detached row before AddTargetCompoundRow puts it in
        /// the table. MZ is 100 plus the ID, so compound 2 gets m/z 102.
        /// </summary>
        private QuantitationDataSet.TargetCompoundRow AddCompound(short compoundId)
        {
            QuantitationDataSet.TargetCompoundRow row = m_method.TargetCompound.NewTargetCompoundRow();
            row.BatchID = -1;
            row.SampleID = -1;
            row.CompoundID = compoundId;
            row.CompoundName = "Compound " + compoundId;
            row.MZ = 100 + compoundId;
            row.RetentionTime = 2.5;
            m_method.InitTargetCompoundRow(row);
            m_method.TargetCompound.AddTargetCompoundRow(row);
            return row;
        }

        /// <summary>
        /// Two BeginChange calls nest, so the row stays Added after the inner EndChange and becomes
        /// Unchanged only at the outer one. The third EndChange has no matching begin and is
        /// expected not to throw. Likewise StartLargeDataSetChange is closed twice, and constraints
        /// are expected back on afterwards.
        /// </summary>
        [Fact]
        public void ChangeBrackets_Nest_CommitAtTheOutermostEnd_AndTolerateAnUnbalancedEnd()
        {
            m_method.BeginChange();
            m_method.BeginChange();
            QuantitationDataSet.TargetCompoundRow row = AddCompound(0);
            m_method.EndChange();
            Assert.Equal(DataRowState.Added, row.RowState);
            m_method.EndChange();
            Assert.Equal(DataRowState.Unchanged, row.RowState);
            m_method.EndChange();
            m_method.StartLargeDataSetChange();
            m_method.EndLargeDataSetChange();
            m_method.EndLargeDataSetChange();
            Assert.True(m_method.EnforceConstraints);
        }

        [Fact]
        public void FreeIds_FollowTheHighestInUse_SoTheIdsAboveAreFreeToo()
        {
            // The free ID is one above the highest in use, not the lowest gap: with 0 and 2 taken
            // the answer is 3, not 1.
            Assert.Equal(0, m_method.FindUnusedCompoundID(-1, -1));
            AddCompound(0);
            QuantitationDataSet.TargetCompoundRow row = AddCompound(2);
            Assert.Equal(3, m_method.FindUnusedCompoundID(-1, -1));
            Assert.Equal(0, m_method.FindUnusedCalibrationLevelID(row));
            m_method.AddCalibrationLevel(new CalibrationRowId(-1, -1, 2, 0), CalibrationType.Amount, "L1", 1.0);
            Assert.Equal(1, m_method.FindUnusedCalibrationLevelID(row));
            // No compound 1 exists and compound 2 has no qualifier 0; both lookups are expected to
            // throw ApplicationException rather than return null.
            Assert.Throws<ApplicationException>(() => m_method.GetCompoundRow(-1, -1, 1));
            Assert.Throws<ApplicationException>(() => m_method.GetTargetQualifierRow(-1, -1, 2, 0));
        }
    }
}
