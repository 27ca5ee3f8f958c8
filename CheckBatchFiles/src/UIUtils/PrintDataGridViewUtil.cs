/*
 * Prints a grid's rows as a table under a title, with the shared page settings: the visible columns
 * share the page width in proportion to their widths, and the header row repeats on every page.
 * Where the grid is wider than the page, the table's text and rows shrink with its columns, so each
 * cell holds what the grid shows.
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
                nextRow = PrintPage(grid, title, nextRow, document.PrintController.IsPreview, e);
            };
            return document;
        }

        /// <summary>
        /// Draws the rows from firstRow on that fit the page and returns the next row to print.
        /// </summary>
        private static int PrintPage(DataGridView grid, string title, int firstRow, bool preview, PrintPageEventArgs e)
        {
            // Mono draws text in the device's units whatever the page unit is (a printer's points, the
            // preview's pixels: hundredths of an inch, as the margins), as many as the text has pixels
            // on the screen. So the page is drawn in the device's units, a line as high as on the screen.
            float unit = 1;
            if (!preview)
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                unit = 0.72f;
            }
            RectangleF bounds = new RectangleF(e.MarginBounds.X * unit, e.MarginBounds.Y * unit,
                                               e.MarginBounds.Width * unit, e.MarginBounds.Height * unit);
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            float totalWidth = 0;
            foreach (DataGridViewColumn column in grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex))
            {
                columns.Add(column);
                totalWidth += column.Width;
            }
            // The text shrinks with the columns: by the page's width over the grid's, both in those units.
            float scale = Math.Min(1, bounds.Width / totalWidth);

            using (Font titleFont = new Font(grid.Font.FontFamily, grid.Font.Size * 1.5f, FontStyle.Bold))
            using (Font font = new Font(grid.Font.FontFamily, grid.Font.SizeInPoints * scale, grid.Font.Style))
            using (Font headerFont = new Font(font, FontStyle.Bold))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter })
            {
                float y = bounds.Top;
                e.Graphics.DrawString(title, titleFont, Brushes.Black, bounds.Left, y);
                y += titleFont.GetHeight(e.Graphics) * 1.5f;

                float lineHeight = font.GetHeight() + 4 * scale;
                y = DrawLine(e.Graphics, columns, totalWidth, bounds, y, lineHeight, headerFont, format,
                             column => column.HeaderText);

                int row = firstRow;
                while (row < grid.Rows.Count && y + lineHeight <= bounds.Bottom)
                {
                    DataGridViewRow gridRow = grid.Rows[row];
                    y = DrawLine(e.Graphics, columns, totalWidth, bounds, y, lineHeight, font, format,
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
            float padding = (lineHeight - font.GetHeight()) / 2;
            foreach (DataGridViewColumn column in columns)
            {
                float width = bounds.Width * column.Width / totalWidth;
                RectangleF cell = new RectangleF(x, y, width, lineHeight);
                graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                graphics.DrawString(text(column), font, Brushes.Black, RectangleF.Inflate(cell, -padding, -padding), format);
                x += width;
            }
            return y + lineHeight;
        }
    }
}
