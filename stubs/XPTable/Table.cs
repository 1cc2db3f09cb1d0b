// Stand-in for the XPTable library's Table control: draws the rows and cells of its TableModel
// under the columns of its ColumnModel, selects rows on click and raises the cell events.
using System;
using System.Drawing;
using System.Windows.Forms;
using XPTable.Events;
using XPTable.Renderers;

namespace XPTable.Models
{
	/// <summary>
	/// This stub's HeaderRenderer starts null and must be set before the first paint, whereas the
	/// XPTable Table comes with a default header renderer.
	/// </summary>
	public class Table : ScrollableControl
	{
		private ColumnModel _columnModel;
		private TableModel _tableModel;
		private ToolTip _toolTip = new ToolTip();
		private string _toolTipText;
		private const int HeaderHeight = 20, RowHeight = 20;

		public event CellButtonEventHandler CellButtonClicked;
		public event CellCheckBoxEventHandler CellCheckChanged;
		/// <summary>
		/// This stub declares EditingStopped but never raises it, as it has no cell editors; the
		/// XPTable Table raises it when editing of a cell ends.
		/// </summary>
		public event CellEditEventHandler EditingStopped;

		public Table()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			AutoScroll = true;
		}

		#region Properties
		public ColumnModel ColumnModel
		{
			get { return _columnModel; }
			set
			{
				if (_columnModel != null) _columnModel.Table = null;
				_columnModel = value;
				if (value != null) value.Table = this;
				Changed();
			}
		}

		public TableModel TableModel
		{
			get { return _tableModel; }
			set
			{
				if (_tableModel != null) _tableModel.Table = null;
				_tableModel = value;
				if (value != null) value.Table = this;
				Changed();
			}
		}

		public GradientHeaderRenderer HeaderRenderer { get; set; }
		public Color SelectionBackColor { get; set; }
		public Color SelectionForeColor { get; set; }
		public Color UnfocusedSelectionBackColor { get; set; }
		public Color UnfocusedSelectionForeColor { get; set; }
		#endregion

