/*
 * The integrator of a compound or qualifier row: the one its Integrator column names (CLAIR, the
 * only type, when empty) with the parameters its IntegrationParameters hold (the defaults when
 * empty). A qualifier uses its compound's integrator, with its own parameters when it has any.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public static class IntegratorFactory
    {
        public static IIntegrator GetIntegrator(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            return GetIntegrator(compoundRow, compoundRow);
        }

        public static IIntegrator GetIntegrator(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            return GetIntegrator(qualifierRow.TargetCompoundRowParent, qualifierRow);
        }

        public static IIntegrator GetDefaultIntegrator()
        {
            return new ClaireIntegrator(new PSetClaireIntegrator());
        }

        /// <summary>
        /// The CLAIR parameters the row's IntegrationParameters hold; the defaults when empty.
        /// </summary>
        internal static PSetClaireIntegrator GetClaireParameters(DataRow row)
        {
            string xml = row["IntegrationParameters"] as string;
            return xml == null ? new PSetClaireIntegrator() : PSetClaireIntegrator.ReadXML(xml);
        }

        private static IIntegrator GetIntegrator(QuantitationDataSet.TargetCompoundRow compoundRow, DataRow parameterRow)
        {
            // Enum.Parse throws ArgumentException for a name that is no integrator type.
            if (!compoundRow.IsIntegratorNull())
            {
                Enum.Parse(typeof(IntegratorType), compoundRow.Integrator);
            }
            if (parameterRow.IsNull("IntegrationParameters"))
            {
                parameterRow = compoundRow;
            }
            return new ClaireIntegrator(GetClaireParameters(parameterRow));
        }

        /// <summary>
        /// The CLAIR integrator: the data-analysis core's peak finder with the parameters.
        /// </summary>
        private class ClaireIntegrator : IIntegrator
        {
            private ChromPeakFinder peakFinder;

            internal ClaireIntegrator(PSetClaireIntegrator parameters)
            {
                peakFinder = new ChromPeakFinder(parameters);
            }

            public IChromPeakList FindPeaks(IChromatogram chromatogram)
            {
                return peakFinder.FindPeaks(chromatogram);
            }

            public IChromPeak ManualIntegrate(IChromatogram chromatogram, double xStart, double yStart,
                double xEnd, double yEnd, out IChromPeakList peakList)
            {
                return peakFinder.ManualIntegrate(chromatogram, xStart, yStart, xEnd, yEnd, out peakList);
            }
        }
    }
}
