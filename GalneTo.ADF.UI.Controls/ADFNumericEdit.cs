/*
 * Subclasses the Infragistics WebNumericEdit without changes, adding only the toolbox markup for
 * its tag.
 */
using System.Drawing.Design;
using Infragistics.WebUI.WebDataInput;

namespace GalneTo.ADF.UI.Controls
{
    [System.Web.UI.ToolboxData("<{0}:ADFNumericEdit runat=server></{0}:ADFNumericEdit>")]
    public class ADFNumericEdit : Infragistics.WebUI.WebDataInput.WebNumericEdit
    {
        public ADFNumericEdit()
        {
        }
    }
}
