/*
 * STAND-IN for the mass-spectrometry data-analysis core: the chromatography a sample was acquired
 * with, which decides the processing defaults (e.g. the integrator) a command runs with.
 */
namespace Agilent.CommandContext
{
    public enum ChromatographyType
    {
        GC,
        LC,
    }
}
