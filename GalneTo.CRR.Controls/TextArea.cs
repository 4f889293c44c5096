/*
 * Text box that validates its own length: it joins the page's validator list in OnInit and leaves
 * it in OnUnload, so Page.Validate calls its Validate. With MaxLength set in MultiLine mode,
 * OnPreRender wires client key and paste handlers from an embedded script and adds a
 * remaining-characters counter and an error label as children, which Render writes after the box.
 * Reading IsValid shows or hides the error label to match the last validation.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls
{
    public class TextArea : TextBox, IValidator
    {

        #region IValidator interface
        private string _friendlyName;
        private string _errorMessage = string.Empty;
        private bool _isValid = true;

        /// <summary>
        /// Field initializers run before this body, so the counter labels take the default Gray and
        /// italic values.
        /// </summary>
        public TextArea()
        {
            lblError.Style["display"] = "none";
            // Its style is set again on every request; Mono would bring back the last one's.
            lblError.EnableViewState = false;
            lblError.Style["color"] = "Red";
            lblError.Style["float"] = "left";

            lblChars.ID = "lblChars";
            // Its text is set again on every request; Mono would bring back the last one's.
            lblChars.EnableViewState = false;
            lblChars.Style["color"] = _labelColour;
            lblChars.Style["font-style"] = _labelFontStyle;
            lblChars.Style["float"] = "left";

            lblCharsRemaining.ID = "lblCharsRemaining";
            lblCharsRemaining.Style["color"] = _labelColour;
            lblCharsRemaining.Style["font-style"] = _labelFontStyle;
            lblCharsRemaining.Style["float"] = "left";
            lblCharsRemaining.Text = "&nbsp;characters remaining&nbsp;";
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
            set { _friendlyName = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        protected Label lblError = new Label();
        protected Label lblChars = new Label();
        protected Label lblCharsRemaining = new Label();
        private string _labelColour = "Gray";
        private string _labelFontStyle = "italic";

        public string LabelColour
        {
            get
            {
                return _labelColour;
            }
            set
            {
                _labelColour = value;
            }
        }

        public string LabelFontStyle
        {
            get
            {
                return _labelFontStyle;
            }
            set
            {
                _labelFontStyle = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The base TextBox renders MaxLength only for single-line input, so in MultiLine mode
            // it is added here as a maxLength attribute.
            if (MaxLength > 0 && TextMode == TextBoxMode.MultiLine)
            {
                Attributes.Add("maxLength", MaxLength.ToString());
                // Prefixing with this control's ID keeps the label IDs distinct when a page holds
                // several TextAreas.
                lblChars.ID = ID + "lblChars";
                lblCharsRemaining.ID = ID + "lblCharsRemaining";

                // The counter's client id is derived by swapping this control's ID for the counter's
                // own (the ID followed by "lblChars") inside its ClientID, which assumes ID appears
                // only once in ClientID.
                string lblCharID = this.ClientID.Replace(this.ID, this.lblChars.ID);

                Attributes.Add("onkeypress", "doKeyPress(this);");
                Attributes.Add("onkeyup", "doKeyUp(this,'" + lblCharID + "');");
                Attributes.Add("onpaste", "doPaste(this);");
                Attributes.Add("onbeforepaste", "doBeforePaste(this);");

                // Inside an update panel the script goes through ScriptManager so it also loads on
                // partial postbacks.
                if (CRRControl.InUpdatePanel(this)) ScriptManager.RegisterClientScriptResource(Page, this.GetType(), "GalneTo.CRR.Controls.Resources.textArea.js");
                else Page.ClientScript.RegisterClientScriptResource(this.GetType(), "GalneTo.CRR.Controls.Resources.textArea.js");

                // Initial counter value, e.g. MaxLength 200 with 150 characters of text shows 50.
                lblChars.Text = (MaxLength - this.Text.Length).ToString();
                      
                // These children are added only in this branch, so without MaxLength in MultiLine
                // mode neither counter nor error label is rendered.
                Controls.Add(lblChars);
                Controls.Add(lblCharsRemaining);
                Controls.Add(lblError);
            }
            base.OnPreRender(e);
        }


        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Page.Validators.Add(this);
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            Page.Validators.Remove(this);
        }

        /// <summary>
        /// Reading IsValid sets the error label's display to match, so the label follows the last
        /// validation whenever the page checks validity.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_isValid)
                    lblError.Style["display"] = "none";
                else
                    lblError.Style["display"] = "block";

                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }

        public void Validate()
        {
            _isValid = true;

            // MaxLength 0 means no limit, so the check is skipped and the field stays valid.
            if (MaxLength > 0 && Text.Length > MaxLength)
            {
                // The generated message names FriendlyName, or ID when that is empty, and is
                // stored in ErrorMessage, so later failures reuse it.
                if (string.IsNullOrEmpty(_errorMessage))
                    _errorMessage = string.Format("'{0}' cannot be greater than {1} characters.", string.IsNullOrEmpty(_friendlyName) ? ID : _friendlyName, MaxLength);

                lblError.Text = _errorMessage;

                _isValid = false;
            }
        }

        /// <summary>
        /// The children follow the box in the markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            this.RenderChildren(writer);
        }


        #endregion
    }
}
