/*
 * Extends the standard ASP.NET Button so that, once any image URL is set, it renders as a one-row
 * table whose background image changes on hover. Inside that table is a zero-size submit input
 * that performs the actual postback. The three image URLs live in ViewState, and Render picks
 * between the base button markup and renderWithImage. renderWithImage writes the table and then
 * registers two startup scripts: one shared block of event functions, keyed per type so it appears
 * once per page, and one per-button script that sets the first background. The table's event
 * attributes call the shared functions by name, so image mode needs both registrations.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;

namespace GalneTo.ADF.UI.Controls
{
    [System.ComponentModel.DefaultProperty("Text"),
      System.Web.UI.ToolboxData("<{0}:ADFButton runat=server text=ADFButton></{0}:ADFButton>")]    
    public class ADFButton : System.Web.UI.WebControls.Button
    {
        /// <summary>
        /// Stored in ViewState, so a value set in markup or code survives postbacks; the getter
        /// turns an unset or null entry into an empty string, which Render treats as no image.
        /// </summary>
        [Bindable(true),
            Category("Images"),
            DefaultValue(""),
            Localizable(true),
            Description("The image that will be displayed")]
        public string Image
        {
            get
            {
                string image = (string)ViewState["Image"];
                return image != null ? image : string.Empty;
            }
            set
            {
                ViewState["Image"] = value;
            }
        }

        /// <summary>
        /// Same ViewState pattern as Image; a non-empty value here is enough on its own to switch
        /// Render into image mode.
        /// </summary>
        [Bindable(true),
            Category("Images"),
            DefaultValue(""),
            Localizable(true),
            Description("The image that will be displayed when button is clicked")]
        public string SelectedImage
        {
            get
            {
                string selectedImage = (string)ViewState["SelectedImage"];
                return selectedImage != null ? selectedImage : string.Empty;
            }
            set
            {
                ViewState["SelectedImage"] = value;
            }
        }

        /// <summary>
        /// Passed as a quoted JavaScript argument to the shared mouse-over function; a non-empty
        /// value also switches Render into image mode.
        /// </summary>
        [Bindable(true),
            Category("Images"),
            DefaultValue(""),
            Localizable(true),
            Description("The image that will be displayed when button is hovered")]
        public string HoverImage
        {
            get
            {
                string hoverImage = (string)ViewState["HoverImage"];
                return hoverImage != null ? hoverImage : string.Empty;
            }
            set
            {
                ViewState["HoverImage"] = value;
            }
        }

        /// <summary>
        /// Any one non-empty image property selects the table markup, for example only HoverImage
        /// set; with all three empty the control renders exactly as a plain Button.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (Image != string.Empty || SelectedImage != string.Empty || HoverImage != string.Empty)
            {
                renderWithImage(writer);
            }
            else
            {
                base.Render(writer);
            }
        }

        private void renderWithImage(System.Web.UI.HtmlTextWriter writer)
        {
            // Builds the whole table as one string and writes it in a single call; the ClientID
            // plus Table and ClientID plus Input ids it gives out are the ones the registered
            // scripts look up with getElementById.
            StringBuilder output = new StringBuilder();
            //Table

            output.Append("<table");
            output.Append(" cellspacing=\"0\"");
            output.Append(" cellpadding=\"0\"");
            output.Append(" id=\"" + this.ClientID + "Table\"");
            output.Append(createTableCSSStyle());
            // A click anywhere on the table is forwarded by id to the hidden input, which does the
            // real submit.
            output.Append(" onclick=\"raiseADFButtonSubmitEvent('" + this.ClientID + "Input');\"");
            // Each button hands its own images to the shared hover and mouse-out functions.
            output.Append(" onmouseover=\"raiseADFButtonMouseOverEvent(this, '" + this.HoverImage + "');\"");
            // Mouse-out puts back the normal Image, the same URL the per-button startup script
            // applies when the page loads.
            output.Append(" onmouseout=\"raiseADFButtonMouseOutEvent(this, '" + this.Image + "');\"");
            output.Append(" onload=\"raiseADFButtonLoadEvent(this);\"");
            output.Append(">");
            output.AppendLine("<tr>");

            // Column with image
            output.Append("<td ");
            output.Append("nowrap=\"true\" ");
            output.Append("id=\"" + this.ClientID + "Image\"");
            output.Append(createColumnCSSStyle());
            output.Append("align=\"Center\" ");
            output.Append(">");
            // The real form submit: it is named with UniqueID and valued with Text like a standard
            // Button's input, so the postback is routed to this control, and its inline style
            // shrinks it to nothing so only the table shows. The submitted attribute starts at
            // false for the check in raiseADFButtonSubmitEvent.
            output.AppendLine("<input id=\"" + this.ClientID + "Input\" type=\"submit\" style=\"font-size:2px;padding:0px;width:0px;height:0px;border:0px;\" name=\"" + this.UniqueID + "\" value=\"" + this.Text + "\" submitted=\"false\"/>");

            // Visible caption; its explicit 10pt font overrides the 2px font size set on the
            // table, and unselectable keeps the text from being highlighted when the table is
            // clicked.
            output.AppendLine("<span unselectable=\"on\" id=\"" + this.ClientID + "Text\" style=\"border:0px;background:none;font-family:Arial;font-size:10pt;\">" + this.Text + "</span>");
            output.AppendLine("</td></tr></table>");

            writer.Write(output.ToString());
            // Every instance uses the same type and fixed key, so the ClientScriptManager keeps
            // only the first registration and the shared functions appear once however many image
            // buttons the page holds.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "CreateADFButtonJavascripts", createADFButtonJavascripts());
            // Keyed by ClientID, so each button adds its own initializer, aimed at the ClientID
            // plus Table element written above.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID + "OnLoad", createADFInitializeButtonScript(this.ClientID + "Table"));
        }

        /// <summary>
        /// Returns a script block that sets the container's background to Image when it runs; any
        /// failure, such as getElementById finding no element, is passed to ProcessError with this
        /// button's ClientID.
        /// </summary>
        private string createADFInitializeButtonScript(string btnContainerID)
        {
            StringBuilder output = new StringBuilder();
            output.Append("<script type=\"text/javascript\" language=\"javascript\">" + System.Environment.NewLine);
            output.Append("  try {" + System.Environment.NewLine);
            output.Append("    var objContainer = document.getElementById('" + btnContainerID + "');" + System.Environment.NewLine);
            output.Append("    objContainer.style.background = \"url('" + this.Image + "')\";" + System.Environment.NewLine);
            output.Append("  } catch(exception) {" + System.Environment.NewLine);
            output.Append("    ProcessError(\"" + this.ClientID + "\", \"raiseADFButtonLoadEvent(btnContainer)\", exception);" + System.Environment.NewLine);
            output.Append("  }" + System.Environment.NewLine);
            output.Append("</script>" + System.Environment.NewLine);
            return output.ToString();
        }

        /// <summary>
        /// The block is emitted once per page; the hover and mouse-out functions take the image of
        /// the button that calls them.
        /// </summary>
        private string createADFButtonJavascripts()
        {
            StringBuilder output = new StringBuilder();
            output.Append("<script type=\"text/javascript\" language=\"javascript\">" + System.Environment.NewLine);

            //submit event
            output.Append("function raiseADFButtonSubmitEvent(btnID) {" + System.Environment.NewLine);
            output.Append("  try {" + System.Environment.NewLine);
            output.Append("    var objButton = document.getElementById(btnID);" + System.Environment.NewLine);
            // The flag is set before click() because the synthetic click bubbles up to the table's
            // onclick, which calls this function again; seeing 'true', that second call does
            // nothing. Later clicks are ignored too until the page reloads.
            output.Append("    if(objButton.submitted != 'true') {" + System.Environment.NewLine);
            output.Append("      objButton.submitted = 'true';" + System.Environment.NewLine);
            output.Append("      objButton.click();" + System.Environment.NewLine);
            output.Append("    }" + System.Environment.NewLine);
            output.Append("    return true;" + System.Environment.NewLine);
            output.Append("  } catch(exception) {" + System.Environment.NewLine);
            // Because this block is generated once per page, the ClientID written into these
            // ProcessError calls is that of whichever button registered the block first.
            output.Append("    ProcessError(\"" + this.ClientID + "\", \"raiseADFButtonSubmitEvent(btnID)\", exception);" + System.Environment.NewLine);
            output.Append("  }" + System.Environment.NewLine);
            output.Append("}" + System.Environment.NewLine);
            // mouseover event
            output.Append("function raiseADFButtonMouseOverEvent(btnContainer, image) {" + System.Environment.NewLine);
            output.Append("  try {" + System.Environment.NewLine);
            // btnContainer is the table itself, passed as this from its onmouseover attribute, so
            // only that button's background changes.
            output.Append("    btnContainer.style.background = \"url('\" + image + \"')\";" + System.Environment.NewLine);
            output.Append("  } catch(exception) {" + System.Environment.NewLine);
            output.Append("    ProcessError(\"" + this.ClientID + "\", \"raiseADFButtonMouseOverEvent(btnContainer)\", exception);" + System.Environment.NewLine);
            output.Append("  }" + System.Environment.NewLine);
            output.Append("}" + System.Environment.NewLine);
            // mouseout event
            output.Append("function raiseADFButtonMouseOutEvent(btnContainer, image) {" + System.Environment.NewLine);
            output.Append("  try {" + System.Environment.NewLine);
            output.Append("    btnContainer.style.background = \"url('\" + image + \"')\";" + System.Environment.NewLine);
            output.Append("  } catch(exception) {" + System.Environment.NewLine);
            output.Append("    ProcessError(\"" + this.ClientID + "\", \"raiseADFButtonMouseOutEvent(btnContainer)\", exception);" + System.Environment.NewLine);
            output.Append("  }" + System.Environment.NewLine);
            output.Append("}" + System.Environment.NewLine);
            output.Append("</script>" + System.Environment.NewLine);
            return output.ToString();
        }

        /// <summary>
        /// Small font size and zero line height apply to everything in the table; the caption span
        /// and the cell reset them, so in effect they reach only the hidden input.
        /// </summary>
        private string createTableCSSStyle()
        {
            StringBuilder cssStyleSB = new StringBuilder();
            cssStyleSB.Append("style=\"");
            cssStyleSB.Append("font-size:2px;");
            cssStyleSB.Append("line-height:0;");
            cssStyleSB.Append("display:inline;");
            cssStyleSB.Append("height:23px;");
            cssStyleSB.Append("cursor:hand;");
            cssStyleSB.Append("\"");
            return cssStyleSB.ToString();
        }

        /// <summary>
        /// line-height:normal undoes the table's line-height:0 inside the cell.
        /// </summary>
        private string createColumnCSSStyle()
        {
            StringBuilder cssStyleSB = new StringBuilder();
            cssStyleSB.Append("style=\"");
            cssStyleSB.Append("padding:1px 1px 2px 2px;");
            cssStyleSB.Append("line-height:normal;");
            cssStyleSB.Append("height:100%;");
            cssStyleSB.Append("vertical-align:middle;");
            cssStyleSB.Append("\"");
            this.Page.Form.Style.Add("test", cssStyleSB.ToString());
            return cssStyleSB.ToString();
        }
    }
}