		/// <summary>Repaints after a change of the models (from any thread).</summary>
		internal void Changed()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(Changed));
				return;
			}
			int width = 0;
			if (_columnModel != null)
				foreach (Column column in _columnModel.Columns) width += column.Width;
			int rows = _tableModel == null ? 0 : _tableModel.Rows.Count;
			AutoScrollMinSize = new Size(width, HeaderHeight + rows * RowHeight);
			Invalidate();
		}

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_columnModel == null) return;
			Graphics g = e.Graphics;
			g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			int x = 0;
			foreach (Column column in _columnModel.Columns)
			{
				HeaderRenderer.PaintHeader(g, new Rectangle(x, 0, column.Width, HeaderHeight), column, Font);
				x += column.Width;
			}
			if (_tableModel == null) return;
			for (int r = 0; r < _tableModel.Rows.Count; r++)
			{
				Row row = _tableModel.Rows[r];
				int y = HeaderHeight + r * RowHeight;
				bool selected = _tableModel.Selections.IsRowSelected(row);
				Color back = !selected ? BackColor : Focused ? SelectionBackColor : UnfocusedSelectionBackColor;
				Color fore = !selected ? ForeColor : Focused ? SelectionForeColor : UnfocusedSelectionForeColor;
				using (Brush brush = new SolidBrush(back))
					g.FillRectangle(brush, 0, y, x, RowHeight);
				int cx = 0;
				for (int c = 0; c < _columnModel.Columns.Count; c++)
				{
					Column column = _columnModel.Columns[c];
					if (c < row.Cells.Count)
						PaintCell(g, row.Cells[c], column, new Rectangle(cx, y, column.Width, RowHeight), back, fore);
					cx += column.Width;
				}
				g.DrawLine(SystemPens.ControlLight, 0, y + RowHeight - 1, x, y + RowHeight - 1);
			}
		}

		private void PaintCell(Graphics g, Cell cell, Column column, Rectangle bounds, Color back, Color fore)
		{
			Rectangle r = new Rectangle(bounds.X + cell.Padding.Left + 1, bounds.Y + cell.Padding.Top + 1,
				bounds.Width - cell.Padding.Left - cell.Padding.Right - 2, bounds.Height - cell.Padding.Top - cell.Padding.Bottom - 2);
			if (!cell.Enabled) fore = SystemColors.GrayText;
			string text = column.GetText(cell);
			StringAlignment align = column is NumberColumn ? StringAlignment.Far : StringAlignment.Near;
			if (column is CheckBoxColumn)
			{
				ButtonState state = (cell.Checked ? ButtonState.Checked : ButtonState.Normal) | (cell.Enabled ? ButtonState.Normal : ButtonState.Inactive);
				ControlPaint.DrawCheckBox(g, r.X + (r.Width - 13) / 2, r.Y + (r.Height - 13) / 2, 13, 13, state | ButtonState.Flat);
				return;
			}
			if (column is ProgressBarColumn)
			{
				int value = Math.Max(0, Math.Min(100, cell.Data == null ? 0 : Convert.ToInt32(cell.Data)));
				g.FillRectangle(SystemBrushes.Window, r);
				g.FillRectangle(SystemBrushes.Highlight, r.X, r.Y, r.Width * value / 100, r.Height);
				g.DrawRectangle(SystemPens.ControlDark, r);
				text = value + "%";
				fore = SystemColors.ControlText;
				align = StringAlignment.Center;
			}
			else if (column is ButtonColumn)
			{
				ControlPaint.DrawButton(g, r, cell.Enabled ? ButtonState.Normal : ButtonState.Inactive);
				fore = cell.Enabled ? SystemColors.ControlText : SystemColors.GrayText;
				back = SystemColors.Control;
				align = StringAlignment.Center;
			}
			if (cell.Image != null)
			{
				int ix = column is ButtonColumn && text.Length == 0 ? r.X + (r.Width - cell.Image.Width) / 2 : r.X + 1;
				int iy = r.Y + (r.Height - cell.Image.Height) / 2;
				if (cell.Enabled) g.DrawImage(cell.Image, ix, iy, cell.Image.Width, cell.Image.Height);
				else ControlPaint.DrawImageDisabled(g, cell.Image, ix, iy, back);
				if (align == StringAlignment.Near) r = new Rectangle(ix + cell.Image.Width + 2, r.Y, r.Right - ix - cell.Image.Width - 2, r.Height);
			}
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			using (Brush brush = new SolidBrush(fore))
			{
				format.Alignment = align;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				g.DrawString(text, Font, brush, r, format);
			}
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		#endregion

		#region Mouse
		/// <summary>The row and column under a client point (-1 where there is none; row -1 is the header).</summary>
		private Cell HitTest(Point p, out int row, out int column)
		{
			p.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			row = column = -1;
			if (_columnModel == null || _tableModel == null) return null;
			for (int c = 0, x = 0; c < _columnModel.Columns.Count; x += _columnModel.Columns[c].Width, c++)
				if (p.X >= x && p.X < x + _columnModel.Columns[c].Width) column = c;
			if (p.Y >= HeaderHeight && (p.Y - HeaderHeight) / RowHeight < _tableModel.Rows.Count) row = (p.Y - HeaderHeight) / RowHeight;
			if (row < 0 || column < 0 || column >= _tableModel.Rows[row].Cells.Count) return null;
			return _tableModel.Rows[row].Cells[column];
		}

		/// <summary>
		/// This stub selects just the clicked row whatever the modifier keys are, while the XPTable
		/// Table can extend or toggle a selection with Shift and Ctrl when MultiSelect is on.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			int row, column;
			HitTest(e.Location, out row, out column);
			if (row >= 0) _tableModel.Selections.SelectCells(row, 0, row, _columnModel.Columns.Count - 1);
			base.OnMouseDown(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			int row, column;
			Cell cell = HitTest(e.Location, out row, out column);
			if (e.Button != MouseButtons.Left || cell == null || !cell.Enabled) return;
			if (_columnModel.Columns[column] is ButtonColumn)
			{
				if (CellButtonClicked != null) CellButtonClicked(this, new CellButtonEventArgs(cell, column, row));
			}
			else if (_columnModel.Columns[column] is CheckBoxColumn)
			{
				cell.Checked = !cell.Checked;
				if (CellCheckChanged != null) CellCheckChanged(this, new CellCheckBoxEventArgs(cell, column, row));
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int row, column;
			Cell cell = HitTest(e.Location, out row, out column);
			string text = cell != null ? cell.ToolTipText : column >= 0 && e.Y - AutoScrollPosition.Y < HeaderHeight ? _columnModel.Columns[column].ToolTipText : null;
			if (text != _toolTipText)
			{
				_toolTipText = text;
				_toolTip.SetToolTip(this, text);
			}
		}
		#endregion
	}
}
