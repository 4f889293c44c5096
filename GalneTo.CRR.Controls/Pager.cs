/*
 * Renders numbered page links in blocks of PagerPages, with "..." links that step to the previous
 * or next block, and turns a clicked link's postback into a PageClick event. PageCount,
 * CurrentPage and PagerPages are kept in view state, so they survive postbacks. CurrentMinPage
 * derives the first page of the block holding CurrentPage, and Render draws from there.
 * RaisePostBackEvent stores the chosen page before raising the event, so a handler reading
 * CurrentPage sees the new value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls
{
    [ToolboxData("<{0}:Pager runat=server></{0}:Pager>")]
    public class Pager : WebControl, IPostBackEventHandler
    {
        /// <summary>
        /// Pager user-control.  
        /// </summary>
        /// <remarks>
        /// Was constructed to work and appear seamlessly with Six Sigma (non .NET) applications.  
        /// </remarks>

        public event PageEventHandler PageClick;

        protected void OnPageClick(PagerEventArgs e)
        {
            if (null != PageClick)
                PageClick(this, e);
        }

        public int PageCount
        {
            get
            {
                int _pageCount = 0;
                object _ViewState = ViewState["PageCount"];
                if (null != _ViewState) _pageCount = (int)_ViewState;
                return _pageCount;
            }
            set
            {
                ViewState["PageCount"] = value;
            }
        }
        /// <summary>
        /// First page number of the block that contains CurrentPage. With PagerPages 10 and
        /// CurrentPage 23: 10 * (22 / 10) + 1 = 21. With CurrentPage still 0, (0 - 1) / 10
        /// truncates to 0 in integer division, giving 1.
        /// </summary>
        private int CurrentMinPage
        {
            get
            {
                int _currentPages = PagerPages;
                int _currentPage = CurrentPage;
                return _currentPages * ((_currentPage - 1) / _currentPages) + 1;
            }
        }
        public int CurrentPage
        {
            get
            {
                int _currentPage = 0;
                object _ViewState = ViewState["CurrentPage"];
                if (null != _ViewState) _currentPage = (int)_ViewState;
                return _currentPage;
            }
            set
            {
                ViewState["CurrentPage"] = value;
            }
        }
        /// <summary>
        /// Number of page links per block; 10 when nothing is stored.
        /// </summary>
        public int PagerPages
        {
            get
            {
                int _pagerPages = 10;
                object _ViewState = ViewState["PagerPages"];
                if (null != _ViewState) _pagerPages = (int)_ViewState;
                return _pagerPages;
            }
            set
            {
                ViewState["PagerPages"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int _pageCount = PageCount;
            int _currentMin = CurrentMinPage;
            int _pagerPages = PagerPages;

            Table _newT = new Table();
            TableRow _newRw = new TableRow();

            // The leading "..." appears only from the second block on, and its argument is the
            // previous block's first page, e.g. 21 - 10 = 11.
            if (_currentMin >= _pagerPages)
            {
                TableCell _newCell = new TableCell();
                HyperLink _newLink = new HyperLink();
                _newLink.Text = "...";
                string _pgClick = Page.ClientScript.GetPostBackClientHyperlink(this, (_currentMin - _pagerPages).ToString());
                _newLink.NavigateUrl = _pgClick;
                _newCell.Controls.Add(_newLink);
                _newRw.Cells.Add(_newCell);
            }
            // _i is the page number and _a counts the links drawn in this block; the loop stops at
            // PageCount or at the block's last link.
            for (int _a = 1, _i = _currentMin; _i <= _pageCount; _a++, _i++)
            {
                TableCell _newCell = new TableCell();
                HyperLink _newLink = new HyperLink();
                _newLink.Text = _i.ToString();
                string _pgClick = Page.ClientScript.GetPostBackClientHyperlink(this, _i.ToString());
                // The current page shows its number but gets no NavigateUrl, so it is not a
                // postback link.
                if (_i != CurrentPage) _newLink.NavigateUrl = _pgClick;

                _newCell.Controls.Add(_newLink);
                _newRw.Cells.Add(_newCell);
                // The trailing "..." is added after a full block when more pages follow.
                if (_a >= _pagerPages && _i < _pageCount)
                {
                    _newCell = new TableCell();
                    _newLink = new HyperLink();
                    _newLink.Text = "... (" + _pageCount.ToString() + " pages)";
                    // The argument is the next block's first page, e.g. 21 + 10 = 31.
                    _pgClick = Page.ClientScript.GetPostBackClientHyperlink(this, (_currentMin + _pagerPages).ToString());
                    _newLink.NavigateUrl = _pgClick;
                    _newCell.Controls.Add(_newLink);
                    _newRw.Cells.Add(_newCell);
                    break;
                }
            }
            _newT.Rows.Add(_newRw);
            // The table is added as a child during Render and written out by base.Render.
            this.Controls.Add(_newT);
            base.Render(writer);
        }

        #region IPostBackEventHandler Members

        public void RaisePostBackEvent(string eventArgument)
        {
            int _newPage;
            // A non-numeric argument leaves CurrentPage unchanged and reports page 1 in the event.
            if (int.TryParse(eventArgument, out _newPage))
            {
                CurrentPage = _newPage;
            }
            else
                _newPage = 1;
            OnPageClick(new PagerEventArgs(_newPage));
        }

        #endregion
    }
    /// <summary>
    /// Carries the page number chosen in a Pager postback.
    /// </summary>
    public class PagerEventArgs : EventArgs
    {
        public PagerEventArgs(int pageNumber)
            : base()
        {
            _pagenumber = pageNumber;
        }
        private int _pagenumber;
        public int PageNumber
        {
            get { return _pagenumber; }

        }
    }
}
