// Stand-in for the Stimulsoft.Controls UI library: the controls the control panel's forms use,
// each a thin subclass of the closest WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Stimulsoft.Controls
{
	public enum StiBorderStyle { None, Flat }

	public class StiButton : Button { }

	public class StiTextBox : TextBox { }

	public class StiComboBox : ComboBox { }

	public class StiGroupBox : GroupBox { }

	public class StiTabControl : TabControl { }

	public class StiTabPage : TabPage
	{
		public StiTabPage() { }
		public StiTabPage(string text) : base(text) { }

		/// <summary>Menu shown on a right click of the page.</summary>
		public ContextMenu TitleContextMenu { set { ContextMenu = value; } }
	}

	public class StiPanel : Panel
	{
		public new StiBorderStyle BorderStyle
		{
			set { base.BorderStyle = value == StiBorderStyle.Flat ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.None; }
		}
	}

	public class StiCheckBox : CheckBox { }

	public class StiRadioButton : RadioButton
	{
		public bool Flat { set { FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard; } }
	}

	/// <summary>A container for tool buttons (dock it on top of the form).</summary>
	public class StiToolBar : Panel { }

	/// <summary>
	/// A tool button: each click flips Pushed before Click is raised.
	/// </summary>
	public class StiToolButton : Button
	{
		public bool Pushed { get; set; }

		public ContextMenu DropDownMenu { get; set; }

		public bool Draw3DButton
		{
			set
			{
				FlatStyle = value ? FlatStyle.Standard : FlatStyle.Flat;
				FlatAppearance.BorderSize = value ? 1 : 0;
			}
		}

		protected override void OnClick(EventArgs e)
		{
			Pushed = !Pushed;
			base.OnClick(e);
		}
	}

	/// <summary>A caption followed by a horizontal line, heading a group of controls.</summary>
	public class StiGroupLine : Control
	{
		public StiGroupLine()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			SizeF size = e.Graphics.MeasureString(Text, Font);
			int y = Height / 2;
			using (Brush brush = new SolidBrush(ForeColor))
				e.Graphics.DrawString(Text, Font, brush, 0, y - size.Height / 2);
			int x = Text.Length > 0 ? (int) size.Width + 4 : 0;
			if (x < Width)
				ControlPaint.DrawBorder3D(e.Graphics, x, y - 1, Width - x, 2, Border3DStyle.Etched, Border3DSide.Top);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}
	}

	/// <summary>Gives the form's menus their look; the plain WinForms menus need nothing more.</summary>
	public class StiMenuProvider : Component { }
}
