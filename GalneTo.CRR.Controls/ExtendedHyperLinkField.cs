/*
 * A grid hyperlink column that lets the page reject single links. Each data-bound link raises
 * OnValidate with the data item of its row, and a false answer turns it into black text that goes
 * nowhere. Visibility is kept in view state together with the first value ever assigned, so
 * ResetVisibility can bring that value back. The Draggable flag and the IExtendedField view
 * describe the column to an extended grid.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GalneTo.CRR.Controls
{
    /// <summary>
    /// Carries the data item of the row whose link is being checked.
    /// </summary>
    public class ExtendedHyperLinkEventArgs : EventArgs
    {
        private object _dataItem;
        public ExtendedHyperLinkEventArgs(object dataItem)
        {
            _dataItem = dataItem;
        }

        public object DataItem
        {
            get
            {
                return _dataItem;
            }
        }
    }

    [DefaultProperty("Text")]
    [ToolboxData("<{0}:ExtendedHyperLinkField runat=server></{0}:ExtendedHyperLinkField>")]
    public class ExtendedHyperLinkField : HyperLinkField, IExtendedField
    {

        private bool _draggable = false;

        [Editor(typeof(bool), typeof(bool))]
        [Category("Behavior")]
        [Description("Used to mark a column as draggable in an extendedgridview when DynamicColumns is turned on")]
        public bool Draggable
        {
            get { return _draggable; }
            set { _draggable = value; }
        }


        /// <summary>
        /// With several handlers attached, only the return value of the last one decides the link,
        /// as with any multicast delegate that returns a value.
        /// </summary>
        public delegate bool ExtendedHyperLinkOnValidateEventHandler(object sender, ExtendedHyperLinkEventArgs e);

        public event ExtendedHyperLinkOnValidateEventHandler OnValidate;

        /// <summary>
        /// Brings back the value recorded by the first Visible assignment, or true if Visible was
        /// never set.
        /// </summary>
        public void ResetVisibility()
        {
            this.Visible = this.InitialVisibility;
        }
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex); 

            // Only the first HyperLink in the cell gets the handler, so the check runs once per
            // cell each time it is data-bound.
            foreach (Control c in cell.Controls){
                if (c is HyperLink) {
                    ((HyperLink)c).DataBinding += new EventHandler(ExtendedHyperLinkField_DataBinding);
                    break;
                }
            }
        }

        private void ExtendedHyperLinkField_DataBinding(object sender, EventArgs e)
        {
            HyperLink link = (sender as HyperLink);

            // When nothing subscribes to OnValidate, the link keeps its URL and colour and no data
            // item is looked up.
            if (link != null && this.OnValidate != null)
            {
                System.Web.UI.Control namingContainer = link.NamingContainer;

                object dataItem = null;

                if (namingContainer == null)
                {
                     throw new HttpException("DataControlField has no namingcontainer!");
                }
                else
                {
                    // The naming container is the containing row, so this returns the object that
                    // row is bound to.
                    dataItem = DataBinder.GetDataItem(namingContainer);
                }

                if (!this.OnValidate(link, new ExtendedHyperLinkEventArgs(dataItem)))
                {
                    // A rejected link keeps its text but navigates nowhere and loses the usual
                    // link colour.
                    link.NavigateUrl = "javascript:void(0)";
                    link.ForeColor = Color.Black;

                }
            }
        }
        /// <summary>
        /// Declared without override, so code holding the field as a DataControlField uses the
        /// inherited Visible instead. Reads give true until a value is stored.
        /// </summary>
        public bool Visible
        {
            get
            {
                object value = ViewState["Visible"];
                if (value != null)
                    return (bool)value;
                else
                    return true;
            }
            set
            {
                // The field's own Visible reads this entry on Mono, where the key is lower case;
                // written as on .NET, where the two are one, without asking for a new data binding.
                ViewState["visible"] = value;
                // The first assignment, seen as a missing entry, also fixes InitialVisibility, and
                // later ones leave it alone. For example, setting Visible to false, then to true,
                // then calling ResetVisibility() leaves it false.
                object current = ViewState["Visible"];
                if (current == null)
                    this.InitialVisibility = value;

                if (current == null || value != (bool)current)
                {
                    ViewState["Visible"] = value;
                }


            }
        }

        internal bool InitialVisibility
        {
            get
            {
                object value = ViewState["InitialVisibility"];
                if (value != null)
                    return (bool)value;
                else
                    return true;
            }
            set
            {
                object current = ViewState["InitialVisibility"];
                if (current == null || value != (bool)current)
                {
                    ViewState["InitialVisibility"] = value;
                }
            }
        }

        #region IExtendedField Members

        /// <summary>
        /// Grid code that works through IExtendedField sees the link text field as this column's
        /// data field.
        /// </summary>
        string IExtendedField.DataField
        {
            get { return DataTextField; }
        }
        #endregion

    }
}
