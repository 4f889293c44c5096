/*
 * Copies an extended grid view into a C1Excel worksheet in its on-page layout: a title row holding
 * the sheet name, the grid's feature row if present, a row of visible column captions, then one
 * row per grid row. Only visible columns are written, packed side by side, and web table styles
 * are mapped onto Excel borders, colours and alignment. Values in columns with a format string are
 * stored as doubles carrying a matching Excel format when they parse, and columns are then widened
 * to fit their text. One overload fills a given sheet; the other adds sheets to a book and starts
 * a new sheet once a sheet's row count passes its limit.
 */
using System;
using System.Web.UI.WebControls;
using System.Web;
using System.Drawing;

using C1.C1Excel;
using System.Drawing.Printing;
using System.Globalization;

namespace GalneTo.CRR.Controls.Utilities
{
    public class ExcelExporter
    {
        /// <summary>
        /// These markup fragments are cut out of HeaderText, so only the caption text itself is
        /// written to the sheet.
        /// </summary>
        private const string _SORT_ASC = "<span style='font-family: Webdings; '> 5</span>";
        private const string _SORT_DESC = "<span style='font-family: Webdings; '> 6</span>";

        /// <summary>
        /// Sets landscape A4 printing, scaled so that all columns fit across one page width.
        /// </summary>
        public static void SetDefaultADFGridPrintSetting(XLSheet sheet)
        {
            XLPrintSettings printSettings = sheet.PrintSettings;
            printSettings.Landscape = true;
            printSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
            printSettings.FitPagesAcross = 1;
            printSettings.AutoScale = true;
        } 

        /// <summary>
        /// Draws the outer frame of a range. Each column gets a bottom border in the last row and a
        /// top border in the first row, and the left and right edges are drawn down the rows. Every
        /// cell it touches also takes the style's alignment. The back colour is not applied here.
        /// </summary>
        private static void CreateXLStyle(System.Web.UI.WebControls.TableItemStyle style, C1.C1Excel.XLCellRange range, C1.C1Excel.XLSheet sheet)
        {
            for (int i = 0; i < range.ColumnCount; i++)
            {
                XLCell cell = sheet[range.RowTo, range.ColumnFrom + i];
                if (cell.Style == null)
                {
                    // A cell without a style gets a new one from the book so that its border
                    // properties can be set.
                    cell.Style = new XLStyle(sheet.Book);
                }

                // The border colour is copied even when no border style is set; only the line
                // style depends on BorderStyle.
                cell.Style.BorderColorBottom = style.BorderColor;
                // Border style not set
                if (style.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet) cell.Style.BorderBottom = GetXLLineStyle(style.BorderStyle);
                SetAlignment(style, cell);

                cell = sheet[range.RowFrom, range.ColumnFrom + i];
                if (cell.Style == null)
                {
                    cell.Style = new XLStyle(sheet.Book);
                }

                cell.Style.BorderColorTop = style.BorderColor;
                // Border style not set
                if (style.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet) cell.Style.BorderTop = GetXLLineStyle(style.BorderStyle);
                SetAlignment(style, cell);
            }

            
            // The side loop stops one short of RowCount, so it covers RowFrom to RowTo-1. A
            // one-row range, such as the title or a spanned feature cell, therefore gets no left
            // or right border from it.
            for (int i = 0; i < range.RowCount - 1; i++)
            {
                XLCell cell = sheet[range.RowFrom + i, range.ColumnTo];
                if (cell.Style == null)
                {
                    cell.Style = new XLStyle(sheet.Book);
                }

                cell.Style.BorderColorRight = style.BorderColor;
                // Border style not set
                if (style.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet) cell.Style.BorderRight = GetXLLineStyle(style.BorderStyle);
                SetAlignment(style, cell);

                cell = sheet[range.RowFrom + i, range.ColumnFrom];
                if (cell.Style == null)
                {
                    cell.Style = new XLStyle(sheet.Book);
                }

                cell.Style.BorderColorLeft = style.BorderColor;
                // Border style not set
                if (style.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet) cell.Style.BorderLeft = GetXLLineStyle(style.BorderStyle);
                SetAlignment(style, cell);
            }
        }

