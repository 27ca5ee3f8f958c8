/*
 * Shows the wait cursor over a window for the life of the object; Dispose restores the cursor.
 */
using System;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public class ShowWaitCursor : IDisposable
    {
        private Control m_control;
        private Cursor m_cursor;

        public ShowWaitCursor(Control control)
        {
            m_control = control;
            m_cursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (m_control != null)
            {
                m_control.Cursor = m_cursor;
                m_control = null;
            }
        }
    }
}
