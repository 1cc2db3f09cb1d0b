// Stand-in for the XPTable library's column header renderers.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using XPTable.Models;

namespace XPTable.Renderers
{
	/// <summary>Paints a column header as a plain button face with the column's text.</summary>
	public class HeaderRenderer
	{
		public virtual void PaintHeader(Graphics g, Rectangle bounds, Column column, Font font)
		{
			ControlPaint.DrawButton(g, bounds, ButtonState.Normal);
			PaintText(g, bounds, column, font);
		}

		protected void PaintText(Graphics g, Rectangle bounds, Column column, Font font)
		{
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				Rectangle text = new Rectangle(bounds.X + 3, bounds.Y, bounds.Width - 6, bounds.Height);
				g.DrawString(column.Text, font, SystemBrushes.ControlText, text, format);
			}
		}
	}

	/// <summary>Paints a column header with a vertical gradient.</summary>
	public class GradientHeaderRenderer : HeaderRenderer
	{
		public override void PaintHeader(Graphics g, Rectangle bounds, Column column, Font font)
		{
			using (Brush brush = new LinearGradientBrush(bounds, SystemColors.ControlLightLight, SystemColors.ControlDark, LinearGradientMode.Vertical))
				g.FillRectangle(brush, bounds);
			g.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			PaintText(g, bounds, column, font);
		}
	}
}
