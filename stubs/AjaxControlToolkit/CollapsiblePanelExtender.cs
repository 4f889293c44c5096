// Stand-in for the AJAX Control Toolkit collapsible panel (no registry serves the toolkit): a
// script that shows the target control at ExpandedSize pixels high, or hides it, each time the
// expand control is clicked.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
	public class CollapsiblePanelExtender : Control
	{
		public string TargetControlID { get; set; }
		public string ExpandControlID { get; set; }
		public bool Collapsed { get; set; }
		public int ExpandedSize { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			Page.ClientScript.RegisterClientScriptBlock(typeof(CollapsiblePanelExtender), "togglePanel",
				"function togglePanel(id, size) {\n" +
				"  var panel = document.getElementById(id);\n" +
				"  var collapsed = panel.style.height == '0px';\n" +
				"  panel.style.overflow = 'hidden';\n" +
				"  panel.style.height = collapsed ? (size > 0 ? size + 'px' : '') : '0px';\n" +
				"}\n", true);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string target = NamingContainer.FindControl(TargetControlID).ClientID;
			string toggle = NamingContainer.FindControl(ExpandControlID).ClientID;
			writer.Write("<script type=\"text/javascript\">\n");
			writer.Write("document.getElementById('" + toggle + "').onclick = function () { togglePanel('" + target + "', " + ExpandedSize + "); return false; };\n");
			writer.Write("document.getElementById('" + target + "').style.overflow = 'hidden';\n");
			writer.Write("document.getElementById('" + target + "').style.height = '" + (Collapsed ? "0px" : ExpandedSize > 0 ? ExpandedSize + "px" : "") + "';\n");
			writer.Write("</script>");
		}
	}
}
