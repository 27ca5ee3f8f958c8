/*
 * Declares the hidden, optional culture switch for the command-line parser and holds the value
 * that the parser stores through the Culture property.
 */
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CommandLineParse;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class CommandLine {
    private string m_culture;

    [CommandLineSwitch("culture", ParameterType=CommandLineParameterType.Optional, Hidden = true)]
    public string Culture {
      get {
        return m_culture;
      }
      set {
        m_culture = value;
      }
    }
  }
}
