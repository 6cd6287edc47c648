// A replacement for the WindowlessControls library, written from the calls that WMIPUtil makes.
// Hosts: real WinForms controls that hold, measure, arrange and paint a windowless tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WinControl = System.Windows.Forms.Control;

namespace WindowlessControls
{
	public class WindowlessMouseEventArgs : MouseEventArgs
	{
		public WindowlessMouseEventArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
		}
	}

	public delegate void WindowlessMouseEvent(WindowlessControlHost sender, WindowlessMouseEventArgs e);

	/// <summary>
	/// Holds a windowless tree (Control) and paints its leaves; the hosts inside the tree become its
	/// child WinForms controls, placed where the layout puts them. It can itself be a windowless
	/// child, and it can instead hold one native control that fills it.
	/// </summary>
	public class WindowlessControlHost : WinControl, IWindowlessControl
	{
		readonly WindowlessControlCollection myChildren;
		readonly WinControl myNative;
		readonly bool myKeepHeight, myKeepWidth;
		readonly int myNativeWidth;
		IWindowlessControl myParent;
		Thickness myMargin;
		DockLayout myLayout;
		HorizontalAlignment myHorizontal = HorizontalAlignment.Stretch;
		VerticalAlignment myVertical = VerticalAlignment.Stretch;
		bool myVisible = true, myAutoScroll, myInLayout, myBarShown;
		Size myDesired;
		Rectangle myBounds;
		int mySuspend, myScroll, myContentHeight;
		VScrollBar myBar;

		public WindowlessControlHost()
		{
			myChildren = new WindowlessControlCollection(this);
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}

		internal WindowlessControlHost(WinControl native, bool keepHeight, bool keepWidth) : this()
		{
			myNative = native;
			myKeepHeight = keepHeight;
			myKeepWidth = keepWidth;
			myNativeWidth = native is CheckBox ? native.PreferredSize.Width : native.Width;
			myHorizontal = keepWidth ? HorizontalAlignment.Left : HorizontalAlignment.Stretch;
			myVertical = keepHeight ? VerticalAlignment.Center : VerticalAlignment.Stretch;
			Size = native.Size;
			Controls.Add(native);
		}

		/// <summary>Puts a native control into a layout; it keeps its own height and/or width, else it stretches.</summary>
		public static WindowlessControlHost CreateHostControl(WinControl control, bool keepHeight, bool keepWidth)
		{
			return new WindowlessControlHost(control, keepHeight, keepWidth);
		}

		/// <summary>Enter, and Up/Down in a text box, move the focus between the form's inputs.</summary>
		public static void WindowlessHookCommonControlKeyEvents(Form form)
		{
			form.KeyPreview = true;
			form.KeyDown += delegate (object sender, KeyEventArgs e)
			{
				WinControl c = FocusedIn(form);
				if (c == null) return;
				if (c.Parent is UpDownBase) c = c.Parent;
				bool text = c is TextBox && !((TextBox)c).Multiline;
				bool forward = e.KeyCode != Keys.Up;
				if ((e.KeyCode == Keys.Enter && !(c is ComboBox && ((ComboBox)c).DroppedDown)) || ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && text))
				{
					form.SelectNextControl(c, forward, true, true, true);
					e.Handled = true;
				}
			};
		}

		static WinControl FocusedIn(WinControl c)
		{
			if (c.Focused) return c;
			foreach (WinControl child in c.Controls)
			{
				if (child.ContainsFocus) return FocusedIn(child);
			}
			return null;
		}

		internal WinControl Native { get { return myNative; } }

		public IWindowlessControl Control
		{
			get { return myChildren.Count > 0 ? myChildren[0] : null; }
			set
			{
				myChildren.Clear();
				if (value != null) myChildren.Add(value);
			}
		}

		public new DockLayout Layout { get { return myLayout; } set { myLayout = value; Lay.Changed(this); } }
		public HorizontalAlignment HorizontalAlignment { get { return myHorizontal; } set { myHorizontal = value; Lay.Changed(this); } }
		public VerticalAlignment VerticalAlignment { get { return myVertical; } set { myVertical = value; Lay.Changed(this); } }
		public Orientation Orientation { get; set; }
		public bool NeedsMeasure { get; set; }
		public bool DoubleBuffer { get { return DoubleBuffered; } set { DoubleBuffered = value; } }
		public bool AutoScroll { get { return myAutoScroll; } set { myAutoScroll = value; Remeasure(); } }
		public bool Focusable { get; set; }

		WindowlessControlCollection IWindowlessControl.Controls { get { return myChildren; } }
		IWindowlessControl IWindowlessControl.Parent { get { return myParent; } set { myParent = value; } }
		Thickness IWindowlessControl.Margin { get { return myMargin; } set { myMargin = value; Lay.Changed(this); } }
		bool IWindowlessControl.Visible { get { return myVisible; } set { myVisible = value; Lay.Changed(this); } }
		Size IWindowlessControl.DesiredSize { get { return myDesired; } }
		Rectangle IWindowlessControl.Bounds { get { return myBounds; } }

		Size IWindowlessControl.Measure(Size available)
		{
			Size inner = Lay.Shrink(available, myMargin), s = Size.Empty;
			if (!myVisible) return myDesired = Size.Empty;
			if (myNative != null)
			{
				// Its own width is the one it came with, as the layout may have set the live one narrower.
				Size own = new Size(myNativeWidth, myNative.Height);
				s.Width = myKeepWidth ? own.Width : Math.Min(own.Width, inner.Width);
				s.Height = myKeepHeight ? own.Height : Math.Min(own.Height, inner.Height);
			}
			else if (Control != null)
			{
				// A scrolling host takes the room it is given; it scrolls what does not fit.
				s = myAutoScroll && inner.Height < Lay.Infinite ? inner : Control.Measure(inner);
			}
			return myDesired = Lay.Grow(s, myMargin);
		}

		void IWindowlessControl.Arrange(Rectangle slot)
		{
			myBounds = myVisible ? Lay.Place(slot, myDesired, myMargin, myHorizontal, myVertical) : Rectangle.Empty;
		}

		void IWindowlessControl.Paint(Graphics g)
		{
			// A host is a real control that paints itself.
		}

		public void SuspendRemeasure()
		{
			mySuspend++;
		}

		public void ResumeRemeasure()
		{
			if (mySuspend > 0) mySuspend--;
		}

		/// <summary>Measures and arranges again the whole tree this host belongs to, from its outermost host.</summary>
		public void Remeasure()
		{
			WindowlessControlHost top = this;
			for (IWindowlessControl p = myParent; p != null; p = p.Parent)
			{
				if (p is WindowlessControlHost) top = (WindowlessControlHost)p;
			}
			top.NeedsMeasure = true;
			if (!Suspended()) top.LayoutTree();
		}

		bool Suspended()
		{
			for (IWindowlessControl p = this; p != null; p = p.Parent)
			{
				WindowlessControlHost h = p as WindowlessControlHost;
				if (h != null && h.mySuspend > 0) return true;
			}
			return false;
		}

		/// <summary>Lays out this host's own tree in its client area and places the hosts inside it.</summary>
		void LayoutTree()
		{
			if (myInLayout) return;
			myInLayout = true;
			try
			{
				NeedsMeasure = false;
				Size cs = ClientSize;
				if (myNative != null)
				{
					myNative.SetBounds(0, 0, cs.Width, cs.Height);
					return;
				}
				int w = cs.Width, h = cs.Height;
				bool bar = false;
				if (Control != null)
				{
					if (myAutoScroll)
					{
						// Measured first as wide as last time, and again only if the scroll bar comes or goes.
						bar = myBarShown;
						for (int pass = 0; pass < 2; pass++)
						{
							w = Math.Max(0, cs.Width - (bar ? SystemInformation.VerticalScrollBarWidth : 0));
							h = Control.Measure(new Size(w, Lay.Infinite)).Height;
							if ((h > cs.Height) == bar || pass > 0) break;
							bar = !bar;
						}
						h = Math.Max(h, cs.Height);
					}
					else
					{
						Control.Measure(new Size(w, h));
					}
					Control.Arrange(new Rectangle(0, 0, w, h));
				}
				myContentHeight = h;
				myBarShown = bar;
				if (bar)
				{
					if (myBar == null)
					{
						myBar = new VScrollBar();
						myBar.ValueChanged += delegate { myScroll = myBar.Value; PlaceHosts(); Invalidate(); };
						Controls.Add(myBar);
					}
					myBar.SetBounds(w, 0, cs.Width - w, cs.Height);
					myBar.Maximum = Math.Max(0, h - 1);
					myBar.LargeChange = Math.Max(1, cs.Height);
					myBar.SmallChange = 16;
					myScroll = Math.Max(0, Math.Min(myScroll, h - cs.Height));
					myBar.Value = myScroll;
					myBar.Visible = true;
				}
				else
				{
					myScroll = 0;
					if (myBar != null) myBar.Visible = false;
				}
				PlaceHosts();
				Invalidate();
			}
			finally
			{
				myInLayout = false;
			}
		}

		void PlaceHosts()
		{
			List<WindowlessControlHost> placed = new List<WindowlessControlHost>();
			if (Control != null) Collect(Control, true, placed);
			WinControl[] all = new WinControl[Controls.Count];
			Controls.CopyTo(all, 0);
			foreach (WinControl c in all)
			{
				if (c is WindowlessControlHost && !placed.Contains((WindowlessControlHost)c)) Controls.Remove(c);
			}
		}

		void Collect(IWindowlessControl c, bool shown, List<WindowlessControlHost> placed)
		{
			shown &= c.Visible;
			WindowlessControlHost h = c as WindowlessControlHost;
			if (h == null)
			{
				foreach (IWindowlessControl child in c.Controls) Collect(child, shown, placed);
				return;
			}
			Rectangle b = ((IWindowlessControl)h).Bounds;
			if (h.Parent != this) Controls.Add(h);
			h.TabIndex = placed.Count;
			placed.Add(h);
			h.Visible = shown;
			h.SetBounds(b.X, b.Y - myScroll, b.Width, b.Height);
			h.LayoutTree();
		}

		/// <summary>Scrolls so that r, in the tree's coordinates, is in view.</summary>
		internal void ScrollIntoView(Rectangle r)
		{
			if (!myBarShown) return;
			int height = ClientSize.Height, s = myScroll;
			if (r.Bottom > s + height) s = r.Bottom - height;
			if (r.Top < s) s = r.Top;
			s = Math.Max(0, Math.Min(s, myContentHeight - height));
			if (s != myScroll) myBar.Value = s;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (!Suspended()) LayoutTree();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Color c = BackColor;
			for (WinControl p = Parent; c.A < 255 && p != null; p = p.Parent) c = p.BackColor;
			e.Graphics.Clear(c.A < 255 ? SystemColors.Window : c);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (NeedsMeasure && !Suspended()) LayoutTree();
			if (Control == null) return;
			e.Graphics.TranslateTransform(0, -myScroll);
			Control.Paint(e.Graphics);
		}
	}

	/// <summary>A host whose tree is a StackPanel.</summary>
	public class VerticalStackPanelHost : WindowlessControlHost
	{
		public VerticalStackPanelHost()
		{
			Control = new StackPanel();
		}
	}

	/// <summary>A host whose tree is a DockPanel.</summary>
	public class DockPanelHost : WindowlessControlHost
	{
		public DockPanelHost()
		{
			Control = new DockPanel();
		}
	}
}
