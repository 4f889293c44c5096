/*
 * Holds toolbar image file names in pairs, a normal and a disabled image for each action, as bare
 * file names with no folder.
 */
namespace GalneTo.ADF.UI.Controls
{
	/// <summary>
	/// Image names used by the menu and toolbar.
	/// </summary>
	public class ADFMenuConstants
	{
		public ADFMenuConstants()
		{
		}
		/// <summary>
		/// These are const, so their values are copied into every assembly that uses them; changing
		/// one means rebuilding those callers as well.
		/// </summary>
		public const string HOMEIMAGE = "tlbHome.gif";
		public const string HOMEDISABLEIMAGE = "tlbHomeDisabled.gif";

		public const string ADDIMAGE = "tlbAdd.gif";
		public const string ADDDISABLEIMAGE = "tlbAdddisabled.gif";

		public const string OPENIMAGE = "tlbOpen.gif";
		public const string OPENDISABLEIMAGE = "tlbOpenDisabled.gif";

		/// <summary>
		/// The update action uses the properties image pair.
		/// </summary>
		public const string UPDATEIMAGE = "tlbProperties.gif";
		public const string UPDATEDISABLEIMAGE = "tlbPropertiesDisabled.gif";

		public const string DELETEIMAGE = "tlbDelete.gif";
		public const string DELETEDISABLEIMAGE = "tlbDeleteDisabled.gif";

		public const string SAVEIMAGE = "tlbSave.gif";
		public const string SAVEDISABLEIMAGE = "tlbSaveDisabled.gif";

		public const string CLOSEIMAGE = "tlbClose.gif";
		public const string CLOSEDISABLEIMAGE = "tlbCloseDisabled.gif";

		public const string REFRESHIMAGE = "tlbRefresh.gif";
		public const string REFRESHDISABLEIMAGE = "tlbRefreshDisabled.gif";

		public const string PRINTIMAGE = "tlbPrint.gif";
		public const string PRINTDISABLEIMAGE = "tlbPrintDisabled.gif";

		public const string EXCELIMAGE = "tlbExcel.gif";
		public const string EXCELDISABLEIMAGE = "tlbExcelDisabled.gif";

		/// <summary>
		/// PDF export uses the ExportToPDF image names.
		/// </summary>
		public const string PDFIMAGE = "tlbExportToPDF.gif";
		public const string PDFDISABLEIMAGE = "tlbExportToPDFDisabled.gif";
	}
}