        /// <summary>
        /// Styles a single cell. The back colour and all four border colours always come from the
        /// style, so a style with no back colour replaces one set earlier. The line style and
        /// alignment change only when the style sets them.
        /// </summary>
        private static void CreateXLStyle(System.Web.UI.WebControls.TableItemStyle style, C1.C1Excel.XLCell cell, C1.C1Excel.XLSheet sheet)
        {
            if (cell.Style == null) cell.Style = new XLStyle(sheet.Book);
            
            cell.Style.BackColor = style.BackColor;
            cell.Style.BorderColorTop = cell.Style.BorderColorBottom = cell.Style.BorderColorRight = cell.Style.BorderColorLeft = style.BorderColor;

            // Border style not set
            if (style.BorderStyle != System.Web.UI.WebControls.BorderStyle.NotSet)
            {
                cell.Style.BorderBottom =
                cell.Style.BorderTop =
                cell.Style.BorderLeft =
                cell.Style.BorderRight = GetXLLineStyle(style.BorderStyle);
            }

            SetAlignment(style, cell);
        }

        /// <summary>
        /// NotSet values are skipped, so an alignment set on the same cell by an earlier style
        /// stays in place.
        /// </summary>
        private static void SetAlignment(System.Web.UI.WebControls.TableItemStyle style, XLCell cell)
        {
            if (style.HorizontalAlign != System.Web.UI.WebControls.HorizontalAlign.NotSet)
            {
                cell.Style.AlignHorz = GetXLHorizontalAlign(style.HorizontalAlign);
            }

            if (style.VerticalAlign != System.Web.UI.WebControls.VerticalAlign.NotSet)
            {
                cell.Style.AlignVert = GetXLVerticalAlign(style.VerticalAlign);
            }
        }

        /// <summary>
        /// The border width is not carried over. Every drawn web border becomes a thin line unless
        /// it is dashed, dotted or double.
        /// </summary>
        private static XLLineStyleEnum GetXLLineStyle(System.Web.UI.WebControls.BorderStyle style)
        {
            switch (style)
            {
                case System.Web.UI.WebControls.BorderStyle.Dashed:
                    return XLLineStyleEnum.Dashed;
                case System.Web.UI.WebControls.BorderStyle.Dotted:
                    return XLLineStyleEnum.Dotted;
                case System.Web.UI.WebControls.BorderStyle.Double:
                    return XLLineStyleEnum.Double;
                case System.Web.UI.WebControls.BorderStyle.Groove:
                case System.Web.UI.WebControls.BorderStyle.Ridge:
                case System.Web.UI.WebControls.BorderStyle.Inset:
                case System.Web.UI.WebControls.BorderStyle.Outset:
                    return XLLineStyleEnum.Thin;
                case System.Web.UI.WebControls.BorderStyle.NotSet:
                case System.Web.UI.WebControls.BorderStyle.None:
                    return XLLineStyleEnum.None;
                case System.Web.UI.WebControls.BorderStyle.Solid:
                    return XLLineStyleEnum.Thin;
                default:
                    return XLLineStyleEnum.None;
            }
        }

        /// <summary>
        /// Values not listed here give Undefined, the same as NotSet.
        /// </summary>
        private static XLAlignHorzEnum GetXLHorizontalAlign(System.Web.UI.WebControls.HorizontalAlign align)
        {
            switch (align)
            {
                case System.Web.UI.WebControls.HorizontalAlign.Center:
                    return XLAlignHorzEnum.Center;
                case System.Web.UI.WebControls.HorizontalAlign.Justify:
                    return XLAlignHorzEnum.Justify;
                case System.Web.UI.WebControls.HorizontalAlign.Left:
                    return XLAlignHorzEnum.Left;
                case System.Web.UI.WebControls.HorizontalAlign.NotSet:
                    return XLAlignHorzEnum.Undefined;
                case System.Web.UI.WebControls.HorizontalAlign.Right:
                    return XLAlignHorzEnum.Right;
                default:
                    return XLAlignHorzEnum.Undefined;
            }
        }

