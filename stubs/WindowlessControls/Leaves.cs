// A replacement for the WindowlessControls library, written from the calls that WMIPUtil makes.
// Leaves: labels, rectangle, image, and the ItemsControl that shows a line per item.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;

namespace WindowlessControls
{
	/// <summary>Text that breaks at its line breaks and wraps at word ends when the width runs out.</summary>
	public class WindowlessLabel : WindowlessControl
	{
		struct Piece
		{
			public string Text; public Font Font; public float X, Width; public int Line;
		}

		static readonly Graphics myMeasurer = Graphics.FromImage(new Bitmap(1, 1));
		static readonly StringFormat myFormat = MakeFormat();
		static Font myDefaultFont;

		string myText = string.Empty;
		Font myFont = DefaultFont;
		HorizontalAlignment myTextAlignment = HorizontalAlignment.Left;
		internal Color myForeColor = SystemColors.ControlText;
		readonly List<Piece> myPieces = new List<Piece>();
		readonly List<float> myLineWidths = new List<float>();
		int myLineHeight, myWrapWidth = -1;
		Size mySize;

		public WindowlessLabel()
		{
			VerticalAlignment = VerticalAlignment.Center;
		}

		public WindowlessLabel(string text) : this()
		{
			myText = text ?? string.Empty;
		}

		public WindowlessLabel(string text, Font font) : this(text)
		{
			myFont = font;
		}

		public WindowlessLabel(string text, Font font, Thickness margin) : this(text, font)
		{
			Margin = margin;
		}

		public static Font DefaultFont
		{
			get { return myDefaultFont ?? (myDefaultFont = new Font(FontFamily.GenericSansSerif, 8f)); }
		}

		public string Text
		{
			get { return myText; }
			set { myText = value ?? string.Empty; Reflow(); }
		}

		public Font Font
		{
			get { return myFont; }
			set { myFont = value ?? DefaultFont; Reflow(); }
		}

		public HorizontalAlignment HorizontalTextAlignment
		{
			get { return myTextAlignment; }
			set { myTextAlignment = value; Changed(); }
		}

		static StringFormat MakeFormat()
		{
			StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
			f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			return f;
		}

		static float Width(string s, Font f)
		{
			lock (myMeasurer) return myMeasurer.MeasureString(s, f, PointF.Empty, myFormat).Width;
		}

		protected void Reflow()
		{
			myWrapWidth = -1;
			Changed();
		}

		/// <summary>The text split into runs of one font each.</summary>
		internal virtual void GetRuns(List<string> texts, List<Font> fonts)
		{
			texts.Add(myText);
			fonts.Add(myFont);
		}

		Size Flow(int width)
		{
			if (width == myWrapWidth) return mySize;
			myPieces.Clear();
			myLineWidths.Clear();
			List<string> texts = new List<string>();
			List<Font> fonts = new List<Font>();
			GetRuns(texts, fonts);
			float x = 0;
			int line = 0;
			myLineHeight = 0;
			bool space = false;
			for (int r = 0; r < texts.Count; r++)
			{
				Font font = fonts[r];
				myLineHeight = Math.Max(myLineHeight, font.Height);
				string[] paragraphs = texts[r].Replace("\r", string.Empty).Split('\n');
				for (int p = 0; p < paragraphs.Length; p++)
				{
					if (p > 0)
					{
						myLineWidths.Add(x);
						line++;
						x = 0;
						space = false;
					}
					string[] words = paragraphs[p].Split(' ');
					for (int i = 0; i < words.Length; i++)
					{
						space |= i > 0;
						if (words[i].Length == 0) continue;
						float sw = space && x > 0 ? Width(" ", font) : 0;
						float ww = Width(words[i], font);
						if (x > 0 && x + sw + ww > width)
						{
							myLineWidths.Add(x);
							line++;
							x = sw = 0;
						}
						myPieces.Add(new Piece { Text = words[i], Font = font, X = x + sw, Width = ww, Line = line });
						x += sw + ww;
						space = false;
					}
				}
			}
			myLineWidths.Add(x);
			float widest = 0;
			foreach (float w in myLineWidths) widest = Math.Max(widest, w);
			myWrapWidth = width;
			mySize = myPieces.Count == 0 ? Size.Empty : new Size((int)Math.Ceiling(widest), myLineWidths.Count * myLineHeight);
			return mySize;
		}

