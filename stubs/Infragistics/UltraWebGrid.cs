// Stand-in for the Infragistics WebUI grid (no registry serves it): UltraWebGrid binds a list,
// generating a column per value property (text, number, date, boolean) of its items when
// DisplayLayout.AutoGenerateColumns is on, and renders the visible columns as an HTML table. The row and cell events that the grid raises from
// its client-side editing are kept as the virtual members that derived grids override.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Infragistics.WebUI.UltraWebGrid
{
	public enum AllowSizing { NotSet, Fixed, Free }

	public enum AllowGroupBy { NotSet, Yes, No }

	public enum ColumnType { NotSet, CheckBox, DropDownList, Button, HyperLink }

	public enum CellTitleMode { NotSet, Never, Always, OnOverflow }

	/// <summary>What the grid's parts share: view state tracking.</summary>
	public abstract class GridPart
	{
		protected GridPart(bool trackViewState)
		{
			IsTrackingViewState = trackViewState;
		}

		public bool IsTrackingViewState { get; private set; }

		protected void TrackViewState()
		{
			IsTrackingViewState = true;
		}
	}

	public class UltraGridColumn : GridPart
	{
		public UltraGridColumn() : this(false)
		{
		}

		public UltraGridColumn(bool trackViewState) : base(trackViewState)
		{
			DataType = "System.String";
		}

		public UltraGridColumn(string key, string headerText, ColumnType type, object defaultValue) : this(false)
		{
			Key = key;
			HeaderText = headerText;
			Type = type;
			DefaultValue = defaultValue;
		}

		public string Key { get; set; }
		public string HeaderText { get; set; }
		/// <summary>
		/// Type, DefaultValue, AllowResize and AllowGroupBy are only stored in this stub, and
		/// neither binding nor rendering reads them. The Infragistics grid uses Type to show check
		/// boxes, drop-downs, buttons and links.
		/// </summary>
		public ColumnType Type { get; set; }
		public object DefaultValue { get; set; }
		public AllowSizing AllowResize { get; set; }
		public AllowGroupBy AllowGroupBy { get; set; }
		public string DataType { get; set; }
		public bool Hidden { get; set; }
	}

	public class ColumnsCollection : IEnumerable<UltraGridColumn>
	{
		private readonly List<UltraGridColumn> _columns = new List<UltraGridColumn>();

		public int Count
		{
			get { return _columns.Count; }
		}

		public UltraGridColumn this[int index]
		{
			get { return _columns[index]; }
		}

		public bool Exists(string key)
		{
			return FromKey(key) != null;
		}

		public UltraGridColumn FromKey(string key)
		{
			return _columns.Find(c => c.Key == key);
		}

		public int Add(UltraGridColumn column)
		{
			_columns.Add(column);
			return _columns.Count - 1;
		}

		public UltraGridColumn Add(string key, string headerText)
		{
			UltraGridColumn column = new UltraGridColumn(key, headerText, ColumnType.NotSet, null);
			_columns.Add(column);
			return column;
		}

		public IEnumerator<UltraGridColumn> GetEnumerator()
		{
			return _columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _columns.GetEnumerator();
		}
	}

	public class UltraGridCell : GridPart
	{
		public UltraGridCell(bool trackViewState) : base(trackViewState)
		{
		}

		public UltraGridCell(object value) : base(false)
		{
			Value = value;
		}

		public object Value { get; set; }
	}

	public class UltraGridRow : GridPart
	{
		public UltraGridRow(bool trackViewState) : base(trackViewState)
		{
			Cells = new List<UltraGridCell>();
		}

		public UltraGridRow(object[] values) : this(false)
		{
			foreach (object value in values)
				Cells.Add(new UltraGridCell(value));
		}

		public List<UltraGridCell> Cells { get; private set; }
	}

	public class RowsCollection : List<UltraGridRow>
	{
		public RowsCollection(bool trackViewState)
		{
		}
	}

	public class UltraGridBand : GridPart
	{
		public UltraGridBand(bool trackViewState) : base(trackViewState)
		{
		}
	}

	public class UltraGridLayout
	{
		public UltraGridLayout()
		{
			AutoGenerateColumns = true;
		}

		public bool AutoGenerateColumns { get; set; }
		public virtual CellTitleMode CellTitleModeDefault { get; set; }
		public virtual CellTitleMode HeaderTitleModeDefault { get; set; }
	}

	public class ValidatorItem
	{
		public ValidatorItem()
		{
		}

		public ValidatorItem(string value)
		{
			Value = value;
		}

		public string Value { get; set; }
	}

	public class ValueListItemsCollection : ArrayList
	{
	}

	public class UltraWebGrid : WebControl
	{
		public UltraWebGrid() : base(HtmlTextWriterTag.Table)
		{
			Columns = new ColumnsCollection();
			Rows = new RowsCollection(false);
			DisplayLayout = new UltraGridLayout();
		}

		public UltraWebGrid(string id) : this()
		{
			ID = id;
		}

		public object DataSource { get; set; }
		public ColumnsCollection Columns { get; private set; }
		public RowsCollection Rows { get; private set; }
		public UltraGridLayout DisplayLayout { get; private set; }

		/// <summary>Fills the rows from the data source, one cell per column, by the column's key.</summary>
		public override void DataBind()
		{
			OnDataBinding(EventArgs.Empty);
			if (!OnInitializeDataSource())
				return;
			Rows.Clear();
			IEnumerable data = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource as IEnumerable;
			if (data != null)
			{
				foreach (object item in data)
				{
					PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
					// Columns come from the first item only, and their DataType stays
					// System.String. Properties whose type code is Object, such as a Guid or a
					// nested list, get no column, and no child bands are built for hierarchical
					// data as the Infragistics grid does.
					if (Rows.Count == 0 && DisplayLayout.AutoGenerateColumns)
						foreach (PropertyDescriptor property in properties)
							if (!Columns.Exists(property.Name) && Type.GetTypeCode(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) != TypeCode.Object)
								Columns.Add(property.Name, property.Name);
					object[] values = new object[Columns.Count];
					for (int i = 0; i < values.Length; i++)
					{
						PropertyDescriptor property = Columns[i].Key == null ? null : properties.Find(Columns[i].Key, false);
						values[i] = property == null ? null : property.GetValue(item);
					}
					UltraGridRow row = new UltraGridRow(values);
					Rows.Add(row);
					OnInitializeRow(row, item);
				}
			}
			OnDataBound(EventArgs.Empty);
		}

		protected virtual void OnDataBound(EventArgs e)
		{
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Renders a plain read-only table: one header row, then text cells. None of the
			// client-side markup and script that the Infragistics grid uses for editing, sizing
			// and grouping is produced.
			writer.RenderBeginTag(HtmlTextWriterTag.Thead);
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (UltraGridColumn column in Columns)
				if (!column.Hidden)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Th);
					writer.WriteEncodedText(column.HeaderText ?? column.Key ?? "");
					writer.RenderEndTag();
				}
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
			foreach (UltraGridRow row in Rows)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				for (int i = 0; i < Columns.Count; i++)
					if (!Columns[i].Hidden)
					{
						writer.RenderBeginTag(HtmlTextWriterTag.Td);
						if (i < row.Cells.Count && row.Cells[i].Value != null)
							writer.WriteEncodedText(row.Cells[i].Value.ToString());
						writer.RenderEndTag();
					}
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}

		public virtual bool OnInitializeDataSource() { return true; }
		public virtual void OnInitializeBand(UltraGridBand band) { }
		public virtual void OnInitializeRow(UltraGridRow row) { }
		public virtual void OnInitializeRow(UltraGridRow row, object data) { OnInitializeRow(row); }
		/// <summary>
		/// In this stub the grid itself calls only OnInitializeDataSource and OnInitializeRow. The
		/// members from here down are never raised, whereas the Infragistics grid raises its row
		/// and cell events on postback after client-side edits.
		/// </summary>
		public virtual bool DeleteDBRow(UltraGridRow row) { return true; }
		public virtual bool InsertDBRow(UltraGridRow row) { return true; }
		public virtual bool UpdateDBRow(UltraGridRow row) { return true; }
		public virtual bool UpdateDBRow(UltraGridRow row, UltraGridRow oldRow) { return UpdateDBRow(row); }
		public virtual bool OnActiveCellChange(UltraGridCell cell) { return true; }
		public virtual bool OnActiveCellChange(UltraGridCell cell, object data) { return OnActiveCellChange(cell); }
		public virtual bool OnActiveRowChange(UltraGridRow row) { return true; }
		public virtual bool OnActiveRowChange(UltraGridRow row, object data) { return OnActiveRowChange(row); }
		public virtual bool OnAddRow(UltraGridRow row) { return true; }
		public virtual bool OnAddRowBatch(UltraGridRow row) { return true; }
		public virtual void OnClick(UltraGridRow row, UltraGridColumn column, UltraGridCell cell) { }
		public virtual void OnClickCellButton(UltraGridCell cell) { }
		public virtual bool OnCollapseRow(UltraGridRow row) { return true; }
		public virtual bool OnColumnMove(UltraGridColumn column, object index) { return true; }
		protected virtual bool OnColumnMove(UltraGridColumn column, int fromIndex, int toIndex, object oldData) { return true; }
		public virtual bool OnColumnSizeChange(UltraGridColumn column, object newSize) { return true; }
		public virtual void OnDblClick(UltraGridRow row, UltraGridColumn column, UltraGridCell cell) { }
		public virtual bool OnDeleteRow(UltraGridRow row, int index) { return true; }
		public virtual bool OnDeleteRowBatch(UltraGridRow row, int index) { return true; }
		public virtual void OnDemandLoad(UltraGridRow row) { }
		public virtual bool OnExpandRow(UltraGridRow row) { return true; }
		public virtual void OnFilterPopulated(UltraGridColumn c, string parentDataKey, ArrayList al) { }
		public virtual void OnFilterPopulated(UltraGridColumn c, string parentDataKey, ArrayList al, ValueListItemsCollection vc) { }
		public virtual bool OnFilterPopulating(UltraGridColumn c, string parentDataKey, ArrayList al) { return true; }
		public virtual bool OnFilterPopulating(UltraGridColumn c, string parentDataKey, ArrayList al, ValueListItemsCollection vc) { return true; }
		public virtual bool OnMoveRow(UltraGridRow row, object data) { return true; }
		public virtual bool OnGroupColumn(UltraGridColumn column) { return true; }
		public virtual bool OnRowSizeChange(UltraGridRow row) { return true; }
		public virtual bool OnUnGroupColumn(UltraGridColumn column) { return true; }
		public virtual void OnUpdateCell(UltraGridCell cell, object oldValue) { }
	}
}
