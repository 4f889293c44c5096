// Stand-in for ComponentOne C1Excel (no registry serves it): a workbook of sheets, cells, styles,
// merged ranges, column widths and print settings kept in memory, and written as an Excel
// workbook by the served NPOI when it is saved.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace C1.C1Excel
{
	public enum XLLineStyleEnum { None, Thin, Dashed, Dotted, Double }

	public enum XLAlignHorzEnum { Undefined, Left, Center, Right, Justify }

	public enum XLAlignVertEnum { Undefined, Top, Center, Bottom }

	public class C1XLBook
	{
		public C1XLBook()
		{
			Sheets = new XLSheetCollection(this);
			DefaultFont = new Font("Arial", 10f);
		}

		public XLSheetCollection Sheets { get; private set; }
		/// <summary>
		/// Save never reads DefaultFont, so setting it leaves the written workbook unchanged,
		/// whereas in C1Excel it is the workbook's default font; a style with a fore colour but no
		/// font gets Arial 10 here whatever this holds.
		/// </summary>
		public Font DefaultFont { get; set; }

		/// <summary>Screen pixels (96 to the inch) as twips (1440 to the inch).</summary>
		public static int PixelsToTwips(int pixels)
		{
			return pixels * 15;
		}

		public void Save(Stream stream)
		{
			HSSFWorkbook workbook = new HSSFWorkbook();
			Dictionary<XLStyle, ICellStyle> styles = new Dictionary<XLStyle, ICellStyle>();
			foreach (XLSheet sheet in Sheets)
			{
				ISheet target = workbook.CreateSheet(sheet.Name);
				foreach (KeyValuePair<long, XLCell> entry in sheet.Cells)
				{
					int rowIndex = (int)(entry.Key >> 16), columnIndex = (int)(entry.Key & 0xFFFF);
					IRow row = target.GetRow(rowIndex) ?? target.CreateRow(rowIndex);
					ICell cell = row.CreateCell(columnIndex);
					object value = entry.Value.Value;
					if (value is string)
						cell.SetCellValue((string)value);
					else if (value is bool)
						cell.SetCellValue((bool)value);
					else if (value is DateTime)
						cell.SetCellValue((DateTime)value);
					else if (value != null)
						cell.SetCellValue(Convert.ToDouble(value));
					if (entry.Value.Style != null)
					{
						ICellStyle style;
						if (!styles.TryGetValue(entry.Value.Style, out style))
							styles[entry.Value.Style] = style = entry.Value.Style.ToCellStyle(workbook);
						cell.CellStyle = style;
					}
				}
				foreach (XLCellRange range in sheet.MergedCells)
					if (range.RowCount * range.ColumnCount > 1)
						target.AddMergedRegion(new CellRangeAddress(range.RowFrom, range.RowTo, range.ColumnFrom, range.ColumnTo));
				for (int i = 0; i < sheet.Columns.Count; i++)
					if (sheet.Columns[i].Width > 0)
						target.SetColumnWidth(i, Math.Min(255 * 256, sheet.Columns[i].Width * 256 / 105));
				XLPrintSettings print = sheet.PrintSettings;
				target.PrintSetup.Landscape = print.Landscape;
				if (print.PaperKind == PaperKind.A4)
					target.PrintSetup.PaperSize = (short)NPOI.SS.UserModel.PaperSize.A4;
				if (print.FitPagesAcross > 0)
				{
					target.FitToPage = true;
					target.PrintSetup.FitWidth = (short)print.FitPagesAcross;
					target.PrintSetup.FitHeight = 0;
				}
			}
			workbook.Write(stream, true);
		}
	}

	public class XLSheetCollection : List<XLSheet>
	{
		private readonly C1XLBook _book;

		internal XLSheetCollection(C1XLBook book)
		{
			_book = book;
		}

		public XLSheet Add()
		{
			XLSheet sheet = new XLSheet(_book, "Sheet" + (Count + 1));
			Add(sheet);
			return sheet;
		}
	}

	public class XLSheet
	{
		internal readonly SortedDictionary<long, XLCell> Cells = new SortedDictionary<long, XLCell>();

		internal XLSheet(C1XLBook book, string name)
		{
			Book = book;
			Name = name;
			PrintSettings = new XLPrintSettings();
			Columns = new XLColumnCollection();
			Rows = new XLRowCollection();
			MergedCells = new XLCellRangeCollection();
		}

		public C1XLBook Book { get; private set; }
		public string Name { get; set; }
		public XLPrintSettings PrintSettings { get; private set; }
		public XLColumnCollection Columns { get; private set; }
		public XLRowCollection Rows { get; private set; }
		public XLCellRangeCollection MergedCells { get; private set; }

		/// <summary>The cell, made when first asked for; the sheet's rows and columns grow to hold it.</summary>
		public XLCell this[int row, int column]
		{
			get
			{
				XLCell cell;
				long key = ((long)row << 16) | (uint)column;
				if (!Cells.TryGetValue(key, out cell))
				{
					Cells[key] = cell = new XLCell();
					Rows.Count = Math.Max(Rows.Count, row + 1);
					while (Columns.Count <= column)
						Columns.Add(new XLColumn());
				}
				return cell;
			}
		}
	}

	public class XLCell
	{
		public object Value { get; set; }
		public XLStyle Style { get; set; }
	}

	public class XLColumn
	{
		/// <summary>Width in twips; 0 leaves the default.</summary>
		public int Width { get; set; }
	}

	public class XLColumnCollection : List<XLColumn>
	{
	}

	public class XLRowCollection
	{
		public int Count { get; internal set; }
	}

	public class XLCellRange
	{
		public XLCellRange(int rowFrom, int rowTo, int columnFrom, int columnTo)
		{
			RowFrom = rowFrom;
			RowTo = rowTo;
			ColumnFrom = columnFrom;
			ColumnTo = columnTo;
		}

		public int RowFrom { get; private set; }
		public int RowTo { get; private set; }
		public int ColumnFrom { get; private set; }
		public int ColumnTo { get; private set; }

		public int RowCount
		{
			get { return RowTo - RowFrom + 1; }
		}

		public int ColumnCount
		{
			get { return ColumnTo - ColumnFrom + 1; }
		}
	}

	public class XLCellRangeCollection : List<XLCellRange>
	{
		public XLCellRange Add(int rowFrom, int columnFrom, int rowCount, int columnCount)
		{
			XLCellRange range = new XLCellRange(rowFrom, rowFrom + rowCount - 1, columnFrom, columnFrom + columnCount - 1);
			Add(range);
			return range;
		}
	}

	public class XLPrintSettings
	{
		public bool Landscape { get; set; }
		public PaperKind PaperKind { get; set; }
		public int FitPagesAcross { get; set; }
		public bool AutoScale { get; set; }
	}

	public class XLStyle
	{
		/// <summary>
		/// The book argument is ignored, and nothing ties the style to that book, whereas in
		/// C1Excel a style is made for the book it is given.
		/// </summary>
		public XLStyle(C1XLBook book)
		{
			Format = string.Empty;
		}

		public Color BorderColorTop { get; set; }
		public Color BorderColorBottom { get; set; }
		public Color BorderColorLeft { get; set; }
		public Color BorderColorRight { get; set; }
		public XLLineStyleEnum BorderTop { get; set; }
		public XLLineStyleEnum BorderBottom { get; set; }
		public XLLineStyleEnum BorderLeft { get; set; }
		public XLLineStyleEnum BorderRight { get; set; }
		public XLAlignHorzEnum AlignHorz { get; set; }
		public XLAlignVertEnum AlignVert { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font Font { get; set; }

		/// <summary>The number format, in Excel's terms.</summary>
		public string Format { get; set; }

		/// <summary>An Excel number format as a .NET one: "General" is none, the rest reads alike.</summary>
		public static string FormatXLToDotNet(string format)
		{
			return string.Equals(format, "General", StringComparison.OrdinalIgnoreCase) ? string.Empty : format;
		}

		/// <summary>A .NET standard number format (N, F, P, C with digits) as an Excel one.</summary>
		public static string FormatDotNetToXL(string format)
		{
			Match standard = Regex.Match(format, "^([NnFfPpCc])([0-9]*)$");
			if (!standard.Success)
				return format;
			int digits = standard.Groups[2].Length == 0 ? 2 : int.Parse(standard.Groups[2].Value);
			string decimals = digits == 0 ? "" : "." + new string('0', digits);
			switch (char.ToUpperInvariant(standard.Groups[1].Value[0]))
			{
				case 'F':
					return "0" + decimals;
				case 'P':
					return "0" + decimals + "%";
				default:
					return "#,##0" + decimals;
			}
		}

		internal ICellStyle ToCellStyle(HSSFWorkbook workbook)
		{
			ICellStyle style = workbook.CreateCellStyle();
			style.BorderTop = Line(BorderTop);
			style.BorderBottom = Line(BorderBottom);
			style.BorderLeft = Line(BorderLeft);
			style.BorderRight = Line(BorderRight);
			style.TopBorderColor = Colour(workbook, BorderColorTop, HSSFColor.Black.Index);
			style.BottomBorderColor = Colour(workbook, BorderColorBottom, HSSFColor.Black.Index);
			style.LeftBorderColor = Colour(workbook, BorderColorLeft, HSSFColor.Black.Index);
			style.RightBorderColor = Colour(workbook, BorderColorRight, HSSFColor.Black.Index);
			style.Alignment = AlignHorz == XLAlignHorzEnum.Left ? HorizontalAlignment.Left : AlignHorz == XLAlignHorzEnum.Center ? HorizontalAlignment.Center
				: AlignHorz == XLAlignHorzEnum.Right ? HorizontalAlignment.Right : AlignHorz == XLAlignHorzEnum.Justify ? HorizontalAlignment.Justify : HorizontalAlignment.General;
			style.VerticalAlignment = AlignVert == XLAlignVertEnum.Top ? VerticalAlignment.Top : AlignVert == XLAlignVertEnum.Center ? VerticalAlignment.Center : VerticalAlignment.Bottom;
			if (!BackColor.IsEmpty)
			{
				style.FillForegroundColor = Colour(workbook, BackColor, HSSFColor.Automatic.Index);
				style.FillPattern = FillPattern.SolidForeground;
			}
			if (Font != null || !ForeColor.IsEmpty)
			{
				IFont font = workbook.CreateFont();
				Font source = Font ?? new Font("Arial", 10f);
				font.FontName = source.Name;
				font.FontHeightInPoints = source.SizeInPoints;
				font.IsBold = source.Bold;
				font.IsItalic = source.Italic;
				font.Color = Colour(workbook, ForeColor, HSSFColor.Black.Index);
				style.SetFont(font);
			}
			if (!string.IsNullOrEmpty(Format))
				style.DataFormat = workbook.CreateDataFormat().GetFormat(Format);
			return style;
		}

		private static BorderStyle Line(XLLineStyleEnum line)
		{
			switch (line)
			{
				case XLLineStyleEnum.Thin:
					return BorderStyle.Thin;
				case XLLineStyleEnum.Dashed:
					return BorderStyle.Dashed;
				case XLLineStyleEnum.Dotted:
					return BorderStyle.Dotted;
				case XLLineStyleEnum.Double:
					return BorderStyle.Double;
				default:
					return BorderStyle.None;
			}
		}

		/// <summary>The palette's nearest colour; an empty colour gives the fallback.</summary>
		private static short Colour(HSSFWorkbook workbook, Color colour, short fallback)
		{
			if (colour.IsEmpty)
				return fallback;
			HSSFColor nearest = workbook.GetCustomPalette().FindSimilarColor(colour.R, colour.G, colour.B);
			return nearest == null ? fallback : nearest.Indexed;
		}
	}
}
