// Stand-in for the XPTable library's cell events: each carries the cell and its column index in
// the table.
using System;
using XPTable.Models;

namespace XPTable.Events
{
	public delegate void CellButtonEventHandler(object sender, CellButtonEventArgs e);
	public delegate void CellCheckBoxEventHandler(object sender, CellCheckBoxEventArgs e);
	public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);

	public class CellEventArgs : EventArgs
	{
		public CellEventArgs(Cell cell, int column, int row)
		{
			Cell = cell;
			Column = column;
		}

		public Cell Cell { get; private set; }
		public int Column { get; private set; }
	}

	/// <summary>A button cell was clicked.</summary>
	public class CellButtonEventArgs : CellEventArgs
	{
		public CellButtonEventArgs(Cell cell, int column, int row) : base(cell, column, row) { }
	}

	/// <summary>A check box cell was ticked or cleared by the user; Cell.Checked is the new state.</summary>
	public class CellCheckBoxEventArgs : CellEventArgs
	{
		public CellCheckBoxEventArgs(Cell cell, int column, int row) : base(cell, column, row) { }
	}

	/// <summary>Editing of a cell ended; Cancel keeps the cell's old text.</summary>
	public class CellEditEventArgs : CellEventArgs
	{
		public CellEditEventArgs(Cell cell, int column, int row) : base(cell, column, row) { }

		public bool Cancel { get; set; }
	}
}
