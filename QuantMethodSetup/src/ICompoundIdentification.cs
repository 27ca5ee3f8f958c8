/*
 * What a compound identification assistant offers its host: deconvolution of the sample's scan
 * data into components and library search of the components.
 */
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface ICompoundIdentification
    {
        /// <summary>
        /// The number of components the last deconvolution found.
        /// </summary>
        int ComponentCount { get; }

        CompoundIdentificationParams Configuration { get; set; }

        /// <summary>
        /// Deconvolutes the whole sample into components.
        /// </summary>
        List<Component> RunDeconvolution();

        /// <summary>
        /// Deconvolutes the retention time range of the sample into components.
        /// </summary>
        List<Component> RunDeconvolution(double rtMin, double rtMax);

        /// <summary>
        /// Searches the library for each component found; the hits by component.
        /// </summary>
        Dictionary<Component, List<CandidateHit>> RunLibrarySearch(string libraryName);
    }
}
