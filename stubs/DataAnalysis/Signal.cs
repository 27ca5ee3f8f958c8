/*
 * STAND-IN for the mass-spectrometry data-analysis core: an acquired signal, named by its device
 * ("MS" for the mass spectrometer, e.g. "DAD" for other detectors) and its ordinal number.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Signal
    {
        public Signal(string deviceName, int ordinalNumber)
        {
            DeviceName = deviceName;
            OrdinalNumber = ordinalNumber;
        }

        public string DeviceName { get; }

        public int OrdinalNumber { get; }
    }
}
