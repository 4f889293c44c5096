using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;

namespace GalneTo.CRR.Controls
{
    /// <summary>
    /// Build a webform toolbar from xml, and (optionally) a javascript event of the toolbarClick.
    /// </summary>
    /// <remarks>
    /// Was built to provide consistent styling across the entire website; if you want it different just modify the XSLT appropriately.
    /// </remarks>
    [ToolboxData("<{0}:XMLToolbar runat=server></{0}:XMLToolbar>")]
    public class XMLToolbar : System.Web.UI.WebControls.WebControl, IPostBackEventHandler
    {
        XmlDocument _xmlDoc;

        public string JavascriptClickEventName
        {
            get { return _javascriptClickFunction; }
            set { _javascriptClickFunction = value; }
        }
        string _javascriptClickFunction;
        public XmlDocument XmlDocument
        {
            get { return _xmlDoc; }
            set { _xmlDoc = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The stylesheet is loaded and compiled on every render, so each request pays the load
            // cost again.
            XslCompiledTransform xslt = new XslCompiledTransform();

            // Manifest resource names are the default namespace plus the folder path, so renaming
            // the Xsl folder or the namespace makes this stream null and the load fails.
            const string _toolbarXslName = "GalneTo.CRR.Controls.Xsl.ToolbarTemplate.xsl";
            Stream _xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_toolbarXslName);
            XmlReader _xslReader = XmlReader.Create(_xslStream);
            xslt.Load(_xslReader);
            _xslReader.Close();
            
            XsltArgumentList xslParams = new XsltArgumentList();

            //Add the ControlID so we can reference this control
            xslParams.AddParam("controlID", "", ClientID);
            if (string.IsNullOrEmpty(_javascriptClickFunction))
            {
                // "%toolbarItemTag%" is a placeholder that the stylesheet is expected to replace
                // with each item's tag, which then comes back as the postback argument.
                xslParams.AddParam("postBackCode", "", Page.ClientScript.GetPostBackEventReference(this, "%toolbarItemTag%"));
            }
            else
            {
                // With a client function set, the postback runs only when that function returns a
                // falsy value for the clicked tag, so returning true cancels the server round
                // trip.
                StringBuilder postBackTag = new StringBuilder();
                postBackTag.Append("if (!");
                postBackTag.Append(JavascriptClickEventName);
                postBackTag.Append("('%toolbarItemTag%')) { ");
                postBackTag.Append(Page.ClientScript.GetPostBackEventReference(this, "%toolbarItemTag%"));
                postBackTag.Append(" };");

                xslParams.AddParam("postBackCode", "", postBackTag.ToString());
            }
            xslt.Transform(_xmlDoc, xslParams, writer);
        }
        #region "Event Handling"

        public delegate void ToolBarItemClickedHandler(string tag);
        public event ToolBarItemClickedHandler ToolBarItemClicked;

        /// <summary>
        /// The argument is the tag of the clicked item; when no handler is attached the click is
        /// dropped.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            //The actual Post-Back event on the control; its simply a delegate to the outside.
            if (null != ToolBarItemClicked)
            {
                ToolBarItemClicked(eventArgument);
            }
        }

        #endregion
    }
}
