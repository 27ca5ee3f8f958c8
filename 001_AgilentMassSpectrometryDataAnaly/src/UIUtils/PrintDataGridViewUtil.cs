/*
 * Prints a grid's rows as a table under a title, with the shared page settings: the visible columns
 * share the page width in proportion to their widths, and the header row repeats on every page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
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
                // Mono's preview draws each page on a sheet of the paper's portrait size: a landscape
                // page is previewed on the turned sheet.
                document.QueryPageSettings += delegate(object sender, QueryPageSettingsEventArgs e)
                {
                    if (e.PageSettings.Landscape && document.PrintController.IsPreview)
                    {
                        PaperSize paper = e.PageSettings.PaperSize;
                        e.PageSettings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
                        e.PageSettings.Landscape = false;
                    }
                };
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
            // Mono draws a printer's text in points whatever the page unit is, so the page is drawn in
            // points (the margins are in hundredths of an inch).
            e.Graphics.PageUnit = GraphicsUnit.Point;
            RectangleF bounds = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f,
                                               e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            float totalWidth = 0;
            foreach (DataGridViewColumn column in grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex))
            {
                columns.Add(column);
                totalWidth += column.Width;
            }

            using (Font titleFont = new Font(grid.Font.FontFamily, grid.Font.Size * 1.5f, FontStyle.Bold))
            using (Font headerFont = new Font(grid.Font, FontStyle.Bold))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter })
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

        private static float DrawLine(Graphics graphics, List<DataGridViewColumn> columns, float totalWidth, RectangleF bounds,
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
