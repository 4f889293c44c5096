/*
 * Subclasses the standard ASP.NET RadioButton without changes in behavior, adding only toolbox
 * markup and naming Text as the designer's default property.
 */
using System.Web;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace GalneTo.ADF.UI.Controls
{
    [System.ComponentModel.DefaultProperty("Text"),
        System.Web.UI.ToolboxData("<{0}:ADFRadioButton runat=server text=Text></{0}:ADFRadioButton>")]    
    public class ADFRadioButton : System.Web.UI.WebControls.RadioButton
    {
        public ADFRadioButton()
        {
        }
    }
}