        /// <summary>
        /// Middle maps to Excel's Center; NotSet and values not listed give Undefined.
        /// </summary>
        private static XLAlignVertEnum GetXLVerticalAlign(System.Web.UI.WebControls.VerticalAlign align)
        {
            switch (align)
            {
                case VerticalAlign.Bottom:
                    return XLAlignVertEnum.Bottom;
                case VerticalAlign.Middle:
                    return XLAlignVertEnum.Center;
                case VerticalAlign.NotSet:
                    return XLAlignVertEnum.Undefined;
                case VerticalAlign.Top:
                    return XLAlignVertEnum.Top;
                default:
                    return XLAlignVertEnum.Undefined;
            }
        }

        /// <summary>
        /// Auto size columns.
        /// </summary>
        private static void AutoSizeColumns(XLSheet sheet)
        {
            // A graphics object for the screen, obtained from the null window handle, is used only
            // to measure text in pixels.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                for (int col = 0; col < sheet.Columns.Count; col++)
                {
                    // -1 marks a column with no values; its width is then left unchanged.
                    int colMax = -1;
                    for (int row = 0; row < sheet.Rows.Count; row++)
                    {
                        object value = sheet[row, col].Value;
                        if (value != null)
                        {
                            string txt = value.ToString();
                            XLStyle style = sheet[row, col].Style;
                            // When the cell has an Excel format and the value can be formatted,
                            // the format is turned back into a .NET format and applied with the
                            // current culture. The value 1234.5 is thus measured as formatted text
                            // such as "1,234.50" and not as "1234.5".
                            if (style != null && style.Format.Length > 0 && value is IFormattable)
                            {
                                string fmtDotNet = XLStyle.FormatXLToDotNet(style.Format);
                                txt = ((IFormattable)value).ToString(fmtDotNet, CultureInfo.CurrentCulture);
                            }
                            Font font = sheet.Book.DefaultFont;
                            if (style != null && style.Font != null)
                            {
                                font = style.Font;
                            }
                            // Three extra characters pad the measured text as a margin, and
                            // Size.Ceiling rounds the float size up to whole pixels.
                            SizeF sz = Size.Ceiling(g.MeasureString(txt + "XXX", font));
                            if (sz.Width > colMax) colMax = (int)sz.Width;
                        }
                    }
                    // The widest value in pixels is converted to twips, the unit used here for
                    // column widths.
                    if (colMax > -1) sheet.Columns[col].Width = C1XLBook.PixelsToTwips(colMax);
                }
            }
        }


        /// <summary>
        /// The title cell gets bold 12-point Arial, white text on a fixed background colour,
        /// aligned left.
        /// </summary>
        private static void SetHeader2Style(XLCell cell, C1XLBook book)
        {
            if (cell.Style == null)
            {
                cell.Style = new XLStyle(book);
            }
            cell.Style.AlignHorz = XLAlignHorzEnum.Left;
            cell.Style.Font = new Font("Arial", 12f, System.Drawing.FontStyle.Bold);
            cell.Style.BackColor = System.Drawing.ColorTranslator.FromHtml("#6489d4");
            cell.Style.ForeColor = Color.White;
        }

