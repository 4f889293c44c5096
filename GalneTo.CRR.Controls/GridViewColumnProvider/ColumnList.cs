/*
 * Renders a menu as nested lists. The outer list holds one item whose anchor shows the menu name.
 * Once the first column is added, a one-cell table inside that anchor holds an inner list of
 * column links. Count, Clear and CSSClass all act on that inner list.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    public class ColumnList : HtmlGenericControl
    {
        public ColumnList(string menuName)
            : this(menuName, "javascript:void(0);")
        {

        }

        HtmlGenericControl _ul = new HtmlGenericControl("UL");
        HtmlAnchor _anchor = new HtmlAnchor();
        public ColumnList(string menuName, string jsAction)
            : base("UL")
        {
            HtmlGenericControl li = new HtmlGenericControl("LI");
            _anchor.InnerText = menuName;
            _anchor.HRef = jsAction;
            li.Controls.Add(_anchor);

            this.Controls.Add(li);
        }
        

        public void Add(string columnName, string href)
        {

            // The table is built only while the inner list is empty, so the inner list is attached
            // under the anchor just before it gets its first item.
            if (_ul.Controls.Count == 0)
            {
                Table t = new Table();
                _anchor.Controls.Add(t);
                t.Rows.Add(new TableRow());
                t.Rows[0].Cells.Add(new TableCell());
                t.Rows[0].Cells[0].Controls.Add(_ul);
            }
            HtmlGenericControl li = new HtmlGenericControl("LI");
            HtmlAnchor anchor = new HtmlAnchor();
            anchor.InnerText = columnName;
            anchor.HRef = href;
            li.Controls.Add(anchor);

            _ul.Controls.Add(li);
        }

        public void Clear()
        {
            _ul.Controls.Clear();

        }

        public int Count
        {
            get
            {
                return _ul.Controls.Count;
            }
            
         }

        /// <summary>
        /// Sets the class of the inner column list only; the outer menu list keeps its own
        /// attributes.
        /// </summary>
        public string CSSClass
        {
            get
            {
                return this._ul.Attributes["class"];
            }
            set
            {
                _ul.Attributes["class"] = value;
            }
        }

    }
}
