/*
 * Fills an ADFMenuBase menu in one of two ways: a fixed dialog layout made from the base class's
 * prepared items, or a tree of report categories loaded from SystemReportCategoriesReadOnly. For
 * the report tree, level-1 categories become top-level items. Every deeper category is placed
 * under the item found by walking its name's separator-delimited segments through the menu built
 * so far.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using Infragistics.WebUI.UltraWebNavigator;
using Infragistics.WebUI.Shared;

using GalneTo.ADF.Core;

namespace GalneTo.ADF.UI.Controls
{
    [System.Web.UI.ToolboxData("<{0}:ADFMenu runat=server></{0}:ADFMenu>")]
    public class ADFMenu : ADFMenuBase
    {
        /// <summary>
        /// Reuses the base class's Item objects, so blanking ImageUrl here also changes those same
        /// objects as returned by SaveItem, SaveAndCloseItem, CloseItem and AboutItem.
        /// </summary>
        public void CreateAddDialogMenuItems()
        {
            this.Items.Add(this.FileItem);
            this.FileItem.Items.Add(this.SaveItem);
            this.SaveItem.ImageUrl = "";
            this.FileItem.Items.Add(this.SaveAndCloseItem);
            this.SaveAndCloseItem.ImageUrl = "";
            this.FileItem.Items.Add(this.CloseItem);
            this.CloseItem.ImageUrl = "";

            this.Items.Add(this.HelpItem);
            this.HelpItem.Items.Add(this.AboutItem);
            this.AboutItem.ImageUrl = "";
        }
        public void CreateReportMenuItems(string ReportNavigatorPage)
        {
            SystemReportCategoriesReadOnly categories = SystemReportCategoriesReadOnly.GetList();
            foreach (SystemReportCategoryReadOnly category in categories)
            {
                string text = category.DisplayName;
                // Categories without reports get an empty target URL; the others link to the given
                // page with the category name URL-encoded in the cat query value.
                string targetURL = category.HasReports ? ReportNavigatorPage + "?cat=" + System.Web.HttpUtility.UrlEncode(category.Name) : string.Empty;
                if (category.Level == 1)
                {
                    this.Items.Add(CreateMenuItem(text, targetURL));
                }
                else
                {
                    // A parent can be found only if it was added earlier in the loop, so list
                    // order matters; a deeper category whose parent is not found is left out of
                    // the menu.
                    Item item = FindParentMenuItem(category.Name);
                    if (item != null)
                    {
                        item.Items.Add(CreateMenuItem(text, targetURL));
                    }
                }
            }
        }
        private Item CreateMenuItem(string text, string targetURL)
        {
            Item item = new Item();
            item.Text = text;
            item.TargetUrl = targetURL;
            return item;
        }
        /// <summary>
        /// Matches name segments against item Text, which CreateReportMenuItems sets from
        /// DisplayName, so a lookup succeeds only where display names equal the name segments. The
        /// final segment, the category itself, is never searched: for segments A, B, C the loop
        /// finds A among the top items, then B among A's children, and returns B. A name with no
        /// separator returns null.
        /// </summary>
        private Item FindParentMenuItem(string name)
        {
            Items items = this.Items;
            Item item = null;
            int idx = name.IndexOf(SystemReportCategoryReadOnly.CATEGORY_SEPARATOR);
            int len = 0;
            while (idx != -1)
            {
                string text = name.Substring(len, (idx - len));
                for (int i = 0; (items != null) && (i < items.Count); i++)
                {
                    if (items[i].Text == text)
                    {
                        item = items[i];
                        break;
                    }
                }
                // If no item matched this segment, item holds the previous level's match (an empty
                // segment is skipped, as in the category's level); with no match at all there is
                // no parent.
                if (item == null)
                    return null;
                items = item.Items;
                len = idx + 1;
                idx = name.IndexOf(SystemReportCategoryReadOnly.CATEGORY_SEPARATOR, len);
            }
            return item;
        }
  }
}
