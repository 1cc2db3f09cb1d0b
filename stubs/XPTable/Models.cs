// Stand-in for the XPTable library's models: columns (ColumnModel), rows and cells (TableModel)
// and the row selection that a Table shows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace XPTable.Models
{
	#region Columns
	public class Column
	{
		public string Text { get; set; }
		public int Width { get; set; }
		public string ToolTipText { get; set; }

		/// <summary>The text a cell of this column shows.</summary>
		internal virtual string GetText(Cell cell) { return cell.Text ?? String.Empty; }
	}

	public class TextColumn : Column { }

	public class DateTimeColumn : Column
	{
		/// <summary>Format of the DateTime in the cell's Data; a null Data shows nothing.</summary>
		public string Format { get; set; }

		internal override string GetText(Cell cell)
		{
			return cell.Data is DateTime ? ((DateTime) cell.Data).ToString(Format) : base.GetText(cell);
		}
	}

	public class NumberColumn : Column
	{
		/// <summary>Format of the number in the cell's Data (e.g. "N0").</summary>
		public string Format { get; set; }

		internal override string GetText(Cell cell)
		{
			return cell.Data == null ? base.GetText(cell) : String.Format("{0:" + Format + "}", cell.Data);
		}
	}

	/// <summary>Cells show Checked as a check box that the user can tick.</summary>
	public class CheckBoxColumn : Column { }

	/// <summary>Cells show their Data (0..100) as a progress bar.</summary>
	public class ProgressBarColumn : Column { }

	/// <summary>Cells are buttons showing their Image or Text.</summary>
	public class ButtonColumn : Column { }

	/// <summary>Cells show their Image.</summary>
	public class ImageColumn : Column { }

	public class ColumnModel
	{
		public ColumnModel() { Columns = new ColumnCollection(this); }

		public ColumnCollection Columns { get; private set; }

		internal Table Table { get; set; }
	}

	public class ColumnCollection : Collection<Column>
	{
		private ColumnModel _owner;

		internal ColumnCollection(ColumnModel owner) { _owner = owner; }

		public void AddRange(Column[] columns)
		{
			foreach (Column column in columns) Add(column);
		}

		protected override void InsertItem(int index, Column item) { base.InsertItem(index, item); Changed(); }

		private void Changed() { if (_owner.Table != null) _owner.Table.Changed(); }
	}
	#endregion

	#region Rows and cells
	public class TableModel
	{
		public TableModel()
		{
			Rows = new RowCollection(this);
			Selections = new Selection(this);
		}

		public RowCollection Rows { get; private set; }
		public Selection Selections { get; private set; }

		internal Table Table { get; set; }

		internal void Changed() { if (Table != null) Table.Changed(); }
	}

	public class RowCollection : Collection<Row>
	{
		private TableModel _owner;

		internal RowCollection(TableModel owner) { _owner = owner; }

		protected override void InsertItem(int index, Row item)
		{
			base.InsertItem(index, item);
			item.TableModel = _owner;
			_owner.Changed();
		}

		protected override void ClearItems()
		{
			_owner.Selections.Clear();
			foreach (Row row in this) row.TableModel = null;
			base.ClearItems();
			_owner.Changed();
		}
	}

	public class Row
	{
		public Row() { Cells = new CellCollection(this); }

		public CellCollection Cells { get; private set; }
		public object Tag { get; set; }

		/// <summary>Position of the row in its table model, -1 when in none.</summary>
		public int Index { get { return TableModel == null ? -1 : TableModel.Rows.IndexOf(this); } }

		public TableModel TableModel { get; internal set; }

		internal void Changed() { if (TableModel != null) TableModel.Changed(); }
	}

	public class CellCollection : Collection<Cell>
	{
		private Row _owner;

		internal CellCollection(Row owner) { _owner = owner; }

		protected override void InsertItem(int index, Cell item)
		{
			base.InsertItem(index, item);
			item.Row = _owner;
			_owner.Changed();
		}
	}

	public struct CellPadding
	{
		public CellPadding(int left, int top, int right, int bottom) : this()
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}

	/// <summary>A cell: what it shows depends on its column (see the column classes).</summary>
	public class Cell
	{
		private string _text;
		private object _data;
		private bool _checked;
		private Image _image;
		private bool _enabled = true;
		private CellPadding _padding;

		public Row Row { get; internal set; }
		public string ToolTipText { get; set; }

		public string Text { get { return _text; } set { _text = value; Changed(); } }
		public object Data { get { return _data; } set { _data = value; Changed(); } }
		public bool Checked { get { return _checked; } set { _checked = value; Changed(); } }
		public Image Image { get { return _image; } set { _image = value; Changed(); } }
		public bool Enabled { get { return _enabled; } set { _enabled = value; Changed(); } }
		public CellPadding Padding { get { return _padding; } set { _padding = value; Changed(); } }

		private void Changed() { if (Row != null) Row.Changed(); }
	}

	/// <summary>The selected rows of a table model.</summary>
	public class Selection
	{
		private TableModel _owner;
		private List<Row> _rows = new List<Row>();

		internal Selection(TableModel owner) { _owner = owner; }

		/// <summary>The selected rows, in table order.</summary>
		public Row[] SelectedItems
		{
			get
			{
				List<Row> rows = new List<Row>();
				foreach (Row row in _owner.Rows)
					if (_rows.Contains(row)) rows.Add(row);
				return rows.ToArray();
			}
		}

		/// <summary>Selects the rows from startRow to endRow (whole rows; the columns are not kept apart).</summary>
		public void SelectCells(int startRow, int startColumn, int endRow, int endColumn)
		{
			_rows.Clear();
			for (int i = Math.Max(0, Math.Min(startRow, endRow)); i <= Math.Max(startRow, endRow) && i < _owner.Rows.Count; i++)
				_rows.Add(_owner.Rows[i]);
			_owner.Changed();
		}

		public bool IsRowSelected(Row row) { return _rows.Contains(row); }

		public void Clear() { _rows.Clear(); _owner.Changed(); }
	}
	#endregion
}
