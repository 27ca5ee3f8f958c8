/*
 * Quantitation defaults for new compounds (appSettings keys "Quantitation.<property>").
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class QuantitationConfig
    {
        /// <summary>
        /// True to quantitate by peak height, false by area.
        /// </summary>
        public static bool QuantitateByHeight
        {
            get { return AppSettings.Get("Quantitation.QuantitateByHeight", false); }
        }

        /// <summary>
        /// The full retention time window in minutes; each side of a compound's RT gets half.
        /// </summary>
        public static double RetentionTimeWindow
        {
            get { return AppSettings.Get("Quantitation.RetentionTimeWindow", 1.0); }
        }

        /// <summary>
        /// The name of the PeakSelectionCriterion used when a compound sets none.
        /// </summary>
        public static string PeakSelectionCriterion
        {
            get { return AppSettings.Get("Quantitation.PeakSelectionCriterion", Quantitative.PeakSelectionCriterion.LargestPeak.ToString()); }
        }
    }
}
