// Stand-in for the XPTable library's column header renderer.
using System.Drawing;
using System.Drawing.Drawing2D;
using XPTable.Models;

namespace XPTable.Renderers
{
	/// <summary>Paints a column header with a vertical gradient and the column's text.</summary>
	public class GradientHeaderRenderer
	{
		public void PaintHeader(Graphics g, Rectangle bounds, Column column, Font font)
		{
			using (Brush brush = new LinearGradientBrush(bounds, SystemColors.ControlLightLight, SystemColors.ControlDark, LinearGradientMode.Vertical))
				g.FillRectangle(brush, bounds);
			g.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				Rectangle textBounds = new Rectangle(bounds.X + 3, bounds.Y, bounds.Width - 6, bounds.Height);
				g.DrawString(column.Text, font, SystemBrushes.ControlText, textBounds, format);
			}
		}
	}
}
