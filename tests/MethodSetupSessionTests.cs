/*
 * Method setup jobs as a host drives them: the session, a method from a sample's acquisition method,
 * appending, validation and saving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    /// <summary>
    /// xUnit calls Dispose after each test, which ends a still-running setup and deletes the
    /// temporary folder.
    /// </summary>
    public class MethodSetupSessionTests : IDisposable
    {
        /// <summary>
        /// Both paths climb three levels from the test output folder into the project's data
        /// folder.
        /// </summary>
        private static readonly string ThreeCompounds = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/ThreeCompounds.d"));
        private static readonly string Sim = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/Sim.d"));
        private readonly TestData m_data = new TestData();
        private readonly AppCommandContext m_context = new AppCommandContext();
        private readonly MethodSetupSession m_session;

        public MethodSetupSessionTests()
        {
            // StartMethodSetup is called once per test, so a second start in the same context
            // reports that setup has already started.
            m_session = MethodSetupSession.StartMethodSetup(m_context, true);
        }

        public void Dispose()
        {
            // The session test ends setup itself, and IsActive keeps Dispose from ending it a
            // second time.
            if (MethodSetupSession.IsActive(m_context))
            {
                m_session.EndMethodSetup(true);
            }
            m_data.Dispose();
        }

        /// <summary>
        /// Copies ThreeCompounds.d into the temp folder, with the given acquisition method (none when null).
        /// </summary>
        private string CopySample(string name, string acquisitionMethod)
        {
            // PathOf creates name/AcqData first. The return climbs two levels, so
            // Root/NoMethod.d/AcqData/scans.txt gives Root/NoMethod.d.
            string sample = m_data.PathOf(name + "/AcqData/scans.txt");
            File.Copy(Path.Combine(ThreeCompounds, "AcqData/scans.txt"), sample);
            WriteAcquisitionMethod(name, acquisitionMethod);
            return Path.GetDirectoryName(Path.GetDirectoryName(sample));
        }

        private void WriteAcquisitionMethod(string name, string compounds)
        {
            // With null no AcquisitionMethod.xml is written, and the sample has only its scans.
            // Otherwise the file has two time segments, 0.3 to 3 and 3 to 5.6, ahead of the
            // compounds.
            if (compounds != null)
            {
                File.WriteAllText(m_data.PathOf(name + "/AcqData/AcquisitionMethod.xml"),
                    "<AcquisitionMethod><TimeSegment Start=\"0.3\" End=\"3\" /><TimeSegment Start=\"3\" End=\"5.6\" />" + compounds + "</AcquisitionMethod>");
            }
        }

        private static string Compound(string name, double precursor, int segment, params double[] products)
        {
            // InvariantCulture keeps '.' as the decimal sign. Each product becomes one ProductIon,
            // so Compound("A", 150.1, 1, 91, 65) yields two.
            return string.Format(CultureInfo.InvariantCulture, "<Compound Name=\"{0}\" ScanType=\"MultipleReaction\" Polarity=\"Positive\" PrecursorMZ=\"{1}\" TimeSegments=\"{2}\">{3}</Compound>",
                name, precursor, segment, string.Concat(products.Select(p => string.Format(CultureInfo.InvariantCulture, "<ProductIon MZ=\"{0}\" />", p))));
        }

        /// <summary>
        /// Each compound as "name rt segment precursor>product [qualifier:relativeResponse ...]".
        /// </summary>
        private string Describe()
        {
            // Rows are sorted by CompoundID, and a null SelectedMZ prints as 0. Example: "A 1.00 1
            // 150.1>91 65:40" is name A, retention time 1.00, segment 1, precursor 150.1, product
            // 91, and qualifier 65 at relative response 40.
            return string.Join("\n", m_session.MethodDataSet.TargetCompound.Select("", "CompoundID").Cast<QuantitationDataSet.TargetCompoundRow>().Select(c =>
                string.Format("{0} {1:0.00} {2} {3}>{4}{5}", c.CompoundName, c.RetentionTime, c.TimeSegment, c.IsSelectedMZNull() ? 0 : c.SelectedMZ, c.MZ,
                    string.Concat(c.GetTargetQualifierRows().Select(q => string.Format(" {0}:{1:0}", q.MZ, q.RelativeResponse))))));
        }

        /// <summary>
        /// Imports the sample (ThreeCompounds.d when none) and gives each compound the calibration levels of a dilution
        /// from 100, as a host does.
        /// </summary>
        private void ImportWithLevels(string sample = null)
        {
            m_session.ImportMethodFromAcquisition(sample ?? ThreeCompounds);
            foreach (QuantitationDataSet.TargetCompoundRow compound in m_session.MethodDataSet.TargetCompound.Select())
            {
                // The first predefined pattern with a top of 100 gives the five levels 6.25, 12.5,
                // 25, 50 and 100 that a later test checks.
                compound["DilutionPattern"] = m_session.CalibrationSetup.GetPredefinedDilutionPatterns()[0];
                compound["DilutionHighestConcentration"] = 100.0;
                m_session.CalibrationSetup.CreateCalibrationLevels(compound.CompoundID);
            }
        }

        private static string Errors(IEnumerable<MethodValidationMessage> messages)
        {
            // No messages join to "", which the tests compare against for a clean method.
            return string.Join("\n", messages.Select(m => m.MessageType + " " + m.TableName + "." + m.ColumnName + " " + m.Message));
        }

        [Fact]
        public void Session_StartsFindsAndEnds_OnePerContext()
        {
            Assert.Same(m_session, MethodSetupSession.GetInstance(m_context));
            Assert.True(MethodSetupSession.IsActive(m_context));
            Assert.NotNull(m_context.MethodDataSet);
            Assert.Equal("Setup has already started", Assert.Throws<ApplicationCommandException>(() => MethodSetupSession.StartMethodSetup(m_context)).Message);

            // Once setup has ended, the context's method data set is null and GetInstance throws,
            // where IsActive only returns false.
            m_session.EndMethodSetup(true);
            Assert.False(MethodSetupSession.IsActive(m_context));
            Assert.Null(m_context.MethodDataSet);
            Assert.Equal("Setup not started", Assert.Throws<ApplicationCommandException>(() => MethodSetupSession.GetInstance(m_context)).Message);
        }

        [Fact]
        public void ImportMethodFromAcquisition_MakesOneCompoundPerAcquiredCompound()
        {
            m_session.ImportMethodFromAcquisition(ThreeCompounds);
            Assert.Equal("A 1.00 1 150.1>91 65:40\nB 2.00 1 200.2>152.1 110:25\nC 4.50 2 250.3>180.1 120:60", Describe());

            // Root is not a sample folder, and the import is expected to throw a command
            // exception.
            Assert.Equal("Failed to import method from sample file into quant batch",
                Assert.Throws<ApplicationCommandException>(() => m_session.ImportMethodFromAcquisition(m_data.Root)).Message);
        }

        [Fact]
        public void ImportMethodFromAcquisition_WithoutAcquisitionMethod_FallsBackToTheMrmOrSimScans()
        {
            m_session.ImportMethodFromAcquisition(CopySample("NoMethod.d", null));
            // Without an acquisition method, names are numbered from Compound_1. StartsWith leaves
            // the last qualifier's response unchecked.
            Assert.StartsWith("Compound_1 1.00 1 150.1>91 65:40\nCompound_2 2.00 1 200.2>152.1 110:25\nCompound_3 4.50 2 250.3>180.1 120:", Describe());

            // Sim.d: 128 peaks at 1.0 in segment 1, 154 at 3.0 in segment 2. Each ion is its own selected
            // ion, and importing the sample again adds neither twice.
            m_session.MethodDataSet.ClearMethod();
            m_session.ImportMethodFromAcquisition(Sim);
            // ImportWithLevels imports Sim.d a second time, and the expected text shows each
            // compound once.
            ImportWithLevels(Sim);
            Assert.Equal("Compound_1 1.00 1 128>128\nCompound_2 3.00 2 154>154", Describe());
            Assert.Equal("", Errors(m_session.ValidateMethodSetup()));
        }

        [Fact]
        public void ImportMethodFromAcquisition_MergesSameNamedCompounds_AndSeparatesIsomers()
        {
            // A: 150.1>91 peak at 1.0 (height 1000), 65 at 40 %; 300>200 peaks at 1.5 (1000, area 150), 1.85 (600, area 90) and a
            // narrow one at 1.2 (area 14.25, too small to be an isomer's), 150 at 1.5 (500, 50 %), 1.85 (150, 25 %) and 1.2 (area
            // 7.125, 9.5 % of the largest, as the 200 one).
            StringBuilder scans = new StringBuilder("segment 0.3 3\n");
            // i from 6 to 60 gives t from 0.3 to 3.0 in steps of 0.05, the span of the one segment
            // line.
            for (int i = 6; i <= 60; i++)
            {
                double t = i * 0.05;
                double a = Triangle(t, 1.0, 1000);
                // With a half width of 0.05, the 1.2 peak is nonzero only at the sample t = 1.2
                // and is 0 at 1.15 and 1.25.
                scans.AppendFormat(CultureInfo.InvariantCulture, "{0} MultipleReaction + 150.1 91:{1} 65:{2}\n{0} MultipleReaction + 300 200:{3} 150:{4}\n",
                    t, a, 0.4 * a, Triangle(t, 1.5, 1000) + Triangle(t, 1.85, 600) + Triangle(t, 1.2, 285, 0.05), Triangle(t, 1.5, 500) + Triangle(t, 1.85, 150) + Triangle(t, 1.2, 142.5, 0.05));
            }
            File.WriteAllText(m_data.PathOf("Isomers.d/AcqData/scans.txt"), scans.ToString());
            // Two A entries with one product each are expected to merge into one compound, with 91
            // as quantifier and 65 as qualifier. X and Y share 300>200 and are told apart by their
            // peaks at 1.5 and 1.85.
            WriteAcquisitionMethod("Isomers.d", Compound("A", 150.1, 1, 91) + Compound("A", 150.1, 1, 65) + Compound("X", 300, 1, 200, 150) + Compound("Y", 300, 1, 200, 150));

            // With compound data read before, the merge of the two A copies rows while the column handlers are connected.
            m_session.ImportMethodFromAcquisition(ThreeCompounds);
            m_session.CompoundSetup.GetCompoundData(0);
            m_session.MethodDataSet.ClearMethod();
            m_session.ImportMethodFromAcquisition(m_data.PathOf("Isomers.d"));
            Assert.Equal("A 1.00 1 150.1>91 65:40\nX 1.50 1 300>200 150:50\nY 1.85 1 300>200 150:25", Describe());
            // The second A copy's ID 1 disappears in the merge, and the remaining IDs are not
            // renumbered.
            Assert.Equal("0:A 2:X 3:Y", string.Join(" ", m_session.MethodDataSet.TargetCompound.Select("", "CompoundID").Cast<QuantitationDataSet.TargetCompoundRow>().Select(c => c.CompoundID + ":" + c.CompoundName)));
            IChromPeak y = m_session.CompoundSetup.GetCompoundData(3).SelectedPeak;
            // Rounding to six places keeps floating-point noise out of the comparison.
            Assert.Equal(new[] { 1.85, 600 }, new[] { y.CenterX, y.Height }.Select(v => Math.Round(v, 6)));
            // The separation's edits are committed with the import's.
            Assert.False(m_session.MethodDataSet.HasChanges());
        }

        private static double Triangle(double t, double apex, double height, double halfWidth = 0.15)
        {
            // A triangle from 0 at apex ± halfWidth up to height at the apex, rounded to three
            // decimals. For example, t = 1.05, apex 1.0, height 1000 gives 1000 × (1 − 0.05 /
            // 0.15) = 666.667.
            return Math.Round(Math.Max(0, height * (1 - Math.Abs(t - apex) / halfWidth)), 3);
        }

        [Fact]
        public void AppendMethodFromAcquisition_MergesByCompoundName()
        {
            m_session.ImportMethodFromAcquisition(ThreeCompounds);
            // Only compound A, ID 0, gets calibration levels before the append.
            QuantitationDataSet.TargetCompoundRow a = m_session.MethodDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(-1, -1, 0);
            a["DilutionPattern"] = m_session.CalibrationSetup.GetPredefinedDilutionPatterns()[0];
            a["DilutionHighestConcentration"] = 100.0;
            m_session.CalibrationSetup.CreateCalibrationLevels(0);

            // A already exists and is merged by name, so nothing is added for it. D is new and
            // takes the next ID, 3, and its values match C's transition. The calibration levels
            // stay only on compound 0, where they were made.
            m_session.AppendMethodFromAcquisition(CopySample("Second.d", Compound("A", 150.1, 1, 91, 65) + Compound("D", 250.3, 2, 180.1, 120)));
            Assert.Equal("A 1.00 1 150.1>91 65:40\nB 2.00 1 200.2>152.1 110:25\nC 4.50 2 250.3>180.1 120:60\nD 4.50 2 250.3>180.1 120:60", Describe());
            Assert.Equal("0:A 1:B 2:C 3:D", string.Join(" ", m_session.MethodDataSet.TargetCompound.Select("", "CompoundID").Cast<QuantitationDataSet.TargetCompoundRow>().Select(c => c.CompoundID + ":" + c.CompoundName)));
            Assert.Equal("0:6.25 0:12.5 0:25 0:50 0:100", string.Join(" ", m_session.MethodDataSet.Calibration.Select("", "LevelConcentration").Cast<QuantitationDataSet.CalibrationRow>().Select(c => c.CompoundID + ":" + c.LevelConcentration)));

            // A's new qualifier 39 goes beside 65; appended again it is found there, though 65 comes first.
            string third = CopySample("Third.d", Compound("A", 150.1, 1, 91, 39));
            // Appending the same sample twice has to find qualifier 39 where the first append put
            // it, after 65.
            m_session.AppendMethodFromAcquisition(third);
            m_session.AppendMethodFromAcquisition(third);
            Assert.StartsWith("A 1.00 1 150.1>91 65:40 39:", Describe());
            // Compound 0 ends with two qualifier rows, 65 and 39, and no duplicate of 39.
            Assert.Equal(2, m_session.MethodDataSet.TargetQualifier.Select("CompoundID=0").Length);
        }

        [Fact]
        public void ValidateMethodSetup_AFreshMethodHasNoErrors_AndAMethodSavedAsBatchValidatesTheSame()
        {
            ImportWithLevels();
            // Setting UncertaintyRelativeOrAbsolute to "Relative" is expected to leave the method
            // without errors.
            m_session.MethodDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(-1, -1, 0)["UncertaintyRelativeOrAbsolute"] = "Relative";
            Assert.Equal("", Errors(m_session.ValidateMethodSetup()));
            // Blanking compound 1's name after validation means only the saved copy carries the
            // error.
            m_session.MethodDataSet.TargetCompound.FindByBatchIDSampleIDCompoundID(-1, -1, 1)["CompoundName"] = DBNull.Value;
            m_session.MethodDataSet.SaveAs(m_data.PathOf("Method.batch.xml"));

            AppCommandContext batchContext = new AppCommandContext();
            short batchId = batchContext.BatchDataSet.OpenBatchTable(m_data.Root, "Method.batch.xml", true);
            // Marking the sample as calibration and pointing it at itself as reference gives the
            // batch validator a calibration sample to check the method against.
            QuantitationDataSet.BatchRow sample = (QuantitationDataSet.BatchRow)batchContext.BatchDataSet.Batch.Rows[0];
            sample["SampleType"] = SampleType.Calibration.ToString();
            sample["CalibrationReferenceSampleID"] = sample.SampleID;
            Assert.Equal("Error TargetCompound.CompoundName The compound name is not set.", Errors(MethodValidator.ValidateMethod(batchContext.BatchDataSet, batchId)));
        }

        [Theory]
        [InlineData("TargetCompound", "CompoundName", null, "The compound name is not set.")]
        [InlineData("TargetCompound", "RetentionTime", 9.0, "The retention time 9.000 is outside the acquired range 0.300 to 5.600.")]
        [InlineData("TargetQualifier", "RelativeResponse", 0.0, "The relative response 0 must be greater than 0.")]
        public void ValidateMethodSetup_ABrokenValue_IsAnErrorAtItsRowAndColumn(string table, string column, object value, string message)
        {
            ImportWithLevels();
            // Row CompoundID=1 is compound B, or its qualifier. A null value becomes DBNull to
            // clear the cell.
            m_session.MethodDataSet.Tables[table].Select("CompoundID=1")[0][column] = value ?? DBNull.Value;

            // Warnings may be present; exactly one message must be an Error.
            MethodValidationMessage error = Assert.Single(m_session.ValidateMethodSetup(), m => m.MessageType == ValidationMessageType.Error);
            // RowId is read as a TargetCompoundRowId for qualifier errors as well, and its
            // CompoundID must be 1.
            Assert.Equal(new object[] { table, column, message, (short)1 }, new object[] { error.TableName, error.ColumnName, error.Message, ((TargetCompoundRowId)error.RowId).CompoundID });
            string thrown = Assert.Throws<ApplicationCommandException>(() => m_session.CheckMethodAndThrowOnErrors()).Message;
            // The thrown message is a heading line followed by each error's text, split here on
            // newlines.
            Assert.Equal(new[] { "There are validation errors in method", message }, thrown.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void SaveAs_WritesTheMethod_ThatCheckBatchFilesReportsValid()
        {
            m_session.ImportMethodFromAcquisition(ThreeCompounds);
            string described = Describe();
            string file = m_data.PathOf("Method.batch.xml");
            m_session.MethodDataSet.SaveAs(file);

            CheckResultsDataSet.BatchFilesRow checkedRow = Assert.Single(TestData.CheckFolder(m_data.Root).Rows.Cast<CheckResultsDataSet.BatchFilesRow>());
            // The folder check must find exactly the saved file, report no error, and accept its
            // hash.
            Assert.Equal(new object[] { file, false, true }, new[] { checkedRow["FilePath"], checkedRow["Error"], checkedRow["HashCodeValid"] });

            m_session.MethodDataSet.ClearMethod();
            // Reading the saved file back into a cleared method must reproduce the same
            // description.
            m_session.MethodDataSet.ImportFromFile(file);
            Assert.Equal(described, Describe());
        }
    }
}
