// A replacement for the WindowlessControls library, written from the calls that WMIPUtil makes.
// CommonControls: hosts of a native up-down, combo box and check box, and a text link.
using System.Drawing;
using System.Windows.Forms;

namespace WindowlessControls.CommonControls
{
	public delegate void CheckedChangedEventHandler(CheckBoxPresenter sender);

	/// <summary>A whole number; it takes any int, so that callers can check the range themselves.</summary>
	public class NumericUpDownControl : WindowlessControlHost
	{
		public NumericUpDownControl()
			: base(new NumericUpDown { Minimum = int.MinValue, Maximum = int.MaxValue, Width = 56 }, true, true)
		{
		}

		public int Value
		{
			get
			{
				// The text being typed counts, even before the box has taken it as its value.
				NumericUpDown box = (NumericUpDown)Native;
				int typed;
				return int.TryParse(box.Text.Trim(), out typed) ? typed : (int)box.Value;
			}
			set
			{
				NumericUpDown box = (NumericUpDown)Native;
				box.Value = value;
				box.Text = value.ToString();
			}
		}
	}

	/// <summary>An editable text with a drop-down list of its ItemsControl's items.</summary>
	public class DropdownTextControl : WindowlessControlHost
	{
		readonly ItemsControl myItems = new ItemsControl();

		public DropdownTextControl()
			: base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDown }, true, false)
		{
			myItems.ItemsChanged += delegate
			{
				ComboBox box = (ComboBox)Native;
				string text = box.Text;
				box.BeginUpdate();
				box.Items.Clear();
				foreach (object item in myItems.Items) box.Items.Add(item);
				box.EndUpdate();
				box.Text = text;
			};
		}

		public ItemsControl ItemsControl { get { return myItems; } }

		public override string Text
		{
			get { return Native == null ? base.Text : Native.Text; }
			set
			{
				if (Native == null) base.Text = value;
				else Native.Text = value;
			}
		}
	}

	/// <summary>A native check box in a layout.</summary>
	public class CheckBoxPresenter : WindowlessControlHost
	{
		public CheckBoxPresenter()
			: base(new CheckBox { AutoSize = true }, true, true)
		{
			((CheckBox)Native).CheckedChanged += delegate
			{
				if (CheckedChanged != null) CheckedChanged(this);
			};
		}

		public event CheckedChangedEventHandler CheckedChanged;

		public bool Checked
		{
			get { return ((CheckBox)Native).Checked; }
			set { ((CheckBox)Native).Checked = value; }
		}
	}

	public class CheckBoxControl : CheckBoxPresenter
	{
	}

	/// <summary>A text link; a click raises WindowlessClick.</summary>
	public class HyperlinkButton : WindowlessControlHost
	{
		public HyperlinkButton(string text)
		{
			WindowlessLabel label = new WindowlessLabel(text, new Font(WindowlessLabel.DefaultFont, FontStyle.Underline));
			label.myForeColor = Color.Blue;
			Control = label;
			HorizontalAlignment = HorizontalAlignment.Left;
			Cursor = Cursors.Hand;
		}

		public event WindowlessMouseEvent WindowlessClick;

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (WindowlessClick != null) WindowlessClick(this, new WindowlessMouseEventArgs(e));
		}
	}
}
