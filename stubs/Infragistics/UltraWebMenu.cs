// Stand-in for the Infragistics WebUI menu (no registry serves it): UltraWebMenu renders its items
// as nested lists with CSS drop-downs. An item with a TargetUrl is a link; an enabled item without
// one and without sub-items posts the page back and raises MenuItemClicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.Shared
{
	public enum Cursors
	{
		Default,
		Hand
	}
}

namespace Infragistics.WebUI.UltraWebNavigator
{
	using Infragistics.WebUI.Shared;

	public enum TextAlignment { Left, Center, Right }

	public enum TopItemSpacing { Compact, Spacious }

	public enum WebMenuStyle { Default, XPClient }

	public enum ExpandEffectType { NotSet, Fade }

	public class ExpandEffects
	{
		public Color ShadowColor { get; set; }
		public ExpandEffectType Type { get; set; }
	}

	/// <summary>A style that also sets the mouse cursor.</summary>
	public class MenuStyle : Style
	{
		public Cursors Cursor { get; set; }

		protected override void FillStyleAttributes(CssStyleCollection attributes, IUrlResolutionService urlResolver)
		{
			base.FillStyleAttributes(attributes, urlResolver);
			if (Cursor == Cursors.Hand)
				attributes.Add("cursor", "pointer");
		}
	}

	public class Item
	{
		public Item()
		{
			Enabled = true;
			Items = new Items();
		}

		public Item(string text, string tag, string imageUrl, string targetUrl, string targetFrame) : this()
		{
			Text = text;
			Tag = tag;
			ImageUrl = imageUrl;
			TargetUrl = targetUrl;
			TargetFrame = targetFrame;
		}

		public string Text { get; set; }
		public object Tag { get; set; }
		public string ImageUrl { get; set; }
		public string TargetUrl { get; set; }
		public string TargetFrame { get; set; }
		public string ToolTip { get; set; }
		public bool Enabled { get; set; }
		public Items Items { get; private set; }
	}

	public class Items : IEnumerable<Item>
	{
		private readonly List<Item> _items = new List<Item>();

		public Item this[int index]
		{
			get { return _items[index]; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public void Add(Item item)
		{
			_items.Add(item);
		}

		public IEnumerator<Item> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	public class MenuItemEventArgs : EventArgs
	{
		public MenuItemEventArgs(Item item)
		{
			Item = item;
		}

		public Item Item { get; private set; }
	}

	public class UltraWebMenu : WebControl, IPostBackEventHandler
	{
		public UltraWebMenu() : base(HtmlTextWriterTag.Div)
		{
			Items = new Items();
			ExpandEffects = new ExpandEffects();
			ItemStyle = new MenuStyle();
			TopSelectedStyle = new MenuStyle();
			IslandStyle = new MenuStyle();
			HoverItemStyle = new MenuStyle();
			ImageDirectory = "Images";
		}

		public event EventHandler<MenuItemEventArgs> MenuItemClicked;

		public TextAlignment TopAligment { get; set; }
		public TopItemSpacing TopItemSpacing { get; set; }
		/// <summary>
		/// EnhancedRendering, WebMenuStyle and ExpandEffects are kept, but the rendering below
		/// never reads them. XP styling and fade or shadow effects on opening sub-menus therefore
		/// do not appear.
		/// </summary>
		public bool EnhancedRendering { get; set; }
		public WebMenuStyle WebMenuStyle { get; set; }
		public string ImageDirectory { get; set; }
		public Items Items { get; private set; }
		public ExpandEffects ExpandEffects { get; private set; }
		public MenuStyle ItemStyle { get; private set; }
		public MenuStyle TopSelectedStyle { get; private set; }
		public MenuStyle IslandStyle { get; private set; }
		public MenuStyle HoverItemStyle { get; private set; }

		/// <summary>The item at a path of indexes such as "0.2".</summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			Item item = null;
			Items items = Items;
			foreach (string index in eventArgument.Split('.'))
			{
				item = items[int.Parse(index)];
				items = item.Items;
			}
			if (item.Enabled && MenuItemClicked != null)
				MenuItemClicked(this, new MenuItemEventArgs(item));
		}

		/// <summary>
		/// Writes static HTML and CSS with no client script, so a sub-menu opens only through the
		/// CSS hover rule. The Infragistics menu drives its drop-downs with script.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			string id = "#" + ClientID;
			string padding = TopItemSpacing == TopItemSpacing.Spacious ? "2px 8px" : "1px 3px";
			writer.Write("<style type=\"text/css\">");
			writer.Write(id + " ul{list-style:none;margin:0;padding:0;text-align:" + TopAligment.ToString().ToLowerInvariant() + "}");
			writer.Write(id + " li{display:inline-block;position:relative;padding:" + padding + ";" + Css(ItemStyle) + "}");
			writer.Write(id + " li li{display:block;white-space:nowrap}");
			writer.Write(id + " ul ul{display:none;position:absolute;left:0;top:100%;z-index:10;text-align:left;" + Css(IslandStyle) + "}");
			writer.Write(id + " li:hover>ul{display:block}");
			writer.Write(id + " li:hover{" + Css(HoverItemStyle) + "}");
			writer.Write(id + " a{color:inherit;text-decoration:none}");
			writer.Write("</style>");
			RenderItems(writer, Items, "");
		}

		private string Css(Style style)
		{
			return style.GetStyleAttributes(this).Value;
		}

		private void RenderItems(HtmlTextWriter writer, Items items, string path)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			for (int i = 0; i < items.Count; i++)
			{
				Item item = items[i];
				string itemPath = path + i;
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				if (!string.IsNullOrEmpty(item.ToolTip))
					writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
				if (!item.Enabled)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "disabled");
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
				}
				else if (!string.IsNullOrEmpty(item.TargetUrl))
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(item.TargetUrl));
					if (!string.IsNullOrEmpty(item.TargetFrame))
						writer.AddAttribute(HtmlTextWriterAttribute.Target, item.TargetFrame);
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else if (item.Items.Count == 0)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, itemPath));
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
				}
				if (!string.IsNullOrEmpty(item.ImageUrl))
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(item.ImageUrl.Contains("/") ? item.ImageUrl : ImageDirectory.TrimEnd('/') + "/" + item.ImageUrl));
					writer.AddAttribute(HtmlTextWriterAttribute.Alt, item.ToolTip ?? item.Text);
					writer.RenderBeginTag(HtmlTextWriterTag.Img);
					writer.RenderEndTag();
				}
				writer.WriteEncodedText(item.Text ?? "");
				writer.RenderEndTag();
				if (item.Items.Count > 0)
					RenderItems(writer, item.Items, itemPath + ".");
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}
}
