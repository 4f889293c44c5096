/*
 * Extends the Infragistics UltraWebGrid as the library's common grid, with view state switched on
 * and tracked from construction. ExportToExcel adds an exporter control to the page and sends the
 * grid as a download. CreateImageColumn adds a single untyped column, at most once. OnDataBound
 * reads the entity type from the data source's generic base class and uses each property's
 * BrowsableAttribute either to build columns for an empty list or to hide existing ones. The event
 * and row methods forward to the base grid, with extra overloads that take the ADF row, cell,
 * column and band subclasses defined further down.
 */
using Infragistics.WebUI.UltraWebGrid;
using System.Web.UI;
using System;
using System.Collections;
using System.Reflection;
using Infragistics.WebUI.UltraWebGrid.ExcelExport;
using System.ComponentModel;
using Infragistics.WebUI.Shared;
using System.Drawing;

namespace GalneTo.ADF.UI.Controls
{
    /// <summary>
    /// Default web grid object for all grids used in the ADF applications
    /// </summary>
    [Serializable(),
    ToolboxData("<adf:ADFGrid runat=server></adf:ADFGrid>"),
    NonVisualControl(false)]
    public class ADFGrid : UltraWebGrid
    {
        /// <summary>
        /// Hides the base property with new instead of overriding it, and only forwards, so reads
        /// and writes through either type reach the same base value.
        /// </summary>
        public new bool EnableViewState
        {
            get
            {
                return base.EnableViewState;
            }
            set
            {
                base.EnableViewState = value;
            }
        }
        public ADFGrid()
        {
            // View state is switched on and tracking started here, so property changes made right
            // after construction are recorded in view state.
            EnableViewState = true;
            TrackViewState();
        }

        /// <summary>
        /// Same setup as the default constructor, run after the base constructor has taken the id.
        /// </summary>
        public ADFGrid(string id) : base(id)
        {
            EnableViewState = true;
            TrackViewState();
       }

        public object ExportToExcel(string filename)
        {
            try
            {
                // The exporter's ID is derived from this grid's ClientID; for example, "Grid1"
                // gives "Grid1_ExcelExport".
                UltraWebGridExcelExporter excelExporter = new UltraWebGridExcelExporter(this.ClientID + "_ExcelExport");
                //for a start A1
                excelExporter.ExcelStartColumn = "A";
                excelExporter.ExcelStartRow = 1;
                excelExporter.DownloadName = filename;
                excelExporter.ExportMode = ExportMode.Download;
                excelExporter.TypeCoercion = TypeCoercionMode.Never;
                excelExporter.WorksheetName = "Sheet1";
                // The exporter joins the page's control tree before Export runs. If the grid has
                // no Page, the resulting null reference is caught below and null is returned.
                this.Page.Controls.Add(excelExporter);
                // Returns whatever Export returns, typed as object.
                return excelExporter.Export(this);

            }
            catch (Exception)
            {
                // Every failure ends here, whether from setup, from adding to the page or from the
                // export itself. The exception is dropped and callers get null, so they must test
                // for it.
                return null;
            }
        }
        public object ExportToExcel()
        {
            // Names the file after the grid's ID; for example, ID "OrdersGrid" gives
            // "OrdersGrid.xls", and a null ID gives just ".xls".
            return ExportToExcel(this.ID + ".xls");
        }

