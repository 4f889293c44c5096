/*
 * Builds a server control that renders a warning box: an absolutely positioned element holding a
 * fixed-size div with an embedded background image, a warning icon and a text div showing Message.
 * Creating the child controls also registers an embedded script resource, and the control exposes
 * fixed client-side names through ClientFunction and PlaceHolderID. Message must be set before
 * CreateChildControls runs, because its value is copied into the text div at that point.
 */
namespace GalneTo.CRR.Controls
{
    public class FilterChangedMessageBox : System.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// Default text, shown unless Message is assigned before the child controls are built.
        /// </summary>
        private string _message = "this is a message";
        public string Message 
        {
            get { return _message; }
            set { _message = value; }
        }
        private System.Web.UI.HtmlControls.HtmlGenericControl _outerDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        private System.Web.UI.HtmlControls.HtmlGenericControl _textDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        private System.Web.UI.WebControls.Image _warning = new System.Web.UI.WebControls.Image();

        /// <summary>
        /// There is no setter, so ClientFunction always returns this value.
        /// </summary>
        private string _clientFunction = "showFilterMessage()";
        public string ClientFunction
        {
            get { return _clientFunction; }
        }

        public string PlaceHolderID
        {
            get { return "msgboxPlaceholder"; }
        }

        protected override void CreateChildControls()
        {
            // Written as a plain attribute, so the rendered id is this fixed value whatever the
            // control's server ID is.
            this.Attributes.Add("ID", "filterChangedWarning");
            this.Style.Add("position", "absolute");
            string script = "GalneTo.CRR.Controls.Resources.FilterChanged.js";
            // Inside an update panel the script is registered through ScriptManager so that
            // partial postbacks also load it; otherwise the page's ClientScript registration is
            // enough.
            if (CRRControl.InUpdatePanel(this))
                System.Web.UI.ScriptManager.RegisterClientScriptResource(this.Page, this.GetType(), script);
            else
                this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), script);
            string resourceName = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalneTo.CRR.Controls.Resources.FilterChanged.gif");
            _outerDiv.Style.Add("background-image", "url(" + resourceName + ")");
            _outerDiv.Style.Add("background-repeat", "no_repeat");
            _outerDiv.Style.Add("height", "51px");
            _outerDiv.Style.Add("width", "201px");
            _outerDiv.Style.Add("position", "relative");
            // The outer div sits at z-index -1 while the icon and text use 999, so both are drawn
            // above the background image.
            _outerDiv.Style.Add("z-index", "-1");
            _textDiv.Style.Add("position", "relative");
            _textDiv.Style.Add("height", "auto");
            _textDiv.Style.Add("width", "auto");
            // The 50px offset places the text to the right of the icon, which is itself shifted
            // 25px.
            _textDiv.Style.Add("left", "50px");
            _textDiv.Style.Add("z-index", "999");
            resourceName = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalneTo.CRR.Controls.Resources.WarningIcon.GIF");
            _warning.ImageUrl = resourceName;
            _warning.Style.Add("position", "relative");
            _warning.Style.Add("top", "15px");
            _warning.Style.Add("left", "25px");
            _warning.Style.Add("z-index", "999");
            _textDiv.InnerText = _message;
            // The icon is added before the text, so it renders first inside the outer div.
            _outerDiv.Controls.Add(_warning);
            _outerDiv.Controls.Add(_textDiv);
            this.Controls.Add(_outerDiv);
            base.CreateChildControls();

        }
    }
}
