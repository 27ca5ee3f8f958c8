/*
 * This class provides provides configurable parameter for compound
 * identification. User can modify these parmaeters using an XML file.
 * If a configuration variable cannot be loaded from the config file, a
 * default value is assigned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative {
    /// <summary>
    /// Provides user configurable parameters for compound identification.<br/>
    /// 
    /// The default configuration file is CompoundIdentConfig_Default.XML, which is located
    /// in the same directory as the quantitation application.
    /// </summary>
    public class CompoundIdentificationParams {

        /// <summary>
        /// A relative file name is resolved against XmlUtil.ExecDir in the constructor.
        /// </summary>
        public const string CONFIG_XML_FILE = "CompoundIdentConfig.XML";
        public const string DEFAULT_CONFIG_XML_FILE = "CompoundIdentConfig_Default.XML";

        // The ComponentSearch library cannot be used to accommodate different 
        // compound identification scenarios, because parameters of the library
        // do not change after initialization. User needs to restart the software
        // to use a different set of parameters.
        private const int MAX_COMPOUNDS_PER_COMPONENT = 1;
        private const int MAX_HIT_GROUP_LENGTH = 3;
        private const double MAX_RELATIVE_SCORE_DROP = 10;
        private const int MIN_IONS_REQUIRED_FOR_SEARCH = 4;
        private const double MIN_MATCH_SCORE = 30;
        private const double RT_MATCH_TOLERANCE = 0.1;  // minutes

        // The following is for setting hit peaks as compound peaks if method uses manual 
        // pk detection based on relative tic height.
        private const double RELATIVE_TIC_PEAK_THRESHOLD = 10;
        private const bool USE_RELATIVE_TIC_PEAK_THRESHOLD = false; // FALSE - match ALL detected pks to cmpds

        /// <summary>
        /// The two TIC-threshold fields are not set by Init, the loader or Write. They stay at
        /// their .NET defaults (0 and false) unless set through the properties.
        /// </summary>
        private int maxCompoundsPerComponent;
        private int maxHitGroupLength;
        private double maxRelativeScoreDrop;
        private int minIonsRequiredForSearch;
        private double minMatchScore;
        private double rtMatchTolerance;
        private double relativeTICPeakThreshold;
        private Boolean useRelativeTICPeakThreshold;

        public CompoundIdentificationParams() : this(DEFAULT_CONFIG_XML_FILE) { }

        public CompoundIdentificationParams(string xmlFileName)
        {
            // Defaults are set first, so any element missing from the file keeps its default
            // value.
            Init();

            if (!Path.IsPathRooted(xmlFileName))
            {
                xmlFileName = Path.Combine(XmlUtil.ExecDir, xmlFileName);
            }
            
            LoadFrom(xmlFileName);
        }


        public int MaxCompoundsPerComponent
        {
            get { return maxCompoundsPerComponent; }
            set { maxCompoundsPerComponent = value; }
        }

        public int MaxHitGroupLength 
        {
            get { return maxHitGroupLength; }
            set { maxHitGroupLength = value; }
        }

        public double MaxRelativeScoreDrop 
        {
            get { return maxRelativeScoreDrop; }
            set { maxRelativeScoreDrop = value; }
        }

        public int MinIonsRequiredForSearch
        {
            get { return minIonsRequiredForSearch; }
            set { minIonsRequiredForSearch = value; }
        }

        public double MinMatchScore
        {
            get { return minMatchScore; }
            set { minMatchScore = value; }
        }

        public double RTMatchTolerance
        {
            get { return rtMatchTolerance; }
            set { rtMatchTolerance = value; }
        }

        public double RelativeTICPeakThreshold
        {
            get { return relativeTICPeakThreshold; }
            set { relativeTICPeakThreshold = value; }
        }

        public Boolean UseRelativeTICPeakThreshold
        {
            get { return useRelativeTICPeakThreshold; }
            set { useRelativeTICPeakThreshold = value; }
        }

        /// <summary>
        /// Set all values to default.
        /// </summary>
        private void Init()
        {
            maxCompoundsPerComponent = MAX_COMPOUNDS_PER_COMPONENT;
            maxHitGroupLength = MAX_HIT_GROUP_LENGTH;
            maxRelativeScoreDrop = MAX_RELATIVE_SCORE_DROP;
            minIonsRequiredForSearch = MIN_IONS_REQUIRED_FOR_SEARCH;
            minMatchScore = MIN_MATCH_SCORE;
            rtMatchTolerance = RT_MATCH_TOLERANCE;
        }

        private void LoadFrom(string configFilePath)
        {
            // A missing file is only traced. Load then throws, and the catch below restores the
            // defaults.
            if (!File.Exists(configFilePath))
            {
                Trace.WriteLine(String.Format(
                   "Cannot find compound identification parameter file {0}",
                   configFilePath));
            }

            XmlDataDocument doc = null;
            try
            {
                doc = new XmlDataDocument();
                // With a null XmlResolver, external DTDs and entities are not fetched while the
                // document loads.
                doc.XmlResolver = null;
                doc.Load(configFilePath);
                ParseConfigurationData(doc);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format(
                  "Error reading compound identification parameter file {0}\r\n{1}",
                  configFilePath, ex));
                // Init is called again because parsing may have assigned some fields before it
                // failed. Without this, a mix of file values and defaults would remain.
                Init();
            }
        }

        private void ParseConfigurationData(XmlDataDocument configDoc)
        {
            XmlNode docElement = configDoc.DocumentElement;

            maxCompoundsPerComponent = XmlUtil.GetElementValueAsInt32(
                                       docElement, "maxCompoundsPerComponent",
                                       MAX_COMPOUNDS_PER_COMPONENT);
            maxHitGroupLength        = XmlUtil.GetElementValueAsInt32(
                                       docElement, "maxHitGroupLength",
                                       MAX_HIT_GROUP_LENGTH);
            maxRelativeScoreDrop     = XmlUtil.GetElementValueAsDouble(
                                       docElement, "maxRelativeScoreDrop",
                                       MAX_RELATIVE_SCORE_DROP);
            minIonsRequiredForSearch = XmlUtil.GetElementValueAsInt32(
                                       docElement, "minIonsRequiredForSearch",
                                       MIN_IONS_REQUIRED_FOR_SEARCH);
            minMatchScore            = XmlUtil.GetElementValueAsDouble(
                                       docElement, "minMatchScore",
                                       MIN_MATCH_SCORE);
            rtMatchTolerance         = XmlUtil.GetElementValueAsDouble(
                                       docElement, "rtMatchTolerance",
                                       RT_MATCH_TOLERANCE);
        }

        /// <summary>
        /// Write configuration values to a file. This method may be called during testing in order to create a
        /// sample configuration file.
        /// </summary>
        public void Write()
        {
            string fileName = Path.Combine(XmlUtil.ExecDir, CompoundIdentificationParams.CONFIG_XML_FILE);
            Write(fileName);
        }

        /// <summary>
        /// Write configuration values to a file. This method may be called during testing in order to create a
        /// sample configuration file.
        /// </summary>
        /// <param name="fileName"></param>
        public void Write(string fileName)
        {
            // The file is overwritten. The root element and element names must match what
            // ParseConfigurationData reads back.
            using (StreamWriter output = new StreamWriter(fileName))
            {
                // good practice is to declare encoding as utf-8. there are no illegal chars in this file
                // but this declaration helps xml viewers on machines set to languages other than English
                output.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");

                string element = "compoundIdentConfig";
                output.WriteLine("<{0}>", element);

                string indent = "  ";
                XmlUtil.WriteComment(output, indent, "Max number of compounds to create for each component");
                XmlUtil.WriteElement(output, indent, "maxCompoundsPerComponent", maxCompoundsPerComponent);
                output.WriteLine();
                XmlUtil.WriteComment(output, indent, "Min library match score for a hit to be automatically mapped to a compound");
                XmlUtil.WriteElement(output, indent, "minMatchScore", minMatchScore);
                output.WriteLine();
                XmlUtil.WriteComment(output, indent, "Min number of ions required for compound identification");
                XmlUtil.WriteElement(output, indent, "minIonsRequiredForSearch", minIonsRequiredForSearch);
                output.WriteLine();
                XmlUtil.WriteComment(output, indent, "Number of hits with same name or CAS # to stop hit list processing");
                XmlUtil.WriteElement(output, indent, "maxHitGroupLength", maxHitGroupLength);
                output.WriteLine();
                XmlUtil.WriteComment(output, indent, "Drop in relative match score that stops hit list processing, in percent");
                XmlUtil.WriteElement(output, indent, "maxRelativeScoreDrop", maxRelativeScoreDrop);
                output.WriteLine();
                XmlUtil.WriteComment(output, indent, "RT window for matching unknowns with target compounds, in minutes");
                XmlUtil.WriteElement(output, indent, "rtMatchTolerance", rtMatchTolerance);
                output.WriteLine();

                output.WriteLine("</{0}>", element);
            }
        }
    }
}
