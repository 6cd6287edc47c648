// A replacement for the WindowlessControls library, written from the calls that WMIPUtil makes.
// Core: enums, layout values, the IWindowlessControl contract and the WindowlessControl base.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowlessControls
{
	public enum HorizontalAlignment { Left, Center, Right, Stretch }
	public enum VerticalAlignment { Top, Center, Bottom, Stretch }
	public enum Orientation { Horizontal, Vertical }
	public enum LayoutUnit { Pixel, Ratio, Auto }
	public enum Stretch { Fill, Uniform }

	public struct Thickness
	{
		public int Left, Top, Right, Bottom;
		public Thickness(int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}
	}

	public struct LayoutMeasurement
	{
		public double Value;
		public LayoutUnit Unit;
		public LayoutMeasurement(double value, LayoutUnit unit) { Value = value; Unit = unit; }
	}

	/// <summary>Where a DockPanel puts a child: a value of 0 is the child's own size, more is a weight of the room left.</summary>
	public class DockLayout
	{
		public LayoutMeasurement Measurement;
		public DockStyle Dock;
		public DockLayout(LayoutMeasurement measurement, DockStyle dock) { Measurement = measurement; Dock = dock; }
	}

	public interface IContentPresenter
	{
		object Content { get; set; }
	}

	public interface IStyle
	{
	}

	public interface IInteractiveContentPresenter : IContentPresenter
	{
		IStyle FocusedStyle { get; }
		IStyle ClickedStyle { get; }
	}

	/// <summary>
	/// A node of a windowless tree. Measure returns the size wanted (margin included) and Arrange
	/// gets the slot (margin included); Bounds are then in the coordinates of the host holding it.
	/// </summary>
	public interface IWindowlessControl
	{
		WindowlessControlCollection Controls { get; }
		IWindowlessControl Parent { get; set; }
		Thickness Margin { get; set; }
		DockLayout Layout { get; set; }
		HorizontalAlignment HorizontalAlignment { get; set; }
		VerticalAlignment VerticalAlignment { get; set; }
		bool Visible { get; set; }
		Size DesiredSize { get; }
		Rectangle Bounds { get; }
		Size Measure(Size available);
		void Arrange(Rectangle slot);
		void Paint(Graphics g);
	}

	public class WindowlessControlCollection : Collection<IWindowlessControl>
	{
		readonly IWindowlessControl myOwner;
		public WindowlessControlCollection(IWindowlessControl owner) { myOwner = owner; }

		protected override void InsertItem(int index, IWindowlessControl item)
		{
			item.Parent = myOwner;
			base.InsertItem(index, item);
			Lay.Changed(myOwner);
		}

		protected override void RemoveItem(int index)
		{
			this[index].Parent = null;
			base.RemoveItem(index);
			Lay.Changed(myOwner);
		}

		protected override void ClearItems()
		{
			foreach (IWindowlessControl c in this) c.Parent = null;
			base.ClearItems();
			Lay.Changed(myOwner);
		}
	}

	static class Lay
	{
		public const int Infinite = 1 << 20;

		public static Size Shrink(Size s, Thickness m)
		{
			return new Size(Math.Max(0, s.Width - m.Left - m.Right), Math.Max(0, s.Height - m.Top - m.Bottom));
		}

		public static Size Grow(Size s, Thickness m)
		{
			return new Size(s.Width + m.Left + m.Right, s.Height + m.Top + m.Bottom);
		}

		/// <summary>The bounds (margin excluded) of a control of the desired size placed in slot by its alignments.</summary>
		public static Rectangle Place(Rectangle slot, Size desired, Thickness m, HorizontalAlignment h, VerticalAlignment v)
		{
			Rectangle r = new Rectangle(slot.X + m.Left, slot.Y + m.Top, 0, 0);
			r.Size = Shrink(slot.Size, m);
			Size d = Shrink(desired, m);
			if (h != HorizontalAlignment.Stretch && d.Width < r.Width)
			{
				int dx = r.Width - d.Width;
				r.X += h == HorizontalAlignment.Center ? dx / 2 : h == HorizontalAlignment.Right ? dx : 0;
				r.Width = d.Width;
			}
			if (v != VerticalAlignment.Stretch && d.Height < r.Height)
			{
				int dy = r.Height - d.Height;
				r.Y += v == VerticalAlignment.Center ? dy / 2 : v == VerticalAlignment.Bottom ? dy : 0;
				r.Height = d.Height;
			}
			return r;
		}

		/// <summary>The nearest host holding c (c itself when it is a host).</summary>
		public static WindowlessControlHost HostOf(IWindowlessControl c)
		{
			for (; c != null; c = c.Parent)
			{
				if (c is WindowlessControlHost) return (WindowlessControlHost)c;
			}
			return null;
		}

		/// <summary>Something that changes only the look of c: its host paints again.</summary>
		public static void Repaint(IWindowlessControl c)
		{
			WindowlessControlHost host = HostOf(c);
			if (host != null) host.Invalidate();
		}

		/// <summary>Something that changes size: the tree holding c is measured again.</summary>
		public static void Changed(IWindowlessControl c)
		{
			WindowlessControlHost host = HostOf(c);
			if (host != null) host.Remeasure();
		}
	}

	public class WindowlessControl : IWindowlessControl
	{
		readonly WindowlessControlCollection myControls;
		Thickness myMargin;
		DockLayout myLayout;
		HorizontalAlignment myHorizontal = HorizontalAlignment.Stretch;
		VerticalAlignment myVertical = VerticalAlignment.Stretch;
		bool myVisible = true;
		Color myBackColor = Color.Empty;

		public WindowlessControl()
		{
			myControls = new WindowlessControlCollection(this);
		}

		public WindowlessControlCollection Controls { get { return myControls; } }
		public IWindowlessControl Parent { get; set; }
		public bool Focusable { get; set; }
		public Size DesiredSize { get; private set; }
		public Rectangle Bounds { get; private set; }

		public Thickness Margin { get { return myMargin; } set { myMargin = value; Changed(); } }
		public DockLayout Layout { get { return myLayout; } set { myLayout = value; Changed(); } }
		public HorizontalAlignment HorizontalAlignment { get { return myHorizontal; } set { myHorizontal = value; Changed(); } }
		public VerticalAlignment VerticalAlignment { get { return myVertical; } set { myVertical = value; Changed(); } }
		public bool Visible { get { return myVisible; } set { if (myVisible != value) { myVisible = value; Changed(); } } }
		public Color BackColor { get { return myBackColor; } set { if (myBackColor != value) { myBackColor = value; Lay.Repaint(this); } } }

		protected void Changed()
		{
			Lay.Changed(this);
		}

		public Size Measure(Size available)
		{
			DesiredSize = myVisible ? Lay.Grow(MeasureOverride(Lay.Shrink(available, myMargin)), myMargin) : Size.Empty;
			return DesiredSize;
		}

		public void Arrange(Rectangle slot)
		{
			if (!myVisible)
			{
				Bounds = Rectangle.Empty;
				return;
			}
			Bounds = Lay.Place(slot, DesiredSize, myMargin, myHorizontal, myVertical);
			ArrangeOverride(Bounds);
		}

		/// <summary>By default the children lie on top of one another: the size wanted is the largest of theirs.</summary>
		protected virtual Size MeasureOverride(Size available)
		{
			Size s = Size.Empty;
			foreach (IWindowlessControl c in myControls)
			{
				Size d = c.Measure(available);
				s = new Size(Math.Max(s.Width, d.Width), Math.Max(s.Height, d.Height));
			}
			return s;
		}

		protected virtual void ArrangeOverride(Rectangle bounds)
		{
			foreach (IWindowlessControl c in myControls) c.Arrange(bounds);
		}

		public void Paint(Graphics g)
		{
			if (!myVisible || Bounds.Width <= 0 || Bounds.Height <= 0 || !g.IsVisible(Bounds)) return;
			if (myBackColor.A > 0)
			{
				using (Brush b = new SolidBrush(myBackColor)) g.FillRectangle(b, Bounds);
			}
			OnPaint(g);
			foreach (IWindowlessControl c in myControls) c.Paint(g);
		}

		protected virtual void OnPaint(Graphics g)
		{
		}
	}
}
