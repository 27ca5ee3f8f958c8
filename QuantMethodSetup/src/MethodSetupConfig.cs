/*
 * Settings of the method setup (appSettings keys "MethodSetup.<property>").
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class MethodSetupConfig
    {
        /// <summary>
        /// The integrator of new compounds found in LC data.
        /// </summary>
        public static string DefaultIntegratorForLC
        {
            get { return AppSettings.Get("MethodSetup.DefaultIntegratorForLC", IntegratorType.CLAIR.ToString()); }
        }

        /// <summary>
        /// The integrator of new compounds found in GC data.
        /// </summary>
        public static string DefaultIntegratorForGC
        {
            get { return AppSettings.Get("MethodSetup.DefaultIntegratorForGC", IntegratorType.CLAIR.ToString()); }
        }

        /// <summary>
        /// Weight, 0 to 1, of a newly measured retention time when it is averaged with the stored
        /// one.
        /// </summary>
        public static double RTAverageWeightFactor
        {
            get { return AppSettings.Get("MethodSetup.RTAverageWeightFactor", 0.5); }
        }
    }
}
