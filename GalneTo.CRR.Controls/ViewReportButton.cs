/*
 * Button that, on each render, registers an embedded script with the page and wires its client
 * click to ShowMessage with WaitMessage and the page title. The script block is registered under
 * the control type and the key "javascript", so several buttons on one page add it only once.
 */
using System;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Web.UI;
using System.Reflection;
using System.IO;

namespace GalneTo.CRR.Controls
{
    public class ViewReportButton : Button
    {
        private string _waitMessage = "Please Wait...";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            const string _jsName = "GalneTo.CRR.Controls.Resources.ViewReportButton.js";
            Stream _jsStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_jsName);
            StreamReader _jsReader = new StreamReader(_jsStream);
            string _jsString = _jsReader.ReadToEnd();

            // ResolveUrl("~") gives the application root, so "Images/searching.gif" becomes a
            // root-based path such as "/app/Images/searching.gif" that also works from pages in
            // subfolders.
            string _imageURL = Page.ResolveUrl("~");
            _jsString = _jsString.Replace("Images/searching.gif", _imageURL + "Images/searching.gif");

            if (CRRControl.InUpdatePanel(this))
            {
                ScriptManager.RegisterClientScriptBlock(Page, this.GetType(), "javascript", _jsString, true);
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "javascript", _jsString, true);
            }

            //Set the client-side code to be wired into the 'OnClientClick' event.
            OnClientClick = "ShowMessage('" + _waitMessage + "','" + Page.Title + "')";

        }

        #region "Accessors for viewable properties"

        public string WaitMessage
        {
            get { return _waitMessage; }
            set { _waitMessage = value; }
        }

        #endregion
    }
}
