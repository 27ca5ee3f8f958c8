/*
 * The global attributes of a batch or method: read from a binary batch header or from the
 * attributes of a batch file's root element. The values live in a property collection by name:
 * a data set's ExtendedProperties when the attributes belong to that data set, or a private one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class BatchAttributes
    {
        private const string DynamicBackgroundSubtractionName = "DynamicBackgroundSubtraction";

        /// <summary>
        /// Every attribute by its name (also its XML attribute name) with its default value; the
        /// default's type is the attribute's type.
        /// </summary>
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
        {
            { "AuditTrail", false },
            { "AnalysisTimeStamp", DateTime.MinValue },
            { "DataVersion", 0 },
            { "LibraryPathFileName", "" },
            { DynamicBackgroundSubtractionName, false },
            { "ReferenceWindow", 1.0 },
            { "NonReferenceWindow", 0.5 },
            { "CorrelationWindow", 0.1 },
            { "StandardAddition", false },
            { "BracketingType", BracketingType.None },
            { "CCMaximumElapsedTimeInHours", 12.0 },
            { "RelativeISTD", false },
        };

        private IDictionary values;

        public event BackgroundSubtractionChangedEventHandler BackgroundSubtractionChangeEvent;

        public BatchAttributes()
        {
            values = new Hashtable();
        }

        /// <summary>
        /// Attributes kept in the data set's ExtendedProperties.
        /// </summary>
        internal BatchAttributes(DataSet dataSet)
        {
            values = dataSet.ExtendedProperties;
        }

        /// <summary>
        /// When the batch was last analyzed.
        /// </summary>
        public DateTime AnalysisTimeStamp
        {
            get { return Get<DateTime>("AnalysisTimeStamp"); }
            set { Set("AnalysisTimeStamp", value); }
        }

        /// <summary>
        /// The version of the data held in the batch.
        /// </summary>
        public int DataVersion
        {
            get { return Get<int>("DataVersion"); }
            set { Set("DataVersion", value); }
        }

        /// <summary>
        /// True when changes to the batch are recorded in an audit trail beside the file.
        /// </summary>
        public bool AuditTrail
        {
            get { return Get<bool>("AuditTrail"); }
            set { Set("AuditTrail", value); }
        }

        /// <summary>
        /// The spectral library used to identify compounds.
        /// </summary>
        public string LibraryPathFileName
        {
            get { return Get<string>("LibraryPathFileName"); }
            set { Set("LibraryPathFileName", value); }
        }

        /// <summary>
        /// Setting a new value raises BackgroundSubtractionChangeEvent.
        /// </summary>
        public bool DynamicBackgroundSubtraction
        {
            get { return Get<bool>(DynamicBackgroundSubtractionName); }
            set { Set(DynamicBackgroundSubtractionName, value); }
        }

        /// <summary>
        /// RT window in minutes for compounds that have a time reference.
        /// </summary>
        public double ReferenceWindow
        {
            get { return Get<double>("ReferenceWindow"); }
        }

        /// <summary>
        /// RT window in minutes for compounds without a time reference.
        /// </summary>
        public double NonReferenceWindow
        {
            get { return Get<double>("NonReferenceWindow"); }
        }

        /// <summary>
        /// A qualifier peak must lie within this many minutes of its target peak.
        /// </summary>
        public double CorrelationWindow
        {
            get { return Get<double>("CorrelationWindow"); }
        }

        public bool StandardAddition
        {
            get { return Get<bool>("StandardAddition"); }
        }

        public BracketingType BracketingType
        {
            get { return Get<BracketingType>("BracketingType"); }
        }

        public double CCMaximumElapsedTimeInHours
        {
            get { return Get<double>("CCMaximumElapsedTimeInHours"); }
        }

        /// <summary>
        /// True when targets and their ISTDs each carry their own calibration.
        /// </summary>
        public bool RelativeISTD
        {
            get { return Get<bool>("RelativeISTD"); }
        }

        /// <summary>
        /// Takes the attributes that the data set's ExtendedProperties hold.
        /// </summary>
        public void LoadFromExtendedProperties(DataSet dataSet)
        {
            foreach (string name in defaults.Keys)
            {
                object value = dataSet.ExtendedProperties[name];
                if (value != null)
                {
                    Set(name, value);
                }
            }
        }

        /// <summary>
        /// Takes the attributes present on the element.
        /// </summary>
        internal void ReadXmlAttributes(XmlElement element)
        {
            foreach (string name in defaults.Keys)
            {
                if (element.HasAttribute(name))
                {
                    Set(name, Parse(name, element.GetAttribute(name)));
                }
            }
        }

        /// <summary>
        /// Writes every attribute onto the element.
        /// </summary>
        internal void WriteXmlAttributes(XmlElement element)
        {
            foreach (string name in defaults.Keys)
            {
                object value = Get<object>(name);
                string text;
                if (value is DateTime)
                    text = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
                else if (value is bool)
                    text = XmlConvert.ToString((bool)value);
                else
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                element.SetAttribute(name, text);
            }
        }

        private static object Parse(string name, string text)
        {
            Type type = defaults[name].GetType();
            if (type == typeof(DateTime))
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private T Get<T>(string name)
        {
            object value = values[name];
            return (T)(value ?? defaults[name]);
        }

        private void Set(string name, object value)
        {
            bool changed = !Equals(Get<object>(name), value);
            values[name] = value;
            if (changed && name == DynamicBackgroundSubtractionName && BackgroundSubtractionChangeEvent != null)
            {
                BackgroundSubtractionChangeEvent(this, EventArgs.Empty);
            }
        }
    }
}
