/*
 * Draws the contents of an ADFExtendedGridView into a C1PdfDocument as a titled table. Export
 * measures each visible column with GetColumnWidth and draws the grid name via RenderParagraph.
 * RenderTableHeader then draws the optional feature row and the column headers and computes a
 * scale factor that fits the measured widths to the page, and RenderTableRow draws each data row
 * with that factor, starting a new page with repeated headers when a row would cross the bottom
 * margin. Vertical position is threaded through a ref offsetY and returned rectangles, so a later
 * Export can start below the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.C1Pdf;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Security;
using System.Globalization;
using System.Diagnostics;

namespace GalneTo.CRR.Controls.Utilities
{
    /// <summary>
    /// Utility class to export Extended Grid contents to a C1PdfDocument
    /// </summary>
    /// <remarks>
    /// Requires a ADFExtendedGridView to process<br/>
    /// Requires a pdfDocument to export to.
    /// </remarks>
    public class PDFExporter
    {
        #region Private Methods
        /// <summary>
        /// Usable area: the page rectangle shrunk by 18 on every side, so 36 off its width and
        /// height.
        /// </summary>
        private static RectangleF GetPageRect(C1PdfDocument pdfDoc)
        {
            RectangleF rcPage = pdfDoc.PageRectangle;
            rcPage.Inflate(new SizeF(-18, -18));
            return rcPage;
        }
        private static RectangleF RenderParagraph(string text, Font font, RectangleF rcPage, RectangleF rc,
            bool outline, C1PdfDocument pdfDoc, ref float offsetY)
        {
            return RenderParagraph(text, font, rcPage, rc, outline, false, pdfDoc, ref offsetY);
        }
        /// <summary>
        /// Measures the text at the rectangle's width, moves to a new page when it would cross the
        /// bottom margin, and draws the text through CreateHeader at offsetY rather than at rc.
        /// offsetY grows by both the header band height and the measured height, while the returned
        /// rectangle moves down by the measured height only.
        /// </summary>
        private static RectangleF RenderParagraph(string text, Font font, RectangleF rcPage, RectangleF rc, bool outline, bool linkTarget, C1PdfDocument pdfDoc, ref float offsetY)
        {
            // measure text
            rc.Height = pdfDoc.MeasureString(text, font, rc.Width).Height;

            // go to new page if nesessary
            if (rc.Bottom > rcPage.Bottom)
            {
                pdfDoc.NewPage();

                // clear left-over header & footer
                pdfDoc.FillRectangle(Brushes.White, rcPage);

                // reset rectangle to top of page
                rc.Y = rcPage.Top;
                // offsetY is relative to the top of the usable area, so a fresh page resets it to
                // 0.
                offsetY = 0;
            }

            CreateHeader(pdfDoc, text, font, ref offsetY);

            if (outline)
            {
                pdfDoc.DrawLine(Pens.Black, rc.X, rc.Y, rc.Right, rc.Y);
            }

            if (linkTarget)
            {
                pdfDoc.AddTarget(text, rc);
            }

            rc.Offset(0, rc.Height);
            offsetY = offsetY + rc.Height;

            return rc;
        }
        /// <summary>
        /// Starts a page and paints the usable area white.
        /// </summary>
        private static void NewPage(C1PdfDocument pdfDoc)
        {
            pdfDoc.NewPage();
            ClearCurrentPage(pdfDoc);
        }
        private static void ClearCurrentPage(C1PdfDocument pdfDoc)
        {
            RectangleF rcPage = GetPageRect(pdfDoc);
            pdfDoc.FillRectangle(Brushes.White, rcPage);
        }
        /// <summary>
        /// Draws a single-line band, one "X" high, offsetY below the top of the usable area, filled
        /// with backColour and holding the text in foreColour, then advances offsetY by that
        /// height. isPageWidth false narrows the band to the text's own width; createBookmark adds
        /// an outline entry at the band's top.
        /// </summary>
        public static void CreateHeader(C1PdfDocument pdfDoc, string text, Font font, Color foreColour, Color backColour, bool createBookmark, bool isPageWidth, ref float offsetY)
        {
            RectangleF rc = GetPageRect(pdfDoc);
            rc.Height = pdfDoc.MeasureString("X", font).Height;

            // Page width unless specified
            if (!isPageWidth)
                rc.Width = pdfDoc.MeasureString(text, font).Width;

            // offset sa needed
            rc.Offset(0, offsetY);

            // add bookmark if specified
            if (createBookmark)
                pdfDoc.AddBookmark(text, 0, rc.Y);

            // add to offstY
            offsetY = offsetY + rc.Height;

            // fill header background
            pdfDoc.FillRectangle(new SolidBrush(backColour), rc);
            // draw header text
            pdfDoc.DrawString(text, font, new SolidBrush(foreColour), rc);
        }
        /// <summary>
        /// Header with the default colours, full width and no bookmark.
        /// </summary>
        public static void CreateHeader(C1PdfDocument pdfDoc, string text, Font font, ref float offsetY)
        {
            CreateHeader(pdfDoc, text, font, false, ref offsetY);
        }
        public static void CreateHeader(C1PdfDocument pdfDoc, string text, Font font, bool createBookmark, ref float offsetY)
        {
            CreateHeader(pdfDoc, text, font, Color.White, System.Drawing.ColorTranslator.FromHtml("#6489d4"), createBookmark, true, ref offsetY);
        }
        /// <summary>
        /// Does nothing when the grid or document is null. Headers use Tahoma 8 bold and data
        /// Tahoma 7, and measured column widths are clamped between 50 and 150 before scaling.
        /// </summary>
        public static void Export(string gridName, ADFExtendedGridView grid, C1PdfDocument pdfDoc, string rowDataNumberFormat, Color headerBackColour, bool newPage, ref float offsetY)
        {
            Debug.Print("Export started at " + DateTime.Now.ToString());

            if (grid == null || pdfDoc == null) return;

            Font fontHdr = new Font("Tahoma", 8, FontStyle.Bold);
            Font fontTxt = new Font("Tahoma", 7);

            // calc column width
            float sizeFactor = 0f;
            // The scale that fits these widths to the page is computed later, in
            // RenderTableHeader.
            List<float> colWidthList = GetColumnWidth(grid, pdfDoc, fontHdr, 150f, 50f);

            RectangleF rcPage = GetPageRect(pdfDoc);

            // start report on a new page
            if (newPage)
            {
                NewPage(pdfDoc);
                offsetY = 0f;
            }

            // The table starts offsetY below the top of the usable area.
            RectangleF rc = rcPage;
            rc.Offset(0, offsetY);

            // add bookmark for grid
            pdfDoc.AddBookmark(gridName, 0, rc.Y);

            // render name
            rc = RenderParagraph(gridName, fontHdr, rcPage, rc, false, pdfDoc, ref offsetY);

            // render column hdr
            rc = RenderTableHeader(fontHdr, rc, out sizeFactor, colWidthList, grid, pdfDoc, headerBackColour);

            // render column data
            rc = RenderTableRow(fontTxt, rcPage, rc, sizeFactor, colWidthList, grid, pdfDoc, rowDataNumberFormat);

            // offsetY takes the Y below the last drawn row, read from rc.
            offsetY = rc.Y;

            Debug.Print("Export ended at " + DateTime.Now.ToString());
        }
        /// <summary>
        /// These overloads fall back to the "#,##0" number format and the grid's header back
        /// colour.
        /// </summary>
        public static void Export(string gridName, ADFExtendedGridView grid, C1PdfDocument pdfDoc, bool newPage, ref float offsetY)
        {
            Export(gridName, grid, pdfDoc, "#,##0", grid.HeaderStyle.BackColor, newPage, ref offsetY);
        }
        public static void Export(string gridName, ADFExtendedGridView grid, C1PdfDocument pdfDoc, string rowDataNumberFormat, bool newPage, ref float offsetY)
        {
            Export(gridName, grid, pdfDoc, rowDataNumberFormat, grid.HeaderStyle.BackColor, newPage, ref offsetY);
        }
        /// <summary>
        /// Widths are scaled by sizeFactor = usable width / sum of widths, so the columns together
        /// fill the usable width: widths 150, 100 and 50 on a 540-wide area give 540 / 300 = 1.8,
        /// drawn as 270, 180 and 90. An empty header colour falls back to LightGray.
        /// </summary>
        private static RectangleF RenderTableHeader(Font hdrFont, RectangleF rc, out float sizeFactor, List<float> columnWidthList, ADFExtendedGridView grid, C1PdfDocument pdfDoc, Color headerBackColour)
        {
            headerBackColour = headerBackColour.IsEmpty ? Color.LightGray : headerBackColour;

            // get default row height
            RectangleF rcCol = rc;
            // real width of columns (needed widht)
            float realWidth = 0;
            for (int i = 0; i < columnWidthList.Count; i++)
            {
                realWidth = realWidth + columnWidthList[i];
            }
            // size factor needed to paint visible columns based on 
            // real columns width
            float pageWidth = rc.Width;
            sizeFactor = pageWidth / realWidth;

            // render hdr
            float headerHeight = pdfDoc.MeasureString("Dummy", hdrFont, rc.Width).Height;
            // One line of the header font sets the header row height.
            rcCol.Height = headerHeight;
            rcCol.Width = 0;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            int visIndex = 0;
            // FeatureRow, when present, is drawn above the column headers; each of its cells
            // covers as many measured widths as its ColumnSpan, e.g. spans 2 and 1 over widths 80,
            // 60 and 100 give cells of 140 and 100 before scaling.
            GridViewRow hdrRow = grid.FeatureRow;
            if (hdrRow != null)
            {
                for (int i = 0; i < hdrRow.Cells.Count; i++)
                {
                    TableCell cell = hdrRow.Cells[i];
                    float cellWidth = columnWidthList[visIndex];
                    for (int j = 1; j < cell.ColumnSpan; j++)
                    {
                        cellWidth += columnWidthList[visIndex + j];
                    }
                    rcCol.Width = sizeFactor * cellWidth;
                    // Cells with no text are not drawn but still advance the position, leaving a
                    // gap.
                    if (!string.IsNullOrEmpty(cell.Text))
                    {
                        pdfDoc.FillRectangle(new SolidBrush(headerBackColour), rcCol);
                        pdfDoc.DrawRectangle(Pens.Black, rcCol);
                        pdfDoc.DrawString(ParseText(cell.Text), hdrFont, Brushes.Black, rcCol, sf);
                    }
                    rcCol.Offset(rcCol.Width, 0);
                    // The cells are counted in visible columns, as the widths are.
                    if (cell.ColumnSpan <= 1)
                    {
                        visIndex++;
                    }
                    else
                    {
                        visIndex += cell.ColumnSpan;
                    }
                }
                rc.Offset(0, rcCol.Height);
                // The column headers start one header row lower, back at the left edge.
                rcCol = rc;
            }
            visIndex = 0;
            // Only visible columns are drawn, in the order in which GetColumnWidth built the width
            // list.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns[i].Visible)
                {
                    rcCol.Width = sizeFactor * columnWidthList[visIndex++];
                    pdfDoc.FillRectangle(new SolidBrush(headerBackColour), rcCol);
                    pdfDoc.DrawRectangle(Pens.Black, rcCol);
                    pdfDoc.DrawString(ParseText(grid.Columns[i].HeaderText), hdrFont, Brushes.Black, rcCol, sf);
                    rcCol.Offset(rcCol.Width, 0);
                }
            }
            rc.Offset(0, rcCol.Height);
            return rc;
        }
        private static RectangleF RenderTableHeader(Font hdrFont, RectangleF rc, out float sizeFactor, List<float> columnWidthList, ADFExtendedGridView grid, C1PdfDocument pdfDoc)
        {
            return RenderTableHeader(hdrFont, rc, out sizeFactor, columnWidthList, grid, pdfDoc, grid.HeaderStyle.BackColor);
        }
        /// <summary>
        /// Each row is measured first: its height is the tallest cell value wrapped at that cell's
        /// scaled width. Cell j of a row is paired with grid.Columns[j], so rows are expected to
        /// hold one cell per column.
        /// </summary>
        private static RectangleF RenderTableRow(Font txtFont, RectangleF rcPage, RectangleF rc, float sizeFactor, List<float> columnWidthList, ADFExtendedGridView grid, C1PdfDocument pdfDoc, string numberFormat)
        {
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            int visIndex = 0;
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                RectangleF rowRect = rc;
                float height = 0f;
                rowRect.Height = 0;
                visIndex = 0;
                rowRect.Inflate(-1, 0);
                for (int j = 0; j < grid.Rows[i].Cells.Count; j++)
                {
                    // calc. cell width
                    if (grid.Columns[j].Visible)
                    {
                        float cellWidth = sizeFactor * columnWidthList[visIndex++];
                        height = pdfDoc.MeasureString(GetCellValue(grid.Rows[i].Cells[j]), txtFont, cellWidth).Height;
                        // update rect height
                        rowRect.Height = Math.Max(rowRect.Height, height);
                    }
                }
                rowRect.Inflate(1, 0);
                // A row that would cross the bottom margin moves to a new page, where the feature
                // row and column headers are drawn again at the top; these repeated headers use
                // the grid's HeaderStyle back colour, not the colour passed to Export.
                if (rowRect.Bottom > rcPage.Bottom)
                {
                    pdfDoc.NewPage();

                    // create new page
                    pdfDoc.FillRectangle(Brushes.White, rcPage);
                    Font newFontHdr = new Font("Tahoma", 8, FontStyle.Bold);
                    rc.Y = rcPage.Y;
                    rc = RenderTableHeader(newFontHdr, rc, out sizeFactor, columnWidthList, grid, pdfDoc);
                    rowRect.Y = rc.Y;
                }
                visIndex = 0;
                for (int j = 0; j < grid.Rows[i].Cells.Count; j++)
                {
                    if (grid.Columns[j].Visible)
                    {
                        string cellValue = ParseText(GetCellValue(grid.Rows[i].Cells[j]));
                        double num = double.MinValue;
                        // A value that parses as a number in the current culture is right-aligned
                        // and reformatted, e.g. "1234.5" with "#,##0" prints as "1,235" under an
                        // English culture; a Center item style still wins.
                        bool isNum = double.TryParse(cellValue, NumberStyles.Any, CultureInfo.CurrentCulture, out num);
                        TableItemStyle style = grid.Columns[j].ItemStyle;
                        // The StringFormat is shared, so alignment is set again for every cell.
                        if (style.HorizontalAlign == HorizontalAlign.Center)
                            sf.Alignment = StringAlignment.Center;
                        else if (isNum || style.HorizontalAlign == HorizontalAlign.Right)
                            sf.Alignment = StringAlignment.Far;
                        else
                            sf.Alignment = StringAlignment.Near;

                        // draw rect
                        rowRect.Width = sizeFactor * columnWidthList[visIndex++];
                        pdfDoc.DrawRectangle(Pens.Black, rowRect);
                        // inflate rect to give padding (x)
                        rowRect.Inflate(-1, 0);
                        pdfDoc.DrawString(isNum ? num.ToString(numberFormat) : cellValue, txtFont, Brushes.Black, rowRect, sf);
                        // return back to normal
                        rowRect.Inflate(1, 0);
                        // offset new cell
                        rowRect.Offset(rowRect.Width, 0);
                    }
                }
                // The next row starts below this row's tallest cell.
                rc.Offset(0, rowRect.Height);
            }
            return rc;
        }
        private static RectangleF RenderTableRow(Font txtFont, RectangleF rcPage, RectangleF rc, float sizeFactor, List<float> columnWidthList, ADFExtendedGridView grid, C1PdfDocument pdfDoc)
        {
            return RenderTableRow(txtFont, rcPage, rc, sizeFactor, columnWidthList, grid, pdfDoc, "#,##0");
        }
        /// <summary>
        /// For each visible column the width is the larger of the header text and every cell value
        /// plus three "X" characters of padding, all measured in the header font, then clamped to
        /// the limits; e.g. header 40 and widest cell 170 with limits 50 and 150 give 150.
        /// </summary>
        private static List<float> GetColumnWidth(ADFExtendedGridView grid, C1PdfDocument pdfDoc, Font hdrFont, float maxWidthLimit, float minWidthLimit)
        {
            List<float> colWidthList = new List<float>();
            int visIndex = 0;
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (grid.Columns[i].Visible)
                {
                    // add hdr width
                    colWidthList.Add(pdfDoc.MeasureString(grid.Columns[i].HeaderText, hdrFont).Width);
                    // check if col data is wider than hdr
                    for (int j = 0; j < grid.Rows.Count; j++)
                    {
                        colWidthList[visIndex] = Math.Max(colWidthList[visIndex], pdfDoc.MeasureString(GetCellValue(grid.Rows[j].Cells[i]) + "XXX", hdrFont).Width);
                    }
                    if (colWidthList[visIndex] > maxWidthLimit)
                        colWidthList[visIndex] = maxWidthLimit;
                    if (colWidthList[visIndex] < minWidthLimit)
                        colWidthList[visIndex] = minWidthLimit;
                    visIndex++;
                }
            }
            return colWidthList;
        }
        /// <summary>
        /// Markup stripped from header and cell text before drawing.
        /// </summary>
        private const string _SORT_ASC = "<span style='font-family: Webdings; '> 5</span>";
        private const string _SORT_DESC = "<span style='font-family: Webdings; '> 6</span>";
        /// <summary>
        /// Decodes HTML entities first, then removes the two sort spans, so "&amp;amp;" prints as
        /// "&amp;". Needs HttpContext.Current.
        /// </summary>
        private static string ParseText(string text)
        {
            text = HttpContext.Current.Server.HtmlDecode(text);
            return text.Replace(_SORT_ASC, "").Replace(_SORT_DESC, "");
        }
        /// <summary>
        /// Uses the trimmed cell text unless the cell holds a HyperLink; then the last HyperLink
        /// among its controls supplies the text, untrimmed.
        /// </summary>
        private static string GetCellValue(TableCell tableCell)
        {
            string cellValue = tableCell.Text.Trim();
            // get link if exists
            if (tableCell.Controls.Count > 0)
            {
                for (int i = tableCell.Controls.Count - 1; i >= 0; i--)
                {
                    HyperLink link = tableCell.Controls[i] as HyperLink;
                    if (link != null)
                    {
                        cellValue = link.Text;
                        break;
                    }
                }
            }
            return cellValue;
        }
        #endregion
    }
}
