/*
 * Renders a div with a caller-chosen CSS class that holds ColumnList child controls.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    public class ColumnListCollection : GridViewDiv
    {
        public ColumnListCollection(string cssClass)
        {
            this.CssClass = cssClass;
        }

        /// <summary>
        /// Lists render inside the div in the order they are added.
        /// </summary>
        public void Add(ColumnList list)
        {
            this.Controls.Add(list);
        }
    }
}
