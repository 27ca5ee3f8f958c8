/*
 * Prints a grid's rows as a table under a title, with the shared page settings: the visible columns
 * share the page width in proportion to their widths, and the header row repeats on every page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public static class PrintDataGridViewUtil
    {
        /// <summary>
        /// Prints the grid, first asking for the printer when showPrintDialog is true.
        /// </summary>
        public static void Print(DataGridView grid, bool showPrintDialog, string title)
        {
            using (PrintDocument document = CreateDocument(grid, title))
            {
                if (showPrintDialog)
                {
                    using (PrintDialog dialog = new PrintDialog())
                    {
                        dialog.Document = document;
                        dialog.UseEXDialog = true;
                        if (dialog.ShowDialog(grid.FindForm()) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                }
                document.Print();
            }
        }

        public static void PrintPreview(DataGridView grid, string title)
        {
            using (PrintDocument document = CreateDocument(grid, title))
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = document;
                dialog.ShowDialog(grid.FindForm());
            }
        }

        private static PrintDocument CreateDocument(DataGridView grid, string title)
        {
            PrintDocument document = new PrintDocument();
            document.DocumentName = title;
            document.DefaultPageSettings = (PageSettings)PrintUtils.PageSettings.Clone();
            document.PrinterSettings = document.DefaultPageSettings.PrinterSettings;
            int nextRow = 0;
            document.BeginPrint += delegate { nextRow = 0; };
            document.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                nextRow = PrintPage(grid, title, nextRow, e);
            };
            return document;
        }

        /// <summary>
        /// Draws the rows from firstRow on that fit the page and returns the next row to print.
        /// </summary>
        private static int PrintPage(DataGridView grid, string title, int firstRow, PrintPageEventArgs e)
        {
            Rectangle bounds = e.MarginBounds;
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            float totalWidth = 0;
            for (DataGridViewColumn column = grid.Columns.GetFirstColumn(DataGridViewElementStates.Visible); column != null;
                 column = grid.Columns.GetNextColumn(column, DataGridViewElementStates.Visible, DataGridViewElementStates.None))
            {
                columns.Add(column);
                totalWidth += column.Width;
            }

            using (Font titleFont = new Font(grid.Font.FontFamily, grid.Font.Size * 1.5f, FontStyle.Bold))
            using (Font headerFont = new Font(grid.Font, FontStyle.Bold))
            using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit) { Trimming = StringTrimming.EllipsisCharacter })
            {
                float y = bounds.Top;
                e.Graphics.DrawString(title, titleFont, Brushes.Black, bounds.Left, y);
                y += titleFont.GetHeight(e.Graphics) * 1.5f;

                float lineHeight = grid.Font.GetHeight(e.Graphics) + 4;
                y = DrawLine(e.Graphics, columns, totalWidth, bounds, y, lineHeight, headerFont, format,
                             column => column.HeaderText);

                int row = firstRow;
                while (row < grid.Rows.Count && y + lineHeight <= bounds.Bottom)
                {
                    DataGridViewRow gridRow = grid.Rows[row];
                    y = DrawLine(e.Graphics, columns, totalWidth, bounds, y, lineHeight, grid.Font, format,
                                 column => Convert.ToString(gridRow.Cells[column.Index].FormattedValue));
                    row++;
                }
                e.HasMorePages = row < grid.Rows.Count;
                return row;
            }
        }

        private static float DrawLine(Graphics graphics, List<DataGridViewColumn> columns, float totalWidth, Rectangle bounds,
                                      float y, float lineHeight, Font font, StringFormat format, Func<DataGridViewColumn, string> text)
        {
            float x = bounds.Left;
            foreach (DataGridViewColumn column in columns)
            {
                float width = bounds.Width * column.Width / totalWidth;
                RectangleF cell = new RectangleF(x, y, width, lineHeight);
                graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                graphics.DrawString(text(column), font, Brushes.Black, RectangleF.Inflate(cell, -2, -2), format);
                x += width;
            }
            return y + lineHeight;
        }
    }
}
