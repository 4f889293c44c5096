/*
 * Infragistics numeric editor whose constructor presets it to hold whole numbers as long values
 * and to use the inputfields CSS class. Markup attributes are applied after construction, so a
 * page can still override both settings.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Infragistics.WebUI.WebDataInput;

namespace GalneTo.ADF.UI.Controls
{
    [ToolboxData("<{0}:ADFIntegerEdit runat=server></{0}:ADFIntegerEdit>")]
    public class ADFIntegerEdit : WebNumericEdit
    {
        public ADFIntegerEdit()
        {
            this.DataMode = Infragistics.WebUI.WebDataInput.NumericDataMode.Long;
            this.CssClass = "inputfields";
        }
    }
}