		protected override Size MeasureOverride(Size available)
		{
			return Flow(available.Width);
		}

		protected override void OnPaint(Graphics g)
		{
			Rectangle b = Bounds;
			if (myWrapWidth < 0 || b.Width < mySize.Width) Flow(b.Width);
			using (Brush brush = new SolidBrush(myForeColor))
			using (Pen pen = new Pen(myForeColor))
			{
				foreach (Piece p in myPieces)
				{
					float dx = b.Width - myLineWidths[p.Line];
					dx = b.X + p.X + (myTextAlignment == HorizontalAlignment.Center ? dx / 2 : myTextAlignment == HorizontalAlignment.Right ? dx : 0);
					int y = b.Y + p.Line * myLineHeight;
					g.DrawString(p.Text, p.Font, brush, dx, y, myFormat);
					if (p.Font.Underline) g.DrawLine(pen, dx, y + myLineHeight - 1, dx + p.Width, y + myLineHeight - 1);
				}
			}
		}
	}

	/// <summary>A label in which the text between &lt;b&gt; and &lt;/b&gt; is bold.</summary>
	public class FormattedLabel : WindowlessLabel
	{
		Font myBold, myBoldOf;

		public FormattedLabel(string text) : base(text)
		{
		}

		internal override void GetRuns(List<string> texts, List<Font> fonts)
		{
			if (myBoldOf != Font)
			{
				myBold = new Font(Font, FontStyle.Bold);
				myBoldOf = Font;
			}
			string t = Text;
			bool bold = false;
			for (int i = 0; i < t.Length; bold = !bold)
			{
				string tag = bold ? "</b>" : "<b>";
				int j = t.IndexOf(tag, i, StringComparison.Ordinal);
				if (j < 0) j = t.Length;
				texts.Add(t.Substring(i, j - i));
				fonts.Add(bold ? myBold : Font);
				i = Math.Min(t.Length, j + tag.Length);
			}
		}
	}

	public class WindowlessRectangle : WindowlessControl
	{
		Color myColor = SystemColors.ControlText;
		bool myFilled = true;

		public Color Color { get { return myColor; } set { myColor = value; Lay.Repaint(this); } }
		public bool Filled { get { return myFilled; } set { myFilled = value; Lay.Repaint(this); } }

		protected override void OnPaint(Graphics g)
		{
			Rectangle b = Bounds;
			if (myFilled)
			{
				using (Brush brush = new SolidBrush(myColor)) g.FillRectangle(brush, b);
			}
			else
			{
				using (Pen pen = new Pen(myColor)) g.DrawRectangle(pen, b.X, b.Y, b.Width - 1, b.Height - 1);
			}
		}
	}

	public class StandardBitmap
	{
		internal readonly Bitmap Bitmap;

		public StandardBitmap(Stream stream)
		{
			Bitmap = new Bitmap(stream);
		}
	}

	public class WindowlessImage : WindowlessControl
	{
		readonly StandardBitmap myBitmap;
		Stretch myStretch;

		public WindowlessImage(StandardBitmap bitmap, Stretch stretch)
		{
			myBitmap = bitmap;
			myStretch = stretch;
		}

		public Stretch Stretch { get { return myStretch; } set { myStretch = value; Changed(); } }