        public void CreateImageColumn()
        {
            Infragistics.WebUI.UltraWebGrid.UltraGridColumn column = null;
            // The check on the "ImageColumn" key means repeated calls, such as one per request,
            // add the column only once. An existing column keeps its own settings.
            if (!Columns.Exists("ImageColumn"))
            {
                column = new Infragistics.WebUI.UltraWebGrid.UltraGridColumn();
                column.Key = "ImageColumn";
                // Users may resize the column freely but cannot group by it. Its other settings
                // stay at the library defaults.
                column.AllowResize = Infragistics.WebUI.UltraWebGrid.AllowSizing.Free;
                column.AllowGroupBy = Infragistics.WebUI.UltraWebGrid.AllowGroupBy.No;
                column.DataType = "System.Object";
                this.Columns.Add(column);
            }
        }
        protected override void OnDataBound(EventArgs e)
        {
            // Only collection data sources are inspected; anything else goes straight to the base
            // handling at the end.
            if (DataSource is ICollection)
            {
                //AutoGenerate columns in grid if it in not defined already
                Type[] baseClassGenerics = DataSource.GetType().BaseType.GetGenericArguments();
                // The entity type comes from the runtime type's base class. For a class declared
                // as Foo : Base<A, B>, the arguments are [A, B] and B is the entity. A non-generic
                // base gives an empty array, which fails the length test, and nothing changes.
                // Columns are generated only when the collection has zero items and
                // auto-generation is on; otherwise, existing columns can only be hidden.
                if (((ICollection)DataSource).Count == 0 && DisplayLayout.AutoGenerateColumns)
                {
                    if (baseClassGenerics != null && baseClassGenerics.Length == 2)
                    {
                        // The second generic argument is the item type. Its public properties
                        // become columns, in the order GetProperties returns them.
                        Type entity = baseClassGenerics[1];
                        PropertyInfo[] propInfoColl = entity.GetProperties();
                        foreach (PropertyInfo propInfo in propInfoColl)
                        {
                            // A column that an earlier bind added is not added again.
                            if (this.Columns.FromKey(propInfo.Name) != null)
                                continue;
                            // Inherited attributes count, and only the first one found is read. A
                            // property marked [Browsable(false)] is skipped. One marked
                            // [Browsable(true)], or with no attribute at all, gets a column whose
                            // key and header are both the property name, for example
                            // "CustomerName".
                            object[] attributes = propInfo.GetCustomAttributes(typeof(BrowsableAttribute), true);
                            if (attributes.Length > 0)
                            {
                                if (((BrowsableAttribute)attributes[0]).Browsable == true)
                                {
                                    Columns.Add(propInfo.Name, propInfo.Name);
                                }
                            }
                            else
                            {
                                Columns.Add(propInfo.Name, propInfo.Name);
                            }
                        }
                    }
                }
                else
                {
                    // With data present, or with auto-generation off, no column is added. A column
                    // whose key matches a [Browsable(false)] property is hidden; for example, an
                    // "Id" property marked that way hides an existing "Id" column. Columns with no
                    // matching property are left as they are.
                    if (baseClassGenerics != null && baseClassGenerics.Length == 2)
                    {
                        Type entity = baseClassGenerics[1];
                        PropertyInfo[] propInfoColl = entity.GetProperties();
                        foreach (PropertyInfo propInfo in propInfoColl)
                        {
                            object[] attributes = propInfo.GetCustomAttributes(typeof(BrowsableAttribute), true);
                            // The FromKey test skips properties that have no column. Properties
                            // without the attribute, or marked Browsable(true), leave the column's
                            // Hidden setting unchanged.
                            if (attributes.Length > 0
                                && ((BrowsableAttribute)attributes[0]).Browsable == false
                                && this.Columns.FromKey(propInfo.Name) != null)
                            {
                                // The column is hidden, not removed, so FromKey still finds it.
                                Columns.FromKey(propInfo.Name).Hidden = true;
                            }
                        }
                    }
                }
            }
            // Runs after the column changes, so whatever the base handling triggers sees the
            // adjusted columns.
            base.OnDataBound(e);
        }

        public override bool OnInitializeDataSource()
        {
            // A pure pass-through, as is every override below, so each keeps the base grid's
            // behaviour.
            return base.OnInitializeDataSource();
        }

        #region Delete Row Overrides
        /// <summary>
        /// Each ADF-typed overload below forwards to the matching base method, which accepts its
        /// argument because the ADF types derive from the Infragistics ones. Keep the base prefix:
        /// an unqualified call with an ADF-typed argument would resolve to that same ADF overload
        /// and recurse.
        /// </summary>
        public override bool DeleteDBRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.DeleteDBRow(row);
        }
        /// <summary>
        /// A caller holding an ADFGrid and an ADFGridRow binds to this overload rather than to the
        /// override above. Both end in the same base call.
        /// </summary>
        public bool DeleteDBRow(ADFGridRow row)
        {
            return base.DeleteDBRow(row);
        }
        #endregion

