/*
 * Fills the toolbar with button items that ADFToolbar inherits from ADFMenuBase.
 * CreateToolBarButtons reads a content page's Can* flags and appends eleven standard buttons, from
 * Home to Export to PDF, each disabled when its flag is false. CreateAddDialogToolBarButtons
 * appends a shorter Save, Save and Close, and Close set for dialogs, with no permission checks.
 * Neither method clears Items before adding, and both work on the same shared item objects.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
    /// <summary>
    /// Toolbar whose buttons come from ADFMenuBase. The order of Items.Add calls here is the
    /// on-screen button order.
    /// </summary>
    [ToolboxData("<{0}:ADFToolbar runat=server></{0}:ADFToolbar>")]
    public class ADFToolbar : ADFMenuBase
    {
        #region Methods

        /// <summary>
        /// Every standard button is added whether it is enabled or not. A false Can* flag on the
        /// page disables the button, swaps in its disabled image and clears its tooltip. Text is
        /// always cleared, so no button shows a caption.
        /// </summary>
        public void CreateToolBarButtons(ADFContentPage contentPage)
        {
            // The tooltip is set before the check and only the disabled branch blanks it, so these
            // two assignments must stay in this order.
            HomeItem.ToolTip = "Home";
            HomeItem.Text = "";
            if (!contentPage.CanHome)
            {
                HomeItem.Enabled = false;
                // Only the disabled case sets ImageUrl, so an enabled button keeps the image it
                // already had.
                HomeItem.ImageUrl = ADFMenuConstants.HOMEDISABLEIMAGE;
                HomeItem.ToolTip = "";
            }
            // The item is added after it is configured, so it goes in with its final enabled
            // state, image and tooltip.
            Items.Add(HomeItem);

            AddItem.ToolTip = "Add";
            AddItem.Text = "";
            if (!contentPage.CanAdd)
            {
                AddItem.Enabled = false;
                AddItem.ImageUrl = ADFMenuConstants.ADDDISABLEIMAGE;
                AddItem.ToolTip = "";
            }
            Items.Add(AddItem);

            OpenItem.ToolTip = "Open";
            OpenItem.Text = "";
            if (!contentPage.CanOpen)
            {
                OpenItem.Enabled = false;
                OpenItem.ImageUrl = ADFMenuConstants.OPENDISABLEIMAGE;
                OpenItem.ToolTip = "";
            }
            Items.Add(OpenItem);

            UpdateItem.ToolTip = "Update";
            UpdateItem.Text = "";
            if (!contentPage.CanUpdate)
            {
                UpdateItem.Enabled = false;
                UpdateItem.ImageUrl = ADFMenuConstants.UPDATEDISABLEIMAGE;
                UpdateItem.ToolTip = "";
            }
            Items.Add(UpdateItem);

            DeleteItem.ToolTip = "Delete";
            DeleteItem.Text = "";
            if (!contentPage.CanDelete)
            {
                DeleteItem.Enabled = false;
                DeleteItem.ImageUrl = ADFMenuConstants.DELETEDISABLEIMAGE;
                DeleteItem.ToolTip = "";
            }
            Items.Add(DeleteItem);

            // Save sits after Delete and before Close here, while the dialog set puts Save and
            // Close between them.
            SaveItem.ToolTip = "Save";
            SaveItem.Text = "";
            if (!contentPage.CanSave)
            {
                SaveItem.Enabled = false;
                SaveItem.ImageUrl = ADFMenuConstants.SAVEDISABLEIMAGE;
                SaveItem.ToolTip = "";
            }
            Items.Add(SaveItem);

            // The same CloseItem gets a different tooltip in CreateAddDialogToolBarButtons.
            CloseItem.ToolTip = "Close";
            CloseItem.Text = "";
            if (!contentPage.CanClose)
            {
                CloseItem.Enabled = false;
                CloseItem.ImageUrl = ADFMenuConstants.CLOSEDISABLEIMAGE;
                CloseItem.ToolTip = "";
            }
            Items.Add(CloseItem);

            RefreshItem.ToolTip = "Refresh";
            RefreshItem.Text = "";
            if (!contentPage.CanRefresh)
            {
                RefreshItem.Enabled = false;
                RefreshItem.ImageUrl = ADFMenuConstants.REFRESHDISABLEIMAGE;
                RefreshItem.ToolTip = "";
            }
            Items.Add(RefreshItem);

            PrintItem.ToolTip = "Print";
            PrintItem.Text = "";
            if (!contentPage.CanPrint)
            {
                PrintItem.Enabled = false;
                PrintItem.ImageUrl = ADFMenuConstants.PRINTDISABLEIMAGE;
                PrintItem.ToolTip = "";
            }
            Items.Add(PrintItem);

            // The two export tooltips name the file type, unlike the one-word tooltips above.
            ExportToExcelItem.ToolTip = "Export to excel file";
            ExportToExcelItem.Text = "";
            if (!contentPage.CanExportToExcel)
            {
                ExportToExcelItem.Enabled = false;
                ExportToExcelItem.ImageUrl = ADFMenuConstants.EXCELDISABLEIMAGE;
                ExportToExcelItem.ToolTip = "";
            }
            Items.Add(ExportToExcelItem);

            ExportToPDFItem.ToolTip = "Export to pdf file";
            ExportToPDFItem.Text = "";
            // The last button appended, so it ends the toolbar's order.
            if (!contentPage.CanExportToPDF)
            {
                ExportToPDFItem.Enabled = false;
                ExportToPDFItem.ImageUrl = ADFMenuConstants.PDFDISABLEIMAGE;
                ExportToPDFItem.ToolTip = "";
            }
            Items.Add(ExportToPDFItem);
        }

        /// <summary>
        /// Adds Save, Save and Close, and Close with no Can* checks. SaveItem and CloseItem are the
        /// same objects CreateToolBarButtons uses, so whichever method runs last sets their
        /// tooltips.
        /// </summary>
        public void CreateAddDialogToolBarButtons()
        {
            // Only the tooltip is set here, so Enabled, ImageUrl and the cleared Text left by an
            // earlier CreateToolBarButtons call carry over, including a disabled Save.
            SaveItem.ToolTip = "Save";
            Items.Add(SaveItem);

            // SaveAndCloseItem is added only by this method and never checked against a page flag.
            SaveAndCloseItem.ToolTip = "Save and close this form";
            Items.Add(SaveAndCloseItem);

            // This longer tooltip replaces the plain "Close" text on the shared item.
            CloseItem.ToolTip = "Close this form without saving";
            Items.Add(CloseItem);
        }

        #endregion
    }
}
