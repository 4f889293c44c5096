/*
 * Wraps the standard ASP.NET CheckBox with no changes in behavior, adding only toolbox markup and
 * naming Value as the designer's default property.
 */
using System.Web;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace GalneTo.ADF.UI.Controls
{
    [System.ComponentModel.DefaultProperty("Value"),
         System.Web.UI.ToolboxData("<{0}:ADFCheckbox runat=server text=Text></{0}:ADFCheckbox>")]    
    public class ADFCheckbox : System.Web.UI.WebControls.CheckBox
    {
        public ADFCheckbox()
        {
        }
    }
}
