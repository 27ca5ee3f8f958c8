/*
 * The About box: the program's name, version and copyright, read from the entry assembly.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    public class AboutBoxDialog : Form
    {
        public AboutBoxDialog()
        {
            // GetEntryAssembly returns null when there is no managed entry point, so the assembly
            // holding this dialog is used instead.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyName name = assembly.GetName();
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));

            Text = "About " + name.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // The label spans x 12 to 308 and the button x 233 to 308, so both end 12 units inside
            // the 320-wide client area.
            ClientSize = new Size(320, 130);

            Label label = new Label();
            label.Name = "m_labelProduct";
            label.Location = new Point(12, 12);
            label.Size = new Size(296, 70);
            label.Text = name.Name + Environment.NewLine +
                         "Version " + name.Version + Environment.NewLine +
                         (copyright != null ? copyright.Copyright : string.Empty);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(233, 95);
            ok.Size = new Size(75, 23);

            Controls.Add(label);
            Controls.Add(ok);
            // The OK button is both accept and cancel button, so Enter and Escape both close the
            // dialog with DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
