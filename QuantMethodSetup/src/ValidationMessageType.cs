/*
 * Severity of a validation message, from informational to error.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	public enum ValidationMessageType
	{
		Info,
		Warning,
		Error
	}
}
