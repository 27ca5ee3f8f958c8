/*
 * Builds the target compounds of a quantitative method from one sample's data, in one of three
 * ways. For full-scan data it deconvolutes the run into components, picks each component's ions,
 * checks them against extracted chromatograms to form a target row with qualifiers, and later
 * names those rows from library search hits. For MRM and SIM data it turns the file's transitions
 * or ions directly into compound rows and skips any the method already targets. State is shared
 * through fields: RunDeconvolution fills the component list and reloads the search configuration,
 * CreateMethodFromScanData maps each surviving component to its row, and RunLibrarySearch stores
 * the hits and the search object that IdentifyCompounds reads, so these must run in that order.
 * All edits go through the session's method data set, wrapped in BeginChange and EndChange.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using Agilent.CommandContext;
using AgilentLCMS.DataAccess.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Methods for automatically selecting the ions and target 
    /// compounds for a quantitative method.
    /// </summary>
    public class AutoSetupAssistant : ICompoundIdentification, IDisposable
    {
        // ---- Member Variables ----

        private CompoundSetup compoundSetup;

        // deconvoluted peaks
        private List<Component> deconvolutionResults;

        // Mapping between each Component and its corresponding compound 
        // created in the method
        private Dictionary<Component, QuantitationDataSet.TargetCompoundRow> componentTable;

        // search results of each "Component"
        private Dictionary<Component, List<CandidateHit>> searchResults;

        // Set of rules for picking the target ions from a cluster
        private IonSelectionRules ionSelectionRules;

        // Manager class for performing the library searches
        private DotProductSearch dps;

        // Library search parameters built from method and internal defaults.
        private CompoundIdentificationParams config;

        // If the configuration is entirely defined from outside the class.
        private bool externallyDefinedParams;

        /// <summary>
        /// Number formats for m/z and retention time, read from the command context in the
        /// constructor. They are static, so every instance, including the static
        /// GetComponentString, uses the formats of the most recently constructed instance.
        /// </summary>
        private static string mzFormat;
        private static string rtFormat;

        //---- Constructors, and deconstructors ----
        // Construction and initialization:
        internal AutoSetupAssistant(CompoundSetup compoundSetup)
        {
            this.compoundSetup = compoundSetup;

            // componentTable starts out empty rather than null, so Dispose can clear it even if no
            // method has run; RunDeconvolution later replaces it with a fresh map.
            componentTable = new Dictionary<Component, QuantitationDataSet.TargetCompoundRow>();

            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;
            this.ionSelectionRules = new IonSelectionRules();

            mzFormat = dataSet.CommandContext.NumberFormat.GetFormat(NumericColumnCategory.Mass);
            rtFormat = dataSet.CommandContext.NumberFormat.GetFormat(NumericColumnCategory.RetTime);
        }

        /// <summary>
        /// Clears and drops the component, mapping and hit collections and disposes the
        /// DotProductSearch kept from the last library search; after this the fields are null and
        /// the instance cannot run another identification.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed objects
                this.componentTable.Clear();
                this.componentTable = null;

                // deconvolutionResults and searchResults stay null until RunDeconvolution and
                // RunLibrarySearch first run, hence the null checks here but not for
                // componentTable.
                if (this.deconvolutionResults != null)
                {
                    this.deconvolutionResults.Clear();
                    this.deconvolutionResults = null;
                }

                if (this.searchResults != null)
                {
                    this.searchResults.Clear();
                    this.searchResults = null;
                }

                // dps may be null if an attempt to obtain it failed.
                if (this.dps != null)
                {
                    this.dps.Dispose();
                }
            }
        }

        /// <summary>
        /// Number of components kept from the last deconvolution, or 0 before any has run; after
        /// CreateMethodFromScanData it excludes components whose target peak failed verification.
        /// </summary>
        public int ComponentCount
        {
            get { return this.deconvolutionResults != null ? this.deconvolutionResults.Count : 0; }
        }

        public CompoundIdentificationParams Configuration
        {
            get { return this.config; }
            // A null value is ignored. A non-null value marks the parameters as external, so
            // RunDeconvolution keeps them instead of reloading CompoundIdentificationParams from
            // its default file on every run.
            set
            {
                if (value != null)
                {
                    this.config = value;
                    this.externallyDefinedParams = true;
                }
            }
        }

        //---- Methods ----

        internal void CreateMethodFromScanData(string sampleDirPath)
        {
            // Full-scan path: wipes the method and cached data, opens the sample, deconvolutes the
            // whole run and turns each component into a compound row. The component-to-row map
            // built here is what IdentifyCompounds later uses to name rows, so this must run
            // before it.
            MethodSetupSession session = compoundSetup.MethodSetupSession;
            MethodDataSet dataSet = session.MethodDataSet;

            try
            {
                dataSet.ClearMethod();
                this.compoundSetup.ClearCachedData(true);
                this.compoundSetup.CreateDataAccessForSampleFile(sampleDirPath);

                dataSet.BeginChange();

                // Run deconvolution, then create compounds for all Components remaining after
                // culling Components with a low ion peak count.  Save off the compounds created
                // for each Component so we can use them for library searches later.
                RunDeconvolution();
                // Rejected components are collected and removed after the loop, because removing
                // from a List during its own foreach throws; removing them keeps RunLibrarySearch
                // from searching components that have no row in componentTable.
                List<Component> compsToRemove = new List<Component>();
                foreach (Component component in this.deconvolutionResults)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow = CreateCompoundFromComponent(component);
                    if (compoundRow != null)
                    {
                        this.componentTable.Add(component, compoundRow);
                    }
                    else
                    {
                        compsToRemove.Add(component);
                    }
                }
                foreach (Component component in compsToRemove)
                {
                    this.deconvolutionResults.Remove(component);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to create method from scan data: " + e.Message);
                throw;
            }
            finally
            {
                // Runs whether or not an exception escaped, so rows added before a failure are
                // still committed by AcceptChanges and the change block opened above is closed.
                dataSet.AcceptChanges();
                dataSet.EndChange();
            }
        }

        internal void CreateMethodFromMRMData(string sampleDirPath)
        {
            MethodSetupSession session = compoundSetup.MethodSetupSession;
            MethodDataSet dataSet = session.MethodDataSet;

            try
            {
                // ClearCachedData gets false here, where the scan path passes true, and the method
                // itself is not cleared, so existing compounds remain and
                // CreateCompoundsFromMRMTransitions uses them to skip precursors already covered.
                compoundSetup.ClearCachedData(false);

                Dictionary<string, Transition> trs = MakeMRMTransitionTableFromSampleData();

                dataSet.BeginChange();
                // The work sits in a finally block behind an empty try; on the .NET Framework a
                // thread abort is deferred until a running finally block completes, so compound
                // creation is not interrupted partway by one.
                try // finally
                {
                }
                finally
                {
                    CreateCompoundsFromMRMTransitions(trs);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to create method from MRM data: " + e.Message);
                throw;
            }
            finally
            {
                dataSet.EndChange();
            }
        }

        private Dictionary<string, Transition> MakeMRMTransitionTableFromSampleData()
        {
            // Collects every MRM transition in the loaded file, keyed by Transition.Key, so a
            // transition reported more than once is stored only once.
            Dictionary<string, Transition> trs = new Dictionary<string, Transition>();

            // Note: It is possible to create compounds from MRM data where future data 
            // files have targeted MRM transitions, but this is not supported in the
            // legacy instrument data system so we don't plan to support it here.
            MSScanType scanType = MSScanType.MultipleReaction;

            IDataAccess dataAccess = compoundSetup.DataAccess.CoreDataAccess;
            IndexedData.IndexedDataAccess idxDataAccess = dataAccess as IndexedData.IndexedDataAccess;

            if (idxDataAccess != null)
            {
                // Indexed data is walked by polarity, then precursor (selected) m/z, then product
                // m/z. The selected m/z list is fetched without a polarity, so each precursor is
                // queried under every polarity the file reports for MRM scans.
                foreach (IonPolarity polarity in idxDataAccess.GetPolarities(scanType))
                {
                    List<double> selectedMzs = idxDataAccess.GetSelectedMZs(scanType);
                    foreach (double selectedMz in selectedMzs)
                    {
                        List<double> mzs = idxDataAccess.GetMZs(scanType, polarity, selectedMz);
                        foreach (double mz in mzs)
                        {
                            Transition tr = new Transition(scanType, polarity, selectedMz, mz);

                            // Exclude duplicate transitions
                            string key = tr.Key;
                            if (!trs.ContainsKey(key))
                            {
                                trs.Add(tr.Key, tr);
                            }
                        }
                    }
                }
            }
            else
            {
                // Fallback: MSD file. 
                // Note that this method does not report any MRM transitions, but at least
                // it prevents a crash.
                IRange[] mrms = dataAccess.FileInformation.MSScanFileInformation.MRMTransitions;
                IonPolarity polarity = dataAccess.FileInformation.MSScanFileInformation.IonPolarity;
                foreach (IRange range in mrms)
                {
                    // Each range's Start is used as the precursor m/z and its End as the product
                    // m/z.
                    Transition tr = new Transition(scanType, polarity, range.Start, range.End);
                    string key = tr.Key;
                    if (!trs.ContainsKey(key))
                    {
                        trs.Add(tr.Key, tr);
                    }
                }
            }

            return trs;
        }

        private void CreateCompoundsFromMRMTransitions(Dictionary<string, Transition> transitionTable)
        {
            // Transitions already in the method, from existing MRM compounds and their qualifiers,
            // are grouped by precursor m/z. A precursor present in that set is skipped entirely,
            // even if some of its product ions are new. Matching is exact equality on the double
            // precursor value.
            Dictionary<string, Transition> foundIonsTable = MakeFoundIonTransitionTable(MSScanType.MultipleReaction);
            Dictionary<double, List<Transition>> foundIonsByPrecursorMz = GetTransitionsByPrecursorMZ(foundIonsTable);
            Dictionary<double, List<Transition>> transitionsByPrecursorMz = GetTransitionsByPrecursorMZ(transitionTable);

            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;

            // One unused ID is found up front and then incremented for each new compound, so the
            // new compounds take consecutive IDs starting from that value.
            short compoundId = dataSet.FindUnusedCompoundID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);
            IRange acqTimeRange = compoundSetup.DataAccess.GetChromatographicRange();
            RangeCollection timeSegments = compoundSetup.DataAccess.GetTimeSegmentRanges();

            try
            {
                // This change block nests inside the one opened by CreateMethodFromMRMData; the
                // BeginChange here is paired with the EndChange in this method's finally.
                dataSet.BeginChange();

                foreach (double precursorMz in transitionsByPrecursorMz.Keys)
                {
                    if (!foundIonsByPrecursorMz.ContainsKey(precursorMz))
                    {
                        List<Transition> transitions = transitionsByPrecursorMz[precursorMz];
                        if (transitions.Count > 0)
                        {
                            // The first transition of a precursor becomes the target and the rest
                            // become qualifiers, capped at 10. For example, a precursor with 4
                            // transitions gives one compound with qualifiers 0, 1 and 2; one with
                            // 15 gives qualifiers 0 through 9, and the remaining four transitions
                            // are not used.
                            Transition targetTransition = transitions[0];
                            QuantitationDataSet.TargetCompoundRow compoundRow = compoundSetup.CreateCompoundRowFromSampleData(compoundId, targetTransition, acqTimeRange, timeSegments);
                            if (transitions.Count > 1)
                            {
                                int qualifiers = transitions.Count - 1;
                                qualifiers = Math.Min(qualifiers, 10);
                                for (short q = 0; q < qualifiers; ++q)
                                {
                                    Transition qualifierTransition = transitions[q + 1];
                                    compoundSetup.CreateQualifierRowFromSampleData(q, compoundRow, qualifierTransition);
                                }
                            }
                            // The ID advances only when a compound was created; skipped precursors
                            // use up no ID.
                            ++compoundId;
                        }
                    }
                }
            }
            finally
            {
                dataSet.EndChange();
            }
        }
        internal void CreateMethodFromSIMData(string sampleDirPath)
        {
            MethodSetupSession session = compoundSetup.MethodSetupSession;
            MethodDataSet dataSet = session.MethodDataSet;

            try
            {
                // As in the MRM path, only cached data is cleared; existing SIM compounds stay in
                // the method, and their ions are excluded in CreateCompoundsFromSIMIons.
                compoundSetup.ClearCachedData(false);

                Dictionary<IonPolarity, List<double>> ionTable = MakeSIMIonTableFromSampleData();

                dataSet.BeginChange();
                // Same empty try, with the work in finally, as in CreateMethodFromMRMData.
                try // finally
                {
                }
                finally
                {
                    CreateCompoundsFromSIMIons(ionTable);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to create method from SIM data: " + e.Message);
                throw;
            }
            finally
            {
                dataSet.EndChange();
            }
        }

        private Dictionary<IonPolarity, List<double>> MakeSIMIonTableFromSampleData()
        {
            // Maps each polarity reported for SIM scans to its list of monitored m/z values; the
            // file-information fallback yields a single entry for the file's one polarity.
            Dictionary<IonPolarity, List<double>> ionTable = new Dictionary<IonPolarity, List<double>>();

            IDataAccess dataAccess = compoundSetup.DataAccess.CoreDataAccess;
            IndexedData.IndexedDataAccess idxDataAccess = dataAccess as IndexedData.IndexedDataAccess;

            if (idxDataAccess != null)
            {
                foreach (IonPolarity polarity in idxDataAccess.GetPolarities(MSScanType.SelectedIon))
                {
                    // In SIM ScanType SelectedMZ values are all 0, we will get the full list of unique SIM ions.
                    List<double> traceMass = idxDataAccess.GetMZs(MSScanType.SelectedIon, polarity, 0);
                    ionTable.Add(polarity, traceMass);
                }
            }
            else
            {
                // Fallback: MSD file
                double[] traceIons = dataAccess.FileInformation.MSScanFileInformation.SIMIons;
                IonPolarity polarity = dataAccess.FileInformation.MSScanFileInformation.IonPolarity;
                // The array is copied into a new List, so later changes to the table's lists do
                // not alter the file information's array.
                ionTable.Add(polarity, new List<double>(traceIons));
            }

            return ionTable;
        }

        private Dictionary<string, Transition> MakeFoundIonTransitionTable(MSScanType scanType)
        {
            // Builds the set of transitions the method already targets for one scan type, so that
            // MRM and SIM creation can skip them. Both each compound's own ion and its qualifiers'
            // ions are included.
            Dictionary<string, Transition> foundIonTable = new Dictionary<string, Transition>();

            // Compound rows store the scan type as text, so the MSScanType is converted with
            // Enums.ToScanType and compared by its string form.
            string scanTypeStr = Enums.ToScanType(scanType).ToString();

            // Build a TransitionCollection from the loaded compounds
            DataRow[] cmpdRows = compoundSetup.MethodSetupSession.MethodDataSet.TargetCompound.Select();
            foreach (DataRow row in cmpdRows)
            {
                QuantitationDataSet.TargetCompoundRow cmpdRow = (QuantitationDataSet.TargetCompoundRow)row;
                // Rows missing any of m/z, selected m/z, polarity or scan type, or having a
                // different scan type, add nothing, and neither do their qualifiers.
                if (!cmpdRow.IsMZNull() &&
                    !cmpdRow.IsSelectedMZNull() &&
                    !cmpdRow.IsIonPolarityNull() &&
                    !cmpdRow.IsScanTypeNull() &&
                    cmpdRow.ScanType == scanTypeStr)
                {
                    // Enum.Parse throws if the stored polarity text is not an IonPolarity name,
                    // which ends building the whole table.
                    IonPolarity polarity = (IonPolarity)Enum.Parse(typeof(IonPolarity), cmpdRow.IonPolarity);

                    // Add found ion for each target compound
                    double precursorMz = cmpdRow.SelectedMZ;
                    double productMz = cmpdRow.MZ;
                    Transition cpdTr = new Transition(scanType, polarity, precursorMz, productMz);
                    string key = cpdTr.Key;
                    if (!foundIonTable.ContainsKey(key))
                    {
                        foundIonTable.Add(key, cpdTr);
                    }

                    // Add found ion for each qualifier
                    foreach (QuantitationDataSet.TargetQualifierRow qlRow in cmpdRow.GetTargetQualifierRows())
                    {
                        // Qualifier rows carry no polarity here; the parent compound's polarity is
                        // used for their transitions.
                        if (!qlRow.IsMZNull() && !qlRow.IsSelectedMZNull())
                        {
                            precursorMz = qlRow.SelectedMZ;
                            productMz = qlRow.MZ;
                            Transition qTr = new Transition(scanType, polarity, precursorMz, productMz);
                            string qualKey = qTr.Key;
                            if (!foundIonTable.ContainsKey(qualKey))
                            {
                                foundIonTable.Add(qualKey, qTr);
                            }
                        }
                    }
                }
            }

            return foundIonTable;
        }

        private Dictionary<double, List<Transition>> GetTransitionsByPrecursorMZ(Dictionary<string, Transition> trs)
        {
            // Groups transitions by exact precursor m/z. For example, transitions 250.1>91,
            // 250.1>65 and 300.2>120 give two keys: 250.1 with two transitions and 300.2 with one.
            // Order within each list follows the enumeration of the input dictionary's values.
            Dictionary<double, List<Transition>> transitionsByPrecursorMZ = new Dictionary<double, List<Transition>>();
            foreach (Transition tr in trs.Values)
            {
                double precMz = tr.PrecursorMz;
                if (transitionsByPrecursorMZ.ContainsKey(precMz))
                {
                    transitionsByPrecursorMZ[precMz].Add(tr);
                }
                else
                {
                    List<Transition> transitions = new List<Transition>();
                    transitions.Add(tr);
                    transitionsByPrecursorMZ.Add(precMz, transitions);
                }
            }
            return transitionsByPrecursorMZ;
        }

        private void CreateCompoundsFromSIMIons(Dictionary<IonPolarity, List<double>> ionTable)
        {
            // The found-ion set is built for SelectedIon compounds, and the SIM transitions below
            // are compared with it by Transition.Key, so an ion already targeted gets no new
            // compound.
            Dictionary<string, Transition> foundIonsTable = MakeFoundIonTransitionTable(MSScanType.SelectedIon);

            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;

            short compoundId = dataSet.FindUnusedCompoundID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);
            IRange acqTimeRange = compoundSetup.DataAccess.GetChromatographicRange();
            RangeCollection timeSegments = compoundSetup.DataAccess.GetTimeSegmentRanges();

            try
            {
                dataSet.BeginChange();

                foreach (IonPolarity polarity in ionTable.Keys)
                {
                    List<double> mzList = ionTable[polarity];
                    foreach (double mz in mzList)
                    {
                        // SIM transitions are built from polarity and m/z only; each new ion
                        // becomes its own compound with no qualifiers.
                        Transition cpdTr = new Transition(polarity, mz);
                        string key = cpdTr.Key;
                        if (!foundIonsTable.ContainsKey(key))
                        {
                            compoundSetup.CreateCompoundRowFromSampleData(compoundId, cpdTr, acqTimeRange, timeSegments);
                            ++compoundId;
                        }
                    }
                }
            }
            finally
            {
                dataSet.EndChange();
            }
        }

        internal Dictionary<string, Transition> GetTransitionsFromData()
        {
            // Merges the file's MRM transitions and SIM ions into one keyed table. MRM entries go
            // in first, and a SIM transition is added only if its key is not already present.
            Dictionary<string, Transition> trs = MakeMRMTransitionTableFromSampleData();

            Dictionary<IonPolarity, List<double>> ions = MakeSIMIonTableFromSampleData();
            foreach (IonPolarity polarity in ions.Keys)
            {
                foreach (double m in ions[polarity])
                {
                    Transition simTransition = new Transition(polarity, m);
                    string key = simTransition.Key;
                    if (!trs.ContainsKey(key))
                    {
                        trs.Add(key, simTransition);
                    }
                }
            }

            return trs;
        }

        /// <summary>
        /// Deconvolutes over the full chromatographic range of the loaded data.
        /// </summary>
        public List<Component> RunDeconvolution()
        {
            // Select the entire acquisition time range
            IRange chromatographicRange = compoundSetup.DataAccess.GetChromatographicRange();

            return RunDeconvolution(chromatographicRange.Start, chromatographicRange.End);
        }

        public List<Component> RunDeconvolution(double rtMin, double rtMax)
        {
            // The results replace both the component list and the component-to-row map, so any
            // mapping from an earlier run is lost, and IdentifyCompounds then works only with rows
            // created after this run.
            MethodSetupSession session = compoundSetup.MethodSetupSession;
            // Any exception in this block, including one raised in the callbacks, is rethrown as
            // ApplicationCommandException carrying only its message, so callers see a single
            // exception type but not the original stack.
            try
            {
                // Clear previous results.
                this.deconvolutionResults = new List<Component>();
                this.componentTable = new Dictionary<Component, QuantitationDataSet.TargetCompoundRow>();

                IDataAccess dataAccess = compoundSetup.DataAccess.CoreDataAccess;
                // Indexed data gets the QuantCoreAlgoFactory; any other data access gets the
                // CoreAlgorithmFactory.
                ICoreAlgorithmFactory coreAlgoFactory = (dataAccess is IndexedData.IndexedDataAccess ? new QuantCoreAlgoFactory() : (ICoreAlgorithmFactory)new CoreAlgorithmFactory());
                ChromData chromSource = new ChromData(dataAccess, coreAlgoFactory);

                try
                {
                    // Setup deconvolution notification callbacks
                    chromSource.DeconvolutionStarting +=
                        new DeconvolutionStartingEventHandler(this.DeconvolutionStartingEventHandler);
                    chromSource.DeconvolutionStepDone +=
                        new DeconvolutionStepDoneEventHandler(this.DeconvolutionStepDoneEventHandler);

                    // Deconvolution settings are loaded from QuantDeconvolutionConfig.XML and then
                    // narrowed to the requested retention-time window.
                    ComponentPerceptionParams p = new ComponentPerceptionParams("QuantDeconvolutionConfig.XML");
                    p.ChromRangeLow = rtMin;
                    p.ChromRangeHigh = rtMax;
                    // Unless the caller has set Configuration, the identification parameters are
                    // reloaded from the default file on every run. RunLibrarySearch and
                    // IdentifyCompounds read this.config, so they need a deconvolution run first.
                    if (this.externallyDefinedParams == false || this.config == null)
                    {
                        this.config = new CompoundIdentificationParams(CompoundIdentificationParams.CONFIG_XML_FILE);
                    }

                    this.deconvolutionResults = chromSource.RunDeconvolution(p);

                }// try 

                finally
                {
                    // Remove callbacks
                    chromSource.DeconvolutionStarting -=
                        new DeconvolutionStartingEventHandler(this.DeconvolutionStartingEventHandler);
                    // Removing with a new delegate instance works because delegates compare equal
                    // by target and method, so these lines undo the two subscriptions above even
                    // when deconvolution threw, and ChromData keeps no handler pointing at this
                    // instance.
                    chromSource.DeconvolutionStepDone -=
                        new DeconvolutionStepDoneEventHandler(this.DeconvolutionStepDoneEventHandler);
                }

                return this.deconvolutionResults;

            }// try
            catch (Exception e)
            {
                // Rethrow a CommandException with localized message
                throw new ApplicationCommandException(e.Message);
            }

            finally
            {
                // The end notification is sent whether or not deconvolution completed.
                session.NotifyDeconvolutionEnd();
            }
        }

        internal void IdentifyCompounds(String libraryName)
        {
            // Precondition: CreateMethodFromScanData has run, so every searched component has a
            // row in componentTable; a component without one makes the lookup below throw
            // KeyNotFoundException.
            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;

            try
            {
                dataSet.BeginChange();

                RunLibrarySearch(libraryName);
                // The library comes from the DotProductSearch that RunLibrarySearch has just
                // created, so it is only available after that call.
                INistLibrarySearch nistLibSearch = this.dps.Library;
                foreach (Component comp in this.searchResults.Keys)
                {
                    // Set the compound's name, CAS number, and match score based on 
                    // identification results, if any.
                    QuantitationDataSet.TargetCompoundRow cmpdRow = componentTable[comp];
                    List<CandidateHit> hitList = searchResults[comp];
                    // A component with no hits keeps its row under its generic Compound_N name.
                    if (hitList != null && hitList.Count > 0)
                    {
                        // The row is removed when the best hit scores below MinMatchScore, or when
                        // MaxCompoundsPerComponent is zero or less. With MinMatchScore 70, for
                        // example, a top hit of 65 removes the compound and a top hit of 82 names
                        // it.
                        if (hitList[0].MatchFactor < this.config.MinMatchScore || this.config.MaxCompoundsPerComponent <= 0)
                        {
                            dataSet.TargetCompound.RemoveTargetCompoundRow(cmpdRow);
                        }
                        else
                        {
                            LibraryCompoundInfo prevCompoundInfo = nistLibSearch.GetCompoundInfo(hitList[0].SpectrumId);
                            SetCompoundInfo(cmpdRow, prevCompoundInfo, hitList[0]);

                            // Find up to N-1 alternate hits that have a score higher than the minimum,
                            // and whose relative score is less than the configured maximum relative score,
                            // and which are of a different compound type (i.e. keep only the highest scored
                            // among multiple matches of the same type).
                            CandidateHit[] altHits = SelectAlternateHits(hitList, prevCompoundInfo, nistLibSearch);
                            // The group name is set on the primary row before the alternates are
                            // made from it, so the primary and its alternates are tied to the
                            // primary's RT and target m/z.
                            if (altHits.Length > 0)
                            {
                                DefineCompoundGroup(cmpdRow);
                                for (int j = 0; j < altHits.Length; ++j)
                                {
                                    LibraryCompoundInfo compoundInfo = nistLibSearch.GetCompoundInfo(altHits[j].SpectrumId);
                                    CreateAlternateCompound(cmpdRow, compoundInfo, altHits[j]);
                                }
                            }
                        }
                    }
                }

                // Runs only after every component has been named, so compounds sharing a CAS
                // number or name across different components are resolved over the whole method.
                EliminateDuplicateCompounds();

            }
            catch (Exception e)
            {
                Trace.WriteLine("Compound identification failed: " + e.Message);
                throw;
            }
            finally
            {
                dataSet.EndChange();
            }
        }

        public Dictionary<Component, List<CandidateHit>> RunLibrarySearch(String libraryName)
        {
            MethodSetupSession session = compoundSetup.MethodSetupSession;
            // Needs RunDeconvolution to have set deconvolutionResults and config. Every component
            // gets an entry in searchResults, even an unsearched one, so IdentifyCompounds visits
            // each of them.
            DateTime dtStart = DateTime.Now;

            try
            {
                session.NotifyCompoundIdentificationStart(this.deconvolutionResults.Count);

                // Clear previous results.
                this.searchResults = new Dictionary<Component, List<CandidateHit>>();

                // Search settings come from LibrarySearchParams.xml, and the library format is
                // inferred from the library name.
                LibrarySearchParams sp = new LibrarySearchParams("LibrarySearchParams.xml");

                // Create the DotProductSearch object
                MSLibraryFormat libraryFormat = LibraryManager.InferLibraryFormat(libraryName);
                // A new DotProductSearch is created for every search call, and IdentifyCompounds
                // uses its Library afterwards. The previous one is released first.
                if (this.dps != null)
                {
                    this.dps.Dispose();
                }
                this.dps = new DotProductSearch(libraryName, libraryFormat, sp);

                // Perform a library search of each deconvolution result against the specified library.
                int i = 0;
                foreach (Component comp in this.deconvolutionResults)
                {
                    // Components with fewer than MinIonsRequiredForSearch ion peaks are not
                    // searched and get an empty hit list, which leaves their rows unnamed.
                    List<CandidateHit> hitList = comp.IonPeakCount >=
                        this.config.MinIonsRequiredForSearch ? this.dps.Search(comp) : new List<CandidateHit>();
                    this.searchResults.Add(comp, hitList);

                    // Progress steps are numbered from 0 in component order and labelled with the
                    // component's RT and largest-peak m/z.
                    session.NotifyCompoundIdentificationStep(i++, GetComponentString(comp));
                }

                // The elapsed time is passed, together with all components and hits, to the search
                // object's debug output.
                TimeSpan deltaTime = DateTime.Now - dtStart;
                this.dps.DebugWriteSearchResults(this.deconvolutionResults, this.searchResults, deltaTime);

                return this.searchResults;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Library search failed: " + e.Message);
                throw;
            }
            finally
            {
                // The end notification is sent whether the search finished or failed.
                session.NotifyCompoundIdentificationEnd();
            }
        }

        private void DeconvolutionStartingEventHandler(object sender, DeconvolutionStartingEventArgs evtArgs)
        {
            if (evtArgs != null)
            {
                // Passes the total number of deconvolution steps to the session so it can report
                // progress.
                compoundSetup.MethodSetupSession.NotifyDeconvolutionStart(evtArgs.NumSteps);
            }
        }

        private void DeconvolutionStepDoneEventHandler(object sender, DeconvolutionStepDoneEventArgs evtArgs)
        {
            if (evtArgs != null)
            {
                // Each step reports its m/z to one decimal; 123.456, for example, appears as
                // Processing MZ = 123.5. The text is formatted with the current culture, so the
                // decimal separator follows it.
                compoundSetup.MethodSetupSession.NotifyDeconvolutionStep(evtArgs.Step,
                    string.Format("Processing MZ = {0:F1}", evtArgs.MZ));
            }
        }

        QuantitationDataSet.TargetCompoundRow CreateCompoundFromComponent(Component component)
        {
            // Turns one component into a target compound row with qualifiers, or returns null if
            // the target ion has no verified peak. The row is added to the table before ions are
            // chosen and is removed again if the target fails verification.
            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;
            QuantitationDataSet.TargetCompoundRow targetCompoundRow;

            short compoundId = dataSet.FindUnusedCompoundID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);

            targetCompoundRow = dataSet.TargetCompound.NewTargetCompoundRow();
            targetCompoundRow.BatchID = MethodSetupSession.BatchID;
            targetCompoundRow.SampleID = MethodSetupSession.SampleID;
            targetCompoundRow.CompoundID = compoundId;
            dataSet.InitTargetCompoundRow(targetCompoundRow);
            // The default integrator depends on the chromatography type: LC uses the LC default,
            // and every other type uses the GC default.
            targetCompoundRow.Integrator = (compoundSetup.DataAccess.ChromatographyType == ChromatographyType.LC) ?
                MethodSetupConfig.DefaultIntegratorForLC : MethodSetupConfig.DefaultIntegratorForGC;
            targetCompoundRow.RetentionTime = component.AssignedRT;
            targetCompoundRow.PeakSelectionCriterion = PeakSelectionCriterion.TimeAndHeight.ToString();
            targetCompoundRow.ScanType = GetScanTypeForMethod();
            targetCompoundRow.IonPolarity = component.LargestPeak.Polarity.ToString();
            targetCompoundRow.CompoundType = CompoundType.Target.ToString();
            // TimeSegment defaults to 1 and becomes the 1-based index of a time segment containing
            // the component's RT. The loop does not stop at the first match, so where segments
            // share a boundary or overlap, the last containing segment wins; with no match the
            // value stays 1.
            targetCompoundRow.TimeSegment = 1;

            RangeCollection timeSegments = compoundSetup.DataAccess.GetTimeSegmentRanges();
            for (int i = 0; i < timeSegments.Count; ++i)
            {
                if (timeSegments[i].IsValueWithinRange(component.AssignedRT))
                {
                    targetCompoundRow.TimeSegment = i + 1; // TimeSegment numbering starts at 1
                }
            }

            // The name is taken from the row count before this row is added; with 3 rows already
            // in the table, the new row becomes Compound_4.
            targetCompoundRow.CompoundName = FormatCompoundName(dataSet);
            dataSet.TargetCompound.AddTargetCompoundRow(targetCompoundRow);

            // Apply rules to select target ions from the component
            List<IonPeak> ions = this.ionSelectionRules.SelectIons(component);

            // Update target and qualifier ions from selected ions
            double targetResponse = 0;
            double qualifierResponse = 0;
            short qualifierId = 0;

            // Response is peak height when the row's QuantitateByHeight is set and true; otherwise
            // it is area, and a null flag also counts as area.
            bool quantByHeight = !targetCompoundRow.IsQuantitateByHeightNull() && targetCompoundRow.QuantitateByHeight;

            foreach (IonPeak ion in ions)
            {
                // While targetResponse is still 0, each ion takes this branch, so an ion whose
                // response is 0 is replaced as target by the next ion, which is then verified
                // again.
                if (targetResponse <= 0)
                {
                    // Default (and first) peak will be the target peak.
                    targetCompoundRow.MZ = ion.MZ;
                    // When MzOfInterest is 0, the ion's own m/z is also stored as the selected
                    // m/z.
                    targetCompoundRow.SelectedMZ = (ion.MzOfInterest == 0 ? ion.MZ : ion.MzOfInterest);

                    targetResponse = (quantByHeight ? ion.Height : ion.Area);

                    // The row's m/z values and transition are updated before verification, which
                    // extracts the chromatogram from this row.
                    dataSet.UpdateTransition(targetCompoundRow);

                    if (VerifyTargetPeak(component, targetCompoundRow))
                    {
                        // Update chromatogram area in the method.
                        compoundSetup.UpdateIonResponseTable(targetCompoundRow, targetResponse, targetResponse);
                    }
                    else
                    {
                        // The compound ions were not found in the loaded sample data, 
                        // possibly because the ion start and stop times don't fall within the 
                        // specified compound start and stop range.
                        // Remove the bogus compound row from the method.
                        dataSet.TargetCompound.RemoveTargetCompoundRow(targetCompoundRow);
                        // Returning null tells CreateMethodFromScanData to drop the component; no
                        // qualifiers are processed once the target fails.
                        targetCompoundRow = null;
                        break;
                    }
                }
                else
                {
                    // Additional peaks are considered qualifiers.
                    QuantitationDataSet.TargetQualifierRow qualifierRow = dataSet.TargetQualifier.NewTargetQualifierRow();
                    qualifierRow.BatchID = MethodSetupSession.BatchID;
                    qualifierRow.SampleID = MethodSetupSession.SampleID;
                    qualifierRow.CompoundID = compoundId;
                    // qualifierId advances even for qualifiers that are removed later, so the kept
                    // qualifier IDs can have gaps, such as 0 and 2.
                    qualifierRow.QualifierID = qualifierId++;
                    MethodDataSet.InitTargetQualifierRow(qualifierRow);

                    qualifierRow.MZ = ion.MZ;
                    qualifierRow.SelectedMZ = (ion.MzOfInterest == 0 ? ion.MZ : ion.MzOfInterest);

                    qualifierResponse = (quantByHeight ? ion.Height : ion.Area);

                    // Relative response is a percentage of the target response; a target area of
                    // 2000 and a qualifier area of 500 give 25.
                    qualifierRow.RelativeResponse = (100 * qualifierResponse) / targetResponse;

                    dataSet.UpdateTransition(qualifierRow);

                    // Add qualifier for now, since EIC extraction in the Immediate window may require 
                    // access to the method's qualifiers.
                    dataSet.TargetQualifier.AddTargetQualifierRow(qualifierRow);

                    // A qualifier is kept only if a peak in its own chromatogram spans the ion's
                    // interpolated RT.
                    if (VerifyQualifierPeak(qualifierRow, ion.InterpolatedRT))
                    {
                        // Update chromatogram area in the method.
                        compoundSetup.UpdateIonResponseTable(qualifierRow, qualifierResponse, qualifierResponse);
                    }
                    else
                    {
                        dataSet.TargetQualifier.RemoveTargetQualifierRow(qualifierRow);
                    }
                }

            } // foreach

            // If SelectIons returns no ions, the row is returned with no target m/z set and still
            // counts as kept.
            return targetCompoundRow;
        }

        private bool VerifyTargetPeak(Component component, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // Finds peaks in the target chromatogram with the compound's integrator and computes
            // S/N for them. It accepts only if the largest peak, by height or area, has S/N above
            // 5. Peaks with area 100 (S/N 12) and 400 (S/N 3) are rejected, because only the 400
            // peak is judged.
            bool peakFound = false;
            IChromatogram chrom = compoundSetup.DataAccess.GetCompoundChromatogram(compoundRow, false);
            IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
            IChromPeakList peakList = integrator.FindPeaks(chrom);
            if (peakList.Count > 0)
            {
                chrom.PeakList = peakList;
                RangeCollection noiseRegions = SNRCalculator.GetNoiseRegions(chrom);
                // Enum.Parse throws if NoiseAlgorithmType does not name a NoiseType value.
                NoiseType noiseAlgo = (NoiseType)Enum.Parse(typeof(NoiseType), compoundRow.NoiseAlgorithmType);
                double noiseMult = compoundRow.NoiseStandardDeviationMultiplier;
                SNRCalculator.ComputeSignalToNoise(chrom, noiseRegions, noiseAlgo, noiseMult);

                // Find the largest peak.
                IChromPeak targetPeak = null;
                double peakResponse;
                // Because the search starts at 0 and uses a strict >, a zero-response peak is
                // never chosen; if every response is 0, targetPeak stays null and the check fails.
                double largestResponse = 0;
                bool quantByHeight = compoundRow.QuantitateByHeight;
                foreach (IChromPeak peak in peakList)
                {
                    peakResponse = (quantByHeight ? peak.Height : peak.Area);
                    if (peakResponse > largestResponse)
                    {
                        largestResponse = peakResponse;
                        targetPeak = peak;
                    }
                }

                // If the largest peak we find has high enough S/N, call it good.
                peakFound = (targetPeak != null) && (targetPeak.SignalToNoise > 5);
            }

            return peakFound;
        }

        private bool VerifyQualifierPeak(
            QuantitationDataSet.TargetQualifierRow qualifierRow,
            double qualifierRT)
        {
            // Qualifier chromatograms are integrated with the parent compound's integrator
            // settings.
            QuantitationDataSet.TargetCompoundRow parentCompoundRow = qualifierRow.TargetCompoundRowParent;
            IChromatogram chrom = compoundSetup.DataAccess.GetQualifierChromatogram(qualifierRow, false);
            IIntegrator integrator = IntegratorFactory.GetIntegrator(parentCompoundRow);
            IChromPeakList peakList = integrator.FindPeaks(chrom);
            bool verified = false;
            foreach (IChromPeak peak in peakList)
            {
                // If a peak is found at the specified qualifier RT, then consider 
                // the qualifer to be verified.
                if (peak.StartX <= qualifierRT && qualifierRT < peak.EndX)
                {
                    verified = true;
                    break;
                }
            }

            return verified;
        }

        private void DefineCompoundGroup(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // The group text joins the row's RT and target m/z, formatted with the session's
            // number formats and the current UI culture, as RT=<rt>; BaseMZ=<mz>.
            StringBuilder groupName = new StringBuilder(64);
            groupName.Append("RT=");
            groupName.Append(compoundRow.RetentionTime.ToString(rtFormat, CultureInfo.CurrentUICulture));
            groupName.Append("; BaseMZ=");
            groupName.Append(compoundRow.MZ.ToString(mzFormat, CultureInfo.CurrentUICulture));

            compoundRow.CompoundGroup = groupName.ToString();
        }

        private CandidateHit[] SelectAlternateHits(List<CandidateHit> hitList, LibraryCompoundInfo prevCompoundInfo, INistLibrarySearch nistLibSearch)
        {
            // We need MaxCompoundsPerComponent-1 because we already used one 
            // hit to populate the default compound's name, CAS number, score.
            List<CandidateHit> secondaryHitList = new List<CandidateHit>(this.config.MaxCompoundsPerComponent);
            // Get first hit to compare subsequent compounds with
            CandidateHit topHit = hitList[0];

            // Remember each returned compound's unique key, so we don't add the
            // same compount multiple times for a single component.
            List<String> processedCompounds = new List<String>(hitList.Count);
            // Seeding the seen keys with the primary compound keeps any later hit for that same
            // compound out of the alternates.
            processedCompounds.Add(prevCompoundInfo.UniqueKey);

            // Walks the hits in order and stops at the first one below MinMatchScore or more than
            // MaxRelativeScoreDrop percent under the top hit, or once MaxCompoundsPerComponent-1
            // alternates are held. Consecutive hits matching the previous compound's name or
            // reference number lengthen the current run. A different compound ends the walk if
            // that run reached MaxHitGroupLength; otherwise it is added unless its key was already
            // seen.
            int hitGroupLength = 1;
            for (int i = 1; i < hitList.Count; ++i)
            {
                CandidateHit newHit = hitList[i];
                if (secondaryHitList.Count >= this.config.MaxCompoundsPerComponent - 1 ||
                     newHit.MatchFactor < this.config.MinMatchScore)
                {
                    // We have added the max number of hits for a group or have fallen below
                    // a match threshold, and can stop looking at hits.
                    break;
                }

                // Percentage drop from the top score: with a top hit of 90 and this hit at 72,
                // 100*(1-72/90) = 20, which passes a limit of 20 but not a limit of 15.
                double scoreDiffPercentage = 100 * (1 - newHit.MatchFactor / topHit.MatchFactor);
                if (scoreDiffPercentage > this.config.MaxRelativeScoreDrop)
                {
                    // We have fallen below the score differential threshold and can stop looking
                    // at hits.
                    break;
                }

                // Add up to N-1 alternate matches for a given component, as long as we 
                // have a good match, the entry is not the same compound or a similar reference number,
                // and we have not more than the configured number of hits for a match group.
                LibraryCompoundInfo newCompoundInfo = nistLibSearch.GetCompoundInfo(newHit.SpectrumId);
                // With MinMatchScore 70, MaxRelativeScoreDrop 20, MaxHitGroupLength 3,
                // MaxCompoundsPerComponent 3 and hits A 90, A 88, B 85, C 60: the second A
                // lengthens the run to 2; B differs and the run is under 3, so B is added and
                // becomes the compound compared against; C is below 70 and ends the walk, giving
                // [B]. With MaxHitGroupLength 2, B would end the walk and nothing would be
                // returned.
                if (newCompoundInfo.CompoundName == prevCompoundInfo.CompoundName ||
                     newCompoundInfo.ReferenceNumber == prevCompoundInfo.ReferenceNumber)
                {
                    ++hitGroupLength;
                }
                else
                {
                    if (hitGroupLength >= this.config.MaxHitGroupLength)
                    {
                        break;
                    }
                    if (!processedCompounds.Contains(newCompoundInfo.UniqueKey))
                    {
                        secondaryHitList.Add(newHit);
                        processedCompounds.Add(newCompoundInfo.UniqueKey);
                    }
                    // The compound compared against moves to this hit even when its key was
                    // already used, so later run counting follows the newest distinct compound.
                    prevCompoundInfo = newCompoundInfo;
                    hitGroupLength = 1;
                }
            }

            return secondaryHitList.ToArray();
        }

        private QuantitationDataSet.TargetCompoundRow CreateAlternateCompound(QuantitationDataSet.TargetCompoundRow compoundRow, LibraryCompoundInfo compoundInfo, CandidateHit candidateHit)
        {
            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;

            short batchId = compoundRow.BatchID;
            short sampleId = compoundRow.SampleID;
            short compoundId = dataSet.FindUnusedCompoundID(batchId, sampleId);

            // The alternate is a copy of the primary row under a new unused ID in the same batch
            // and sample; it then gets the hit's name, reference number and scores.
            QuantitationDataSet.TargetCompoundRow altCompoundRow = dataSet.CopyCompoundRow(compoundRow, compoundRow, batchId, sampleId, compoundId);

            altCompoundRow.CompoundName = compoundInfo.CompoundName;
            altCompoundRow.CASNumber = compoundInfo.ReferenceNumber;
            SaveCandidateHitInfo(altCompoundRow, candidateHit);

            return altCompoundRow;
        }

        private void SetCompoundInfo(QuantitationDataSet.TargetCompoundRow compoundRow, LibraryCompoundInfo compoundInfo, CandidateHit candidateHit)
        {
            compoundRow.CompoundName = compoundInfo.CompoundName;
            compoundRow.CASNumber = compoundInfo.ReferenceNumber;
            // A name that matches the deuterated pattern also changes the compound type to
            // Internal_Standard.
            if (IsDeuteratedCompound(compoundInfo.CompoundName))
            {
                compoundRow.ISTDFlag = true;	// normal standard, heavy/deuterated standard belongs to internalstandard and usually should not show up as the compound in the compoundlist
                compoundRow.CompoundType = CompoundType.Internal_Standard.ToString();
            }
            SaveCandidateHitInfo(compoundRow, candidateHit);
        }

        private void SaveCandidateHitInfo(QuantitationDataSet.TargetCompoundRow compoundRow, CandidateHit candidateHit)
        {
            compoundRow.LibraryMatchScore = candidateHit.MatchFactor;
            // Only positive values are stored for library RT, library retention index and target
            // retention index; a zero or negative value leaves the row's current value in place.
            if (candidateHit.LibraryRetentionTime > 0)
            {
                compoundRow.LibraryRetentionTime = candidateHit.LibraryRetentionTime;
            }
            if (candidateHit.LibraryRetentionIndex > 0)
            {
                compoundRow.LibraryRetentionIndex = candidateHit.LibraryRetentionIndex;
            }
            if (candidateHit.TargetRetentionIndex > 0)
            {
                compoundRow.RetentionIndex = candidateHit.TargetRetentionIndex;
            }
        }


        /// <summary>
        /// Remove duplicate compounds based on name or CAS number.
        /// </summary>
        private void EliminateDuplicateCompounds()
        {
            MethodDataSet dataSet = compoundSetup.MethodSetupSession.MethodDataSet;

            // Get all compounds in the method
            QuantitationDataSet.TargetCompoundRow[] targetCompounds = (QuantitationDataSet.TargetCompoundRow[])dataSet.TargetCompound.Select();
            // The rows are taken as an array first, so removing rows inside the loop does not
            // disturb it. The key is the CAS number when present and not empty, otherwise the
            // name, so a row with a CAS number and a row with only the same name are both kept.
            // For each key the higher LibraryMatchScore wins, and on a tie the later row replaces
            // the earlier one; two rows with CAS 50-00-0 scoring 80 and 86 leave only the 86 row.
            Dictionary<string, QuantitationDataSet.TargetCompoundRow> keptRowsByKey = new Dictionary<string, QuantitationDataSet.TargetCompoundRow>(targetCompounds.Length);
            foreach (QuantitationDataSet.TargetCompoundRow row in targetCompounds)
            {
                string cmpdName = row.GetCompoundName();
                string cas = (row.IsCASNumberNull()) ? null : row.CASNumber;
                string key = (cas != null  &&  cas != "") ? cas : cmpdName;
                
                if (keptRowsByKey.ContainsKey(key))
                {
                    // Determine if this item has a higher score than the existing item
                    QuantitationDataSet.TargetCompoundRow existingRow = keptRowsByKey[key];
                    if (existingRow.LibraryMatchScore > row.LibraryMatchScore)
                    {
                        dataSet.TargetCompound.RemoveTargetCompoundRow(row);
                    }
                    else
                    {
                        dataSet.TargetCompound.RemoveTargetCompoundRow(existingRow);
                        keptRowsByKey.Remove(key);
                        keptRowsByKey.Add(key, row);
                    }
                }
                else
                {
                    keptRowsByKey.Add(key, row);
                }
            }
        }

        private string GetScanTypeForMethod()
        {
            // Default to a 'Full Scan' method
            ScanType scanType = ScanType.Scan;

            // The matching method scan type is chosen only when the file reports exactly
            // ProductIon, NeutralLoss or SelectedIon; any other value, MultipleReaction included,
            // gives Scan.
            MSScanType fileScanTypes = compoundSetup.DataAccess.FileInformation.MSScanFileInformation.ScanTypes;

            if (fileScanTypes == MSScanType.ProductIon)
            {
                scanType = ScanType.ProductIon;
            }
            else if (fileScanTypes == MSScanType.NeutralLoss)
            {
                scanType = ScanType.NeutralLoss;
            }
            else if (fileScanTypes == MSScanType.SelectedIon)
            {
                scanType = ScanType.SIM;
            }

            return scanType.ToString();
        }

        /// <summary>
        /// Matches a hyphen, then d or D, then at least one digit anywhere in the name, because the
        /// pattern is not anchored: Toluene-d8 and Phenol-D5-x match, while d8-Toluene does not.
        /// </summary>
        private static readonly Regex sDeuteratedCompoundRegex = new Regex(@".*-(d|D)[0-9]+-?");

        private static bool IsDeuteratedCompound(String compoundName)
        {
            // Regex.IsMatch throws ArgumentNullException on a null name.
            return sDeuteratedCompoundRegex.IsMatch(compoundName);
        }

        private static string GetComponentString(Component component)
        {
            // The label comes from a resource format string filled with the component's RT and
            // largest-peak m/z, both formatted with the static formats and the current UI culture.
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string componentFormat = Properties.Resources.TargetStr_Component;
            return string.Format(culture, componentFormat, component.AssignedRT.ToString(rtFormat, CultureInfo.CurrentUICulture),
                component.LargestPeak.MZ.ToString(mzFormat, CultureInfo.CurrentUICulture));
        }

        public static string FormatCASNumber(int casNumber)
        {
            // Splits an integer into CAS form: the last digit, then the next two digits padded to
            // two, then the rest. For 1053 the check digit is 3, the remainder 105 gives a middle
            // of 5, padded to 05, and a first part of 1, so the result is 1-05-3; 50000 gives
            // 50-00-0.
            int checkDigit = casNumber % 10;
            casNumber = casNumber / 10;

            int midPiece = casNumber % 100;
            string midStr = midPiece.ToString(CultureInfo.InvariantCulture);
            string midDigits = (midPiece >= 10) ? midStr : ("0" + midStr);
            int firstPiece = casNumber / 100;

            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}", firstPiece, midDigits, checkDigit);
        }

        private string FormatCompoundName(MethodDataSet dataSet)
        {
            // Get the number of rows
            int compoundCount = dataSet.TargetCompound.Rows.Count + 1;
            return "Compound_" + compoundCount;
        }
    }
}
