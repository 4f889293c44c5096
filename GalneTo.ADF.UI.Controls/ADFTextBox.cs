/*
 * TextBox whose DoClear empties its Text. Its designer toolbox markup presets a MaxLength of 200
 * and the TEXTBOX CSS class.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
    [
        ToolboxData("<{0}:ADFTextBox runat=server MaxLength=200 CssClass=TEXTBOX></{0}:ADFTextBox>"),
        DefaultProperty("Text")
    ]
    public class ADFTextBox : TextBox, IADFControl
    {
        public void DoClear()
        {
            this.Text = String.Empty;
        }
    }
}
