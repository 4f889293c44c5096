/*
 * Renders a menu inside a div by running an XSLT stylesheet, read from an embedded resource, over
 * the XmlDocument the caller supplies. Links in the rendered menu post back to this control.
 * RaisePostBackEvent stores the chosen application or section in ViewState and flags the request
 * as a postback. Render then switches to the postback stylesheet and different parameters, so that
 * event must run before Render in the same request for the switch to take effect.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.ComponentModel;
using System.Reflection;
namespace GalneTo.CRR.Controls
{
	[DefaultProperty("Text"),
		 ToolboxData("<{0}:MenuContainer runat=server></{0}:MenuContainer>")]
	public class MenuContainer : System.Web.UI.HtmlControls.HtmlGenericControl, IPostBackEventHandler
	{
		private XmlDocument _xmlDoc;
		private XslTransform _xslTransform;
		/// <summary>
		/// Set only by RaisePostBackEvent and not kept in ViewState, so it starts false for each
		/// new control instance.
		/// </summary>
		private bool _isPostBackEvent = false;
		private string _menuTitle = "Hello world";
		private string _currentPageId = "122";
		private string _applicationPostBackCode = @"__doPostBack('ctl00$ContentPlaceHolder1$adfgGroupExposureAnalysis','app$MERGEFIELD')";
		private string _sectionPostBackCode = @"__doPostBack('ctl00$ContentPlaceHolder1$adfgGroupExposureAnalysis','section$MERGEFIELD')";
		private string _currentApplication = "GrossNET";
		private string _currentSection = "Hedge Funds";
		public MenuContainer() : base()
		{
			// Makes the control's own tag a div.
			TagName = "div";
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
		}

		/// <summary>
		/// XmlDocument that forms the menu's data
		/// </summary>
		public XmlDocument XmlDocument
		{
			get
			{
				return _xmlDoc;
			}
			set
			{
				_xmlDoc = value;
			}
		}
		/// <summary>
		/// Title of the menu
		/// </summary>
		public string MenuTitle
		{
			get
			{
				return _menuTitle;
			}
			set
			{
				_menuTitle = value;
			}
		}
		/// <summary>
		/// Page opening the menu
		/// </summary>
		public string CurrentPageID
		{
			get
			{
				return _currentPageId;
			}
			set
			{
				_currentPageId = value;
			}
		}
		/// <summary>
		/// Application currently viewed in the application header
		/// </summary>
		public string CurrentApplication
		{
			get
			{
				string retValue = string.Empty;
				// Kept in ViewState so the value survives postbacks; returns an empty string when
				// nothing has been stored yet.
				object objValue = this.ViewState["CurrentApplication"];
				if (objValue != null)
				{
					retValue = objValue.ToString();
				}
				return retValue;
			}
			set
			{
				this.ViewState["CurrentApplication"] = value;
			}
		}
		/// <summary>
		/// Section currently viewed in the application header
		/// </summary>
		public string CurrentSection
		{
			get
			{
				string retValue = string.Empty;
				object objValue = this.ViewState["CurrentSection"];
				if (objValue != null)
				{
					retValue = objValue.ToString();
				}
				return retValue;
			}
			set
			{
				this.ViewState["CurrentSection"] = value;
			}
		}

		#region Overriden methods
		/// <summary>
		/// Renders the content inside the MenuContainer
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			XslTransform xslTransform = new XslTransform();
			
			string xslFile = "GalneTo.CRR.Controls.Xsl.menuMaker.xsl";

			// The postback stylesheet is used only when a menu link raised the event for this
			// request.
			if(_isPostBackEvent)
			{
				xslFile = "GalneTo.CRR.Controls.Xsl.PostBackMenuMaker.xsl";
			}
			//Load the xsl file
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(xslFile);
			XmlReader reader = XmlReader.Create(stream);

			xslTransform.Load( reader );
			reader.Close();

			XsltArgumentList arguments = new XsltArgumentList();

			// A first render passes the title and page id, while a postback render passes the
			// stored application and section instead.
			if(!_isPostBackEvent)
			{
				arguments.AddParam ( "menuTitle", "",_menuTitle ); 
				arguments.AddParam ( "currentPageId", "", CurrentPageID ); 
			}
			else
			{
				arguments.AddParam ( "currentApplication", "", CurrentApplication ); 
				arguments.AddParam ( "currentSection", "", CurrentSection ); 
			}
			// The generated script posts back to this control with the literal argument
			// "section$MERGEFIELD", which RaisePostBackEvent later receives and strips of its
			// prefix.
			arguments.AddParam ( "sectionPostBackCode", "", this.Page.ClientScript.GetPostBackEventReference( this, "section$MERGEFIELD" ) ); 
			arguments.AddParam ( "applicationPostBackCode", "", this.Page.ClientScript.GetPostBackEventReference( this, "app$MERGEFIELD" ) ); 
			
			// The transformed menu is written before base.Render, so it comes ahead of whatever
			// the base control renders.
			xslTransform.Transform(_xmlDoc, arguments,writer );
			base.Render(writer);
		}

		protected override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag (writer);
		}
		#endregion
		
		#region IPostBackEventHandler
		/// <summary>
		/// Handle postback events from links within the menu
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			_isPostBackEvent = true;
			// The "app$" test comes first, so an argument containing both prefixes updates only
			// the application. Replace removes every occurrence of the prefix, so "app$Sales"
			// becomes "Sales". An argument with neither prefix still sets the postback flag.
			if(eventArgument.Contains("app$"))
			{
				CurrentApplication = eventArgument.Replace("app$","");
			}
			else if(eventArgument.Contains("section$"))
			{
				CurrentSection = eventArgument.Replace("section$","");
			}
		}
		#endregion
	}
}
