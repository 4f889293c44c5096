/*
 * Names the menu and toolbar items, from file and help entries to the system sections. Members are
 * numbered from zero in the order they are declared.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.WebUI.UltraWebNavigator;

using GalneTo.ADF.UI.Controls;

namespace GalneTo.ADF.UI.Controls
{
	public enum ADFMenuTags
	{
		FileTag,
		SaveTag,
		SaveAndCloseTag,
		CloseTag,
		HelpTag,
		UserHelpTag,
		ContactTag,
		AboutTag,
		HomeTag,
		AddTag,
		OpenTag,
		UpdateTag,
		DeleteTag,
		RefreshTag,
		PrintTag,
		ExportToExcelTag,
		ExportToPDFTag,
		System,
		SystemSettings,
		SystemMonitoring,
		SystemSecurity
	}
}
