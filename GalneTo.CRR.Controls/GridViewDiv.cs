/*
 * Provides a WebControl that renders as an HTML div element, so subclasses get div output along
 * with WebControl styling such as CssClass.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GalneTo.CRR.Controls
{
    [ToolboxData("<{0}:Div runat=server></{0}:Div>")]
    [DefaultProperty("Text")]
    public class GridViewDiv : WebControl
    {
        protected override string TagName
        {
            get
            {
                return "div";
            }
        }

        /// <summary>
        /// WebControl builds the opening tag from this key, so the element renders as a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
    }
}
