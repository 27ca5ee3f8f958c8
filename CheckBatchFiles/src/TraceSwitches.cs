/*
 * Reads a configurable trace switch once into static flags that callers can test before writing
 * trace output.
 */
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    internal class TraceSwitches
    {
        private const string TraceSwitchName = "CheckBatchFiles";

        static TraceSwitch traceSwitch = new TraceSwitch(TraceSwitchName, "CheckBatchFiles trace switch");
        /// <summary>
        /// These flags are copied when the type initializes, so later changes to the switch level
        /// are not seen.
        /// </summary>
        internal static readonly bool TraceError = traceSwitch.TraceError;
        internal static readonly bool TraceInfo = traceSwitch.TraceInfo;
        internal static readonly bool TraceVerbose = traceSwitch.TraceVerbose;

        private TraceSwitches()
        {
        }

    }
}