        /// <summary>
        /// Does nothing when grid or sheet is null. Rows are written from the top of the given
        /// sheet, so any cells it already holds in those places are overwritten.
        /// </summary>
        public static void Export(ADFExtendedGridView grid, C1.C1Excel.XLSheet sheet)
        {
            if (grid == null || sheet == null)
            {
            }
            else
            {
                int cur_col_count = 0;
                int page_title_rowspan = 1;
                int cur_row = 0, fr = 0;
                // The count of visible columns sets the width of the title merge, so the title
                // spans exactly the columns that will be written.
                for (fr = 0; fr < grid.Columns.Count; fr++)
                {
                    if (grid.Columns[fr].Visible)
                        cur_col_count++;
                }

                // Row 0 becomes one merged row starting at column 0 and spanning every visible
                // column, and it holds the sheet's name.
                sheet.MergedCells.Add(0, 0, 1, cur_col_count);
                sheet[0, 0].Value = sheet.Name;

                SetHeader2Style(sheet[0, 0], sheet.Book);

                // One heading style is shared by the feature row, every merged range and the
                // captions: a fixed background colour, centred text and a solid black border.
                TableItemStyle xlstyle = new TableItemStyle();
                xlstyle.BackColor = System.Drawing.ColorTranslator.FromHtml("#d4d0c8");
                xlstyle.HorizontalAlign = HorizontalAlign.Center;
                xlstyle.BorderColor = Color.Black;
                xlstyle.BorderWidth = new Unit(1);
                xlstyle.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
                // This changes the header style of the grid passed in, not just the export.
                grid.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                
                // page_title_rowspan always points at the next free sheet row: 1 after the title,
                // one more when a feature row exists and one more after the captions. Data
                // therefore starts at row 2 or 3.
                GridViewRow rowPageTitle = grid.FeatureRow;
                int cur_feature_colcount = 0, fc = 0;

                if (rowPageTitle != null)
                {
                    for (fc = 0; fc < rowPageTitle.Cells.Count; fc++)
                    {
                        TableCell tablecell = rowPageTitle.Cells[fc];
                        sheet[page_title_rowspan, cur_feature_colcount].Value = tablecell.Text;
                        if (tablecell.Text != string.Empty)
                        {
                            CreateXLStyle(xlstyle, sheet[page_title_rowspan, cur_feature_colcount], sheet);
                        }
                        if (tablecell.ColumnSpan > 1)
                        {
                            sheet.MergedCells.Add(page_title_rowspan, cur_feature_colcount, 1, tablecell.ColumnSpan);
                        }
                        // A ColumnSpan of 0 means no span was set and counts as one column. Spans
                        // 0, 3 and 2 put the three cells at columns 0, 1 and 4, with merges over
                        // columns 1-3 and 4-5.
                        cur_feature_colcount += tablecell.ColumnSpan == 0 ? 1 : tablecell.ColumnSpan;
                    }
                    page_title_rowspan++;
                }
                // Every merged range, the title included, gets the heading frame and centring
                // here. That is why the title's alignment is set back to left at the very end.
                for (cur_row = 0; cur_row < sheet.MergedCells.Count; cur_row++)
                {
                    CreateXLStyle(xlstyle, sheet.MergedCells[cur_row], sheet);
                }

                cur_col_count = 0;
                for (fr = 0; fr < grid.Columns.Count; fr++)
                {
                    if (grid.Columns[fr].Visible)
                    {
                        // Captions fill consecutive sheet columns, so hidden grid columns leave no
                        // gaps.
                        sheet[page_title_rowspan, cur_col_count].Value = grid.Columns[fr].HeaderText.Replace(_SORT_ASC, "").Replace(_SORT_DESC, "");
                        CreateXLStyle(xlstyle, sheet[page_title_rowspan, cur_col_count], sheet);
                        cur_col_count++;

                    }
                }
                page_title_rowspan++;

                for (cur_row = 0; cur_row < grid.Rows.Count; cur_row++)
                {
                    GridViewRow row = grid.Rows[cur_row];
                    cur_col_count = 0;
                    // Cell c of a row is paired with grid column c, so each row is expected to
                    // have one cell per column, in the same order.
                    for (int c = 0; c < row.Cells.Count; c++)
                    {
                        TableCell tableCell = row.Cells[c];
                        if (grid.Columns[c].Visible)
                        {
                            XLCell xlCell = sheet[cur_row + page_title_rowspan, cur_col_count];

                            SetCellValue(xlCell, tableCell);

                            // Strings are trimmed again. This catches link text, which
                            // SetCellValue takes as it is, and spaces that decoding made from
                            // entities.
                            if (xlCell.Value is string)
                            {
                                xlCell.Value = ((string)xlCell.Value).Trim();
                            }


                            // The column's item style is applied after the row style. Its line
                            // style and alignment therefore win wherever it sets them, and its
                            // back colour and border colour replace the row's in every case.
                            CreateXLStyle(grid.RowStyle, xlCell, sheet);
                            CreateXLStyle(grid.Columns[c].ItemStyle, xlCell, sheet);


                            DataControlField field = grid.Columns[c];
                            string dataFormatString = string.Empty;
                            if (field is BoundField)
                            {
                                dataFormatString = ((BoundField)field).DataFormatString;

                            }
                            else if (field is HyperLinkField)
                            {
                                dataFormatString = ((HyperLinkField)field).DataTextFormatString;
                            }

                            // Only columns with a format string are converted. Text that parses as
                            // a double in the current culture becomes a number, and the format is
                            // applied even when parsing fails, in which case the text stays as it
                            // is.
                            if (dataFormatString != string.Empty)
                            {
                                    double resultDouble = 0;
                                    //Try to parse the text into a double...
                                    if (double.TryParse((string)xlCell.Value, out resultDouble))
                                    {
                                        xlCell.Value = resultDouble;
                                    }

                                    // Turns a .NET format string into an Excel format. For
                                    // example, "{0:N2}" becomes "#,##0.00", and "{0:#,##0.}"
                                    // becomes "#,##0".
                                    xlCell.Style.Format = XLStyle.FormatDotNetToXL(dataFormatString.Replace("{0:", "").Replace(".}", "").Replace("}", ""));
                            }

                            cur_col_count++;
                        }
                    }
                }
                AutoSizeColumns(sheet);
                sheet[0, 0].Style.AlignHorz = XLAlignHorzEnum.Left;
            }
        }

