/*
 * Edits one report in a modal dialog page whose Mode and Key come from the base class. On the
 * first Update request the fields are filled from the stored report, and the save button's handler
 * copies them back through SaveData. The menu and the toolbar share one setup, so their save items
 * act in the browser.
 */
using System;
using GalneTo.ADF.Core;
using GalneTo.ADF.UI.Controls;

namespace WebExample
{
	/// <summary>ReportDialog.aspx?Mode=Add|Update[&amp;Key=report id]: adds or changes a report.</summary>
	public class ReportDialog : ADFModalDialogPage
	{
		protected ADFMenu dialogMenu;
		protected ADFToolbar dialogToolbar;
		protected ADFLabel modeLabel;
		protected ADFTextBox nameBox;
		protected ADFTextBox categoryBox;
		protected ADFTextBox descriptionBox;
		protected ADFIntegerEdit sortOrderEdit;
		protected ADFCheckbox activeBox;
		protected ADFLabel message;

		/// <summary>The dialog's menu and toolbar; their items work in the browser, as the page asks.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			foreach (ADFMenuBase menu in new ADFMenuBase[] { dialogMenu, dialogToolbar })
			{
				menu.SetDefaultMenuStyle();
				// Both save items click the page element with id saveButton in the browser, so
				// Save and Close also only saves.
				menu.SaveItem.TargetUrl = "javascript:document.getElementById('saveButton').click();";
				menu.SaveAndCloseItem.TargetUrl = menu.SaveItem.TargetUrl;
				menu.CloseItem.TargetUrl = "~/Reports.aspx";
			}
			dialogMenu.CreateAddDialogMenuItems();
			dialogToolbar.CreateAddDialogToolBarButtons();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!IsPostBack && Mode == ModeEnum.Update)
				DisplayData();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			modeLabel.Text = Mode + " report " + Key;
		}

		public override void DisplayData()
		{
			SystemReport report = SystemReport.GetObject(int.Parse(Key));
			nameBox.Text = report.ReportName;
			categoryBox.Text = report.ReportCategory;
			descriptionBox.Text = report.ReportDescription;
			sortOrderEdit.Value = report.SortOrder;
			activeBox.Checked = report.Active;
		}

		public override void SaveData()
		{
			SystemReport report = Mode == ModeEnum.Add ? SystemReport.NewObject() : SystemReport.GetObject(int.Parse(Key));
			report.ReportName = nameBox.Text;
			report.ReportCategory = categoryBox.Text;
			report.ReportDescription = descriptionBox.Text;
			// An empty sort order is stored as 0.
			report.SortOrder = (int)(sortOrderEdit.Value ?? 0);
			report.Active = activeBox.Checked;
			report = report.Save();
			// Save returns the stored report, whose id becomes the key; with Mode now Update, the
			// label from OnPreRender names the saved report.
			Key = report.SystemReportID.ToString();
			Mode = ModeEnum.Update;
		}

		protected void SaveClicked(object sender, EventArgs e)
		{
			SaveData();
			message.Text = "Saved.";
		}
	}
}
