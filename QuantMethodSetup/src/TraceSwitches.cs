/*
 * Reads the levels of the trace switch named "QuantMethodSetup" once, when the class is first
 * used, and exposes each level as a static flag.
 */
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <devdoc>
    /// TraceSwitches are initialized from the application configuration file.
    /// </devdoc>
    internal class TraceSwitches
    {
        private const string TraceSwitchName = "QuantMethodSetup";
        private static TraceSwitch traceSwitch = new TraceSwitch(TraceSwitchName, TraceSwitchName + " trace switch");

        /// <summary>
        /// These initializers run in textual order after traceSwitch; moving them above it would
        /// read a null switch. The flags are copied once, so later changes to the switch level are
        /// not seen.
        /// </summary>
        private static bool traceError = traceSwitch.TraceError;
        private static bool traceWarning = traceSwitch.TraceWarning;
        private static bool traceInfo = traceSwitch.TraceInfo;
        private static bool traceVerbose = traceSwitch.TraceVerbose;

        internal static bool TraceError    { get { return traceError; } }
		internal static bool TraceWarning  { get { return traceWarning; } }
		internal static bool TraceInfo     { get { return traceInfo; } }
		internal static bool TraceVerbose  { get { return traceVerbose; } }
    }
}
