/*
 * Builds a quantitation method from a sample folder as a host program does and saves it:
 *   MethodSetupExample SAMPLE.d METHOD_FILE [LIBRARY]
 * Without LIBRARY the method comes from the sample's acquisition method; with it, from the
 * sample's scan data, its compounds identified in the library. Each compound gets the calibration
 * levels of a serial dilution from 100 down.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace MethodSetupExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: MethodSetupExample SAMPLE.d METHOD_FILE [LIBRARY]");
                return 2;
            }
            AppCommandContext context = new AppCommandContext();
            MethodSetupSession session = MethodSetupSession.StartMethodSetup(context);
            try
            {
                if (args.Length > 2)
                {
                    session.CreateMethodFromScanData(args[0], args[2]);
                }
                else
                {
                    session.ImportMethodFromAcquisition(args[0]);
                }

                string dilutionPattern = session.CalibrationSetup.GetPredefinedDilutionPatterns()[0];
                foreach (QuantitationDataSet.TargetCompoundRow compound in session.MethodDataSet.TargetCompound.Select())
                {
                    compound["DilutionPattern"] = dilutionPattern;
                    compound["DilutionHighestConcentration"] = 100.0;
                    session.CalibrationSetup.CreateCalibrationLevels(compound.CompoundID);
                }

                foreach (MethodValidationMessage message in session.ValidateMethodSetup())
                {
                    Console.WriteLine("{0}: {1}.{2}: {3}", message.MessageType, message.TableName, message.ColumnName, message.Message);
                }
                session.MethodDataSet.SaveAs(args[1]);
                Console.WriteLine("Saved {0} compounds to {1}", session.MethodDataSet.TargetCompound.Rows.Count, args[1]);
            }
            finally
            {
                session.EndMethodSetup();
            }
            return 0;
        }
    }
}
