/*
 * Method setup jobs as a host drives them: calibration levels (serial dilution, calibration
 * samples of a batch, a CSV file, copies), the setup check, combining replicates, importing the
 * method from a batch sample or a batch file, and the fixed y-scale of a compound's chromatograms.
 * Each test starts from the method imported from tests/data/ThreeCompounds.d (compounds A, B, C);
 * the batch files are tests/data/F2/Cal.batch.xml (two calibration samples of ThreeCompounds.d,
 * A at 50 and 5, the second the calibration reference with levels Low 5 and High 50) and
 * tests/data/F2/NoMethod.batch.xml (one sample without compounds or data file).
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    public class CalibrationSetupTests : IDisposable
    {
        /// <summary>
        /// GetFullPath collapses the three ".." steps above the base directory, so the string
        /// equals the full paths the session reports, as in the expected text of MethodSample.
        /// </summary>
        private static readonly string DataFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data"));
        private static readonly string BatchFolder = Path.Combine(DataFolder, "F2");
        private static readonly string SamplePath = Path.Combine(DataFolder, "ThreeCompounds.d");
        /// <summary>
        /// Supplies the scratch path for levels.csv (see ReadLevelsError) and is disposed after the
        /// session ends.
        /// </summary>
        private readonly TestData m_data = new TestData();
        private readonly AppCommandContext m_context = new AppCommandContext();
        private readonly MethodSetupSession m_session;

        public CalibrationSetupTests()
        {
            // The session must be started before anything is imported into it; EndMethodSetup in
            // Dispose closes it again.
            m_session = MethodSetupSession.StartMethodSetup(m_context);
            try
            {
                // Importing ThreeCompounds.d gives compound ids 0, 1 and 2, which the tests and
                // the validation messages know as A, B and C.
                m_session.ImportMethodFromAcquisition(SamplePath);
            }
            catch
            {
                // A constructor that throws never yields an instance for the runner to dispose, so
                // the session and the test data are released here before the exception goes on.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // The session is ended before the test data is disposed.
            m_session.EndMethodSetup();
            m_data.Dispose();
        }

        private ICalibrationSetup Setup
        {
            get { return m_session.CalibrationSetup; }
        }

        private QuantitationDataSet.TargetCompoundRow Compound(short compoundId)
        {
            // The batch and sample ids -1, -1 address the method's own rows, the same pair
            // MethodSample uses for the method's batch row.
            return m_session.MethodDataSet.GetCompoundRow(-1, -1, compoundId);
        }

        /// <summary>
        /// The compound's levels as "name=concentration ...".
        /// </summary>
        private string Levels(short compoundId)
        {
            // Levels come in the order GetCalibrationRows returns them and are printed with the
            // invariant culture, so 2.5 shows as "2.5" under any culture; a compound without
            // levels gives "".
            return string.Join(" ", Compound(compoundId).GetCalibrationRows().Select(row =>
                row.LevelName + "=" + row.LevelConcentration.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sets the compound's dilution pattern and highest concentration, as a host does.
        /// </summary>
        private void SetDilution(short compoundId, string pattern, double highest)
        {
            // Both values are set through the row's column-name indexer, the way a host writes
            // them.
            Compound(compoundId)["DilutionPattern"] = pattern;
            Compound(compoundId)["DilutionHighestConcentration"] = highest;
        }

        /// <summary>
        /// The method's sample: "file in folder, separation".
        /// </summary>
        private string MethodSample()
        {
            QuantitationDataSet.BatchRow row = m_session.MethodDataSet.Batch.FindByBatchIDSampleID(-1, -1);
            // The indexed SeparationTechnique value is concatenated as its string form, e.g.
            // "ThreeCompounds.d in <DataFolder>, LC".
            return row.DataFileName + " in " + row.DataPathName + ", " + row["SeparationTechnique"];
        }

        private short OpenBatch(string name)
        {
            // The returned batch id is what CreateCalibrationLevelsFromCalSamples and
            // ImportMethodFromBatchSample take to find the opened batch.
            return m_context.BatchDataSet.OpenBatchTable(BatchFolder, name, true);
        }

        /// <summary>
        /// Runs the action with a German display language over the number formats of en-US.
        /// </summary>
        private static void WithGermanDisplayLanguage(Action action)
        {
            // Both cultures are saved and restored in the finally block so a failing action does
            // not leave German or en-US settings for later tests.
            CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void CreateCalibrationLevels_FollowTheDilutionPatternFromTheHighest_LeaveIstdsAlone_AndRejectABadPattern()
        {
            // With "1:2:5" from 100 the factors 2 and 5 alternate downward: 100/2=50, 50/5=10,
            // 10/2=5, 5/5=1, listed ascending and numbered from the lowest.
            SetDilution(0, "1:2:5", 100);
            Setup.CreateCalibrationLevels(0);
            Assert.Equal("L0001=1 L0002=5 L0003=10 L0004=50 L0005=100", Levels(0));
            // A second call replaces the earlier levels: three levels from 100 are 100, 50 and 10,
            // with the prefix "Cal".
            Setup.CreateCalibrationLevels(0, 3, "Cal");
            Assert.Equal("Cal0001=10 Cal0002=50 Cal0003=100", Levels(0));

            SetDilution(1, "1:2", 100);
            Setup.CreateCalibrationLevels(1, 2, "L");
            // Once B is an ISTD, the call below changes nothing and B keeps its two "L" levels.
            Compound(1).ISTDFlag = true;
            Setup.CreateCalibrationLevels(1, 4, "X");
            Assert.Equal("L0001=50 L0002=100", Levels(1));

            // A decimal factor is read in the number format, whatever the display language.
            SetDilution(2, "1:2.5", 100);
            // 100/2.5=40 and 40/2.5=16; if 2.5 were read with German number rules the levels would
            // differ.
            WithGermanDisplayLanguage(() => Setup.CreateCalibrationLevels(2, 3, "L"));
            Assert.Equal("L0001=16 L0002=40 L0003=100", Levels(2));

            SetDilution(2, "2:5", 100);
            ApplicationCommandException e = Assert.Throws<ApplicationCommandException>(() => Setup.CreateCalibrationLevels(2));
            // The exception text is "Invalid dilution pattern: " followed by the message
            // ValidateDilutionPattern gives for the same pattern.
            Assert.Equal("Invalid dilution pattern: Dilution pattern must start with \"1\"", e.Message);
        }

        [Fact]
        public void DilutionPatterns_ThePredefinedAreValid_AndValidationNamesTheFault()
        {
            Assert.Equal(new[] { "1:2", "1:2:5", "1:5", "1:10" }, Setup.GetPredefinedDilutionPatterns());
            // A valid pattern yields null rather than a message.
            Assert.Null(Setup.ValidateDilutionPattern("1:2:5"));
            Assert.Equal("Dilution pattern must start with \"1\"", Setup.ValidateDilutionPattern("2:5"));
            // Only the start naming the bad factor is checked; the reason after the colon is left
            // open.
            Assert.StartsWith("Invalid dilution factor \"x\": ", Setup.ValidateDilutionPattern("1:x"));
        }

        [Fact]
        public void CreateCalibrationLevelsFromCalSamples_OrdersTheBatchLevelsByConcentration_ForEveryNonIstd()
        {
            short batchId = OpenBatch("Cal");
            Compound(1).ISTDFlag = true;
            // Levels are named and valued from the batch's calibration reference, ordered by
            // concentration (Low 5 before High 50), for every compound but the ISTD.
            Setup.CreateCalibrationLevelsFromCalSamples(m_context.BatchDataSet, batchId);
            Assert.Equal("Low=5 High=50", Levels(0));
            // The ISTD gets no levels at all.
            Assert.Equal("", Levels(1));
            Assert.Equal("Low=5 High=50", Levels(2));
        }

        [Fact]
        public void ReadCalibrationLevelsFromFile_SetsTheNamedCompounds_AndNamesWhatIsWrongWithAFile()
        {
            // The renamed A only matches the first line because the CSV quotes the name that
            // contains a comma.
            Compound(0).CompoundName = "A, acid";
            // Each line is name, unit, a third field, then one concentration per level; levels are
            // named 1, 2, 3 by their position.
            Assert.Null(ReadLevelsError("\"A, acid\",ng/ml,x,1,5,10", "C,ng/ml,x,2,4,8"));
            Assert.Equal("1=1 2=5 3=10", Levels(0));
            // B is not in the file and is left without levels.
            Assert.Equal("", Levels(1));
            Assert.Equal("1=2 2=4 3=8", Levels(2));
            // "2.5" in the file is read with en-US number rules although the display language is
            // German.
            WithGermanDisplayLanguage(() => Assert.Null(ReadLevelsError("C,ng/ml,x,2.5,4,8")));
            Assert.Equal("1=2.5 2=4 3=8", Levels(2));

            // With no file at all, the error names the missing file's path.
            Assert.Equal("Failed to read calibration level file '" + m_data.PathOf("levels.csv") + "'", ReadLevelsError());
            // A second line with fewer fields than the first fails the whole read.
            Assert.Equal("Inconsistent number of fields in header and record", ReadLevelsError("C,u,x,1,2,3", "B,u,x,1,2"));
            // An unknown name fails the read; this message ends with a line break.
            Assert.Equal("Cannot identify compound with name 'D' in quant method" + Environment.NewLine, ReadLevelsError("D,u,x,1,2"));
        }

        /// <summary>
        /// Reads the lines (no file when there are none) as a level file; returns the message of
        /// the failure's cause, or null.
        /// </summary>
        private string ReadLevelsError(params string[] lines)
        {
            string path = m_data.PathOf("levels.csv");
            // The file is deleted first, so a call with no lines reads a missing file, not the one
            // a previous call left behind.
            File.Delete(path);
            if (lines.Length > 0)
            {
                File.WriteAllLines(path, lines);
            }
            try
            {
                Setup.ReadCalibrationLevelsFromFile(path);
                return null;
            }
            catch (ApplicationCommandException e)
            {
                // A wrapped failure reports its cause; an unwrapped one reports itself.
                return (e.InnerException ?? e).Message;
            }
        }

        [Fact]
        public void ApplyAndCopyLevels_CopyTheLevels_SkippingIstds()
        {
            SetDilution(0, "1:2", 100);
            SetDilution(2, "1:2", 100);
            Setup.CreateCalibrationLevels(0, 2, "L");
            Compound(1).ISTDFlag = true;
            // A's levels go to every other non-ISTD compound; ISTD B stays empty.
            Setup.ApplyLevelsToAllCompounds(0);
            Assert.Equal("", Levels(1));
            Assert.Equal("L0001=50 L0002=100", Levels(2));

            Setup.CreateCalibrationLevels(2, 1, "Y");
            // Copying replaces A's two levels with C's single one; the copy onto ISTD B leaves it
            // empty.
            Setup.CopyCalibrationLevels(2, 0);
            Setup.CopyCalibrationLevels(2, 1);
            Assert.Equal("Y0001=100", Levels(0));
            Assert.Equal("", Levels(1));
        }

        [Fact]
        public void ValidateSetup_NamesWhatIsWrong_OrNothing()
        {
            SetDilution(0, "1:2", 100);
            SetDilution(2, "1:2", 100);
            Setup.CreateCalibrationLevels(0, 2, "L");
            // B and C still have no levels while A has two; the first differing pair is named.
            Assert.Equal("Compounds \"A\" and \"B\" have different numbers of calibration levels.", Setup.ValidateSetup());
            Setup.ApplyLevelsToAllCompounds(0);
            Assert.Null(Setup.ValidateSetup());
            Setup.CreateCalibrationLevels(2, 2, "Z");
            // C now has as many levels as A but under other names, so the first missing name is
            // reported.
            Assert.Equal("Compound \"C\" does not have level \"L0001\" of compound \"A\".", Setup.ValidateSetup());
            m_session.MethodDataSet.ClearMethod();
            // After ClearMethod there are no compounds to compare.
            Assert.Equal("The method has no compounds.", Setup.ValidateSetup());
        }

        [Fact]
        public void CombineCalibrationReplicates_MakesLevelsOfEqualConcentrationOne()
        {
            SetDilution(0, "1:2", 100);
            Setup.CreateCalibrationLevels(0, 2, "L");
            // A third level at 50 duplicates the concentration of L0001.
            m_session.MethodDataSet.AddCalibrationLevel(new CalibrationRowId(-1, -1, 0, 2), CalibrationType.Amount, "Replicate", 50);
            m_session.CombineCalibrationReplicates(0);
            // Combining leaves one level per concentration and keeps the existing names.
            Assert.Equal("L0001=50 L0002=100", Levels(0));
        }

        [Fact]
        public void ImportMethodFromBatchSample_OpensTheSamplesDataFile_AndNeedsADataFileName()
        {
            short batchId = OpenBatch("Cal");
            // Sample 2 of the Cal batch is the calibration reference; its data file becomes the
            // session's acquisition sample.
            m_session.ImportMethodFromBatchSample(m_context.BatchDataSet, batchId, 2);
            Assert.Equal(SamplePath, m_session.AcquisitionSamplePath);
            Assert.Equal("ThreeCompounds.d in " + DataFolder + ", LC", MethodSample());
            // The total ion chromatogram's maximum, compared to 0 decimal places, shows the
            // sample's data was loaded.
            Assert.Equal(2523, m_session.CompoundSetup.GetTotalIonChromatogram().YValues.Max(), 0);

            short blankId = OpenBatch("NoMethod");
            ApplicationCommandException e = Assert.Throws<ApplicationCommandException>(() => m_session.ImportMethodFromBatchSample(m_context.BatchDataSet, blankId, 1));
            // The NoMethod sample has no data file; the cause is the inner exception.
            Assert.Equal("SampleDataPath is null", e.InnerException.Message);
        }

        [Fact]
        public void ImportMethodFromBatchFile_ClosedOrOpen_ImportsTheMethodSample_AndNeedsOne()
        {
            Func<string[]> randomTempFiles = () => Directory.GetFiles(Path.GetTempPath()).Where(path => Regex.IsMatch(Path.GetFileName(path), "^[a-z0-9]{8}\\.[a-z0-9]{3}$")).ToArray();
            string[] tempFiles = randomTempFiles();
            CompoundData before = m_session.CompoundSetup.GetCompoundData(0);
            m_session.CompoundSetup.GetCompoundData(1);
            // The import from a batch file is preceded by this preparation step.
            m_session.PrepareToImportMethodFromFile();
            m_session.ImportMethodFromBatchFile(BatchFolder, "Cal");
            Assert.Equal("A", CompoundNames());
            // B's data went with B; A's is read anew from the sample (91 peak at 1.00, 1000 high) once
            // the imported row has its defaults.
            Assert.Throws<ApplicationCommandException>(() => m_session.CompoundSetup.GetCompoundData(1));
            m_session.MethodDataSet.NormalizeMethod();
            CompoundData after = m_session.CompoundSetup.GetCompoundData(0);
            Assert.NotSame(before, after);
            Assert.Equal(new[] { 1.0, 1000 }, new[] { after.SelectedPeak.CenterX, after.SelectedPeak.Height }.Select(v => Math.Round(v, 6)));
            Assert.Equal("Low=5 High=50", Levels(0));
            Assert.Equal(SamplePath, Path.GetFullPath(m_session.AcquisitionSamplePath));
            Assert.Equal("ThreeCompounds.d in " + DataFolder + ", LC", MethodSample());
            // A method taken from a batch has no method file path.
            Assert.Null(m_session.MethodDataSet.MethodFilePath);
            // The batch opened for the import is not left in the context's list of batch files.
            Assert.Empty(m_context.BatchFiles);
            Assert.Empty(randomTempFiles().Except(tempFiles));

            // The session is moved to Sim.d and the method cleared, so what follows can only come
            // from the batch, now already open.
            m_session.ImportMethodFromAcquisition(Path.Combine(DataFolder, "Sim.d"));
            m_session.MethodDataSet.ClearMethod();
            OpenBatch("Cal");
            m_session.ImportMethodFromBatchFile(BatchFolder, "Cal");
            Assert.Equal("A", CompoundNames());
            Assert.Equal(SamplePath, Path.GetFullPath(m_session.AcquisitionSamplePath));
            Assert.Equal("ThreeCompounds.d in " + DataFolder + ", LC", MethodSample());
            Assert.Equal(2523, m_session.CompoundSetup.GetTotalIonChromatogram().YValues.Max(), 0);

            // A batch without a usable method sample cannot be imported.
            ApplicationCommandException e = Assert.Throws<ApplicationCommandException>(() => m_session.ImportMethodFromBatchFile(BatchFolder, "NoMethod"));
            Assert.Equal("Failed to locate the method sample in batch", e.Message);
        }

        private string CompoundNames()
        {
            // Select() with no filter returns all rows; they are cast to typed rows to read their
            // names.
            return string.Join(" ", m_session.MethodDataSet.TargetCompound.Select().Cast<QuantitationDataSet.TargetCompoundRow>().Select(row => row.CompoundName));
        }

        [Fact]
        public void GetFixedYScaleForChromatogram_ContainsTheCompoundsChromatogramsAcrossTheBatch()
        {
            OpenBatch("Cal");
            // With the Cal batch open the scale covers each compound's chromatograms across its
            // samples: 1000 for A, 500 for C.
            Assert.Equal(1000, m_session.GetFixedYScaleForChromatogram(0), 0);
            Assert.Equal(500, m_session.GetFixedYScaleForChromatogram(2), 0);
        }
    }
}
