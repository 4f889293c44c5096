// Stand-in for the Infragistics grid's Excel exporter (no registry serves it): Export writes the
// grid's visible columns and rows into an Excel workbook through the served NPOI and, in Download
// mode, sends it as the page's response.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Infragistics.WebUI.UltraWebGrid.ExcelExport
{
	public enum ExportMode { Custom, Download }

	public enum TypeCoercionMode { Never, Always }

	public class UltraWebGridExcelExporter : Control
	{
		public UltraWebGridExcelExporter(string id)
		{
			ID = id;
			ExcelStartColumn = "A";
			ExcelStartRow = 1;
			WorksheetName = "Sheet1";
		}

		public string ExcelStartColumn { get; set; }
		public int ExcelStartRow { get; set; }
		public string DownloadName { get; set; }
		public ExportMode ExportMode { get; set; }
		public TypeCoercionMode TypeCoercion { get; set; }
		public string WorksheetName { get; set; }

		/// <summary>Returns the workbook; numbers and booleans keep their type, the rest is text.</summary>
		public object Export(UltraWebGrid grid)
		{
			IWorkbook book = new HSSFWorkbook();
			ISheet sheet = book.CreateSheet(WorksheetName);
			int firstColumn = 0;
			foreach (char letter in ExcelStartColumn.ToUpperInvariant())
				firstColumn = firstColumn * 26 + letter - 'A' + 1;
			firstColumn--;
			IRow header = sheet.CreateRow(ExcelStartRow - 1);
			int excelColumn = firstColumn;
			foreach (UltraGridColumn column in grid.Columns)
				if (!column.Hidden)
					header.CreateCell(excelColumn++).SetCellValue(column.HeaderText ?? column.Key);
			for (int r = 0; r < grid.Rows.Count; r++)
			{
				IRow row = sheet.CreateRow(ExcelStartRow + r);
				excelColumn = firstColumn;
				for (int i = 0; i < grid.Columns.Count; i++)
				{
					if (grid.Columns[i].Hidden)
						continue;
					ICell cell = row.CreateCell(excelColumn++);
					object value = i < grid.Rows[r].Cells.Count ? grid.Rows[r].Cells[i].Value : null;
					if (value is bool)
						cell.SetCellValue((bool)value);
					else if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime) && !(value is Enum))
						cell.SetCellValue(Convert.ToDouble(value));
					else if (value != null)
						cell.SetCellValue(value.ToString());
				}
			}
			if (ExportMode == ExportMode.Download)
			{
				HttpResponse response = Page.Response;
				using (MemoryStream stream = new MemoryStream())
				{
					book.Write(stream, false);
					response.Clear();
					response.ContentType = "application/vnd.ms-excel";
					response.AddHeader("Content-Disposition", "attachment; filename=" + DownloadName);
					response.BinaryWrite(stream.ToArray());
				}
				response.End();
			}
			return book;
		}
	}
}
