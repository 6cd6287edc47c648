// A replacement for the WindowlessControls library, written from the calls that WMIPUtil makes.
// Panels: StackPanel, WrapPanel, DockPanel and OverlayPanel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WindowlessControls
{
	/// <summary>Children one under the other, each as tall as it wants and as wide as the panel.</summary>
	public class StackPanel : WindowlessControl
	{
		protected override Size MeasureOverride(Size available)
		{
			int w = 0, h = 0;
			foreach (IWindowlessControl c in Controls)
			{
				Size d = c.Measure(new Size(available.Width, Lay.Infinite));
				w = Math.Max(w, d.Width);
				h += d.Height;
			}
			return new Size(w, h);
		}

		protected override void ArrangeOverride(Rectangle bounds)
		{
			int y = bounds.Y;
			foreach (IWindowlessControl c in Controls)
			{
				c.Arrange(new Rectangle(bounds.X, y, bounds.Width, c.DesiredSize.Height));
				y += c.DesiredSize.Height;
			}
		}
	}

	/// <summary>Children left to right, starting a new row when the width runs out.</summary>
	public class WrapPanel : WindowlessControl
	{
		protected override Size MeasureOverride(Size available)
		{
			foreach (IWindowlessControl c in Controls) c.Measure(new Size(available.Width, Lay.Infinite));
			return Flow(new Rectangle(0, 0, available.Width, 0), false);
		}

		protected override void ArrangeOverride(Rectangle bounds)
		{
			Flow(bounds, true);
		}

		Size Flow(Rectangle bounds, bool arrange)
		{
			List<IWindowlessControl> row = new List<IWindowlessControl>();
			int x = 0, y = 0, rowHeight = 0, width = 0;
			foreach (IWindowlessControl c in Controls)
			{
				Size d = c.DesiredSize;
				if (x > 0 && x + d.Width > bounds.Width)
				{
					if (arrange) ArrangeRow(row, bounds.X, bounds.Y + y, rowHeight);
					row.Clear();
					y += rowHeight;
					x = rowHeight = 0;
				}
				row.Add(c);
				x += d.Width;
				rowHeight = Math.Max(rowHeight, d.Height);
				width = Math.Max(width, x);
			}
			if (arrange) ArrangeRow(row, bounds.X, bounds.Y + y, rowHeight);
			return new Size(width, y + rowHeight);
		}

		static void ArrangeRow(List<IWindowlessControl> row, int x, int y, int height)
		{
			foreach (IWindowlessControl c in row)
			{
				c.Arrange(new Rectangle(x, y, c.DesiredSize.Width, height));
				x += c.DesiredSize.Width;
			}
		}
	}

	/// <summary>
	/// Children docked in their order by their DockLayout: a measurement of 0 takes the child's own
	/// size, a larger one is a weight that shares out the room the other children leave.
	/// </summary>
	public class DockPanel : WindowlessControl
	{
		static DockStyle DockOf(IWindowlessControl c)
		{
			return c.Layout == null ? DockStyle.Top : c.Layout.Dock;
		}

		static double WeightOf(IWindowlessControl c)
		{
			return c.Layout == null ? 0 : c.Layout.Measurement.Value;
		}

		static bool Across(DockStyle d)
		{
			return d == DockStyle.Left || d == DockStyle.Right;
		}

		protected override Size MeasureOverride(Size available)
		{
			int usedW = 0, usedH = 0, maxW = 0, maxH = 0;
			foreach (IWindowlessControl c in Controls)
			{
				Size d = c.Measure(new Size(Math.Max(0, available.Width - usedW), Math.Max(0, available.Height - usedH)));
				if (Across(DockOf(c)))
				{
					maxH = Math.Max(maxH, usedH + d.Height);
					usedW += d.Width;
				}
				else
				{
					maxW = Math.Max(maxW, usedW + d.Width);
					usedH += d.Height;
				}
			}
			return new Size(Math.Max(maxW, usedW), Math.Max(maxH, usedH));
		}

		protected override void ArrangeOverride(Rectangle bounds)
		{
			Rectangle r = bounds;
			for (int i = 0; i < Controls.Count; i++)
			{
				IWindowlessControl c = Controls[i];
				DockStyle dock = DockOf(c);
				bool across = Across(dock);
				int size = across ? c.DesiredSize.Width : c.DesiredSize.Height;
				double weight = WeightOf(c);
				if (weight > 0 && c.Visible)
				{
					// The room left, less what the fixed children after this one take on the same axis.
					int rest = across ? r.Width : r.Height;
					double weights = weight;
					for (int j = i + 1; j < Controls.Count; j++)
					{
						IWindowlessControl o = Controls[j];
						if (Across(DockOf(o)) != across || DockOf(o) == DockStyle.Fill) continue;
						if (WeightOf(o) > 0 && o.Visible) weights += WeightOf(o);
						else rest -= across ? o.DesiredSize.Width : o.DesiredSize.Height;
					}
					size = (int)(Math.Max(0, rest) * weight / weights);
				}
				size = Math.Max(0, Math.Min(size, across ? r.Width : r.Height));
				switch (dock)
				{
					case DockStyle.Left:
						c.Arrange(new Rectangle(r.X, r.Y, size, r.Height));
						r.X += size; r.Width -= size;
						break;
					case DockStyle.Right:
						c.Arrange(new Rectangle(r.Right - size, r.Y, size, r.Height));
						r.Width -= size;
						break;
					case DockStyle.Bottom:
						c.Arrange(new Rectangle(r.X, r.Bottom - size, r.Width, size));
						r.Height -= size;
						break;
					case DockStyle.Top:
						c.Arrange(new Rectangle(r.X, r.Y, r.Width, size));
						r.Y += size; r.Height -= size;
						break;
					default:
						c.Arrange(r);
						break;
				}
			}
		}
	}

	/// <summary>Children on top of one another; the panel is as wide and as tall as its two fit controls want.</summary>
	public class OverlayPanel : WindowlessControl
	{
		public IWindowlessControl FitWidthControl { get; set; }
		public IWindowlessControl FitHeightControl { get; set; }

		protected override Size MeasureOverride(Size available)
		{
			Size s = base.MeasureOverride(available);
			if (FitWidthControl != null) s.Width = FitWidthControl.DesiredSize.Width;
			if (FitHeightControl != null) s.Height = FitHeightControl.DesiredSize.Height;
			return s;
		}
	}
}
