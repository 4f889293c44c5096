/*
 * Subclasses the Infragistics WebCurrencyEdit unchanged, adding only a toolbox markup template.
 */
using Infragistics.WebUI.WebDataInput;
using System.Web.UI;

namespace GalneTo.ADF.UI.Controls
{
    [ToolboxData("<{0}:ADFCurrencyEdit runat=server></{0}:ADFCurrencyEdit>")]
	public class ADFCurrencyEdit : WebCurrencyEdit
	{
		public ADFCurrencyEdit()
		{
		}
	}
}