        /// <summary>
        /// Adds a new sheet to the book and lays out the same title, feature and caption rows as
        /// the sheet overload, then spreads long grids over further sheets. Returns without adding
        /// a sheet when grid is null.
        /// </summary>
        public static void Export(ADFExtendedGridView grid, C1.C1Excel.C1XLBook book)
        {

            if (grid == null)
            {
                return;
            }

            XLSheet sheet = book.Sheets.Add();
            int cur_col_count = 0;
            int page_title_rowspan = 1;


            int cur_row, fr;
            for ( fr = 0; fr < grid.Columns.Count; fr++)
            {
                if (grid.Columns[fr].Visible)
                    cur_col_count++;
            }
            sheet.MergedCells.Add(0, 0, 1, cur_col_count);
            sheet[0, 0].Value = sheet.Name;
            SetHeader2Style(sheet[0, 0], sheet.Book);

            TableItemStyle xlstyle = new TableItemStyle();
            xlstyle.BackColor = System.Drawing.ColorTranslator.FromHtml("#d4d0c8");
            xlstyle.HorizontalAlign = HorizontalAlign.Center;
            xlstyle.BorderColor = Color.Black;
            xlstyle.BorderWidth = new Unit(1);
            xlstyle.BorderStyle = System.Web.UI.WebControls.BorderStyle.Solid;
            grid.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
            
            GridViewRow rowPageTitle = grid.FeatureRow;
            int cur_feature_colcount = 0 ,fc;
            if (rowPageTitle != null)
            {
                for (fc = 0; fc < rowPageTitle.Cells.Count; fc++)
                {
                    TableCell tablecell = rowPageTitle.Cells[fc];
                    sheet[page_title_rowspan, cur_feature_colcount].Value = tablecell.Text;
                    if (tablecell.Text != string.Empty)
                    {
                        CreateXLStyle(xlstyle, sheet[page_title_rowspan, cur_feature_colcount], sheet);
                    }
                    if (tablecell.ColumnSpan > 1)
                    {
                        sheet.MergedCells.Add(page_title_rowspan, cur_feature_colcount, 1, tablecell.ColumnSpan);
                    }
                    cur_feature_colcount += tablecell.ColumnSpan == 0 ? 1 : tablecell.ColumnSpan;
                }
                page_title_rowspan++; 
            }

            for (cur_row = 0; cur_row < sheet.MergedCells.Count; cur_row++)
            {
                CreateXLStyle(xlstyle, sheet.MergedCells[cur_row], sheet);
            }

            cur_col_count = 0;
            for (fr = 0; fr < grid.Columns.Count; fr++)
            {
                if (grid.Columns[fr].Visible)
                {
                    sheet[page_title_rowspan, cur_col_count].Value = grid.Columns[fr].HeaderText.Replace(_SORT_ASC, "").Replace(_SORT_DESC, "");
                    CreateXLStyle(xlstyle, sheet[page_title_rowspan, cur_col_count], sheet);
                    cur_col_count++;

                }
            }
            page_title_rowspan++;


            // The check runs before each row, so a sheet takes rows while curSheetRow runs from 0
            // to 65000, which is 65001 data rows, before a new sheet is added. With three heading
            // rows, the last data row lands at sheet row 65003.
            int RowsPerSheet = 65000;
            int curSheetRow = 0;
            for (cur_row = 0; cur_row < grid.Rows.Count; cur_row++)
            {
                if (curSheetRow > RowsPerSheet)
                {
                    // Follow-on sheets get no title, feature or caption rows, but their data still
                    // starts at row page_title_rowspan, leaving those top rows empty.
                    sheet = book.Sheets.Add();
                    curSheetRow = 0;
                }

                GridViewRow row = grid.Rows[cur_row];
                cur_col_count = 0;


                int c = 0;
                for (c = 0; c < row.Cells.Count; c++)
                {
                    TableCell tableCell = row.Cells[c];
                    if (grid.Columns[c].Visible)
                    {
                        // Rows are placed by the row count within the current sheet, not by the
                        // grid row index, so each new sheet starts again at its first data row.
                        XLCell xlCell = sheet[curSheetRow + page_title_rowspan, cur_col_count];

                        SetCellValue(xlCell, tableCell);

                        if (xlCell.Value is string)
                        {
                            xlCell.Value = ((string)xlCell.Value).Trim();
                        }


                        CreateXLStyle(grid.RowStyle, xlCell, sheet);
                        CreateXLStyle(grid.Columns[c].ItemStyle, xlCell, sheet);

                        DataControlField field = grid.Columns[c];
                        string dataFormatString = string.Empty;
                        if (field is BoundField)
                        {
                            dataFormatString = ((BoundField)field).DataFormatString;

                        }
                        else if (field is HyperLinkField)
                        {
                            dataFormatString = ((HyperLinkField)field).DataTextFormatString;
                        }

                        if (dataFormatString != string.Empty)
                        {
                            double resultDouble = 0;
                            //Try to parse the text into a double...
                            if (double.TryParse((string)xlCell.Value, out resultDouble))
                            {
                                xlCell.Value = resultDouble;
                            }

                            xlCell.Style.Format = XLStyle.FormatDotNetToXL(dataFormatString.Replace("{0:", "").Replace(".}", "").Replace("}", ""));
                        }

                        cur_col_count++;
                    }
                }
                curSheetRow++;
            }

            // Only the sheet current at the end, the last one added, is auto-sized.
            AutoSizeColumns(sheet);
            
            
        }

        /// <summary>
        /// Sets the cell value by reading the cell text or the text of the last link in the cell
        /// </summary>
        /// <param name="xlCell">The cell object in the spreadsheet</param>
        /// <param name="tableCell">The cell object in the HTML</param>
        private static void SetCellValue(XLCell xlCell, TableCell tableCell)
        {
            // The trimmed cell text is the fallback. A cell holding controls takes the text of its
            // last HyperLink instead, and keeps its own text if it has none.
            string cellvalue = tableCell.Text.Trim();
            if (tableCell.Controls.Count != 0)
            {
                for ( int i = tableCell.Controls.Count - 1 ; i >= 0; i-- )
                {
                    HyperLink link = tableCell.Controls[i] as HyperLink;
                    if (link != null)
                    {
                        cellvalue = link.Text;
                        break;
                    }
                }
            }
            // Requires a live HttpContext. Grid text is HTML-encoded, so an entity such as "&amp;"
            // becomes "&".
            cellvalue = HttpContext.Current.Server.HtmlDecode(cellvalue);
            xlCell.Value = cellvalue;
        }
    }
}
