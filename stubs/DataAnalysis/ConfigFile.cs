/*
 * STAND-IN for the mass-spectrometry data-analysis core: reads the optional XML configuration
 * files of deconvolution and library search, e.g.
 * <QuantDeconvolutionConfig><apexTolerance>0.02</apexTolerance></QuantDeconvolutionConfig>
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    internal static class ConfigFile
    {
        /// <summary>
        /// The root element of the file (a relative name lies in the application's folder), or
        /// null when there is no such file.
        /// </summary>
        public static XElement Load(string fileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            return File.Exists(path) ? XDocument.Load(path).Root : null;
        }

        /// <summary>
        /// The value of the root's child element, or defaultValue when there is none.
        /// </summary>
        public static double Read(XElement root, string name, double defaultValue)
        {
            XElement e = root == null ? null : root.Element(name);
            return e == null ? defaultValue : double.Parse(e.Value, CultureInfo.InvariantCulture);
        }
    }
}
