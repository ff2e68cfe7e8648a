using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
	/// <summary>
	/// A list of playlist entries whose rows the subclass draws (DrawOwnerItem), with a strip of
	/// Play, Info, Delete and Add Music buttons below them. Clicking a row selects it; setting
	/// SelectedIndex raises SelectionChanged at once.
	/// </summary>
	public class PlaylistControlBase : Control
	{
		public event ItemEventHandler PlayClicked;
		public event ItemEventHandler ErrorInfoClicked;
		public event ItemEventHandler DeleteClicked;
		public event ItemEventHandler AddMusicClicked;
		public event SelectionHandler SelectionChanged;

		/// <summary>Rows are drawn by DrawOwnerItem when set, else as plain names.</summary>
		protected bool ownerDraw;
		/// <summary>Row height.</summary>
		protected int itemHeight = 14 * (int)ListViewMode.Medium;
		/// <summary>The entries, PlaylistEntry each.</summary>
		protected ArrayList items = new ArrayList();
		/// <summary>The row that carries the selection marker.</summary>
		protected int markedIndex = -1;

		private int selectedIndex = -1;
		private readonly VScrollBar scrollBar = new VScrollBar();
		private readonly Panel buttonPanel = new Panel();
		private readonly Button playButton = new Button();
		private readonly Button infoButton = new Button();
		private readonly Button deleteButton = new Button();
		private readonly Button addButton = new Button();

		public PlaylistControlBase()
		{
			// Painting happens only in OnPaint and into an off-screen buffer, so the background
			// erase and the row drawing can't flicker against each other.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
			BackColor = Color.White;
			Button[] buttons = { playButton, infoButton, deleteButton, addButton };
			string[] captions = { "Play", "Info", "Delete", "Add Music" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Text = captions[i];
				buttons[i].Size = new Size(i == 3 ? 70 : 50, 20);
				// Buttons sit 54 pixels apart, at x = 2, 56, 110 and 164. The wider fourth button
				// ends at 234.
				buttons[i].Location = new Point(2 + i * 54, 1);
				buttonPanel.Controls.Add(buttons[i]);
			}
			playButton.Click += delegate { Raise(PlayClicked); };
			infoButton.Click += delegate { Raise(ErrorInfoClicked); };
			deleteButton.Click += delegate { Raise(DeleteClicked); };
			addButton.Click += delegate { Raise(AddMusicClicked); };
			buttonPanel.Height = 22;
			buttonPanel.Dock = DockStyle.Bottom;
			scrollBar.Dock = DockStyle.Right;
			scrollBar.Visible = false;
			scrollBar.ValueChanged += delegate { Invalidate(); };
			// Docking is laid out from the last-added control back, so the button panel takes the
			// full bottom width and the scroll bar fills the right edge above it.
			Controls.Add(scrollBar);
			Controls.Add(buttonPanel);
		}

		public ArrayList Items
		{
			get { return items; }
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				// Any value is stored without a range check, and SelectionChanged fires even when
				// the index is unchanged.
				selectedIndex = value;
				markedIndex = value;
				ScrollTo(value);
				Invalidate();
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			}
		}

		public PlaylistEntry SelectedItem
		{
			get { return selectedIndex >= 0 && selectedIndex < items.Count ? (PlaylistEntry)items[selectedIndex] : null; }
			set
			{
				// Unlike SelectedIndex, this neither scrolls nor raises SelectionChanged. An entry
				// not in the list gives -1 and clears the selection.
				selectedIndex = markedIndex = items.IndexOf(value);
				Invalidate();
			}
		}

		public Button PlayButton
		{
			get { return playButton; }
		}

		public Button DeleteButton
		{
			get { return deleteButton; }
		}

		/// <summary>Redraws the rows after entries were added, removed or changed.</summary>
		public void RefreshItems()
		{
			// With no entries this leaves -1.
			if (selectedIndex >= items.Count)
				selectedIndex = items.Count - 1;
			UpdateScrollBar();
			Invalidate();
		}

		/// <summary>Draws one row; the subclass paints it.</summary>
		protected virtual void DrawOwnerItem(object sender, ItemPaintEventArgs e)
		{
		}

		/// <summary>The common end of a row: the selected row gets a focus rectangle.</summary>
		protected void DrawSelectionFocus(object sender, ItemPaintEventArgs e)
		{
			if (e.State == ItemState.Selected)
				e.DrawFocusRectangle();
		}

		private int VisibleRows
		{
			// Counts the whole rows that fit above the buttons, never fewer than 1. Example:
			// Height 200 and itemHeight 28 give (200 - 22) / 28 = 6.
			get { return Math.Max(1, (Height - buttonPanel.Height) / itemHeight); }
		}

		private void UpdateScrollBar()
		{
			scrollBar.Visible = items.Count > VisibleRows;
			scrollBar.Minimum = 0;
			scrollBar.LargeChange = VisibleRows;
			// A scroll bar's Value reaches at most Maximum - LargeChange + 1, so the last page
			// ends on the last entry. Example: 20 entries and 6 rows give Maximum 19 and a highest
			// Value of 14, showing rows 14 to 19.
			scrollBar.Maximum = Math.Max(0, items.Count - 1);
		}

		private void ScrollTo(int index)
		{
			UpdateScrollBar();
			if (index < 0 || !scrollBar.Visible)
				return;
			// Scrolls just far enough: scrolling up puts the row on top, scrolling down puts it at
			// the bottom. Example: with 6 rows, index 10 below the view gives Value 5.
			if (index < scrollBar.Value)
				scrollBar.Value = index;
			else if (index >= scrollBar.Value + VisibleRows)
				scrollBar.Value = Math.Min(scrollBar.Maximum, index - VisibleRows + 1);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBar();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			int first = scrollBar.Visible ? scrollBar.Value : 0;
			int width = Width - (scrollBar.Visible ? scrollBar.Width : 0);
			// A row that starts above the buttons is drawn even if it is cut off.
			for (int i = first; i < items.Count && (i - first) * itemHeight < Height - buttonPanel.Height; i++)
			{
				Rectangle bounds = new Rectangle(0, (i - first) * itemHeight, width, itemHeight);
				PlaylistEntry entry = (PlaylistEntry)items[i];
				// For the selected row, the selected state replaces the entry's own flags.
				ItemState state = i == selectedIndex ? ItemState.Selected : entry.Flags;
				ItemPaintEventArgs e = new ItemPaintEventArgs(pe.Graphics, Font, bounds, i, state, ForeColor, BackColor);
				if (ownerDraw)
					DrawOwnerItem(this, e);
				else
				{
					e.FillBackground();
					pe.Graphics.DrawString(entry.Name, Font, new SolidBrush(ForeColor), bounds);
					DrawSelectionFocus(this, e);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Finds the row under the pointer from the scroll offset. Clicks below the rows or
			// past the last entry change nothing.
			int index = (scrollBar.Visible ? scrollBar.Value : 0) + e.Y / itemHeight;
			if (e.Y < Height - buttonPanel.Height && index < items.Count)
				SelectedIndex = index;
		}

		private void Raise(ItemEventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
