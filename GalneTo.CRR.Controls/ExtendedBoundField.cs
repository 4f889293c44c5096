using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GalneTo.CRR.Controls
{
    [DefaultProperty("Text"), ToolboxData("<{0}:ExtendedBoundColumn runat=server></{0}:ExtendedBoundColumn>")]
    public class ExtendedBoundField : BoundField, IExtendedField
    {
        /// <summary>
        /// Extended bound field for DynamicColumns.
        /// </summary>
        /// <remarks>
        /// Needed as standard BoundField colum is not suitable for storing columns sequentially as a control in ASP .NET.
        /// 
        /// (This column also forms the basis of the ASP UnBouundColumn control)
        /// </remarks>

        private bool _draggable;

        /// <summary>
        /// The value is held in a field rather than view state, so it does not persist across
        /// postbacks unless it is set again each request.
        /// </summary>
        [Category("Behavior"), Description("Used to mark a column as draggable in an extendedgridview when DynamicColumns is turned on"), Editor(typeof(bool), typeof(bool)), ]
        public bool Draggable
        {
            get { return _draggable; }
            set { _draggable = value; }
        }
        public void ResetVisibility()
        {
            Visible = InitialVisibility;
        }
        /// <summary>
        /// This hides BoundField.Visible, so code holding the column as a DataControlField still
        /// sees the base property.
        /// </summary>
        public bool Visible
        {
            get
            {
                object _visible = ViewState["Visible"];
                if (_visible != null)
                {
                    return (bool)ViewState["Visible"];
                }
                else return true;
            }
            set
            {
                // The field's own Visible reads this entry on Mono, where the key is lower case;
                // written as on .NET, where the two are one, without asking for a new data binding.
                ViewState["visible"] = value;
                object _visible = ViewState["Visible"];

                // The first value ever assigned is recorded as the initial visibility, so
                // ResetVisibility returns to the markup or first programmatic setting.
                if (_visible == null) InitialVisibility = value;

                // Writing only on change avoids marking view state dirty when the value has not
                // changed.
                if (_visible == null || value != (bool)_visible)
                {
                    ViewState["Visible"] = value;
                }
            }
        }
        /// <summary>
        /// Defaults to true when no visibility was ever assigned, which matches Visible's own
        /// default.
        /// </summary>
        internal bool InitialVisibility
        {
            get
            {
                object _initialVisible = ViewState["InitialVisibility"];
                if (_initialVisible != null)
                {
                    return (bool)_initialVisible;
                }
                else return true;
            }
            set
            {

                object _initialVisible = ViewState["InitialVisibility"];

                if (_initialVisible == null || value != (bool)_initialVisible)
                {
                    ViewState["InitialVisibility"] = value;
                }
            }
        }
    }
}
