/*
 * Wires a menu, an export toolbar and a paged grid whose object data source is ParameterRows.
 * ParametersSelecting passes the menu's section and the top-ten choice into each select and count.
 * ParametersSelected turns the count into the pager's page count, and PageClicked maps pager pages
 * onto grid pages. A change of menu section rebinds from the first page, and an export writes
 * every row as a downloaded file in place of the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using C1.C1Excel;
using C1.C1Pdf;
using GalneTo.ADF.Core;
using GalneTo.CRR.Controls;
using GalneTo.CRR.Controls.Utilities;

namespace WebExample
{
	/// <summary>
	/// Parameters.aspx: the system parameters in the report grid, chosen by component in the menu,
	/// sorted, filtered to the top ten, paged by the pager, and exported whole from the toolbar to
	/// Excel and PDF.
	/// </summary>
	public class ParametersPage : Page
	{
		protected PlaceHolder menuPlace;
		protected MenuContainer menu = new MenuContainer { ID = "menu" };
		protected XMLToolbar toolbar;
		protected Label message;
		protected ADFExtendedGridView grid;
		protected Pager pager;
		protected TextArea comment;
		protected FilterChangedMessageBox filterChangedWarning;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The menu is built in a field initializer and placed here on each request, before
			// view state loads.
			menuPlace.Controls.Add(menu);
			XmlDocument menuXml = new XmlDocument();
			menuXml.LoadXml("<menu><application name=\"Settings\"><section name=\"Website\" pageId=\"1\" /><section name=\"Batch\" pageId=\"2\" />"
				+ "<section name=\"Archive\" pageId=\"3\" /></application><application name=\"Monitoring\"><section name=\"Timings\" pageId=\"4\" /><section name=\"Audit\" pageId=\"5\" /></application></menu>");
			menu.XmlDocument = menuXml;
			menu.MenuTitle = "System parameters";
			menu.CurrentPageID = "0";
			XmlDocument toolbarXml = new XmlDocument();
			toolbarXml.LoadXml("<toolbar><item tag=\"Excel\" text=\"Export to Excel\" image=\"Images/tlbExcel.gif\" />"
				+ "<item tag=\"PDF\" text=\"Export to PDF\" image=\"Images/tlbExportToPDF.gif\" /></toolbar>");
			toolbar.XmlDocument = toolbarXml;
			toolbar.ToolBarItemClicked += ToolbarClicked;
			grid.OnRowClicked += (sender, args) => message.Text = "Picked " + ((GridViewRow)sender).Cells[2].Text;
			grid.OnRowDoubleClicked += (sender, args) => message.Text = "Opened " + ((GridViewRow)sender).Cells[2].Text;
			// Rebinding reruns the select, so ParametersSelecting reads the new top-ten choice.
			grid.OnTopTenFilterChanged += (sender, args) => grid.DataBind();
			comment.Attributes["onchange"] = filterChangedWarning.ClientFunction;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!IsPostBack)
				pager.CurrentPage = 1;
		}

		protected void ParametersSelecting(object sender, ObjectDataSourceSelectingEventArgs e)
		{
			e.InputParameters["component"] = menu.CurrentSection;
			// topTen is true when the first entry of the topAll filter is chosen.
			e.InputParameters["topTen"] = grid.TopTenFilter["topAll"].SelectedIndex == 0;
		}

		protected void ParametersSelected(object sender, ObjectDataSourceStatusEventArgs e)
		{
			if (e.ReturnValue is int)
				pager.PageCount = ((int)e.ReturnValue + grid.PageSize - 1) / grid.PageSize;
		}

		protected void PageClicked(object sender, PagerEventArgs e)
		{
			// The pager counts from 1 and the grid from 0, so page 3 is index 2.
			grid.PageIndex = e.PageNumber - 1;
		}

		protected void ViewClicked(object sender, EventArgs e)
		{
			Validate();
			message.Text = IsValid ? "Viewed." : string.Join(" ", Validators.Cast<IValidator>().Where(v => !v.IsValid).Select(v => v.ErrorMessage));
			grid.DataBind();
		}

		/// <summary>A section chosen in the menu shows its component's parameters.</summary>
		protected override void OnPreRender(EventArgs e)
		{
			// A missing saved section reads as empty, so a first request with an empty section
			// does not rebind here.
			if (menu.CurrentSection != (string)(ViewState["Section"] ?? ""))
			{
				ViewState["Section"] = menu.CurrentSection;
				grid.PageIndex = 0;
				grid.DataBind();
			}
			base.OnPreRender(e);
		}

		private void ToolbarClicked(string tag)
		{
			MemoryStream file = new MemoryStream();
			// Turning paging off before the rebind makes the data source ask for every row, so the
			// export holds all matching parameters and not just the page shown.
			grid.AllowPaging = false;
			grid.DataBind();
			if (tag == "Excel")
			{
				C1XLBook book = new C1XLBook();
				ExcelExporter.Export(grid, book);
				ExcelExporter.SetDefaultADFGridPrintSetting(book.Sheets[0]);
				book.Save(file);
				Response.ContentType = "application/vnd.ms-excel";
			}
			else
			{
				C1PdfDocument pdf = new C1PdfDocument();
				float offsetY = 0;
				PDFExporter.Export("System parameters", grid, pdf, false, ref offsetY);
				pdf.Save(file);
				Response.ContentType = "application/pdf";
			}
			Response.AddHeader("Content-Disposition", "attachment; filename=Parameters." + (tag == "Excel" ? "xls" : "pdf"));
			Response.BinaryWrite(file.ToArray());
			// Ending the response keeps the page's own HTML out of the downloaded file.
			Response.End();
		}
	}

	/// <summary>The data source of the parameters grid.</summary>
	public class ParameterRows
	{
		/// <summary>
		/// A page of the parameters of a component (all when none is given), sorted as the grid
		/// asks (all of them when maximumRows is 0); only the first ten when topTen is set.
		/// </summary>
		public List<SystemParameter> Select(string sortExpression, string component, bool topTen, int startRowIndex, int maximumRows)
		{
			IEnumerable<SystemParameter> rows = Rows(component, topTen);
			if (!string.IsNullOrEmpty(sortExpression))
			{
				string[] sort = sortExpression.Split(' ');
				PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(SystemParameter))[sort[0]];
				// A sort expression of Name gives ascending order and Name DESC gives descending;
				// any second word counts as descending.
				rows = sort.Length > 1 ? rows.OrderByDescending(p => property.GetValue(p)) : rows.OrderBy(p => property.GetValue(p));
			}
			rows = rows.Skip(startRowIndex);
			// A maximumRows of 0 keeps every row after the skipped ones.
			return (maximumRows > 0 ? rows.Take(maximumRows) : rows).ToList();
		}

		public int Count(string component, bool topTen)
		{
			return Rows(component, topTen).Count();
		}

		private static IEnumerable<SystemParameter> Rows(string component, bool topTen)
		{
			IEnumerable<SystemParameter> rows = SystemParameters.GetList().Where(p => string.IsNullOrEmpty(component) || p.Component == component);
			// The first ten are taken in list order before Select sorts, so sorting reorders these
			// ten rather than choosing them; Count uses the same rows, so the page count matches.
			return topTen ? rows.Take(10) : rows;
		}
	}
}