		/// <summary>Fill takes all the room given; Uniform the largest size of the image's shape that fits in it.</summary>
		Size Fit(Size room)
		{
			Size n = myBitmap.Bitmap.Size;
			bool wide = room.Width < Lay.Infinite, tall = room.Height < Lay.Infinite;
			if (myStretch == Stretch.Fill) return new Size(wide ? room.Width : n.Width, tall ? room.Height : n.Height);
			double sx = wide ? room.Width / (double)n.Width : double.MaxValue;
			double sy = tall ? room.Height / (double)n.Height : double.MaxValue;
			double s = Math.Min(sx, sy);
			if (s == double.MaxValue) s = 1;
			return new Size((int)(n.Width * s), (int)(n.Height * s));
		}

		protected override Size MeasureOverride(Size available)
		{
			return Fit(available);
		}

		protected override void OnPaint(Graphics g)
		{
			Rectangle b = Bounds;
			Size s = Fit(b.Size);
			g.DrawImage(myBitmap.Bitmap, b.X + (b.Width - s.Width) / 2, b.Y + (b.Height - s.Height) / 2, s.Width, s.Height);
		}
	}

	/// <summary>Shows its items, a line of text each, in its Control panel; the selected one is highlighted and scrolled into view.</summary>
	public class ItemsControl : WindowlessControl
	{
		public class ItemCollection : Collection<object>
		{
			readonly ItemsControl myOwner;
			internal ItemCollection(ItemsControl owner) { myOwner = owner; }

			protected override void InsertItem(int index, object item)
			{
				base.InsertItem(index, item);
				myOwner.Inserted(index, item);
			}

			protected override void RemoveItem(int index)
			{
				base.RemoveItem(index);
				myOwner.Removed(index);
			}

			protected override void ClearItems()
			{
				base.ClearItems();
				myOwner.Removed(-1);
			}
		}

		IWindowlessControl myControl;
		int mySelected = -1;
		internal event EventHandler ItemsChanged;

		public ItemsControl()
		{
			Items = new ItemCollection(this);
		}

		public ItemCollection Items { get; private set; }
		public bool DeselectOnFocusLost { get; set; }

		public IWindowlessControl Control
		{
			get { return myControl; }
			set
			{
				Controls.Clear();
				myControl = value;
				if (value == null) return;
				Controls.Add(value);
				value.Controls.Clear();
				for (int i = 0; i < Items.Count; i++) value.Controls.Add(Line(Items[i]));
				Highlight();
			}
		}

		public int SelectedIndex
		{
			get { return mySelected; }
			set
			{
				mySelected = value < Items.Count ? value : -1;
				Highlight();
				WindowlessControlHost host = Lay.HostOf(this);
				if (mySelected >= 0 && myControl != null && host != null) host.ScrollIntoView(myControl.Controls[mySelected].Bounds);
			}
		}

		static WindowlessLabel Line(object item)
		{
			return new WindowlessLabel(item == null ? string.Empty : item.ToString());
		}

		void Inserted(int index, object item)
		{
			if (mySelected >= index) mySelected++;
			if (myControl != null) myControl.Controls.Insert(index, Line(item));
			if (ItemsChanged != null) ItemsChanged(this, EventArgs.Empty);
		}

		void Removed(int index)
		{
			if (index < 0 || index == mySelected) mySelected = -1;
			else if (index < mySelected) mySelected--;
			if (myControl != null)
			{
				if (index < 0) myControl.Controls.Clear();
				else myControl.Controls.RemoveAt(index);
			}
			if (ItemsChanged != null) ItemsChanged(this, EventArgs.Empty);
		}

		void Highlight()
		{
			if (myControl == null) return;
			for (int i = 0; i < myControl.Controls.Count; i++)
			{
				WindowlessLabel label = myControl.Controls[i] as WindowlessLabel;
				if (label == null) continue;
				label.myForeColor = i == mySelected ? SystemColors.HighlightText : SystemColors.ControlText;
				label.BackColor = i == mySelected ? SystemColors.Highlight : Color.Empty;
			}
		}
	}
}
