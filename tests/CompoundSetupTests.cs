/*
 * Compound setup as a host drives it (session.CompoundSetup) on a method imported from the
 * acquisition method of tests/data/ThreeCompounds.d: A 150.1->91 at 1.0 min (area 500, qualifier
 * 65 at 40 %), B 200.2->152.1 at 2.0 min, C 250.3->180.1 at 4.5 min; compound IDs 0, 1, 2.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test has its own context, session and
    /// compound setup, and they are released in Dispose.
    /// </summary>
    public class CompoundSetupTests : IDisposable
    {
        /// <summary>
        /// These constants are the compound IDs that the import assigns, in acquisition order.
        /// </summary>
        private const short A = 0, B = 1, C = 2;
        /// <summary>
        /// The path is resolved from the test assembly's location, three levels up, into the data
        /// folder.
        /// </summary>
        private static readonly string Sample = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(CompoundSetupTests).Assembly.Location), "..", "..", "..", "data", "ThreeCompounds.d"));
        private readonly AppCommandContext context = new AppCommandContext();
        private readonly MethodSetupSession session;
        private readonly ICompoundSetup setup;

        public CompoundSetupTests()
        {
            session = MethodSetupSession.StartMethodSetup(context);
            setup = session.CompoundSetup;
        }

        public void Dispose()
        {
            // The compound setup is disposed first. The session is ended in finally, even if that
            // dispose throws.
            try
            {
                ((IDisposable)setup).Dispose();
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        /// <summary>
        /// The import is not done in the constructor, so a test can check the state before any
        /// sample is loaded.
        /// </summary>
        private void Import()
        {
            session.ImportMethodFromAcquisition(Sample);
        }

        private QuantitationDataSet.TargetCompoundRow Compound(short id)
        {
            // The two -1 arguments are the same in every lookup in these tests; only the compound
            // ID changes.
            return session.MethodDataSet.GetCompoundRow(-1, -1, id);
        }

        private QuantitationDataSet.TargetQualifierRow Qualifier(short id)
        {
            // Index 0 selects the compound's first and only qualifier.
            return session.MethodDataSet.GetTargetQualifierRow(-1, -1, id, 0);
        }

        [Fact]
        public void CompoundAndQualifierData_AreExtractedCachedAndRebuiltAfterARowChange()
        {
            Import();
            CompoundData a = setup.GetCompoundData(A);
            // A is extracted from 0.5 to 1.5, which is its RT of 1.0 minus and plus 0.5. Changing
            // the left delta to 0.2 below moves the start to 1.0 - 0.2 = 0.8.
            Assert.Equal(new[] { 0.5, 1.5, 1000 }, new[] { a.Chromatogram.XValues[0], a.Chromatogram.XValues.Last(), a.Chromatogram.YValues.Max() });
            Assert.Equal(new[] { 1.0, 1000, 500 }, new[] { a.SelectedPeak.CenterX, a.SelectedPeak.Height, a.SelectedPeak.Area }.Select(v => Math.Round(v, 6)));
            Assert.Equal(1, a.PeakList.Count);
            Assert.Equal(new[] { 65.0, 91.0 }, a.Spectrum.XValues);
            QualifierData q = setup.GetQualifierData(A, 0);
            Assert.Equal(new[] { 1.0, 400, 200 }, new[] { q.SelectedPeak.CenterX, q.SelectedPeak.Height, q.SelectedPeak.Area }.Select(v => Math.Round(v, 6)));
            // A second call with an unchanged row returns the same cached object.
            Assert.Same(a, setup.GetCompoundData(A));
            Assert.Same(q, setup.GetQualifierData(A, 0));

            // A change to the compound row discards both the compound's cached data and its
            // qualifier's. Each is extracted again with the new window.
            Compound(A).LeftRetentionTimeDelta = 0.2;
            CompoundData rebuilt = setup.GetCompoundData(A);
            Assert.NotSame(a, rebuilt);
            Assert.Equal(0.8, rebuilt.Chromatogram.XValues[0], 6);
            Assert.NotSame(q, setup.GetQualifierData(A, 0));
            Assert.Equal(0.8, setup.GetQualifierData(A, 0).Chromatogram.XValues[0], 6);

            // An unknown compound ID and an unknown qualifier index are both reported as
            // ApplicationCommandException.
            Assert.Throws<ApplicationCommandException>(() => setup.GetCompoundData(9));
            Assert.Throws<ApplicationCommandException>(() => setup.GetQualifierData(A, 9));
        }

        [Fact]
        public void SampleData_TicSignalsChromatogramSpectrumAndFileInformation()
        {
            // Before the import there is no sample, so there is no file information.
            Assert.Null(setup.FileInformation);
            Import();
            Assert.Equal(MSScanType.MultipleReaction, setup.FileInformation.MSScanFileInformation.ScanTypes);
            Assert.Equal(SeparationTechnique.LC, setup.FileInformation.SeparationTechnique);

            IChromatogram tic = setup.GetTotalIonChromatogram();
            // At a 0.05 step, 0.3 to 5.6 spans 106 intervals, which gives 107 points. The average
            // step checked below is the same value.
            Assert.Equal(107, tic.Count);
            Assert.Equal(new[] { 0.3, 5.6 }, new[] { tic.XValues[0], tic.XValues.Last() });
            // The cast is needed because this method is not on the interface.
            Assert.Equal(0.05, ((CompoundSetup)setup).GetAverageRetentionTimeStep(), 9);

            Signal dad = setup.GetAcquiredSignals().Single(s => s.DeviceName == "DAD");
            // The DAD trace is taken over 0 to 3; its highest point, 205, lies at 2.0.
            IChromatogram dadTrace = setup.GetTotalSignalChromatogram(0, 3, dad);
            Assert.Equal(205, dadTrace.YValues.Max());
            Assert.Equal(2.0, dadTrace.XValues[Array.IndexOf(dadTrace.YValues, 205.0)]);

            // Precursor 150.1 with a product range of 90.5 to 91.5 around 91 is A's transition, so
            // the peak is A's.
            PSetExtractChrom chromParams = new PSetExtractChrom { ScanType = MSScanType.MultipleReaction, PrecursorMz = 150.1 };
            chromParams.MzRanges.Add(new MinMaxRange(90.5, 91.5));
            IChromatogram chrom = setup.GetChromatogram(chromParams);
            Assert.Equal(1000, chrom.YValues.Max());
            Assert.Equal(1.0, chrom.XValues[Array.IndexOf(chrom.YValues, 1000.0)], 6);

            // A zero-width time range at 4.5 takes the single scan at C's time: product ions 120
            // and 180.1 with heights 300 and 500.
            ISpectrum spectrum = setup.GetSpectrum(new PSetExtractSpectrum { PrecursorMz = 250.3, TimeRange = new MinMaxRange(4.5, 4.5) });
            Assert.Equal(new[] { 120.0, 180.1 }, spectrum.XValues);
            Assert.Equal(new[] { 300.0, 500 }, spectrum.YValues);
            // At A's time, 65 is at 400 against 91 at 1000, which is the 40 % of A's qualifier.
            ISpectrum atA = setup.GetSpectrum(1.0, 1.0);
            Assert.Equal(1000, atA.YValues[Array.IndexOf(atA.XValues, 91.0)]);
            Assert.Equal(400, atA.YValues[Array.IndexOf(atA.XValues, 65.0)]);
        }

        [Fact]
        public void ManualIntegration_SelectsTheManualPeakAndRegeneratesClairParameters()
        {
            Import();
            // The qualifier data is extracted before the manual integration so that the
            // integration must also update that cached data.
            setup.GetQualifierData(A, 0);
            object parameters = Compound(A)["IntegrationParameters"];

            // The arguments are start 0.75 and end 1.25, each with a baseline of 0. The qualifier
            // integrated the same way gives 150, and 150 / 375 keeps the relative response at 40.
            setup.ManuallyIntegratePeak(A, 0.75, 0, 1.25, 0);
            IChromPeak peak = setup.GetCompoundData(A).SelectedPeak;
            Assert.Equal(new[] { 0.75, 1.25 }, new[] { peak.StartX, peak.EndX });
            Assert.Equal(375, peak.Area, 6);
            Assert.Equal(1.0, Compound(A).RetentionTime, 6);
            // The integration parameters are written again, so their detection start becomes the
            // manual start of 0.75.
            Assert.NotEqual(parameters, Compound(A)["IntegrationParameters"]);
            Assert.Equal(0.75, PSetClaireIntegrator.ReadXML((string)Compound(A)["IntegrationParameters"]).DetectionStart, 6);

            setup.ManuallyIntegrateQualifierPeak(A, 0, 0.75, 0, 1.25, 0);
            IChromPeak qPeak = setup.GetQualifierData(A, 0).SelectedPeak;
            Assert.Equal(150, qPeak.Area, 6);
            Assert.Equal(40, Qualifier(A).RelativeResponse, 6);
            Assert.Equal(0.75, PSetClaireIntegrator.ReadXML((string)Qualifier(A)["IntegrationParameters"]).DetectionStart, 6);

            // The range 1.6 to 1.9 lies outside A's extracted window of 0.5 to 1.5, so no peak is
            // found and the request fails.
            ApplicationCommandException e = Assert.Throws<ApplicationCommandException>(() => setup.ManuallyIntegratePeak(A, 1.6, 0, 1.9, 0));
            Assert.Equal("Manual integration request failed: No peak found with input mass", e.Message);
        }

        [Fact]
        public void PeakSelection_MovesTheRetentionTimeToThePeakAndIgnoresAnIndexOutsideTheList()
        {
            Import();
            // A window wide enough to hold the whole peak at either retention time.
            Compound(A).LeftRetentionTimeDelta = Compound(A).RightRetentionTimeDelta = 1.0;
            // With a delta of 1.0 the window is 0.2 to 2.2, which holds the peak at 1.0 even
            // though the stored RT is 1.2.
            Compound(A).RetentionTime = 1.2;
            // The ratio is set to a wrong value so that selecting a peak visibly measures it
            // again, back to 40.
            Qualifier(A).RelativeResponse = 10;
            setup.GetCompoundData(A);
            // A has only one peak, so index 1 is ignored and the RT is left as it was.
            setup.SelectPrimaryPeak(A, 1);
            Assert.Equal(1.2, Compound(A).RetentionTime);
            setup.SelectPrimaryPeak(A, 0);
            Assert.Equal(1.0, Compound(A).RetentionTime, 6);
            Assert.Equal(1.0, setup.GetCompoundData(A).SelectedPeak.CenterX, 6);
            Assert.Equal(40, Qualifier(A).RelativeResponse, 6);

            Qualifier(A).RelativeResponse = 10;
            setup.GetQualifierData(A, 0);
            // Index 3 is outside the qualifier's peak list, so the ratio stays 10.
            setup.SelectQualifierPeak(A, 0, 3);
            Assert.Equal(10, Qualifier(A).RelativeResponse);
            setup.SelectQualifierPeak(A, 0, 0);
            Assert.Equal(40, Qualifier(A).RelativeResponse, 6);
        }

        [Fact]
        public void RetentionTimes_AreUpdatedAveragedAndShiftedWithTheDependentsOfAnIstd()
        {
            Import();
            Compound(A).RetentionTime = 1.2;
            // The RT is set to the apex of the peak that was found, 1.0.
            setup.UpdateRetentionTime(A);
            Assert.Equal(1.0, Compound(A).RetentionTime, 6);

            Compound(A).RetentionTime = 1.2;
            // The stored 1.2 and the measured 1.0 are averaged, which gives 1.1.
            setup.AverageRetentionTime(A);
            Assert.Equal(1.1, Compound(A).RetentionTime, 6);

            // B's window starts at its RT of 2.0 minus the default 0.5.
            Assert.Equal(1.5, setup.GetCompoundData(B).Chromatogram.XValues[0], 6);
            // The new RT is the old RT times the factor plus the offset: 1.1 × 1.0 − 0.2 = 0.9.
            // With -1, every compound is shifted the same way: 0.9 × 2 + 0.1 = 1.9, 2.0 × 2 + 0.1
            // = 4.1 and 4.5 × 2 + 0.1 = 9.1.
            setup.ShiftRetentionTime(A, -0.2, 1.0);
            Assert.Equal(0.9, Compound(A).RetentionTime, 6);
            // A becomes an internal standard and time reference, and B is made its dependent, so
            // B's window follows A's measured shift.
            Compound(A).ISTDFlag = true;
            Compound(B)["ISTDCompoundID"] = A;
            Compound(A)["TimeReferenceFlag"] = true;
            // B is extracted moved by A's peak (1.0) minus A's stored time (0.9).
            Assert.Equal(1.6, setup.GetCompoundData(B).Chromatogram.XValues[0], 6);
            // B's own peak is still found at 2.0 inside the moved window.
            Assert.Equal(2.0, setup.GetCompoundData(B).SelectedPeak.CenterX, 6);

            setup.ShiftRetentionTime(-1, 0.1, 2.0);
            Assert.Equal(new[] { 1.9, 4.1, 9.1 }, new[] { Compound(A).RetentionTime, Compound(B).RetentionTime, Compound(C).RetentionTime }.Select(rt => Math.Round(rt, 6)));
        }

        [Fact]
        public void QualifierRatios_AreMeasuredInTheSampleAndAveragedOverTheBatchSamples()
        {
            Import();
            Qualifier(A).RelativeResponse = 10;
            Qualifier(C).RelativeResponse = 10;
            // (A, 0) measures only A's first qualifier. (-1, -1) measures all of them, and C's
            // comes out at 60, which matches the 300 to 500 heights in its spectrum.
            setup.UpdateQualifierRatios(A, 0);
            Assert.Equal(40, Qualifier(A).RelativeResponse, 6);
            setup.UpdateQualifierRatios(-1, -1);
            Assert.Equal(60, Qualifier(C).RelativeResponse, 6);

            // A batch made from the method: its sample as a calibration sample, and as a QC sample
            // a copy of it whose qualifier 65 is half as high; A's calibration levels name both.
            Compound(A)["DilutionPattern"] = session.CalibrationSetup.GetPredefinedDilutionPatterns()[0];
            Compound(A)["DilutionHighestConcentration"] = 100.0;
            session.CalibrationSetup.CreateCalibrationLevels(A);
            QuantitationDataSet.CalibrationRow[] levels = Compound(A).GetCalibrationRows();
            // Level 0 names the imported sample by file name and level 1 names the halved copy.
            // These names are what ties the batch samples to A.
            levels[0]["CalibrationSTDPathName"] = Path.GetFileName(Sample);
            levels[1]["CalibrationSTDPathName"] = "Half.d";
            using (TestData data = new TestData())
            {
                // Every number after " 65:" in the copied scans is halved, for example " 65:400"
                // becomes " 65:200", so the QC sample measures 20 %. The invariant culture keeps
                // the decimal point when parsing and when formatting.
                File.WriteAllText(data.PathOf("Half.d/AcqData/scans.txt"), Regex.Replace(File.ReadAllText(Path.Combine(Sample, "AcqData", "scans.txt")),
                    @"(?<= 65:)[\d.]+", m => (double.Parse(m.Value, CultureInfo.InvariantCulture) / 2).ToString(CultureInfo.InvariantCulture)));
                // The method is saved as a batch file and opened in a separate context, so the
                // batch does not share the session's data set.
                session.MethodDataSet.SaveAs(data.PathOf("Run.batch.xml"));
                BatchDataSet batch = new AppCommandContext().BatchDataSet;
                short batchId = batch.OpenBatchTable(data.Root, "Run.batch.xml", true);
                batch.Batch.Select().Single()["SampleType"] = SampleType.Calibration.ToString();
                // Select() returns an array, so adding the copies does not change the rows being
                // looped over. Each copy becomes sample 1 in all three tables.
                foreach (DataTable table in new DataTable[] { batch.Batch, batch.TargetCompound, batch.TargetQualifier })
                {
                    foreach (DataRow row in table.Select())
                    {
                        DataRow copy = table.NewRow();
                        copy.ItemArray = row.ItemArray;
                        copy["SampleID"] = 1;
                        table.Rows.Add(copy);
                    }
                }
                // Sample 1 is made the QC sample and is pointed at Half.d in the temporary folder.
                DataRow qcSample = batch.Batch.FindByBatchIDSampleID(batchId, 1);
                qcSample["SampleType"] = SampleType.QC.ToString();
                qcSample["DataFileName"] = "Half.d";
                qcSample["DataPathName"] = data.Root;

                Qualifier(A).RelativeResponse = Qualifier(C).RelativeResponse = 10;
                // The two flags choose calibration samples, QC samples, or both. Calibration alone
                // gives 40, QC alone gives 20, and both give their average, 30.
                setup.AverageQualifierRatios(batch, batchId, -1, -1, true, false);
                Assert.Equal(40, Qualifier(A).RelativeResponse, 6);
                setup.AverageQualifierRatios(batch, batchId, -1, -1, false, true);
                Assert.Equal(20, Qualifier(A).RelativeResponse, 6);
                setup.AverageQualifierRatios(batch, batchId, -1, -1, true, true);
                Assert.Equal(30, Qualifier(A).RelativeResponse, 6);
                // C has no calibration level naming a sample.
                Assert.Equal(10, Qualifier(C).RelativeResponse);
            }
        }

        [Fact]
        public void MassAssignment_MovesTheMassesToTheSpectrumPeaks()
        {
            Import();
            // Both masses are moved off their peaks. The update snaps them to the nearest spectrum
            // peaks, 91 and 65, and leaves the precursor, SelectedMZ, at 150.1.
            Compound(A).MZ = 91.3;
            Qualifier(A).MZ = 64.8;
            setup.UpdateMassAssignment(A);
            Assert.Equal(91.0, Compound(A).MZ, 6);
            Assert.Equal(65.0, Qualifier(A).MZ, 6);
            Assert.Equal(150.1, Compound(A).SelectedMZ, 6);
        }
    }
}
