/*
 * Abstract base page for modal dialogs opened with Key and Mode values in the query string. Both
 * values are read on first use and cached in ViewState, so later postbacks keep them. Derived
 * pages implement DisplayData and SaveData. The server-side Save, SaveAndClose and Close handlers
 * throw, and on load the page title is padded with non-breaking spaces.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace GalneTo.ADF.UI.Controls
{
    public abstract class ADFModalDialogPage : Page
    {
        protected enum ModeEnum
        {
            Add,
            Update
        }

        public abstract void DisplayData();
        public abstract void SaveData();
        
        #region Properties

        protected string Key
        {
            get
            {
                // A missing Key becomes an empty string. Either result is cached, so later reads
                // skip the query string, and the setter replaces whatever was read.
                if (ViewState["Key"] == null)
                {
                    if (Request.QueryString["Key"] == null)
                    {
                        ViewState["Key"] = string.Empty;
                    }
                    else
                    {
                        ViewState["Key"] = Request.QueryString["Key"].ToString();
                    }
                }
                return ViewState["Key"].ToString();
            }
            set { ViewState["Key"] = value; }
        }

        protected ModeEnum Mode
        {
            get
            {
                // Only the exact, case-sensitive values Add and Update are mapped; a missing Mode
                // throws.
                if (ViewState["Mode"] == null)
                {
                    if (Request.QueryString["Mode"] == null)
                    {
                        throw new Exception("Invalid querystring. 'Mode' was not supplied in the querystring.");
                    }
                    else
                    {
                        if (Request.QueryString["Mode"].ToString() == "Add")
                        {
                            ViewState["Mode"] = ModeEnum.Add;
                        }
                        if (Request.QueryString["Mode"].ToString() == "Update")
                        {
                            ViewState["Mode"] = ModeEnum.Update;
                        }
                    }
                }

                return (ModeEnum)ViewState["Mode"];
            }
            set { ViewState["Mode"] = value; }
        }

        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs the page's Load handlers first, so any title they set gets the
            // padding appended. Setting Title requires a server-side head element on the page.
            base.OnLoad(e);

            Title += PaddedTitle(); // workaround to make the title of the modal dialog wider
        }

        public string PaddedTitle()
        {
            StringBuilder result = new StringBuilder();
            // Appends 300 copies of the six-character &nbsp; entity, 1800 characters in all.
            for (int i = 0; i < 300; i++)
            {
                result.Append("&nbsp;");
            }
            return result.ToString();
        }

        /// <summary>
        /// Each of these three handlers throws on any call unless a derived page overrides it.
        /// </summary>
        public virtual bool DoSave()
        {
            throw new Exception("Invalid server side call. 'Save' should be implemented by the client side. This call should never happen.");
        }
        
        public virtual bool DoSaveAndClose()
        {
            throw new Exception("Invalid server side call. 'SaveAndClose' should be implemented by the client side. This call should never happen.");
        }

        public virtual void DoClose()
        {
            throw new Exception("Invalid server side call. 'Close' should be implemented by the client side. This call should never happen.");
        }

        #endregion
    }
}
