/*
 * Settings of the calibration levels made by serial dilution (appSettings keys
 * "SerialDilution.<property>").
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class SerialDilutionConfig
    {
        public static short NumSerialDilutionLevels
        {
            get { return AppSettings.Get<short>("SerialDilution.NumSerialDilutionLevels", 5); }
        }

        public static string LevelNamePrefix
        {
            get { return AppSettings.Get("SerialDilution.LevelNamePrefix", "L"); }
        }

        /// <summary>
        /// The .NET format of the level number in a level name, "D4" giving L0001; a format
        /// starting with "G" names a level by its concentration instead.
        /// </summary>
        public static string LevelNameFormat
        {
            get { return AppSettings.Get("SerialDilution.LevelNameFormat", "D4"); }
        }

        /// <summary>
        /// Dilution patterns offered to the user, separated by white space.
        /// </summary>
        public static string PredefinedDilutionPatterns
        {
            get { return AppSettings.Get("SerialDilution.PredefinedDilutionPatterns", "1:2 1:2:5 1:5 1:10"); }
        }
    }
}
