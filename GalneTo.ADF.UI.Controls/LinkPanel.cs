/*
 * Renders a clickable panel: an image beside a bold heading, a rule and a description, laid out in
 * nested tables. Its settings live in ViewState, with fixed fallbacks when unset. During rendering
 * it registers one shared ToggleHeadingColor script and wires the outer table's mouse events to it
 * with the two header colors. A click navigates to TargetURL when one is set. Values written into
 * event handlers pass through EncodeScriptStringAttribute, while the text and the image path are
 * HTML-encoded.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace GalneTo.ADF.UI.Controls
{
    [
        ToolboxData("<{0}:LinkPanel style=\"cursor:hand\" onmouseover=\"return ToggleHeadingColor(this, '#9F2409');\" onmouseout=\"return ToggleHeadingColor(this, '#466094');\" runat=server></{0}:LinkPanel>"),
        DefaultProperty("Text")
    ]
    public class LinkPanel : WebControl
    {
        #region Properties

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue("LinkPanel1"),
            Localizable(true),
            Description("The text that will be displayed")
        ]
        public string Text
        {
            get
            {
                // A null entry means the property was never set, so the getter returns the same
                // text as the DefaultValue attribute; an empty string set explicitly is kept.
                var text = (string)ViewState["Text"];
                if (text != null) { return text; }
                else { return "LinkPanel1"; }
            }
            set { ViewState["Text"] = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue("LinkPanel Description"),
            Localizable(true),
            Description("The description that will be displayed")
        ]
        public string Description
        {
            get
            {
                var description = (string)ViewState["Description"];
                if (description != null) { return description; }
                else { return "LinkPanel Description"; }
            }
            set { ViewState["Description"] = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(""),
            Localizable(true),
            Description("The image that will be displayed")
        ]
        public string Image
        {
            get
            {
                var image = (string)ViewState["Image"];
                if (image != null) { return image; }
                else { return string.Empty; }
            }
            set { ViewState["Image"] = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(""),
            Localizable(true),
            Description("The target URL to be displayed")
        ]
        public string TargetURL
        {
            get
            {
                var targetURL = (string)ViewState["TargetURL"];
                if (targetURL != null) { return targetURL; }
                else { return string.Empty; }
            }
            set { ViewState["TargetURL"] = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue("#9F2409"),
            Localizable(true),
            Description("The color of the header to be displayed on mouse over")
        ]
        public string HeaderColorMouseOver
        {
            get
            {
                var headerColorMouseOver = (string)ViewState["HeaderColorMouseOver"];
                if (headerColorMouseOver != null) { return headerColorMouseOver; }
                else { return "#9F2409"; }
            }
            set { ViewState["HeaderColorMouseOver"] = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue("#466094"),
            Localizable(true),
            Description("The color of the header to be displayed on mouse over")
        ]
        public string HeaderColorMouseOut
        {
            // Applied only by the mouseout handler. The heading's inline starting color is fixed
            // at #466094, so a different value here shows only after the first mouseout.
            get
            {
                var headerColorMouseOut = (string)ViewState["HeaderColorMouseOut"];
                if (headerColorMouseOut != null) { return headerColorMouseOut; }
                else { return "#466094"; }
            }
            set { ViewState["HeaderColorMouseOut"] = value; }
        }

        #endregion

        protected override void RenderContents(HtmlTextWriter output)
        {
            var html = new StringBuilder();

            // Startup scripts are kept once per type and key, so any number of LinkPanels on a
            // page emit the function only once. This overload adds no script tags, which is why
            // the generated string carries its own.
            Page.ClientScript.RegisterStartupScript(GetType(), "ToggleHeadingColor", GenerateToggleHeadingColorJS());

            // With an empty TargetURL the table gets no click handler, and clicking it does
            // nothing.
            if (TargetURL != string.Empty)
            {
                html.Append("<table");
                html.Append(" onclick=\"return window.navigate('");
                html.Append(EncodeScriptStringAttribute(TargetURL));
                html.Append("');\"");
            }
            else
            {
                html.Append("<table").Append(Environment.NewLine);
            }

            // Both hover handlers pass the outer table itself as linkPanel, so the script reads
            // this table's id.
            html.Append(" onmouseout=\"ToggleHeadingColor(this, '");
            html.Append(EncodeScriptStringAttribute(HeaderColorMouseOut));
            html.Append("');\"");

            html.Append(" onmouseover=\"ToggleHeadingColor(this, '");
            html.Append(EncodeScriptStringAttribute(HeaderColorMouseOver));
            html.Append("');\"");

            html.Append(" style=\"cursor:hand;\";");
            // The outer table's id is ClientID, which the script combines with _TextHeading to
            // find the heading cell below.
            html.Append(" id=\"").Append(ClientID).Append("\";");
            html.Append(">");
            html.Append("  <tr>").Append(Environment.NewLine);
            // An empty Image still renders an img tag, with an empty src.
            html.Append("    <td valign=\"top\"><img src=\"").Append(HttpUtility.HtmlAttributeEncode(Image)).Append("\" /></td>").Append(Environment.NewLine);
            html.Append("    <td valign=\"top\">").Append(Environment.NewLine);
            html.Append("      <table style=\"cursor:hand;\";>").Append(Environment.NewLine);
            html.Append("        <tr>").Append(Environment.NewLine);
            // This id must stay ClientID plus _TextHeading to match the lookup in
            // GenerateToggleHeadingColorJS.
            html.Append("          <td id=\"").Append(ClientID.ToString());
            html.Append("_TextHeading\" style=\"font-size:14px; font-weight:bold; color:#466094\">");
            html.Append(HttpUtility.HtmlEncode(Text)).Append("</td>").Append(Environment.NewLine);
            html.Append("        </tr>").Append(Environment.NewLine);
            html.Append("        <tr style=\"height:0px\">").Append(Environment.NewLine);
            html.Append("          <td style=\"height:0px\"><hr /></td>").Append(Environment.NewLine);
            html.Append("        </tr>").Append(Environment.NewLine);
            html.Append("        <tr>").Append(Environment.NewLine);
            html.Append("          <td>").Append(HttpUtility.HtmlEncode(Description)).Append("</td>").Append(Environment.NewLine);
            html.Append("        </tr>").Append(Environment.NewLine);
            html.Append("      </table>").Append(Environment.NewLine);
            html.Append("    </td>").Append(Environment.NewLine);
            html.Append("  </tr>").Append(Environment.NewLine);
            html.Append("</table>").Append(Environment.NewLine);

            output.Write(html.ToString());
        }

        /// <summary>
        /// Escapes the value for a single-quoted JavaScript string, then HTML-attribute-encodes it
        /// for the double-quoted handler. Backslashes are escaped first so that those added for
        /// quotes and newlines are not doubled. For example, He said "hi" becomes He said \"hi\",
        /// then He said \&amp;quot;hi\&amp;quot;. The browser decodes that back to He said \"hi\",
        /// so the script sees He said "hi". A null value gives an empty string.
        /// </summary>
        private static string EncodeScriptStringAttribute(string value)
        {
            if (value == null) { return string.Empty; }
            var escaped = value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n");
            return HttpUtility.HtmlAttributeEncode(escaped);
        }

        #region Javascript

        /// <summary>
        /// Defines ToggleHeadingColor(linkPanel, strColor), which sets the color of the element
        /// whose id is the panel's id plus _TextHeading, then returns true.
        /// </summary>
        private string GenerateToggleHeadingColorJS()
        {
            var script = new StringBuilder();

            script.Append("<script type=\"text/javascript\" language=\"javascript\">").Append(Environment.NewLine);
            script.Append("function ToggleHeadingColor(linkPanel, strColor)").Append(Environment.NewLine);
            script.Append("{").Append(Environment.NewLine);
            script.Append("  document.getElementById(linkPanel.id + ").Append("\"_TextHeading\").style.color = strColor;").Append(Environment.NewLine);
            script.Append("  return true;").Append(Environment.NewLine);
            script.Append("}").Append(Environment.NewLine);
            script.Append("</script>").Append(Environment.NewLine);
            
            return script.ToString();
        }

        #endregion
    }
}
