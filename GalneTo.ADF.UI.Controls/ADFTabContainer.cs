/*
 * Subclasses AjaxControlToolkit's TabContainer unchanged; its toolbox markup starts a new
 * container on the first tab.
 */
using AjaxControlToolkit;
using System.ComponentModel;
using System.Web.UI;

namespace GalneTo.ADF.UI.Controls
{
    [DefaultProperty("ActiveTabIndex")]
    [ToolboxData("<{0}:ADFTabContainer ActiveTabIndex=0 runat=server></{0}:ADFTabContainer>")]
	public class ADFTabContainer : TabContainer
	{
		public ADFTabContainer()
		{
		}
	}
}
