/*
 * AjaxControlToolkit TabPanel subclass with no members of its own. Its designer toolbox markup
 * presets HeaderText, which is also the default property.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
    [
        ToolboxData("<{0}:ADFTabContainer HeaderText=Header runat=server></{0}:ADFTabContainer>"),
        DefaultProperty("HeaderText")
    ]
    public class ADFTabPanel : AjaxControlToolkit.TabPanel
    {
    }
}
