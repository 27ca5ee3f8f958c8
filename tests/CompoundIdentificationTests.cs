/*
 * Method setup from full-scan data as a host drives it: deconvolution into compounds, their
 * identification in a spectral library, appending, the compound identification assistant and its
 * configuration file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    /// <summary>
    /// Each test starts its own method setup session on the data files in tests/data and ends it in
    /// a finally block. A failed assertion therefore never leaves a session open.
    /// </summary>
    public class CompoundIdentificationTests
    {
        /// <summary>
        /// Both paths are computed once, from the test assembly's base directory.
        /// </summary>
        private static readonly string FullScan = DataPath("FullScan.d");
        private static readonly string Library = DataPath("Library.txt");

        [Fact]
        public void CreateMethodFromScanData_WithoutLibrary_MakesOneCompoundPerComponent()
        {
            AppCommandContext context = new AppCommandContext();
            // The handlers are attached before the session starts, so every event the session
            // raises is recorded.
            List<string> events = RecordEvents(context);
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(context);
            try
            {
                // With a null library the compounds are only deconvoluted, which is why they get
                // the generic names Compound_1 to Compound_3.
                session.CreateMethodFromScanData(FullScan, null);

                // Each compound is written as its name, its retention time to three decimals, its
                // target m/z and then qualifier:response pairs. For example, Compound_1 has target
                // 91 and qualifiers 65 at 9.5 and 39 at 7.5.
                Assert.Equal(new[] { "Compound_1 2.000 91 65:9.5 39:7.5", "Compound_2 2.803 128 102:7.0 51:5.9", "Compound_3 3.100 154 152:25.0 76:13.0" },
                    Compounds(session).Select(c => string.Format("{0} {1:F3} {2} {3}", c.CompoundName, c.RetentionTime, c.MZ,
                        string.Join(" ", c.GetTargetQualifierRows().Select(q => string.Format("{0}:{1:F1}", q.MZ, q.RelativeResponse))))));
                Assert.Equal("Scan", Compounds(session)[0].ScanType);
                // Toluene's 91 trace peaks at the component's apex, 2.00, at 10000; the peak ends at 1.87
                // and 2.13 (51, the first points within the 1 % threshold of zero): height 9949.
                IChromPeak toluene = session.CompoundSetup.GetCompoundData(0).SelectedPeak;
                // Rounding to six places drops floating-point noise from the peak fit.
                Assert.Equal(new[] { 2.0, 9949 }, new[] { toluene.CenterX, toluene.Height }.Select(v => Math.Round(v, 6)));
                // 16 ions in the sample: one start with the total, a step for each ion, one end.
                Assert.Equal(new[] { "DeconvolutionStart 16" }.Concat(Enumerable.Range(0, 16).Select(i => "DeconvolutionStep " + i)).Concat(new[] { "DeconvolutionEnd" }),
                    events.Select(e => e.Split(':')[0]));
                // The start event is at index 0, so the step numbered 6 is at index 7.
                Assert.Equal("DeconvolutionStep 6: Processing MZ = 91.0", events[7]);

                string notASample = DataPath("F4");
                // Pointing at a path that is not a sample must turn the failure into an
                // ApplicationCommandException with a general message.
                ApplicationCommandException error = Assert.Throws<ApplicationCommandException>(() => session.CreateMethodFromScanData(notASample, null));
                Assert.Equal("Failed to create method from scan data", error.Message);
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        [Fact]
        public void CreateMethodFromScanData_WithLibrary_IdentifiesEachCompound()
        {
            AppCommandContext context = new AppCommandContext();
            List<string> events = RecordEvents(context);
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(context);
            try
            {
                // With a library, each component gets the name and CAS number of its best hit. The
                // library's retention time and index are stored in extra columns.
                session.CreateMethodFromScanData(FullScan, Library);

                Assert.Equal(new[] { "Toluene 108-88-3 2.000 2.00 763", "Naphthalene 91-20-3 2.803 2.80 1182", "Biphenyl 92-52-4 3.100 3.10 1373" },
                    Compounds(session).Select(c => string.Format("{0} {1} {2:F3} {3:F2} {4}", c.CompoundName, c.CASNumber, c.RetentionTime,
                        c["LibraryRetentionTime"], c["LibraryRetentionIndex"])));
                // A range is used because the score is a floating-point value that is near, but
                // not exactly, 100.
                Assert.All(Compounds(session), c => Assert.InRange(c.LibraryMatchScore, 99.9, 100.0));
                // The library path is stored in the batch attributes of the method.
                Assert.Equal(Library, session.MethodDataSet.BatchAttributes.LibraryPathFileName);
                // Only identification events are compared. Each step's target gives the
                // component's RT to three decimals and its largest m/z to four.
                Assert.Equal(new[] { "CompoundIdentificationStart 3", "CompoundIdentificationStep 0: Component at RT 2.000, m/z 91.0000",
                    "CompoundIdentificationStep 1: Component at RT 2.803, m/z 128.0000", "CompoundIdentificationStep 2: Component at RT 3.100, m/z 154.0000",
                    "CompoundIdentificationEnd" }, events.Where(e => e.StartsWith("CompoundIdentification")));
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        [Fact]
        public void CreateMethodFromScanData_AppliesIdentificationRules()
        {
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(new AppCommandContext());
            try
            {
                // Up to two compounds per component, so a close alternate hit is kept.
                session.CompoundSetup.AutoSetup.Configuration = new CompoundIdentificationParams { MaxCompoundsPerComponent = 2 };
                session.CreateMethodFromScanData(FullScan, DataPath("F4/Rules.txt"));

                // Toluene's best hit (phenol) is below the minimum score: removed. Naphthalene has
                // the alternate azulene: both in one group. Biphenyl's best hit is naphthalene too:
                // the duplicate with the lower score is removed.
                Assert.Equal(new[] { "Naphthalene 2.803 RT=2.803; BaseMZ=128.0000", "Azulene 2.803 RT=2.803; BaseMZ=128.0000" },
                    Compounds(session).Select(c => string.Format("{0} {1:F3} {2}", c.CompoundName, c.RetentionTime, c["CompoundGroup"])));
                // Naphthalene stays first and keeps its near-perfect score from the best hit.
                Assert.InRange(Compounds(session)[0].LibraryMatchScore, 99.9, 100.0);
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        [Fact]
        public void AppendMethodFromScanData_MergesCompoundsByName()
        {
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(new AppCommandContext());
            try
            {
                // The import gives compounds A, B and C. Appending the same scan data twice tests
                // the merge.
                session.ImportMethodFromAcquisition(DataPath("ThreeCompounds.d"));
                session.AppendMethodFromScanData(FullScan, Library);
                session.AppendMethodFromScanData(FullScan, Library);

                string[] names = Compounds(session).Select(c => c.CompoundName).OrderBy(n => n).ToArray();
                // The second append adds no rows: each of the six names appears once.
                Assert.Equal(new[] { "A", "B", "Biphenyl", "C", "Naphthalene", "Toluene" }, names);
                // Appending keeps C's retention time from the acquisition method, 4.5.
                Assert.Equal(4.5, Compounds(session).Single(c => c.CompoundName == "C").RetentionTime, 2);
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        [Fact]
        public void CompoundIdentification_DeconvolutesAndSearchesTheOpenSample()
        {
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(new AppCommandContext());
            try
            {
                session.CreateMethodFromScanData(FullScan, null);
                // The identification works on the sample opened by the create call above.
                ICompoundIdentification identification = session.CompoundIdentification;

                // With no time range all three components are found, with their RTs rounded to the
                // ones seen in the create test.
                Assert.Equal(new[] { 2.0, 2.803, 3.1 }, identification.RunDeconvolution().Select(c => Math.Round(c.AssignedRT, 3)));
                Assert.Equal(3, identification.ComponentCount);
                // 30 is the default minimum match score, as the missing-file case in the
                // configuration test also shows.
                Assert.Equal(30, identification.Configuration.MinMatchScore);
                // The range 2.5 to 3.5 leaves out the component at 2.0. ComponentCount then
                // reports the result of this latest run.
                Assert.Equal(new[] { 128.0, 154.0 }, identification.RunDeconvolution(2.5, 3.5).Select(c => c.LargestPeak.MZ));
                Assert.Equal(2, identification.ComponentCount);

                // Best hits: naphthalene (3) and biphenyl (4), each of the five library entries scored.
                Dictionary<Component, List<CandidateHit>> hits = identification.RunLibrarySearch(Library);
                Assert.Equal(new[] { 3, 4 }, hits.Values.Select(h => h[0].SpectrumId));
                // Every one of the five library entries is scored for each component, and the best
                // hit comes first.
                Assert.All(hits.Values, h => Assert.Equal(5, h.Count));

                // A configuration set by the host is kept by the next deconvolution: with more ions
                // required than a component has, nothing is searched.
                CompoundIdentificationParams config = new CompoundIdentificationParams { MinIonsRequiredForSearch = 7 };
                identification.Configuration = config;
                identification.RunDeconvolution();
                // The instance set by the host is kept and not replaced by a new default.
                Assert.Same(config, identification.Configuration);
                // With seven ions required, no component is searched, so every candidate list is
                // empty.
                Assert.All(identification.RunLibrarySearch(Library).Values, h => Assert.Empty(h));
            }
            finally
            {
                session.EndMethodSetup();
            }
        }

        [Fact]
        public void CompoundIdentificationParams_LoadsWithDefaultsAndWritesBack()
        {
            // A unique temporary folder, named with a hyphen-free GUID, keeps runs from colliding.
            string folder = Path.Combine(Path.GetTempPath(), "f4-" + Guid.NewGuid().ToString("N"));
            // Write() with no argument writes this file beside the program, so the finally block
            // deletes it.
            string besideProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CompoundIdentificationParams.CONFIG_XML_FILE);
            Directory.CreateDirectory(folder);
            try
            {
                string partial = Path.Combine(folder, "partial.xml");
                File.WriteAllText(partial, "<compoundIdentConfig><minMatchScore>55.5</minMatchScore></compoundIdentConfig>");
                // The values follow Describe's order. The partial file sets only the minimum
                // score; the other five keep their defaults 1, 3, 10, 4 and 0.1.
                Assert.Equal("55.5 1 3 10 4 0.1", Describe(new CompoundIdentificationParams(partial)));
                // A file that does not exist gives all defaults and raises no exception.
                Assert.Equal("30 1 3 10 4 0.1", Describe(new CompoundIdentificationParams(Path.Combine(folder, "missing.xml"))));

                // The loaded values are overridden after loading; MinMatchScore keeps the 55.5
                // from the file.
                CompoundIdentificationParams config = new CompoundIdentificationParams(partial)
                {
                    MaxCompoundsPerComponent = 3, MaxHitGroupLength = 2, MaxRelativeScoreDrop = 12.5, MinIonsRequiredForSearch = 5, RTMatchTolerance = 0.25,
                };
                string written = Path.Combine(folder, "written.xml");
                config.Write(written);
                Assert.Equal("55.5 3 2 12.5 5 0.25", Describe(new CompoundIdentificationParams(written)));

                // Write() writes beside the program, where a relative name is looked up.
                config.Write();
                // A relative name is resolved beside the program, so this reads back the file
                // written by Write().
                Assert.Equal("55.5 3 2 12.5 5 0.25", Describe(new CompoundIdentificationParams(CompoundIdentificationParams.CONFIG_XML_FILE)));
            }
            finally
            {
                File.Delete(besideProgram);
                // The recursive delete also removes partial.xml and written.xml.
                Directory.Delete(folder, true);
            }
        }

        private static string Describe(CompoundIdentificationParams p)
        {
            // The six values are joined in one fixed order, which the expected strings in the
            // configuration test follow.
            return string.Join(" ", p.MinMatchScore, p.MaxCompoundsPerComponent, p.MaxHitGroupLength, p.MaxRelativeScoreDrop,
                p.MinIonsRequiredForSearch, p.RTMatchTolerance);
        }

        private static string DataPath(string name)
        {
            // Three levels up from the base directory lead to the data folder under tests.
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data", name));
        }

        private static List<QuantitationDataSet.TargetCompoundRow> Compounds(MethodSetupSession session)
        {
            // All target compound rows of the method are returned, as a list the assertions can
            // index and query.
            return session.MethodDataSet.TargetCompound.Select().Cast<QuantitationDataSet.TargetCompoundRow>().ToList();
        }

        /// <summary>
        /// Subscribes to the context's analysis events as a host does: "Name total|step: target".
        /// </summary>
        private static List<string> RecordEvents(AppCommandContext context)
        {
            List<string> events = new List<string>();
            // Each part is added only when present. TotalSteps 16 with no step and no target gives
            // "DeconvolutionStart 16". Step 6 with target "Processing MZ = 91.0" gives
            // "DeconvolutionStep 6: Processing MZ = 91.0".
            EventHandler<AnalysisEventArgs> Record(string name)
            {
                return (sender, e) => events.Add(name + (e.TotalSteps >= 0 ? " " + e.TotalSteps : "") + (e.Step >= 0 ? " " + e.Step : "") +
                    (e.Target != null ? ": " + e.Target : ""));
            }
            // All six events write into one list, so their order shows the order in which they
            // were raised.
            context.DeconvolutionStart += Record("DeconvolutionStart");
            context.DeconvolutionStep += Record("DeconvolutionStep");
            context.DeconvolutionEnd += Record("DeconvolutionEnd");
            context.CompoundIdentificationStart += Record("CompoundIdentificationStart");
            context.CompoundIdentificationStep += Record("CompoundIdentificationStep");
            context.CompoundIdentificationEnd += Record("CompoundIdentificationEnd");
            return events;
        }
    }
}
