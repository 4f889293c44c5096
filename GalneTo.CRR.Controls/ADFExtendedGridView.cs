/*
 * Extends the ASP.NET GridView with header sort glyphs, a filter row holding the TopTenFilter
 * list, a row-count footer, blank filler rows up to a minimum, row click postbacks, an empty-table
 * layout, a frozen header and drag-and-drop column layouts stored per user. Most features hook the
 * GridView lifecycle. CreateChildTable records the table and adds the filter and feature rows, and
 * CreateColumns reorders columns from a saved or posted layout. CreateChildControls adds filler
 * and count rows, and Render or RenderContents add glyphs and click scripts once. Values that must
 * survive postbacks travel in a ControlStateData object in control state, LockHeader settings use
 * view state, and layouts are read and written through GridViewColumnProviderService keyed by the
 * user's identity name and the control ID.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Reflection;
using GalneTo.CRR.Providers.GridViewColumnProvider;
using GalneTo.CRR.Controls.GridViewColumnProvider;

namespace GalneTo.CRR.Controls
{
    /// <summary>
    /// the control can show a top ten filter and a second filter
    /// </summary>
    
    public class ADFExtendedGridView : GridView
    {
        /// <summary>
        /// Postback arguments sent by the column menu links built in DynamicColumnsRender and
        /// matched in RaisePostBackEvent. The save and delete arguments are compared whole. The add
        /// and remove arguments are prefixes followed by a column's header text, so
        /// "addcolumn:Price" asks to show the column whose header is Price.
        /// </summary>
        protected const string DYNAMIC_COLS_SAVE_LAYOUT = "savecolumnlayout";
        protected const string DYNAMIC_COLS_DELETE_LAYOUT = "deletecolumnlayout";
        protected const string DYNAMIC_COLS_ADD_COLUMN = "addcolumn:";
        protected const string DYNAMIC_COLS_REMOVE_COLUMN = "removecolumn:";

        #region Custom Properties

        /// <summary>
        /// Holds the values this grid keeps in control state: initial sort, sort images,
        /// empty-table flag and total row count. SaveControlState and LoadControlState move the
        /// whole object, so values set on it survive postbacks even with view state off.
        /// </summary>
        private ControlStateData _controlStateData = new ControlStateData();


        internal ControlStateData ControlStateData
        {
            get { return _controlStateData; }
            set { _controlStateData = value; }
        }

        /// <summary>
        /// Packs base state and ControlStateData into one object. Both present gives a Pair, no
        /// base state gives the bare ControlStateData, and a null ControlStateData gives the base
        /// state alone. LoadControlState tells these three shapes apart by their type.
        /// </summary>
        protected override object SaveControlState()
        {
            object baseData = base.SaveControlState();
            object ourState;
            if (this._controlStateData != null)
            {
                if (baseData != null)
                {
                    ourState = new Pair(baseData, this._controlStateData);
                }
                else
                {
                    ourState = this._controlStateData;
                }
            }
            else
            {
                ourState = baseData;
            }
            return ourState;
        }

        /// <summary>
        /// Reverses SaveControlState. A Pair is split into base state and ControlStateData, and a
        /// bare ControlStateData restores only this class's values. Anything else is handed to the
        /// base as its own state. When savedState is null nothing is restored and the base method
        /// is not called.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            object baseData = null;
            if (savedState != null)
            {
                Pair stateDataPair = savedState as Pair;
                if (stateDataPair != null)
                {
                    baseData = stateDataPair.First;
                    this._controlStateData = (ControlStateData)stateDataPair.Second;
                }
                else
                {
                    if (savedState is ControlStateData)
                    {
                        this._controlStateData = (ControlStateData)savedState;
                    }
                    else
                    {
                        baseData = savedState;
                    }
                }
                base.LoadControlState(baseData);
            }
        }

        private int _minGridRows = 0;

        /// <summary>
        /// Minimum number of rows to show. When binding yields fewer data rows,
        /// EnsureGridContainsMinRows pads the table with blank rows, and Render also uses this
        /// value when deciding whether the locked header applies. Zero or less turns padding off.
        /// </summary>
        [DefaultValue(0)]
        public int MinGridRows
        {
            get { return _minGridRows; }
            set { _minGridRows = value; }
        }

        /// <summary>
        /// Adds blank data rows to the rendered table until data rows plus fillers reach
        /// MinGridRows, and returns how many it added. For MinGridRows 10 and 7 bound rows it adds
        /// 3 and returns 3. The fillers go only into RenderedTable and not into Rows, so Rows.Count
        /// still reports 7. Nothing is added while RenderedTable has not been created by
        /// CreateChildTable.
        /// </summary>
        private int EnsureGridContainsMinRows()
        {
            int missingRows = 0;

            if (MinGridRows > 0 && Rows.Count < MinGridRows)
            {
                missingRows = MinGridRows - Rows.Count;

                // The fields the rows were built with, the generated ones included.
                ICollection columns = base.CreateColumns(null, false);
                DataControlField[] fields = new DataControlField[columns.Count];
                if (RenderedTable != null)
                {
                    columns.CopyTo(fields, 0);

                    for (int i = 0; i < missingRows; i++)
                    {
                        // Each filler is initialised from the same fields as real rows, so it gets
                        // the same cells. Its first cell is given a non-breaking space so the row
                        // has content. It is inserted in front of the table's current last row,
                        // which keeps that row last.
                        GridViewRow row = new GridViewRow(-1, -1,
                            DataControlRowType.DataRow, DataControlRowState.Normal);
                        InitializeRow(row, fields);
                        row.Cells[0].Text = "&nbsp;";
                        RenderedTable.Rows.AddAt(RenderedTable.Rows.Count - 1, row);
                    }
                }
            }
            return missingRows;
        }


        private bool _forceDataBindOnSort = false;

        /// <summary>
        /// Will force the grid to databind when the grid is sorted.  Useful for certain situations 
        /// (eg Grid/Filter settings and using CSLADataSource)
        /// </summary>
        [Category("Behavior"),
        Editor(typeof(bool), typeof(bool))]
        [Description("will force the grid to databind when the OnSorting event is fired.  Useful when using the CSLADataSource object")]
        public bool ForceDataBindOnSort
        {
            get { return _forceDataBindOnSort; }
            set { _forceDataBindOnSort = value; }

        }

        /// <summary>
        /// Falls back to DefaultSortExpression while the base grid has no sort of its own. This
        /// lets the header glyph mark the column the data arrives sorted by before the user has
        /// sorted anything.
        /// </summary>
        public override string SortExpression
        {
            get
            {
                string result = _defaultSortExpression;
                if (!string.IsNullOrEmpty(base.SortExpression)) result = base.SortExpression;
                return result;
            }
        }

        /// <summary>
        /// Chooses between DefaultSortDirection and the base direction by comparing the current
        /// sort with ControlStateData.InitialSort, the expression plus direction recorded on the
        /// first request. With default Name ascending, InitialSort is "NameAscending". After
        /// sorting Name descending nothing is removed from "namedescending", so Descending is
        /// returned. After sorting Name ascending the text reduces to empty and the default
        /// direction is returned. With no base sort expression the default is always used.
        /// </summary>
        public override SortDirection SortDirection
        {
            get
            {
                SortDirection result = _defaultSortDirection;
                if (!string.IsNullOrEmpty(base.SortExpression))
                {
                    string currentSort = base.SortExpression + base.SortDirection.ToString(); ;
                    currentSort = currentSort.ToLower().Replace(ControlStateData.InitialSort.ToLower(), "");

                    if (currentSort.Length > 0)
                        result = base.SortDirection;
                }
                return result;
            }
        }

        /// <summary>
        /// gets/sets the sort on the grid prior to binding up the grid (ensures correct sort is applied to glyphs)
        /// </summary>
        /// 
        private string _defaultSortExpression;
        [
        Category("Appearance"),
        Browsable(true),
        Description("Sets the default sort being applied to the data by the stored procedure so that the appropriate header glyphs can be shown")
        ]
        public string DefaultSortExpression
        {
            get
            {
                return _defaultSortExpression;
            }
            set
            {
                _defaultSortExpression = value;
            }
        }



        /// <summary>
        /// gets/sets the sort direction on the grid prior to binding up the grid (ensures correct sort is applied to glyphs)
        /// </summary>

        private SortDirection _defaultSortDirection = SortDirection.Ascending;
        [
        Category("Appearance"),
        Browsable(true),
        Description("Sets the default sort direction being applied to the data by the stored procedure so that the appropriate header glyphs can be shown")
        ]
        public SortDirection DefaultSortDirection
        {
            get
            {
                return _defaultSortDirection;
            }
            set
            {
                _defaultSortDirection = value;
            }
        }

        /// <summary>
        /// Kept in control state. DisplaySortOrderImages uses it for ascending sorts and writes a
        /// webdings label instead when it is empty.
        /// </summary>
        [Category("Appearance"),
        Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
        Description("Gets/Sets the path to the Ascending Image used in the GridView Header")]
        public string AscImage
        {
            get
            {
                return ControlStateData.AscImage;
            }
            set
            {
                ControlStateData.AscImage = value;
            }
        }



        /// <summary>
        /// Kept in control state. Used for descending sorts, with the same webdings fallback as
        /// AscImage when empty.
        /// </summary>
        [Category("Appearance"),
        Editor(typeof(ImageUrlEditor), typeof(UITypeEditor)),
        Description("Gets/Sets the path to the Descending Image used in the GridView Header")]
        public string DescImage
        {
            get
            {
                return ControlStateData.DescImage;
            }
            set
            {
                ControlStateData.DescImage = value;
            }
        }
        #endregion
        #region Methods & Overrides

        /// <summary>
        /// Only ever turns RequiresDataBinding on, and it is set before the base handler runs. With
        /// ForceDataBindOnSort on, the new sort is therefore applied through a fresh binding.
        /// </summary>
        protected override void OnSorting(GridViewSortEventArgs e)
        {
            RequiresDataBinding = RequiresDataBinding || ForceDataBindOnSort;
            // IF we already require databinding (due to column visibility settings)
            // then we need to ensure we keep this setting).
            base.OnSorting(e);
        }

        /// <summary>
        /// Adds a sort marker to the header cell of the first column whose SortExpression matches
        /// the grid's SortExpression, compared case-insensitively, then stops. The cell index comes
        /// from GetColumnOrdinal, which counts hidden columns and follows the dynamic column order
        /// when one is set. AscImage or DescImage is used when set. Otherwise a small label in the
        /// webdings font shows one character for ascending and another for descending. Columns
        /// without a sort expression are skipped.
        /// </summary>
        protected void DisplaySortOrderImages(GridViewRow currentRow)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!string.IsNullOrEmpty(Columns[i].SortExpression) && !string.IsNullOrEmpty(SortExpression) &&
                    Columns[i].SortExpression.ToLower() == SortExpression.ToLower())
                {
                    TableCell currentCell = currentRow.Cells[GetColumnOrdinal(Columns[i])];

                    string imageName =
                        SortDirection == SortDirection.Ascending ? AscImage : DescImage;

                    if (!string.IsNullOrEmpty(imageName))
                    {

                        System.Web.UI.WebControls.Image sortOrderImage = new System.Web.UI.WebControls.Image();
                        sortOrderImage.ImageUrl = imageName;
                        currentCell.Controls.Add(sortOrderImage);
                        return;
                    }
                    else
                    {
                        Label sortOrderLabel = new Label();
                        sortOrderLabel.Font.Size = FontUnit.XSmall;
                        sortOrderLabel.Style.Add(HtmlTextWriterStyle.VerticalAlign, "Top");
                        sortOrderLabel.Font.Name = "webdings";
                        sortOrderLabel.EnableTheming = false;
                        sortOrderLabel.Text = SortDirection == SortDirection.Ascending ? "5" : "6";
                        currentCell.Controls.Add(sortOrderLabel);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The table created by the most recent CreateChildTable call, or the grid's own table
        /// after BuildEmptyTableForRender. Filler, filter, feature and count rows are added through
        /// it, so it must be set before those methods run.
        /// </summary>
        protected Table _renderedTable;

        /// <summary>
        /// Used to return the rendered table so other methods can add to the rendered table
        /// </summary>
        protected Table RenderedTable
        {
            get { return _renderedTable; }
        }

        /// <summary>
        /// Exposes the base flag publicly. Setting it true makes the grid bind again later in the
        /// request, and GetInitialColumnCollection sets it false once a saved layout has been
        /// applied.
        /// </summary>
        public bool RequiresDataBinding
        {
            get { return base.RequiresDataBinding; }
            set { base.RequiresDataBinding = value; }
        }

        /// <summary>
        /// Registers for control state, which LoadControlState needs on postbacks. On the first
        /// request only, the starting sort (expression plus direction, defaults included) is
        /// recorded as InitialSort. It then travels in control state and is what the SortDirection
        /// getter compares against.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Page.RegisterRequiresControlState(this);
            if (!Page.IsPostBack) _controlStateData.InitialSort = SortExpression + SortDirection.ToString(); ;
            // Dynamic columns declared in the markup are switched off here already for a browser
            // that cannot drag them, before a postback rebuilds the rows with the feature row.
            DynamicColumnOnLoad();
            base.OnInit(e);
        }

        /// <summary>
        /// Runs the browser check again after load. A DynamicColumnsEnabled value set during page
        /// load is therefore also checked against the browser.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DynamicColumnOnLoad();
        }


        /// <summary>
        /// Places each row in a table section so the grid renders header, body and footer groups.
        /// Header rows go in the header, and footer and pager rows in the footer. Every other type,
        /// data rows included, goes in the body. The filter, feature and count rows set their own
        /// sections after creation.
        /// </summary>
        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    e.Row.TableSection = TableRowSection.TableHeader;
                    break;
                case DataControlRowType.Footer:
                    e.Row.TableSection = TableRowSection.TableFooter;
                    break;
                case DataControlRowType.Pager:
                    e.Row.TableSection = TableRowSection.TableFooter;
                    break;
                default:
                    e.Row.TableSection = TableRowSection.TableBody;
                    break;
            }

            base.OnRowCreated(e);
        }

        /// <summary>
        /// Overridden base renderer to include changed code as listed below
        /// </summary>
        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
        {
            // When RenderEmptyTable is on, the empty-data text and template are cleared so the
            // base builds no empty-data row. The text is kept in EmptyText and put back after the
            // base has run, where BuildEmptyTableForRender reads it.
            string EmptyText = null;
            if (RenderEmptyTable)
            {
                EmptyText = this.EmptyDataText;
                // Through the view state, as Mono's setter would ask for another data binding.
                ViewState["EmptyDataText"] = null;
                EmptyDataTemplate = null;
            }

            // The base creates the table through CreateChildTable, then the columns and rows, and
            // returns the number of bound items. Filler rows are added and counted only during
            // binding, so the returned count is the bound count plus fillers, e.g. 7 + 3 = 10.
            // When the grid is rebuilt without binding, backupCount stays 0.
            int resultCount = base.CreateChildControls(dataSource, dataBinding);
            int backupCount = 0;
            if (dataBinding)
            {
                backupCount = resultCount + EnsureGridContainsMinRows();
            }

            // Row counting runs on every rebuild, not only on binding, so the footer row is added
            // back each time; a rebuild from view state keeps the stored total.
            RowCountGetTotal(dataSource, dataBinding ? backupCount : TotalRowCount);
            if (RenderEmptyTable)
            {
                ViewState["EmptyDataText"] = EmptyText;
                // With no bound items, the base table's rows are replaced by a header row plus one
                // row holding EmptyDataText, and 0 is returned.
                if (resultCount == 0)
                {
                    BuildEmptyTableForRender();
                    backupCount = resultCount;
                }
            }

            return backupCount;
        }

        /// <summary>
        /// Records the new table before anything else so AddButtonListToGrid and
        /// InitialiseFeatureRow can add to it. The filter row is inserted at index 0 and the
        /// feature row appended. Both therefore sit above the header and data rows the base adds
        /// afterwards.
        /// </summary>
        protected override Table CreateChildTable()
        {

            Table result = base.CreateChildTable();

            _renderedTable = result;

            AddButtonListToGrid();
            InitialiseFeatureRow(result);

            return result;
        }

        /// <summary>
        /// Converts a System.Drawing Colour into either a named colour (ie hyperlink) or a ##XXXXXX representation
        /// </summary>
        /// <param name="colour"></param>
        /// <returns></returns>
        private string ColourCleaner(Color colour)
        {
            string result = "";
            // A colour built from ARGB values has a hex name such as "ff123456". Only fully opaque
            // ones are converted, here to "#123456". Unnamed colours with any other alpha, and
            // Color.Empty, give an empty string. Named or known colours return their name, e.g.
            // "Red".
            if (!colour.IsEmpty && !colour.IsKnownColor && !colour.IsNamedColor)
            {
                if (colour.Name.Length == 8 && colour.Name.ToUpper().StartsWith("FF")) result = "#" + colour.Name.Substring(2);
            }
            else if (!colour.IsEmpty)
            {
                result = colour.Name;
            }
            return result;
        }

        protected override ICollection CreateColumns(PagedDataSource dataSource, bool useDataSource)
        {
            ICollection result = base.CreateColumns(dataSource, useDataSource);
            result = DynamicColumnsCreateColumns(result, useDataSource);
            return result;
        }

        /// <summary>
        /// Order matters: pager rows are hidden first, then the frozen header and dynamic columns
        /// are checked against each other. Row glyphs and click scripts are added next, and only
        /// then does the base write the table. When both LockHeader and DynamicColumnsEnabled are
        /// set, LockHeader is turned off and a warning heading is written into the page.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // HideRow Count
            RowCountHidePagingRow();

            if (DynamicColumnsEnabled && LockHeader)
            {
                LockHeader = false;
                writer.WriteLine("<H1>LockHeader and DynamicColumnsEnabled cannot both be turned on at the same time - disabling LockHeader</H1>");
            }

            // The row count used for the frozen-header decision is raised to MinGridRows, because
            // fillers will be shown; a grid with no data rows keeps 0. For
            // LockHeaderRequiredRowCount 20, 25 rows lock the header. Five rows with MinGridRows
            // 10 give 10, and the height is cleared instead.
            int rowCount = Rows.Count;
            if (rowCount > 0 && rowCount < MinGridRows)
                rowCount = MinGridRows;

            if (LockHeader && LockHeaderRequiredRowCount < rowCount)
            {
                ConfigureGridForFrozenHeaderRendering(writer);
            }
            else if (LockHeader && LockHeaderRequiredRowCount >= rowCount)
            {
                Height = Unit.Empty;   // set to empty height or the rows never render        
            }
            else if (DynamicColumnsEnabled)
            {
                DynamicColumnsRender();
            }
            PrepareRowsForRender();
            base.Render(writer);
            // Closes the scrolling div opened by ConfigureGridForFrozenHeaderRendering. The
            // condition must match the one that opened it, or the markup is left unbalanced.
            if (LockHeader && LockHeaderRequiredRowCount < rowCount)
            {
                _div.RenderEndTag(writer);
            }

        }

        /// <summary>
        /// Adds glyphs and click scripts when the base reaches the contents. PrepareRowsForRender
        /// guards itself with _rowsPrepared, so calling it from Render as well does the work only
        /// once.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            PrepareRowsForRender();
            base.RenderContents(writer);
        }

        private bool _rowsPrepared;

        /// <summary>
        /// Mono's GridView renders without calling RenderContents, so Render calls this as well;
        /// it runs once.
        /// </summary>
        private void PrepareRowsForRender()
        {
            if (_rowsPrepared) return;
            _rowsPrepared = true;
            // SortExpression includes the default, so a grid shown in its default order still gets
            // a glyph.
            if (HeaderRow != null && SortExpression != string.Empty)
                DisplaySortOrderImages(HeaderRow);

            // Click behaviour is added only to data rows, and only when at least one of the two
            // events has a handler. The hover colour comes from HighlightedItemStyle and the
            // restore colour from the row's own style, both passed through ColourCleaner. The
            // postback argument is "rc" or "rdc" plus the row index, e.g. "rc3", which
            // RaisePostBackEvent parses back.
            foreach (GridViewRow element in Rows)
            {
                if ((element.RowType == DataControlRowType.DataRow && (_onRowClicked != null || _onRowDoubleClicked != null)))
                {
                    element.Attributes.Add("onMouseOver", "this.style.cursor='hand';this.style.backgroundColor='" + ColourCleaner(HighlightedItemStyle.BackColor) + "';");
                    element.Attributes.Add("onMouseOut", "this.style.backgroundColor='" + ColourCleaner(element.ControlStyle.BackColor) + "';");
                    if (_onRowClicked != null)
                        element.Attributes.Add("onclick", Page.ClientScript.GetPostBackEventReference(this, "rc" + element.RowIndex.ToString()));
                    if (_onRowDoubleClicked != null)
                        element.Attributes.Add("onDblClick", Page.ClientScript.GetPostBackEventReference(this, "rdc" + element.RowIndex.ToString()));
                }
            }
        }

        /// <summary>
        /// Dispatches the arguments this grid emits. Anything unrecognised, or a row click with no
        /// handler, goes to the base so standard sort, page and command arguments keep working. For
        /// "rdc5" the text after the prefix, 5, indexes Rows and that row is the sender. Add and
        /// remove set ColumnChange and apply it at once. Save marks the layout changed and requests
        /// binding so DynamicColumnsCreateColumns stores it. Reset deletes the stored layout and
        /// leaves a Delete action for the next column creation.
        /// </summary>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.StartsWith("rdc") && _onRowDoubleClicked != null)
            {
                int rowId = int.Parse(eventArgument.Substring(3));
                _onRowDoubleClicked(Rows[rowId], EventArgs.Empty);

            }
            else if (eventArgument.StartsWith("rc") && _onRowClicked != null)
            {
                int rowId = int.Parse(eventArgument.Substring(2));
                _onRowClicked(Rows[rowId], EventArgs.Empty);

            }
            else if (eventArgument.Contains(DYNAMIC_COLS_REMOVE_COLUMN))
            {
                string columnName = eventArgument.Replace(DYNAMIC_COLS_REMOVE_COLUMN, "");
                _columnAction = new ColumnAction(columnName, GridViewColumnProvider.GridViewColumnProviderAction.Remove);
                ModifyColumnListing();

            }
            else if (eventArgument.Contains(DYNAMIC_COLS_ADD_COLUMN))
            {
                string columnName = eventArgument.Replace(DYNAMIC_COLS_ADD_COLUMN, "");
                _columnAction = new ColumnAction(columnName, GridViewColumnProvider.GridViewColumnProviderAction.Add);
                ModifyColumnListing();

            }
            else if (eventArgument == DYNAMIC_COLS_SAVE_LAYOUT)
            {
                ColumnsChanged = true;
                RequiresDataBinding = true;
            }
            else if (eventArgument == DYNAMIC_COLS_DELETE_LAYOUT)
            {
                GridViewColumnProviderService.DeleteColumns(Context.User.Identity.Name, this.ID);
                _columnAction = new ColumnAction(null, GridViewColumnProviderAction.Delete);
                RequiresDataBinding = true;
            }

            else
            {
                base.RaisePostBackEvent(eventArgument);
            }
        }

        #endregion

        #region Row Click & Row Double Click

        /// <summary>
        /// Handlers for the row click events. Their presence alone decides whether
        /// PrepareRowsForRender writes click scripts, so subscribers must register before
        /// rendering. The sender passed to them is the clicked GridViewRow.
        /// </summary>
        private EventHandler _onRowClicked;
        private EventHandler _onRowDoubleClicked;

        /// <summary>
        /// Raised when the right button is clicked on a particular row.
        /// </summary>
        public event EventHandler OnRowClicked
        {
            add
            {
                _onRowClicked += value;
            }
            remove
            {
                _onRowClicked -= value;
            }
        }


        /// <summary>
        /// Raised when the right button is double clicked on a particular row.
        /// </summary>
        public event EventHandler OnRowDoubleClicked
        {
            add
            {
                _onRowDoubleClicked += value;
            }
            remove
            {
                _onRowDoubleClicked -= value;
            }
        }

        /// <summary>
        /// Only the BackColor of this style is used, as the hover colour written into the data
        /// rows' onMouseOver script.
        /// </summary>
        private TableItemStyle _highlightedItemStyle = new TableItemStyle();

        [NotifyParentProperty(true),
        Category("Styles"),
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(true),
        Description("the style of the highlighted row (css class only!)"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TableItemStyle HighlightedItemStyle
        {
            get { return _highlightedItemStyle; }
            set { _highlightedItemStyle = value; }
        }

        #endregion

        #region Feature Row

        /// <summary>
        /// The header-section row whose single cell receives the column menu built in
        /// DynamicColumnsRender. InitialiseFeatureRow creates it only when FeatureRowRequired is
        /// set.
        /// </summary>
        private GridViewRow _featureRow;

        public GridViewRow FeatureRow
        {
            get { return _featureRow; }
            set { _featureRow = value; }
        }

        /// <summary>
        /// The DynamicColumnsEnabled setter assigns this too, so it follows that flag unless it is
        /// set again afterwards.
        /// </summary>
        private bool _featureRowRequired = false;

        /// <summary>
        /// Gets/sets whether the feature row (row with link buttons) is required
        /// </summary>
        public bool FeatureRowRequired
        {
            get { return _featureRowRequired; }
            set { _featureRowRequired = value; }
        }

        /// <summary>
        /// Appends a header-section row with one cell spanning the visible declared columns, e.g. 5
        /// when 2 of 7 are hidden. The row type is EmptyDataRow, and no data item is attached.
        /// </summary>
        private void InitialiseFeatureRow(Table table)
        {

            if (FeatureRowRequired)
            {
                _featureRow = CreateRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);

                _featureRow.TableSection = TableRowSection.TableHeader;
                TableCell columnSpanner = new TableCell();

                int visibleCount = 0;
                foreach (DataControlField column in Columns)
                {
                    if (column.Visible) visibleCount++;
                }

                columnSpanner.ColumnSpan = visibleCount;

                _featureRow.Cells.Add(columnSpanner);

                table.Rows.Add(_featureRow);
            }
        }
        #endregion


        #region Empty Table



        /// <summary>
        /// Kept in control state. When it is on and binding yields no items, CreateChildControls
        /// replaces the usual empty-data output with a header row and a centred message row built
        /// by BuildEmptyTableForRender.
        /// </summary>
        public bool RenderEmptyTable
        {
            get { return ControlStateData.RenderEmptyTable; }
            set { ControlStateData.RenderEmptyTable = value; }
        }

        /// <summary>
        /// Builds the rows in a scratch table from CreateChildTable, which also adds the filter and
        /// feature rows when enabled. A header row is initialised from the declared columns,
        /// followed by a message row spanning all of them, hidden ones included. The grid's table
        /// is emptied and each row moved over. Adding a row to another table takes it out of pane,
        /// which is why the loop always takes index 0 and ends when pane is empty.
        /// </summary>
        private void BuildEmptyTableForRender()
        {
            Table pane = CreateChildTable();
            GridViewRow tempRow = base.CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);

            DataControlField[] fields = new DataControlField[Columns.Count];
            this.Columns.CopyTo(fields, 0);


            this.InitializeRow(tempRow, fields);
            pane.Rows.Add(tempRow);
            tempRow = new GridViewRow(-1, -1, DataControlRowType.DataRow, DataControlRowState.Normal);
            TableCell tempCell = new TableCell();
            tempCell.ColumnSpan = this.Columns.Count;
            tempCell.Width = Unit.Percentage(100);
            tempCell.Style.Add(HtmlTextWriterStyle.TextAlign, "center");

            tempCell.Controls.Add(new LiteralControl(this.EmptyDataText));
            tempRow.Cells.Add(tempCell);
            pane.Rows.Add(tempRow);
            // The rows go into the grid's own table, as Mono renders that one and not its
            // replacement.
            Table table = (Table)this.Controls[0];
            table.Rows.Clear();
            while (pane.Rows.Count > 0)
                table.Rows.Add(pane.Rows[0]);
            _renderedTable = table;
        }

        #endregion

        #region Row Count
        #region Properties & Events

        /// <summary>
        /// Subscribers to OnTopTenFilterChanged are kept here and attached to the TopTenFilter list
        /// when AddButtonListToGrid runs. They must therefore subscribe before the child table is
        /// created.
        /// </summary>
        private EventHandler _radioButtonListChanged;

        public event EventHandler OnTopTenFilterChanged
        {
            add
            {
                _radioButtonListChanged += value;
            }
            remove
            {
                _radioButtonListChanged -= value;
            }
        }

        /// <summary>
        /// When true, AddButtonListToGrid adds the filter row above the header, and
        /// RowCountHidePagingRow may hide the pager rows.
        /// </summary>
        private bool _enableTopTenFilter = false;

        [Browsable(true), Category("Filter"),
        Description("Enables the Top Ten Records only filter"),
        DefaultValue("False")]
        public bool EnableTopTenFilter
        {
            get { return _enableTopTenFilter; }
            set
            {
                _enableTopTenFilter = value;
            }
        }

        private bool _ShowRowCount = false;
        /// <summary>
        /// Turns on/off the automatic row count functionality (for paging and non paging grid scenarios).  This will show a footer row with a count.
        /// </summary>
        [DefaultValue("False"),
         Description("Turns on automatic row counting"),
         Browsable(true),
         Category("Appearance")]
        public bool ShowRowCount
        {
            get { return _ShowRowCount; }
            set { _ShowRowCount = value; }
        }

        /// <summary>
        /// Prefix of the count footer text. The total is appended directly, giving e.g. "Total
        /// Records: 42".
        /// </summary>
        private string _totalRowText = "Total Records: ";
        [Category("Appearance"),
        Browsable(true),
        Description("Sets the row count text, allowing the developer to customise it"),
        DefaultValue("Total Records:")]
        public string TotalRowText
        {
            get
            {
                return _totalRowText;
            }
            set
            {
                _totalRowText = value;
            }
        }
        #endregion
        #region Methods & Overrides
        /// <summary>
        /// The cell holding the filter lists. It stays null until AddButtonListToGrid runs with the
        /// filter enabled, and SecondaryFilters checks it to decide whether to add its collection
        /// at once.
        /// </summary>
        private TableCell _buttonListCell = null;
        private GalneTo.CRR.Controls.RadioButtonLists.RadioButtonListCollection
        _collection = null;
        private GalneTo.CRR.Controls.RadioButtonLists.TopButtonList _radioButtonList
            = new GalneTo.CRR.Controls.RadioButtonLists.TopButtonList();



        public GalneTo.CRR.Controls.RadioButtonLists.TopButtonList TopTenFilter
        {
            get
            {
                return _radioButtonList;
            }
        }

        /// <summary>
        /// Only the first non-null assignment is kept; later assignments are ignored. If the filter
        /// cell already exists, the collection is added to it now. Otherwise AddButtonListToGrid
        /// adds it when the cell is created.
        /// </summary>
        public
        GalneTo.CRR.Controls.RadioButtonLists.RadioButtonListCollection
        SecondaryFilters
        {
            get { return _collection; }
            set
            {
                if (_collection == null)
                {
                    _collection = value;
                    if (_buttonListCell != null)
                        _buttonListCell.Controls.Add(_collection);
                }
            }

        }

        /// <summary>
        /// Runs from CreateChildTable. Inserts the filter row at index 0 in the header section,
        /// with one cell spanning the visible-column count from ColumnStateSummary. It then places
        /// the TopTenFilter list and any secondary filters in that cell, and attaches the stored
        /// changed handlers to the list.
        /// </summary>
        private void AddButtonListToGrid()
        {
            if (EnableTopTenFilter)
            {
                _radioButtonList.OnTopAllSelectedIndexChanged += _radioButtonListChanged;
                GridViewRow buttonFilterRow = CreateRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);

                RenderedTable.Rows.AddAt(0, buttonFilterRow);
                buttonFilterRow.TableSection = TableRowSection.TableHeader;
                _buttonListCell = new TableCell();
                _buttonListCell.ColumnSpan = this.ColumnStateSummary.VisibleColumns;
                buttonFilterRow.Cells.Add(_buttonListCell);

                _buttonListCell.Controls.Add(_radioButtonList);
                if (_collection != null) _buttonListCell.Controls.Add(_collection);
            }
        }


        /// <summary>
        /// Kept in control state, so a rebuild from view state, which has no data source to count,
        /// can still show the last total.
        /// </summary>
        protected int TotalRowCount
        {
            get { return ControlStateData.TotalRowCount; }
            set { ControlStateData.TotalRowCount = value; }

        }

        /// <summary>
        /// With ShowFooter off, a separate count footer row is always appended. With it on, the
        /// base footer's first cell is overwritten with the count text, or a count row is appended
        /// when no footer row exists yet.
        /// </summary>
        private void AddRowCountFooterRow(bool isPaging)
        {
            if (!ShowFooter)
            {
                RenderedTable.Rows.Add(CreateFooterRow());
            }
            else
            {
                if (FooterRow == null)
                    RenderedTable.Rows.Add(CreateFooterRow());
                else
                {
                    FooterRow.Cells[0].Text = TotalRowText + TotalRowCount.ToString();
                }
            }
        }

        /// <summary>
        /// Hides the pager rows when the filter is enabled and the "topAll" list has its first
        /// option selected. Rows are found through RenderedTable, so a table must have been created
        /// first.
        /// </summary>
        private void RowCountHidePagingRow()
        {
            if (EnableTopTenFilter && _radioButtonList["topAll"].SelectedIndex == 0)
            {
                foreach (GridViewRow row in RenderedTable.Rows)
                {
                    if (row.RowType == DataControlRowType.Pager)
                        row.Visible = false;
                }
            }
        }

        /// <summary>
        /// Builds a footer-section row with one cell styled with FooterStyle and spanning the
        /// visible columns. The cell holds TotalRowText followed by TotalRowCount.
        /// </summary>
        private GridViewRow CreateFooterRow()
        {
            TableCell cell = new TableCell();
            GridViewRow row = CreateRow(-1, -1, DataControlRowType.Footer, DataControlRowState.Normal);

            cell.MergeStyle(FooterStyle);
            cell.ColumnSpan = this.ColumnStateSummary.VisibleColumns;
            row.Cells.Add(cell);
            cell.Text = TotalRowText + TotalRowCount.ToString();
            row.TableSection = TableRowSection.TableFooter;

            return row;
        }

        /// <summary>
        /// Picks the total in order of preference. First comes the total the data source view
        /// reports through SelectArguments. Next, for paging on a pageable view, rows on earlier
        /// pages plus this page's items, e.g. PageIndex 2, PageSize 20 and 7 items give 2 * 20 + 7
        /// = 47. Otherwise, or when the data source is not an ICollection, the caller's count is
        /// used. The count row is then added.
        /// </summary>
        private void RowCountGetTotal(System.Collections.IEnumerable datasource, int backUpCount)
        {
            // Attempt to Set TotalRowCount

            if (ShowRowCount)
            {
                DataSourceSelectArguments arguments = SelectArguments;
                DataSourceView view = GetData();

                if (view.CanRetrieveTotalRowCount)
                    TotalRowCount = arguments.TotalRowCount;
                else if (AllowPaging && view.CanPage)
                {
                    // If the datasource is not a collection, fall back to backupCount.
                    ICollection collection = datasource as ICollection;
                    if (collection != null)
                        TotalRowCount = ((this.PageIndex * this.PageSize) + collection.Count);
                    else
                        TotalRowCount = backUpCount;
                }
                else
                    TotalRowCount = backUpCount;

                AddRowCountFooterRow(AllowPaging && view.CanPage);
            }
        }


        #endregion
        #endregion


        #region GRID COLUMN DRAGGING & SAVING / *VERY IMPORTANT* Please read before GetColumnOrdinal Use!!!! *VERY IMPORTANT*


        /// <summary>
        /// Used to quickly find a columns ordinal.
        /// It checks for the Column DataField first, and if it fails, looks for the Column Name and returns it.
        /// </summary>
        /// <param name="searchString"></param>
        /// <returns></returns>
        public int GetColumnOrdinal(string searchString)
        {
            // Tries data fields first, then header texts, and returns -1 when neither matches. A
            // column whose DataField equals another column's header text therefore wins over that
            // column.
            int result = this.GetColumnOrdinal(GridViewColumnProvider.ColumnSearchType.ColumnDataField, searchString);
            if (result == -1)
            {
                result = this.GetColumnOrdinal(GridViewColumnProvider.ColumnSearchType.ColumnName, searchString);
            }
            return result;
        }
        /// <summary>
        /// an OffSet function, so we don't have to work out where the ordinal is.
        /// </summary>
        /// <param name="column"></param>
        public int GetColumnOrdinal(System.Web.UI.WebControls.DataControlField column)
        {
            // Takes the column's data field, or its header text when it has none, e.g. for a
            // TemplateField. That one string is then searched by data field first and header text
            // second.
            ColumnIdentifiers identifiers = GetColumnIdentifiers(column);

            string searchParameter = (identifiers.DataField != null ? identifiers.DataField : identifiers.ColumnName);

            return GetColumnOrdinal(searchParameter);
        }

        /// <summary>
        /// Only IExtendedField, BoundField and HyperLinkField (through its DataTextField) give a
        /// data field; for any other field it stays null. The header text is always taken.
        /// </summary>
        private ColumnIdentifiers GetColumnIdentifiers(System.Web.UI.WebControls.DataControlField column)
        {
            string dataField = null;
            string columnName = null;
            IExtendedField cField = column as IExtendedField;
            if (cField != null)
            {
                dataField = cField.DataField;
            }
            else if (column is BoundField)
            {
                dataField = ((BoundField)column).DataField;
            }
            else if (column is HyperLinkField)
            {
                dataField = ((HyperLinkField)column).DataTextField;
            }

            columnName = column.HeaderText;


            return new ColumnIdentifiers(dataField, columnName);
        }

        public int GetColumnOrdinal(ColumnSearchType searchType, string searchString)
        {


            int result = -1;

            int i = 0;

            // Positions are counted in the dynamic column order once a layout has been applied,
            // otherwise in Columns. Hidden columns are counted too, and ConfirmColumn decides what
            // matches for the given search type. The first match wins.
            ICollection columns = _dynamicColumns;

            if (columns == null) columns = this.Columns;
            foreach (DataControlField column in columns)
            {
                // NOTE: users of this method must be aware of the limitations of the 
                // minimal interface that IExtendedField provides.  
                // BoundField implements both HeaderText and DataField, but 
                // TemplateField contains only HeaderText.



                ColumnIdentifiers identifiers = GetColumnIdentifiers(column);
                if (identifiers.ConfirmColumn(searchString, searchType))
                {
                    result = i;
                    break;
                }


                i++;

            }


            return result;
        }


        /// <summary>
        /// The columns in layout order once a saved or posted layout has been applied, and null
        /// until then. GetColumnOrdinal counts positions in it when it is set.
        /// </summary>
        private ArrayList _dynamicColumns;

        /// <summary>
        /// Counts of visible draggable, visible fixed, hidden and total columns. It is rebuilt on
        /// each CreateColumns call and read for the column spans of the filter and count rows.
        /// </summary>
        private ColumnStatistics _columnStats;


        public ColumnStatistics ColumnStateSummary
        {
            get { return _columnStats; }
        }


        private bool _dynamicColumnsEnabled = false;
        private string _dragDropDeleteImage;
        private string _htcURL;

        /// <summary>
        /// Setting it true takes effect only if ShowHeader is true at that moment, and the result
        /// also sets FeatureRowRequired, since the column menu lives in the feature row.
        /// DynamicColumnOnLoad and DynamicColumnsRender may switch it off again.
        /// </summary>
        public bool DynamicColumnsEnabled
        {
            get { return _dynamicColumnsEnabled; }
            set
            {
                if (!ShowHeader) _dynamicColumnsEnabled = false;
                else _dynamicColumnsEnabled = value;
                FeatureRowRequired = _dynamicColumnsEnabled;
            }
        }

        private ColumnSearchType _columnSearchType = ColumnSearchType.ColumnName;

        /// <summary>
        /// Selects whether saved layout entries are matched to draggable columns by header text or
        /// by DataField. GetInitialColumnCollection switches it to header text when a draggable
        /// column has no DataField property.
        /// </summary>
        [DefaultValue(ColumnSearchType.ColumnName)]
        public ColumnSearchType DynamicColumnIdentification
        {
            get { return _columnSearchType; }
            set { _columnSearchType = value; }
        }




        /// <summary>
        /// DragColor, WarnColor and HitColor are written by DynamicColumnsRender as attributes on
        /// the grid element, where the client-side drag behaviour reads them.
        /// </summary>
        private string _dragColour = "Silver";

        public string DragColor
        {
            get { return _dragColour; }
            set { _dragColour = value; }
        }

        private string _warnColor = "#ED9A9A";

        public string WarnColor
        {
            get { return _warnColor; }
            set { _warnColor = value; }
        }

        private string _hitColour = "DarkGray";

        public string HitColor
        {
            get { return _hitColour; }
            set { _hitColour = value; }
        }




        /// <summary>
        /// CSS class for the column menu container. ColumnMenuDropDownCSSClass below is assigned to
        /// the add and remove lists inside it.
        /// </summary>
        string _addMenuCSSClass;

        public string ColumnMenuCSSClass
        {
            get { return _addMenuCSSClass; }
            set { _addMenuCSSClass = value; }
        }

        private string _secondMenuCSSClass;

        public string ColumnMenuDropDownCSSClass
        {
            get { return _secondMenuCSSClass; }
            set { _secondMenuCSSClass = value; }
        }



        /// <summary>
        /// Widths posted back by the client, one entry per visible draggable column in the order
        /// GetColumnWidths lists them. An empty entry leaves that column's width as it is.
        /// </summary>
        private string[] _columnWidthList;

        protected string[] ColumnWidthList
        {
            get { return _columnWidthList; }
            set { _columnWidthList = value; }
        }

        /// <summary>
        /// Set by a posted reorder, an add or remove, or Save Layout.
        /// SaveCurrentColumnConfiguration writes the layout only while it is set, then clears it.
        /// </summary>
        private bool _columnsChanged = false;

        protected bool ColumnsChanged
        {
            get { return _columnsChanged; }
            set { _columnsChanged = value; }
        }


        /// <summary>
        /// The pending add, remove or reset from RaisePostBackEvent. ModifyColumnListing consumes
        /// add and remove, and DynamicColumnsCreateColumns consumes reset.
        /// </summary>
        private GridViewColumnProvider.ColumnAction _columnAction;

        internal GridViewColumnProvider.ColumnAction ColumnChange
        {
            get { return _columnAction; }
            set { _columnAction = value; }
        }


        /// <summary>
        /// Hidden form field names suffixed with ClientID, so several grids on one page keep
        /// separate values for column order, draggable column list and column widths.
        /// DynamicColumnsRender writes them, and DynamicColumnsCreateColumns reads the order and
        /// widths back.
        /// </summary>
        private string HiddenFieldForDragging { get { return "__COLUMNORDER_" + this.ClientID; } }

        private string _draggableColumnList;

        public string DraggableColumnList
        {
            get { return _draggableColumnList; }
            set { _draggableColumnList = value; }
        }

        // Keep track of the draggable columns : 1 per gridview

        private string HiddenFieldForListingDraggableColumns { get { return "__COLUMNS_DRAGABLE_" + this.ClientID; } }

        private string HiddenFieldForListingColumnWidths { get { return "__COLUMNWIDTH_" + this.ClientID; } }

        /// <summary>
        /// On the first request, arranges the columns from the layout stored for the current user
        /// and this grid's ID. Draggable columns take the slot and visibility of their saved entry,
        /// and other columns keep their own index. Declared [Id, A, B] with A and B draggable and
        /// saved [Id, B, A] gives Id 0, A 2 and B 1, so the order becomes Id, B, A. A missing
        /// entry, a clashing slot or a slot past either list deletes the saved layout, and the
        /// columns come back in declared order.
        /// </summary>
        private ICollection GetInitialColumnCollection(ICollection columns, ArrayList dynamicColumns)
        {
            bool returnedAllRequiredColumns = true;
            
            int i = 0;

            GridViewDefinition gvd = GridViewColumnProviderService.GetColumns(System.Web.HttpContext.Current.User.Identity.Name,
                                                                              this.ID);

            if (gvd != null)
            {

                foreach (DataControlField item in columns)
                {
                    int colPos;

                    if (IsColumnDraggable(item))
                    {
                        string searchParameter = item.HeaderText;
                        if (DynamicColumnIdentification == GridViewColumnProvider.ColumnSearchType.ColumnDataField)
                        {
                            // Reflection is used because DataField is not part of
                            // DataControlField. A column without it switches the whole grid to
                            // header-text matching, for the rest of this loop and for later
                            // requests in this instance.
                            PropertyInfo field = item.GetType().GetProperty("DataField");
                            if (field != null)
                            {
                                searchParameter = field.GetValue(item, null) as string;
                            }
                            else DynamicColumnIdentification = GalneTo.CRR.Controls.GridViewColumnProvider.ColumnSearchType.ColumnName;

                        }

                        GalneTo.CRR.Controls.GridViewColumnProvider.ColumnFinder columnFinder
                            = new GalneTo.CRR.Controls.GridViewColumnProvider.ColumnFinder(
                                searchParameter, DynamicColumnIdentification);
                        Predicate<GalneTo.CRR.Providers.GridViewColumnProvider.Column> matchesColumn =
                            new Predicate<GalneTo.CRR.Providers.GridViewColumnProvider.Column>(columnFinder.Find);
                        colPos = gvd.Columns.FindIndex(matchesColumn);

                        if (colPos == -1)
                        {
                            // Called if the column is not available - meaning a change
                            // has been made to the grid so clear all columns.
                            GridViewColumnProviderService.DeleteColumns(System.Web.HttpContext.Current.User.Identity.Name, this.ID);

                            returnedAllRequiredColumns = false;
                            break;
                        }
                        else
                        {
                            item.Visible = gvd.Columns[colPos].IsVisible;
                        }
                    }
                    else colPos = i;
                    // A layout whose positions no longer fit the columns (one was removed from or
                    // added to the markup) is deleted too, and the declared order is kept.
                    if (colPos >= gvd.Columns.Count || colPos >= dynamicColumns.Count || dynamicColumns[colPos] != null)
                    {
                        GridViewColumnProviderService.DeleteColumns(System.Web.HttpContext.Current.User.Identity.Name, this.ID);
                        returnedAllRequiredColumns = false;
                        break;
                    }
                    if (!string.IsNullOrEmpty(gvd.Columns[colPos].ColumnWidth))
                        item.HeaderStyle.Width = new Unit(gvd.Columns[colPos].ColumnWidth);
                    dynamicColumns[colPos] = item;
                    i++;
                }

                // Only a complete layout replaces the columns; binding is then not requested, and
                // the order is remembered for GetColumnOrdinal.
                if (returnedAllRequiredColumns)
                {
                    RequiresDataBinding = false;
                    _dynamicColumns = dynamicColumns;
                    columns = dynamicColumns;
                }
            }
            return columns;

        }

        private ICollection GetPostBackColumnCollection(string postbackColumns, ICollection columns, ArrayList dynamicColumns)
        {
            // Rebuilds the column order from the comma-separated list posted in the order field. A
            // draggable column goes to the slot given by the position of the entry StringFinder
            // matches to its header text, and a fixed column keeps its own index. Draggable
            // columns without an entry are queued, then fill the empty slots from left to right in
            // declared order. This is how a column newly added to the markup joins the layout.
            List<string> indexes = new List<string>(postbackColumns.Split(','));

            Queue<DataControlField> missingColumns = new Queue<DataControlField>();

            // Configure the columns that appear in the draggable collection
            int i = 0;
            foreach (DataControlField item in columns)
            {
                if (IsColumnDraggable(item))
                {
                    StringFinder stringfinder = new StringFinder(item.HeaderText);
                    int pos = indexes.FindIndex(new Predicate<string>(stringfinder.Find));
                    if (pos > -1)
                        dynamicColumns[pos] = item;
                    else
                    {
                        missingColumns.Enqueue(item);
                    }
                }
                else
                    dynamicColumns[i] = item;
                i++;
            }
            // Add any missing items that appear in the list
            // Ensures that when a new column is added to the grid its added
            // to the list

            for (i = 0; i < dynamicColumns.Count; i++)
            {
                if (dynamicColumns[i] == null)
                    dynamicColumns[i] = missingColumns.Dequeue();
            }

            _dynamicColumns = dynamicColumns;
            columns = dynamicColumns;

            return columns;
        }

        /// <summary>
        /// Only IExtendedField columns can be draggable, and only when their Draggable flag is set.
        /// Built-in fields are always treated as fixed.
        /// </summary>
        private bool IsColumnDraggable(DataControlField column)
        {
            IExtendedField cField = column as IExtendedField;
            return cField != null && cField.Draggable;
        }

        private ICollection DynamicColumnsCreateColumns(ICollection columns, bool isDataBinding)
        {
            // Applies the layout to the columns the base created, starting from one null slot per
            // column for the reorder helpers to fill. On the first request the saved layout is
            // loaded. On a postback the posted widths and order are read, and a pending reset
            // clears visibilities, widths and the posted order. Without a reset, a posted order is
            // applied during binding, pending add or remove and widths are applied, and the layout
            // is saved if it changed. Statistics are recorded even with dynamic columns off.
            if (DynamicColumnsEnabled)
            {
                ArrayList dynamicColumns;
                dynamicColumns = new ArrayList(columns.Count);

                for (int i = 0; i < columns.Count; i++)
                    dynamicColumns.Add(null);


                // Layouts are stored per user name, so a request with no user object throws here.
                if (HttpContext.Current.User == null)
                {
                    throw new NullReferenceException("User is not visible to IIS - please turn NT Authentication on and Anonymouse auth off");
                }


                if (Page.IsPostBack)
                {

                    DraggableColumnList = Page.Request.Form[HiddenFieldForDragging];


                    string strWidths = Page.Request.Form[HiddenFieldForListingColumnWidths];

                    // A widths value without a comma, such as an empty field or a single width, is
                    // ignored, and ColumnWidthList keeps its earlier value.
                    if (!string.IsNullOrEmpty(strWidths) && strWidths.Contains(","))
                        ColumnWidthList = strWidths.Split(',');

                    if (_columnAction != null && _columnAction.Action == GridViewColumnProviderAction.Delete)
                    {
                        // Process reset
                        foreach (DataControlField column in columns)
                        {
                            if (IsColumnDraggable(column))
                                ((IExtendedField)column).ResetVisibility();
                            if (column.HeaderStyle != null)
                                column.HeaderStyle.Width = Unit.Empty;
                        }
                        DraggableColumnList = "";
                        this.ColumnWidthList = new string[0];
                        _columnAction = null;

                    }
                    else
                    {
                        // A rebuild from view state cannot reorder, so it only requests a rebind.
                        // The order is applied when CreateColumns runs again during that binding.
                        if (!string.IsNullOrEmpty(DraggableColumnList) && DraggableColumnList.Length > 0)
                        {
                            // If we are dynamically binding the datasource, we have to go via a DB request to retrieve the object list.
                            if (!isDataBinding)
                                RequiresDataBinding = true;
                            // Get collection
                            else
                            {

                                columns = GetPostBackColumnCollection(DraggableColumnList, columns, dynamicColumns);
                                ColumnsChanged = true;
                            }
                        }


                        columns = ModifyColumnListing(columns);
                    }



                    if (ColumnsChanged) SaveCurrentColumnConfiguration(columns);

                }
                else
                    columns = GetInitialColumnCollection(columns, dynamicColumns);

            }
            GenerateColumnStatistics(columns);
            return columns;
        }


        /// <summary>
        /// Each column adds to TotalColumns and to exactly one of visible draggable, visible fixed
        /// or hidden. For example, [fixed visible, draggable visible, draggable hidden] gives 1, 1
        /// and 1, with a total of 3.
        /// </summary>
        private void GenerateColumnStatistics(ICollection columns)
        {
            _columnStats = new ColumnStatistics();

            foreach (DataControlField column in columns)
            {
                if (IsColumnDraggable(column) && column.Visible)
                    _columnStats.VisibleDraggableColumns += 1;
                else if (column.Visible)
                    _columnStats.VisibleFixedColumns += 1;
                else if (!column.Visible)
                    _columnStats.HiddenColumns += 1;
                _columnStats.TotalColumns += 1;

            }
        }

        /// <summary>
        /// Writes every column, fixed and hidden included, in its current order. Each entry holds
        /// the header text, the DataField when the field has one, visibility and header width.
        /// Stored entries for this user and grid ID are replaced. An unset width is stored as an
        /// empty string, which GetInitialColumnCollection skips when loading.
        /// </summary>
        private void SaveCurrentColumnConfiguration(ICollection columns)
        {
            // Save new column configuration
            if (ColumnsChanged)
            {
                GridViewDefinition gvd = GridViewColumnProviderService.GetColumns(this.Context.User.Identity.Name,
                                                        this.ID);
                if (gvd == null)
                {
                    gvd = new GridViewDefinition();
                    gvd.Name = this.ID;
                }
                if (gvd.Columns != null) gvd.Columns.Clear();
                else gvd.Columns = new List<GalneTo.CRR.Providers.GridViewColumnProvider.Column>();
                int i = 0;
                foreach (DataControlField item in columns)
                {
                    GalneTo.CRR.Providers.GridViewColumnProvider.Column savedColumn = new GalneTo.CRR.Providers.GridViewColumnProvider.Column();
                    PropertyInfo propertyInfo = item.GetType().GetProperty("DataField");
                    if (propertyInfo != null) savedColumn.DataField = propertyInfo.GetValue(item, null) as string;

                    savedColumn.Name = item.HeaderText;
                    savedColumn.IsVisible = item.Visible;
                    if (item.HeaderStyle != null)
                        savedColumn.ColumnWidth = item.HeaderStyle.Width.ToString();
                    gvd.Columns.Add(savedColumn);
                    i++;
                }
                GridViewColumnProviderService.SaveColumns(gvd, this.Context.User.Identity.Name);

                ColumnsChanged = false;
            }
        }

        /// <summary>
        /// Applies a pending add or remove from RaisePostBackEvent straight to the declared
        /// columns, along with any posted widths.
        /// </summary>
        private void ModifyColumnListing()
        {
            ModifyColumnListing(this.Columns);
        }

        /// <summary>
        /// Shows or hides the column named by ColumnChange, and applies posted widths by position
        /// among the draggable columns that were visible, as GetColumnWidths lists them. For
        /// example, widths ["100px", "", "50px"] set the first and third of them and leave the
        /// second as it is.
        /// </summary>
        private ICollection ModifyColumnListing(ICollection columns)
        {
            // index stays -1 when there is no pending change or GetColumnOrdinal finds no match,
            // and then no column's visibility changes.
            int index = -1;

            int i = 0;
            int widthIndex = 0;
            if (ColumnChange != null)
                index = GetColumnOrdinal(ColumnChange.Column);

            foreach (DataControlField column in columns)
            {
                // Decided before the visibility change, so a column being hidden still takes its
                // width slot. This matches the list the client posted for the columns visible when
                // the page was rendered.
                bool widthPosted = IsColumnDraggable(column) && column.Visible;

                if (i == index)
                {
                    ColumnsChanged = true;
                    column.Visible = ColumnChange.Action == GridViewColumnProviderAction.Add;

                }

                if (widthPosted && ColumnWidthList != null && widthIndex < ColumnWidthList.Length && !string.IsNullOrEmpty(ColumnWidthList[widthIndex]))
                    column.HeaderStyle.Width = new Unit(ColumnWidthList[widthIndex]);
                if (widthPosted)
                    widthIndex++;
                i++;
            }

            // The pending change is dropped after one pass over a non-empty collection, whether or
            // not a column matched it.
            if (columns.Count > 0)
                ColumnChange = null;

            return columns;
        }

        /// <summary>
        /// Attaches the drag behaviour file as a CSS behavior style, writes the colour attributes
        /// and the three hidden fields, and fills the feature row with the Add, Remove, Save and
        /// Reset menus. Inside an UpdatePanel the hidden fields go through ScriptManager so partial
        /// updates also carry them. In design mode only the style is set. Without a feature row,
        /// dynamic columns are switched off.
        /// </summary>
        private void DynamicColumnsRender()
        {
            if (DynamicColumnsEnabled)
            {
                string existingStyle = Style["behavior"];
                if (existingStyle == null) existingStyle = "";

                this.Style["behavior"] = " url(" + _htcURL + ")";


                if (!this.DesignMode)
                {
                    this.Attributes["DragColor"] = DragColor;
                    this.Attributes["HitColor"] = HitColor;
                    this.Attributes["WarnColor"] = WarnColor;

                    string draggableColumns = GetDraggableColumns();

                    if (!CRRControl.InUpdatePanel(this))
                    {
                        Page.ClientScript.RegisterHiddenField(HiddenFieldForDragging, DraggableColumnList);

                        Page.ClientScript.RegisterHiddenField(HiddenFieldForListingDraggableColumns, draggableColumns);
                        Page.ClientScript.RegisterHiddenField(HiddenFieldForListingColumnWidths, GetColumnWidths());


                    }
                    else
                    {
                        ScriptManager.RegisterHiddenField(this.Page, HiddenFieldForDragging, DraggableColumnList);
                        ScriptManager.RegisterHiddenField(this.Page, HiddenFieldForListingDraggableColumns, draggableColumns);
                        ScriptManager.RegisterHiddenField(this.Page, HiddenFieldForListingColumnWidths, GetColumnWidths());
                    }


                    if (FeatureRow != null)
                    {
                        ColumnList addList = new ColumnList("Add Columns");
                        ColumnList removeList = new ColumnList("Remove Columns");
                        ColumnList save = new ColumnList("Save Layout", Page.ClientScript.GetPostBackClientHyperlink(this, DYNAMIC_COLS_SAVE_LAYOUT));

                        ColumnList reset = new ColumnList("Reset Layout", Page.ClientScript.GetPostBackClientHyperlink(this, DYNAMIC_COLS_DELETE_LAYOUT));

                        // Hidden draggable columns are offered for adding and visible draggable
                        // ones for removal. Each link posts back the add or remove prefix followed
                        // by the header text.
                        foreach (DataControlField column in Columns)
                        {
                            bool iscolumndraggable = IsColumnDraggable(column);
                            if (!column.Visible && iscolumndraggable)
                                addList.Add(column.HeaderText, Page.ClientScript.GetPostBackClientHyperlink(this, DYNAMIC_COLS_ADD_COLUMN + column.HeaderText));
                            else if (iscolumndraggable)
                                removeList.Add(column.HeaderText, Page.ClientScript.GetPostBackClientHyperlink(this, DYNAMIC_COLS_REMOVE_COLUMN + column.HeaderText));
                        }

                        GalneTo.CRR.Controls.GridViewColumnProvider.ColumnListCollection list = new GridViewColumnProvider.ColumnListCollection(ColumnMenuCSSClass);

                        addList.CSSClass = removeList.CSSClass = ColumnMenuDropDownCSSClass;

                        // A single removable column is never offered, so at least one draggable
                        // column stays visible. An empty list shows a placeholder entry whose link
                        // does nothing.
                        if (removeList.Count == 1)
                            removeList.Clear();

                        if (addList.Count == 0)
                            addList.Add("No Columns Available", "javascript:void(0);");

                        list.Add(addList);

                        if (removeList.Count == 0)
                            removeList.Add("No Columns Available", "javascript:void(0);");

                        list.Add(removeList);

                        list.Add(save);
                        list.Add(reset);

                        FeatureRow.Cells[0].Controls.Add(list);

                    }
                    else
                    {
                        DynamicColumnsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Lists positions counted among the visible draggable columns only, wrapped in commas.
        /// Three such columns give ",0,1,2,", and none gives an empty string.
        /// </summary>
        private string GetDraggableColumns()
        {
            string result = ",";
            int i = 0;
            foreach (DataControlField column in Columns)
            {
                if (IsColumnDraggable(column) && column.Visible)
                {
                    result += i.ToString() + ",";
                    i++;
                }
            }

            if (result.Length == 1) result = "";
            return result;
        }

        /// <summary>
        /// One entry per visible draggable column, empty when no width is set, joined by commas.
        /// Widths 100px, none and 50px give "100px,,50px", the list ModifyColumnListing applies by
        /// position when it is posted back.
        /// </summary>
        private string GetColumnWidths()
        {
            string result = "";
            foreach (DataControlField column in Columns)
            {
                if (IsColumnDraggable(column) && column.Visible)
                {
                    if (column.HeaderStyle != null && column.HeaderStyle.Width != Unit.Empty)
                        result += column.HeaderStyle.Width.ToString() + ",";
                    else result += ",";
                }
            }

            if (result.Length == 0) result = "";
            else result = result.Substring(0, result.Length - 1);
            return result;
        }

        /// <summary>
        /// Resolves the embedded image and behaviour file URLs, resolving the image URL only once.
        /// Dynamic columns are switched off unless the browser name contains "IE" and its major
        /// version is above 4.
        /// </summary>
        private void DynamicColumnOnLoad()
        {
            if (DynamicColumnsEnabled)
            {
                bool validForICanDoDHTMLBehaviour = false;
                if (string.IsNullOrEmpty(_dragDropDeleteImage)) _dragDropDeleteImage = Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalneTo.CRR.Controls.Resources.recycle-bin.gif");
                HttpBrowserCapabilities agent = Page.Request.Browser;

                if (agent.Browser.ToUpper().IndexOf("IE") > -1)
                {

                    if (agent.MajorVersion > 4) validForICanDoDHTMLBehaviour = true;

                }
                _htcURL = Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalneTo.CRR.Controls.Resources.dragdrop.htc");


                if (!validForICanDoDHTMLBehaviour) DynamicColumnsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the layout stored for the current user and grid ID. When none is stored, it
        /// builds a new definition listing only the visible declared columns, with the same details
        /// SaveCurrentColumnConfiguration records, and does not save it.
        /// </summary>
        private GalneTo.CRR.Providers.GridViewColumnProvider.GridViewDefinition GetGridViewCustomColumns()
        {
            GalneTo.CRR.Providers.GridViewColumnProvider.GridViewDefinition customColumns = GridViewColumnProviderService.GetColumns(System.Web.HttpContext.Current.User.Identity.Name,
                                                                                                               this.ID);


            if (customColumns == null)
            {
                customColumns = new GalneTo.CRR.Providers.GridViewColumnProvider.GridViewDefinition();
                customColumns.Name = this.ID;

                foreach (DataControlField item in Columns)
                {
                    if (item.Visible)
                    {
                        PropertyInfo propertyInfo = item.GetType().GetProperty("DataField");
                        GalneTo.CRR.Providers.GridViewColumnProvider.Column customColumn = new GalneTo.CRR.Providers.GridViewColumnProvider.Column();
                        if (propertyInfo != null)
                            customColumn.DataField = propertyInfo.GetValue(item, null) as string;

                        customColumn.Name = item.HeaderText;
                        customColumn.IsVisible = item.Visible;
                        if (item.HeaderStyle != null)
                            customColumn.ColumnWidth = item.HeaderStyle.Width.ToString();
                        customColumns.Columns.Add(customColumn);
                    }
                }
            }

            return customColumns;
        }



        /// <summary>
        /// Scrolling container for the frozen header. InstantiateDiv creates it lazily with white
        /// scrollbars, vertical scrolling and a 300px default size, which
        /// ConfigureGridForFrozenHeaderRendering replaces with the grid's own size.
        /// </summary>
        private GridViewDiv _div;

        private void InstantiateDiv()
        {
            if (_div == null)
            {
                _div = new GridViewDiv();
                _div.Style.Add("scrollbar-face-color", "white");
                _div.Style.Add("scrollbar-shadow-color", "white");
                _div.Style.Add("scrollbar-track-color", "white");
                _div.Style.Add("overflow-y", "scroll");
                _div.Style.Add(HtmlTextWriterStyle.Height, "300px");
                _div.Style.Add(HtmlTextWriterStyle.Width, "300px");
            }
        }

        #region Lock Header Properties

        /// <summary>
        /// Reads and writes the div's scrollbar face colour, and setting it also gives the shadow
        /// and track colours the same value. The getter creates the div if needed. The value is not
        /// kept in view state.
        /// </summary>
        [DefaultValue("#ffffff")]
        public string ScrollBarColor
        {
            get
            {
                InstantiateDiv();
                return this._div.Style["scrollbar-face-color"];
            }
            set
            {
                InstantiateDiv();
                this._div.Style["scrollbar-face-color"] = value;
                this._div.Style["scrollbar-shadow-color"] = value;
                this._div.Style["scrollbar-track-color"] = value;
            }
        }

        /// <summary>
        /// Stored in view state as text and parsed back, with a missing entry meaning false. Render
        /// freezes the header only when there are more rows than LockHeaderRequiredRowCount.
        /// </summary>
        [DefaultValue(false)]
        public bool LockHeader
        {
            get
            {
                bool _lockheader = false;
                object o = ViewState["LockHeader"];
                if (o != null)
                    _lockheader = Convert.ToBoolean(o);
                return _lockheader;
            }
            set
            {
                ViewState["LockHeader"] = value.ToString();
            }
        }


        /// <summary>
        /// Number of rows the grid must exceed before the header is frozen. It is stored in view
        /// state as text and reads 0 when unset.
        /// </summary>
        [DefaultValue(0)]
        public int LockHeaderRequiredRowCount
        {
            get
            {
                int _lockheaderRowRequired = 0;
                object o = ViewState["LockHeaderRequiredRowCount"];
                if (o != null)
                    _lockheaderRowRequired = Convert.ToInt32(o);
                return _lockheaderRowRequired;
            }
            set
            {
                ViewState["LockHeaderRequiredRowCount"] = value.ToString();
            }
        }
        #endregion

        #region Lock Header  Rendering Code
        /// <summary>
        /// Walks backwards from currentLastColumn to the nearest visible column and returns null
        /// when none is visible. With visibility [true, true, false] and a start of 2, it returns
        /// the column at index 1.
        /// </summary>
        private DataControlField GetLastVisibleColumn(DataControlFieldCollection columns, int currentLastColumn)
        {
            DataControlField result = null;
            if (currentLastColumn < 0) result = null;
            else if (!columns[currentLastColumn].Visible) result = GetLastVisibleColumn(columns, currentLastColumn - 1);
            else result = columns[currentLastColumn];
            return result;
        }

        /// <summary>
        /// Writes the header row alone in a separate table ahead of the grid, then hides the grid's
        /// header and opens a scrolling div sized to the grid, so the data rows scroll beneath it.
        /// Adding HeaderRow to the new table moves it out of the grid's table. The last visible
        /// column and the grid are narrowed by 18 pixels, e.g. 400px to 382px. Both widths must
        /// already be in pixels, or a warning heading is written instead.
        /// </summary>
        private void ConfigureGridForFrozenHeaderRendering(HtmlTextWriter writer)
        {

            HtmlGenericControl parentDiv = new HtmlGenericControl("Div");

            Table table = new Table();
            table.CellPadding = 0;
            table.CellSpacing = 0;
            table.Width = this.Width;
            parentDiv.Controls.Add(table);
            HeaderRow.MergeStyle(HeaderStyle);
            // The header row holds a cell for every column, hidden ones included.
            int colCount = 0;
            // colCount advances for every column so it lines up with the header cells. Cells of
            // hidden columns get no column style.
            foreach (DataControlField item in Columns)
            {
                if (item.Visible)
                {
                    HeaderRow.Cells[colCount].MergeStyle(item.HeaderStyle);
                }
                colCount++;
            }

            table.Rows.Add(HeaderRow);

            parentDiv.RenderControl(writer);


            this.ShowHeader = false;

            InstantiateDiv();
            _div.Style.Add(HtmlTextWriterStyle.Width, this.Width.ToString());
            _div.Style.Add(HtmlTextWriterStyle.Height, this.Height.ToString());

            DataControlField lastVisibleColumn = GetLastVisibleColumn(this.Columns, Columns.Count - 1);
            if (lastVisibleColumn != null && lastVisibleColumn.ItemStyle != null && lastVisibleColumn.ItemStyle.Width.Type == UnitType.Pixel && lastVisibleColumn.ItemStyle.Width.Value > 0)
                lastVisibleColumn.ItemStyle.Width = new Unit(Convert.ToString(lastVisibleColumn.ItemStyle.Width.Value - 18) + "px");
            else
                writer.WriteLine("<H1>Please set width in pixels on all your columns or the LockHeader feature won't work!</H1>");
            if (this.Width.Type == UnitType.Pixel && this.Width.Value > 0)
                this.Width = new Unit(Convert.ToString(this.Width.Value - 18) + "px");
            else
                writer.WriteLine("<H1>Please set width in pixels on your table or the LockHeader feature won't work!</H1>");
            this._div.RenderBeginTag(writer);
        }

        #endregion
    }
    #endregion




}
