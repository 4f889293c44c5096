using System;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls.RadioButtonLists
{
    /// <summary>
    /// The top-ten filter of ADFExtendedGridView: the list "topAll" offering the top ten records
    /// (the first option, chosen at first) or all of them; a change posts back and raises
    /// OnTopAllSelectedIndexChanged.
    /// </summary>
    public class TopButtonList : RadioButtonListCollection
    {
        private readonly RadioButtonList _topAll = new RadioButtonList();

        public event EventHandler OnTopAllSelectedIndexChanged;

        public TopButtonList()
        {
            _topAll.ID = "topAll";
            _topAll.RepeatDirection = RepeatDirection.Horizontal;
            _topAll.RepeatLayout = RepeatLayout.Flow;
            _topAll.AutoPostBack = true;
            _topAll.Items.Add(new ListItem("Top 10", "Top"));
            _topAll.Items.Add(new ListItem("All", "All"));
            _topAll.SelectedIndex = 0;
            _topAll.SelectedIndexChanged += delegate(object sender, EventArgs e)
            {
                if (OnTopAllSelectedIndexChanged != null)
                    OnTopAllSelectedIndexChanged(this, e);
            };
            Controls.Add(_topAll);
        }
    }
}
