using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tortavo
{
	/// <summary>
	/// The remote's library options: which views to download, the default view (a radio button per
	/// view, stored as AUTOLOAD) and auto-load on startup. Save writes them to AppConfig when at
	/// least one view is checked; a default view is always downloaded.
	/// </summary>
	public class FormLibraryConfig : Form
	{
		private static readonly string[] viewNames = { "Artist/Album/Song", "Album/Song", "Genre/Artist/Song", "Video", "Radio" };
		private readonly CheckBox[] viewCheckBoxes = new CheckBox[5];
		private readonly RadioButton[] defaultRadioButtons = new RadioButton[5];
		private CheckBox autoLoadCheckBox = new CheckBox();
		private Button saveButton = new Button();
		private Button closeButton = new Button();

		public FormLibraryConfig()
		{
			InitializeComponent();
			AppConfig config = AppConfig.Current;
			bool[] views = { config.ArtistAlbum, config.Album, config.Genre, config.Video, config.Radio };
			for (int i = 0; i < views.Length; i++)
				viewCheckBoxes[i].Checked = views[i];
			// DefaultLibrary is stored as the radio index plus 1 (see Save). Outside the AUTOLOAD
			// range, no radio is checked.
			if (config.DefaultLibrary >= (int)AUTOLOAD.ARTISTALBUM && config.DefaultLibrary <= (int)AUTOLOAD.RADIO)
				defaultRadioButtons[config.DefaultLibrary - 1].Checked = true;
			autoLoadCheckBox.Checked = config.AutoLoad;
		}

		/// <summary>
		/// The handlers keep the default view downloaded. Clicking a radio checks its view's box,
		/// and unchecking the default view's box checks it again.
		/// </summary>
		private void InitializeComponent()
		{
			Label titleLabel = new Label();
			titleLabel.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			titleLabel.ForeColor = Color.Blue;
			titleLabel.Location = new Point(10, 4);
			titleLabel.Size = new Size(194, 22);
			titleLabel.Text = "Library Configuration";
			Label libraryLabel = new Label();
			libraryLabel.Location = new Point(12, 32);
			libraryLabel.Size = new Size(60, 36);
			libraryLabel.Text = "Default Library";
			Label downloadLabel = new Label();
			downloadLabel.Location = new Point(82, 32);
			downloadLabel.Size = new Size(160, 36);
			downloadLabel.Text = "Download selected Libraries";
			Controls.AddRange(new Control[] { titleLabel, libraryLabel, downloadLabel });
			for (int i = 0; i < viewNames.Length; i++)
			{
				int view = i;
				defaultRadioButtons[i] = new RadioButton();
				defaultRadioButtons[i].Location = new Point(24, 74 + i * 24);
				defaultRadioButtons[i].Size = new Size(16, 20);
				defaultRadioButtons[i].Click += delegate { viewCheckBoxes[view].Checked = true; };
				viewCheckBoxes[i] = new CheckBox();
				viewCheckBoxes[i].Location = new Point(84, 72 + i * 24);
				viewCheckBoxes[i].Size = new Size(150, 20);
				viewCheckBoxes[i].Text = viewNames[i];
				viewCheckBoxes[i].Click += delegate
				{
					if (!viewCheckBoxes[view].Checked && defaultRadioButtons[view].Checked)
						viewCheckBoxes[view].Checked = true;
				};
				Controls.Add(defaultRadioButtons[i]);
				Controls.Add(viewCheckBoxes[i]);
			}
			autoLoadCheckBox.Location = new Point(14, 196);
			autoLoadCheckBox.Size = new Size(250, 20);
			autoLoadCheckBox.Text = "Auto Load Default Library On Startup";
			saveButton.Location = new Point(34, 226);
			saveButton.Size = new Size(72, 22);
			saveButton.Text = "Save";
			saveButton.Click += new EventHandler(saveButton_Click);
			closeButton.Location = new Point(134, 226);
			closeButton.Size = new Size(72, 22);
			closeButton.Text = "Close";
			closeButton.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { autoLoadCheckBox, saveButton, closeButton });
			ClientSize = new Size(240, 260);
			Text = "Tortavo";
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			bool any = false;
			foreach (CheckBox box in viewCheckBoxes)
				any |= box.Checked;
			if (!any)
			{
				MessageBox.Show("Select at least one library to download.");
				return;
			}
			AppConfig config = AppConfig.Current;
			config.ArtistAlbum = viewCheckBoxes[0].Checked;
			config.Album = viewCheckBoxes[1].Checked;
			config.Genre = viewCheckBoxes[2].Checked;
			config.Video = viewCheckBoxes[3].Checked;
			config.Radio = viewCheckBoxes[4].Checked;
			config.AutoLoad = autoLoadCheckBox.Checked;
			// If no radio is checked, DefaultLibrary keeps its old value. Otherwise index 3
			// (Video) is stored as 4.
			for (int i = 0; i < defaultRadioButtons.Length; i++)
				if (defaultRadioButtons[i].Checked)
					config.DefaultLibrary = i + 1;
			config.Save();
			Close();
		}
	}
}
