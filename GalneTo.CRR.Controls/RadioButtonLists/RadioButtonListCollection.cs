using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls.RadioButtonLists
{
    /// <summary>Radio button lists shown side by side in a grid's filter row, found by their IDs.</summary>
    public class RadioButtonListCollection : Control
    {
        public RadioButtonList this[string id]
        {
            get
            {
                foreach (Control control in Controls)
                    if (control.ID == id)
                        return (RadioButtonList)control;
                return null;
            }
        }
    }
}