        #region Insert Row Overrides
        public override bool InsertDBRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.InsertDBRow(row);
        }
        public bool InsertDBRow(ADFGridRow row)
        {
            return base.InsertDBRow(row);
        }
        #endregion

        #region Update Row Overrides
        public override bool UpdateDBRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.UpdateDBRow(row);
        }
        /// <summary>
        /// The two-row form passes both rows on to the base unchanged.
        /// </summary>
        public override bool UpdateDBRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, Infragistics.WebUI.UltraWebGrid.UltraGridRow oldRow)
        {
            return base.UpdateDBRow(row, oldRow);
        }
        public bool UpdateDBRow(ADFGridRow row)
        {
            return base.UpdateDBRow(row);
        }
        public bool UpdateDBRow(ADFGridRow row, ADFGridRow oldRow)
        {
            return base.UpdateDBRow(row, oldRow);
        }
        #endregion

        #region Active Cell Change Overrides
        /// <summary>
        /// The cell and row activation overloads follow one pattern: the forms that take data pass
        /// it through untouched.
        /// </summary>
        public override bool OnActiveCellChange(Infragistics.WebUI.UltraWebGrid.UltraGridCell cell)
        {
            return base.OnActiveCellChange(cell);
        }
        public override bool OnActiveCellChange(Infragistics.WebUI.UltraWebGrid.UltraGridCell cell, object data)
        {
            return base.OnActiveCellChange(cell, data);
        }
        public bool OnActiveCellChange(ADFGridCell cell)
        {
            return base.OnActiveCellChange(cell);
        }
        public bool OnActiveCellChange(ADFGridCell cell, object data)
        {
            return base.OnActiveCellChange(cell, data);
        }
        #endregion

        #region Active Row Change Overrides
        public override bool OnActiveRowChange(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnActiveRowChange(row);
        }
        public override bool OnActiveRowChange(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, object data)
        {
            return base.OnActiveRowChange(row, data);
        }
        public bool OnActiveRowChange(ADFGridRow row)
        {
            return base.OnActiveRowChange(row);
        }
        public bool OnActiveRowChange(ADFGridRow row, object data)
        {
            return base.OnActiveRowChange(row, data);
        }
        #endregion

        #region Add Row Overrides
        /// <summary>
        /// The add-row and batch add-row hooks stay separate methods, matching the base grid's
        /// separate hooks.
        /// </summary>
        public override bool OnAddRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnAddRow(row);
        }
        public bool OnAddRow(ADFGridRow row)
        {
            return base.OnAddRow(row);
        }
        #endregion

        #region Add Row Batch Overrides
        public override bool OnAddRowBatch(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnAddRowBatch(row);
        }
        public bool OnAddRowBatch(ADFGridRow row)
        {
            return base.OnAddRowBatch(row);
        }
        #endregion

        #region Click Overrides
        public override void OnClick(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, Infragistics.WebUI.UltraWebGrid.UltraGridColumn column, Infragistics.WebUI.UltraWebGrid.UltraGridCell cell)
        {
            base.OnClick(row, column, cell);
        }
        public void OnClick(ADFGridRow row, ADFGridColumn column, ADFGridCell cell)
        {
            base.OnClick(row, column, cell);
        }
        #endregion

        #region Click Cell Button Overrides
        public override void OnClickCellButton(Infragistics.WebUI.UltraWebGrid.UltraGridCell cell)
        {
            base.OnClickCellButton(cell);
        }
        public void OnClickCellButton(ADFGridCell cell)
        {
            base.OnClickCellButton(cell);
        }
        #endregion

        #region Collapse Row Overrides
        public override bool OnCollapseRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnCollapseRow(row);
        }
        public bool OnCollapseRow(ADFGridRow row)
        {
            return base.OnCollapseRow(row);
        }
        #endregion

        #region Column Move Overrides
        public override bool OnColumnMove(Infragistics.WebUI.UltraWebGrid.UltraGridColumn column, object index)
        {
            return base.OnColumnMove(column, index);
        }
        public bool OnColumnMove(ADFGridColumn column, object index)
        {
            return base.OnColumnMove(column, index);
        }
        /// <summary>
        /// The protected four-argument form carries the from and to positions and oldData straight
        /// to the base. Its ADF overload is protected as well, so only subclasses can call it.
        /// </summary>
        protected override bool OnColumnMove(Infragistics.WebUI.UltraWebGrid.UltraGridColumn column, int fromIndex, int toIndex, object oldData)
        {
            return base.OnColumnMove(column, fromIndex, toIndex, oldData);
        }
        protected bool OnColumnMove(ADFGridColumn column, int fromIndex, int toIndex, object oldData)
        {
            return base.OnColumnMove(column, fromIndex, toIndex, oldData);
        }
        #endregion

        #region Column Size Change Overrides
        public override bool OnColumnSizeChange(Infragistics.WebUI.UltraWebGrid.UltraGridColumn column, object newSize)
        {
            return base.OnColumnSizeChange(column, newSize);
        }
        public bool OnColumnSizeChange(ADFGridColumn column, object newSize)
        {
            return base.OnColumnSizeChange(column, newSize);
        }
        #endregion

        #region DblClick Overrides
        public override void OnDblClick(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, Infragistics.WebUI.UltraWebGrid.UltraGridColumn column, Infragistics.WebUI.UltraWebGrid.UltraGridCell cell)
        {
            base.OnDblClick(row, column, cell);
        }
        public void OnDblClick(ADFGridRow row, ADFGridColumn column, ADFGridCell cell)
        {
            base.OnDblClick(row, column, cell);
        }
        #endregion

        #region Delete Row Overrides
        /// <summary>
        /// The row index travels with the row unchanged.
        /// </summary>
        public override bool OnDeleteRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, int index)
        {
            return base.OnDeleteRow(row, index);
        }
        public bool OnDeleteRow(ADFGridRow row, int index)
        {
            return base.OnDeleteRow(row, index);
        }
        #endregion

        #region Delete Row Batch Overrides
        public override bool OnDeleteRowBatch(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, int index)
        {
            return base.OnDeleteRowBatch(row, index);
        }
        public bool OnDeleteRowBatch(ADFGridRow row, int index)
        {
            return base.OnDeleteRowBatch(row, index);
        }
        #endregion

        #region Demand Load Overrides
        public override void OnDemandLoad(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            base.OnDemandLoad(row);
        }
        public void OnDemandLoad(ADFGridRow row)
        {
            base.OnDemandLoad(row);
        }
        #endregion

        #region Expand Row Overrides
        public override bool OnExpandRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnExpandRow(row);
        }
        public bool OnExpandRow(ADFGridRow row)
        {
            return base.OnExpandRow(row);
        }
        #endregion

        #region Filter Populated Overrides
        /// <summary>
        /// Both the list-only and the value-list forms are forwarded, each with an ADF-typed twin.
        /// </summary>
        public override void OnFilterPopulated(Infragistics.WebUI.UltraWebGrid.UltraGridColumn c, string parentDataKey, System.Collections.ArrayList al)
        {
            base.OnFilterPopulated(c, parentDataKey, al);
        }
        public void OnFilterPopulated(ADFGridColumn c, string parentDataKey, System.Collections.ArrayList al)
        {
            base.OnFilterPopulated(c, parentDataKey, al);
        }
        public override void OnFilterPopulated(Infragistics.WebUI.UltraWebGrid.UltraGridColumn c, string parentDataKey, System.Collections.ArrayList al, Infragistics.WebUI.UltraWebGrid.ValueListItemsCollection vc)
        {
            base.OnFilterPopulated(c, parentDataKey, al, vc);
        }
        public void OnFilterPopulated(ADFGridColumn c, string parentDataKey, System.Collections.ArrayList al, Infragistics.WebUI.UltraWebGrid.ValueListItemsCollection vc)
        {
            base.OnFilterPopulated(c, parentDataKey, al, vc);
        }
        #endregion

        #region Filter Populating Overrides
        public override bool OnFilterPopulating(Infragistics.WebUI.UltraWebGrid.UltraGridColumn c, string parentDataKey, System.Collections.ArrayList al)
        {
            return base.OnFilterPopulating(c, parentDataKey, al);
        }
        public bool OnFilterPopulating(ADFGridColumn c, string parentDataKey, System.Collections.ArrayList al)
        {
            return base.OnFilterPopulating(c, parentDataKey, al);
        }
        public override bool OnFilterPopulating(Infragistics.WebUI.UltraWebGrid.UltraGridColumn c, string parentDataKey, System.Collections.ArrayList al, Infragistics.WebUI.UltraWebGrid.ValueListItemsCollection vc)
        {
            return base.OnFilterPopulating(c, parentDataKey, al, vc);
        }
        public bool OnFilterPopulating(ADFGridColumn c, string parentDataKey, System.Collections.ArrayList al, Infragistics.WebUI.UltraWebGrid.ValueListItemsCollection vc)
        {
            return base.OnFilterPopulating(c, parentDataKey, al, vc);
        }
        #endregion

        #region Move Row Overrides
        /// <summary>
        /// OnLoad sits in this region but, like the rest, only calls the base method.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        public override bool OnMoveRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, object data)
        {
            return base.OnMoveRow(row, data);
        }
        public bool OnMoveRow(ADFGridRow row, object data)
        {
            return base.OnMoveRow(row, data);
        }
        #endregion

        #region Group Column Overrides
        public override bool OnGroupColumn(Infragistics.WebUI.UltraWebGrid.UltraGridColumn column)
        {
            return base.OnGroupColumn(column);
        }
        public bool OnGroupColumn(ADFGridColumn column)
        {
            return base.OnGroupColumn(column);
        }
        #endregion

        #region Initialize Band Overrides
        /// <summary>
        /// Band initialisation also accepts ADFGridBand through its own overload.
        /// </summary>
        public override void OnInitializeBand(Infragistics.WebUI.UltraWebGrid.UltraGridBand band)
        {
            base.OnInitializeBand(band);
        }
        public void OnInitializeBand(ADFGridBand band)
        {
            base.OnInitializeBand(band);
        }
        #endregion

        #region Initialize Row Overrides
        /// <summary>
        /// Covers row initialisation both with and without a bound data object. The ADF forms
        /// forward to the same base methods.
        /// </summary>
        public override void OnInitializeRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            base.OnInitializeRow(row);
        }
        public override void OnInitializeRow(Infragistics.WebUI.UltraWebGrid.UltraGridRow row, object data)
        {
            base.OnInitializeRow(row, data);
        }
        public void OnInitializeRow(ADFGridRow row)
        {
            base.OnInitializeRow(row);
        }
        public void OnInitializeRow(ADFGridRow row, object data)
        {
            base.OnInitializeRow(row, data);
        }
        #endregion

        #region Row Size Change Overrides
        public override bool OnRowSizeChange(Infragistics.WebUI.UltraWebGrid.UltraGridRow row)
        {
            return base.OnRowSizeChange(row);
        }
        public bool OnRowSizeChange(ADFGridRow row)
        {
            return base.OnRowSizeChange(row);
        }
        #endregion

        #region Ungroup Column Overrides
        public override bool OnUnGroupColumn(Infragistics.WebUI.UltraWebGrid.UltraGridColumn column)
        {
            return base.OnUnGroupColumn(column);
        }
        public bool OnUnGroupColumn(ADFGridColumn column)
        {
            return base.OnUnGroupColumn(column);
        }
        #endregion

        #region Update Cell Overrides
        /// <summary>
        /// oldValue goes to the base unchanged.
        /// </summary>
        public override void OnUpdateCell(Infragistics.WebUI.UltraWebGrid.UltraGridCell cell, object oldValue)
        {
            base.OnUpdateCell(cell, oldValue);
        }
        public void OnUpdateCell(ADFGridCell cell, object oldValue)
        {
            base.OnUpdateCell(cell, oldValue);
        }
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// PreRender and Render add nothing, so the output is exactly the base grid's.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            base.Render(output);
        }
    }

    #region Classes derived from Infragistics Web Controls
    /// <summary>
    /// Band for ADF default grid
    /// </summary>
    [Serializable(), ToolboxData("<adf:ADFGridBand runat=server></adf:ADFGridBand>")]
    public class ADFGridBand : UltraGridBand
    {
        /// <summary>
        /// Default constructor for Band. Already tracks viewstate
        /// </summary>
        public ADFGridBand()
            : base(true)
        {
        }

        /// <summary>
        /// This override will not allow viewstate to be turned off for performance
        /// </summary>
        /// <param name="trackViewState">REQUIRED: enables viewstate</param>
        private ADFGridBand(Boolean trackViewState)
            : base(true)
        {
        }
    }

    /// <summary>
    /// Column for ADF default grid
    /// </summary>
    [Serializable(), ToolboxData("<adf:ADFGridColumn runat=server></adf:ADFGridColumn>")]
    public class ADFGridColumn : UltraGridColumn
    {
        /// <summary>
        /// Default constructor. Already tracks viewstate
        /// </summary>
        public ADFGridColumn() : base(true) { TrackViewState(); }

        /// <summary>
        /// Overloaded formatted constructor
        /// </summary>
        /// <param name="key">Key for the column</param>
        /// <param name="columnHeaderText">Name of the column</param>
        /// <param name="columnType">Type of the column</param>
        /// <param name="defaultValue">Default value for the column</param>
        public ADFGridColumn(string key, string columnHeaderText, ColumnType columnType, object defaultValue)
            : base(key, columnHeaderText, columnType, defaultValue)
        { TrackViewState(); }

        /// <summary>
        /// This constructor will not allow viewstate to be turned off for performance
        /// </summary>
        /// <param name="trackViewState">REQUIRED : enables viewstate</param>
        private ADFGridColumn(Boolean trackViewState)
            : base(true)
        { TrackViewState(); }

    }

    /// <summary>
    /// Standard row collection
    /// </summary>
    [Serializable()]
    public class ADFRowsCollection : RowsCollection
    {
        /// <summary>
        /// Always tells the base to track, the same as the single-argument constructor does.
        /// </summary>
        public ADFRowsCollection()
            : base(true)
        {
        }

        /// <summary>
        /// The track argument is not used and the base always gets true, so new
        /// ADFRowsCollection(false) builds the same collection as the default constructor.
        /// </summary>
        public ADFRowsCollection(Boolean track)
            : base(true)
        { }
    }

    /// <summary>
    /// Row for ADF default grid
    /// </summary>

    [Serializable(), ToolboxData("<adf:ADFGridRow runat=server></adf:ADFGridRow>")]
    public class ADFGridRow : UltraGridRow
    {
        /// <summary>
        /// Default constructor. Already tracks viewstate
        /// </summary>
        public ADFGridRow() : base(true) { TrackViewState(); }

        /// <summary>
        /// Overloaded formatted constructor
        /// </summary>
        /// <param name="values">list of objects in the row</param>
        public ADFGridRow(object[] values) : base(values) { TrackViewState(); }

        /// <summary>
        /// This constructor will not allow viewstate to be turned off for performance
        /// </summary>
        /// <param name="trackViewState">REQUIRED : enables viewstate</param>
        private ADFGridRow(Boolean trackViewState) : base(true) { TrackViewState(); }

    }

    /// <summary>
    /// Cell for ADF default grid
    /// </summary>
    [Serializable(), ToolboxData("<adf:ADFGridCell runat=server></adf:ADFGridCell>")]
    public class ADFGridCell : UltraGridCell
    {
        /// <summary>
        /// Default constructor. Already tracks viewstate
        /// </summary>
        public ADFGridCell() : base(true) { TrackViewState(); }

        /// <summary>
        /// Overloaded formatted constructor
        /// </summary>
        /// <param name="values"></param>
        public ADFGridCell(object values) : base(values) { TrackViewState(); }

        /// <summary>
        /// This constructor will not allow viewstate for performance
        /// </summary>
        /// <param name="trackViewState">REQUIRED : enables viewstate</param>
        private ADFGridCell(Boolean trackViewState) : base(true) { TrackViewState(); }
    }

    /// <summary>
    /// A layout subclass whose two title-mode overrides only read and write the base values.
    /// </summary>
    [Serializable()]
    public class ADFGridLayout : UltraGridLayout
    {
        public override CellTitleMode CellTitleModeDefault
        {
            get{return base.CellTitleModeDefault;}
            set{base.CellTitleModeDefault = value;}
        }
        public override CellTitleMode HeaderTitleModeDefault
        {
            get{return base.HeaderTitleModeDefault;}
            set{base.HeaderTitleModeDefault = value;}
        }
    }

    /// <summary>
    /// Validator item for the ADF grid
    /// </summary>
    [Serializable(), ToolboxData("<adf:ADFValidatorItem runat=server></adf:ADFValidatorItem>")]
    public class ADFValidatorItem : ValidatorItem
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ADFValidatorItem() : base() { }

        /// <summary>
        /// Overloaded default constructor
        /// </summary>
        /// <param name="value"></param>
        public ADFValidatorItem(string value) : base(value) { }
    }
    #endregion
}
