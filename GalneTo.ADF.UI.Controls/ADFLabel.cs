/*
 * Plain Label subclass that adds only designer toolbox markup, which presets Text, and makes Text
 * the default property.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace GalneTo.ADF.UI.Controls
{
    [
        ToolboxData("<{0}:ADFLabel runat=server text=Text></{0}:ADFLabel>"),
        DefaultProperty("Text")
    ]
    public class ADFLabel : System.Web.UI.WebControls.Label
    {
    }
}
