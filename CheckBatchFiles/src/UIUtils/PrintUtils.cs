/*
 * The page settings that every print of the program uses, and the dialog that changes them.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public static class PrintUtils
    {
        private static PageSettings s_pageSettings;

        /// <summary>
        /// The shared page settings, made on first use for the default printer.
        /// </summary>
        internal static PageSettings PageSettings
        {
            get
            {
                if (s_pageSettings == null)
                {
                    s_pageSettings = new PageSettings();
                }
                return s_pageSettings;
            }
        }

        public static void PageSetup(IWin32Window owner)
        {
            using (PageSetupDialog dialog = new PageSetupDialog())
            {
                dialog.PageSettings = (PageSettings)PageSettings.Clone();
                dialog.PrinterSettings = dialog.PageSettings.PrinterSettings;
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    s_pageSettings = dialog.PageSettings;
                }
            }
        }
    }
}
