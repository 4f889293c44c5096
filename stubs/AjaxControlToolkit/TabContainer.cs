// Stand-in for the AJAX Control Toolkit tabs (no registry serves the toolkit): TabContainer renders
// a header per TabPanel and shows the active one; a click on a header switches panels in the
// browser, and the active tab's index posts back in a hidden input and stays across postbacks.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
	[ParseChildren(false), PersistChildren(true)]
	public class TabContainer : WebControl, IPostBackDataHandler
	{
		public TabContainer() : base(HtmlTextWriterTag.Div)
		{
		}

		public int ActiveTabIndex
		{
			get { return ViewState["ActiveTabIndex"] == null ? 0 : (int)ViewState["ActiveTabIndex"]; }
			set { ViewState["ActiveTabIndex"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			Page.ClientScript.RegisterClientScriptBlock(typeof(TabContainer), "SelectTab",
				"function selectTab(id, index, panels) {\n" +
				"  document.getElementById(id + '_ActiveTabIndex').value = index;\n" +
				"  for (var i = 0; i < panels.length; i++) {\n" +
				"    document.getElementById(panels[i]).style.display = i == index ? '' : 'none';\n" +
				"    document.getElementById(id + '_tab' + i).className = i == index ? 'ajax__tab_active' : 'ajax__tab';\n" +
				"  }\n" +
				"}\n", true);
		}

		/// <summary>Names each panel, so that the browser can find it.</summary>
		protected override void AddedControl(Control control, int index)
		{
			if (control is TabPanel && string.IsNullOrEmpty(control.ID))
				control.ID = "TabPanel" + index;
			base.AddedControl(control, index);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			string panels = "";
			foreach (Control control in Controls)
				if (control is TabPanel)
					panels += (panels.Length == 0 ? "'" : ", '") + control.ClientID + "'";
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ActiveTabIndex");
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, ActiveTabIndex.ToString());
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_header");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			int index = 0;
			foreach (Control control in Controls)
				if (control is TabPanel)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_tab" + index);
					writer.AddAttribute(HtmlTextWriterAttribute.Class, index == ActiveTabIndex ? "ajax__tab_active" : "ajax__tab");
					writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "selectTab('" + ClientID + "', " + index + ", [" + panels + "])");
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
					writer.WriteEncodedText(((TabPanel)control).HeaderText);
					writer.RenderEndTag();
					index++;
				}
			writer.RenderEndTag();
			index = 0;
			foreach (Control control in Controls)
			{
				TabPanel panel = control as TabPanel;
				if (panel != null)
					panel.Active = index++ == ActiveTabIndex;
				control.RenderControl(writer);
			}
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			int index;
			if (int.TryParse(postCollection[postDataKey], out index) && index != ActiveTabIndex)
			{
				ActiveTabIndex = index;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Empty in this stub, which has no ActiveTabChanged event; the toolkit's TabContainer
		/// raises ActiveTabChanged here when the posted tab differs.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
		}
	}

	[ParseChildren(false), PersistChildren(true)]
	public class TabPanel : WebControl
	{
		public TabPanel() : base(HtmlTextWriterTag.Div)
		{
		}

		public string HeaderText
		{
			get { return (string)ViewState["HeaderText"] ?? string.Empty; }
			set { ViewState["HeaderText"] = value; }
		}

		internal bool Active { get; set; }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (!Active)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
		}
	}
}
