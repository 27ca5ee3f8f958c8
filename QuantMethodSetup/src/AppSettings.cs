/*
 * Reads the method setup settings from the host's application configuration file (appSettings);
 * a setting that is absent keeps its default.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    internal static class AppSettings
    {
        internal static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
