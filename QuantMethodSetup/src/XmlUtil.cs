/*
 * Helpers for the small XML configuration files: reading element values with defaults and
 * writing elements and comments.
 */
using System;
using System.IO;
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class XmlUtil
    {
        /// <summary>
        /// The folder of the running program, against which relative configuration file names
        /// are resolved.
        /// </summary>
        public static string ExecDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The value of the parent's child element, or defaultValue when there is none.
        /// </summary>
        public static int GetElementValueAsInt32(XmlNode parent, string elementName, int defaultValue)
        {
            XmlNode element = parent.SelectSingleNode(elementName);
            return element == null ? defaultValue : XmlConvert.ToInt32(element.InnerText.Trim());
        }

        public static double GetElementValueAsDouble(XmlNode parent, string elementName, double defaultValue)
        {
            XmlNode element = parent.SelectSingleNode(elementName);
            return element == null ? defaultValue : XmlConvert.ToDouble(element.InnerText.Trim());
        }

        public static void WriteComment(TextWriter output, string indent, string comment)
        {
            output.WriteLine("{0}<!-- {1} -->", indent, comment);
        }

        public static void WriteElement(TextWriter output, string indent, string elementName, int value)
        {
            output.WriteLine("{0}<{1}>{2}</{1}>", indent, elementName, XmlConvert.ToString(value));
        }

        public static void WriteElement(TextWriter output, string indent, string elementName, double value)
        {
            output.WriteLine("{0}<{1}>{2}</{1}>", indent, elementName, XmlConvert.ToString(value));
        }
    }
}
