/*
 * Edits which library views are downloaded, which one is the default, and whether the default
 * loads at startup, all stored in a shared settings object. Load copies the stored values into the
 * controls. Click handlers keep each default radio button paired with a checked view box. Save
 * validates the boxes, writes every control back into the settings object and persists it. Nothing
 * reaches the settings object before Save, so closing any other way leaves it as it was loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Dialogs
{
	/// <summary>
	/// Chooses which library views to download and which one is the default. The default must
	/// always be one of the checked views.
	/// </summary>
	public class LibraryConfigForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label libraryLabel;
		private System.Windows.Forms.CheckBox artistAlbumSongCheckBox;
		private System.Windows.Forms.CheckBox genreArtistSongCheckBox;
		private System.Windows.Forms.CheckBox albumSongCheckBox;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Panel bottomSeparatorPanel;
		private System.Windows.Forms.Panel middleSeparatorPanel;
		private System.Windows.Forms.Panel verticalSeparatorPanel;
		private System.Windows.Forms.Label downloadLabel;
		private System.Windows.Forms.CheckBox autoLoadCheckBox;
		private System.Windows.Forms.RadioButton genreArtistSongRadioButton;
		private System.Windows.Forms.RadioButton albumSongRadioButton;
		private System.Windows.Forms.RadioButton artistAlbumSongRadioButton;
		private System.Windows.Forms.Panel topSeparatorPanel;
		private System.Windows.Forms.Label titleLabel;
		/// <summary>
		/// Held by reference rather than copied; this form writes to it only in saveButton_Click,
		/// after validation passes.
		/// </summary>
		private PelreVia.AppConfig config;
		public LibraryConfigForm(PelreVia.AppConfig appconfig)
		{
		
			InitializeComponent();
			config = appconfig;
			this.Load += new EventHandler(LibraryConfigForm_Load);
			
			// Handlers are attached in the constructor, before Load fills the controls from the
			// settings.
			this.saveButton.Click +=new EventHandler (saveButton_Click);
			// These are Click events, not CheckedChanged, so only user clicks run the guards; the
			// Checked assignments made in Load and in the radio handlers do not raise them.
			genreArtistSongCheckBox.Click +=new EventHandler(genreArtistSongCheckBox_Click);
			artistAlbumSongCheckBox.Click +=new EventHandler(artistAlbumSongCheckBox_Click);
			albumSongCheckBox.Click +=new EventHandler(albumSongCheckBox_Click);
			artistAlbumSongRadioButton.Click +=new EventHandler(artistAlbumSongRadioButton_Click);
			albumSongRadioButton.Click +=new EventHandler(albumSongRadioButton_Click);
			genreArtistSongRadioButton.Click +=new EventHandler (genreArtistSongRadioButton_Click);
			closeButton.Click +=new EventHandler(closeButton_Click);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.libraryLabel = new System.Windows.Forms.Label();
			this.artistAlbumSongCheckBox = new System.Windows.Forms.CheckBox();
			this.genreArtistSongCheckBox = new System.Windows.Forms.CheckBox();
			this.albumSongCheckBox = new System.Windows.Forms.CheckBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.genreArtistSongRadioButton = new System.Windows.Forms.RadioButton();
			this.albumSongRadioButton = new System.Windows.Forms.RadioButton();
			this.artistAlbumSongRadioButton = new System.Windows.Forms.RadioButton();
			this.bottomSeparatorPanel = new System.Windows.Forms.Panel();
			this.middleSeparatorPanel = new System.Windows.Forms.Panel();
			this.verticalSeparatorPanel = new System.Windows.Forms.Panel();
			this.downloadLabel = new System.Windows.Forms.Label();
			this.autoLoadCheckBox = new System.Windows.Forms.CheckBox();
			this.topSeparatorPanel = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			// 
			// libraryLabel
			// 
			this.libraryLabel.Location = new System.Drawing.Point(12, 42);
			this.libraryLabel.Size = new System.Drawing.Size(54, 38);
			this.libraryLabel.Text = "Default Library";
			// 
			// artistAlbumSongCheckBox
			// 
			this.artistAlbumSongCheckBox.Checked = true;
			this.artistAlbumSongCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.artistAlbumSongCheckBox.Location = new System.Drawing.Point(84, 102);
			this.artistAlbumSongCheckBox.Size = new System.Drawing.Size(148, 20);
			this.artistAlbumSongCheckBox.Text = "Artist/Album/Song";
			// 
			// genreArtistSongCheckBox
			// 
			this.genreArtistSongCheckBox.Location = new System.Drawing.Point(84, 154);
			this.genreArtistSongCheckBox.Size = new System.Drawing.Size(150, 20);
			this.genreArtistSongCheckBox.Text = "Genre/Artist/Song";
			// 
			// albumSongCheckBox
			// 
			this.albumSongCheckBox.Location = new System.Drawing.Point(84, 128);
			this.albumSongCheckBox.Size = new System.Drawing.Size(108, 22);
			this.albumSongCheckBox.Text = "Album/Song";
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(134, 232);
			this.closeButton.Size = new System.Drawing.Size(72, 22);
			this.closeButton.Text = "Close";
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(34, 232);
			this.saveButton.Size = new System.Drawing.Size(72, 22);
			this.saveButton.Text = "Save";
			// 
			// genreArtistSongRadioButton
			// 
			this.genreArtistSongRadioButton.Location = new System.Drawing.Point(24, 156);
			this.genreArtistSongRadioButton.Size = new System.Drawing.Size(16, 20);
			this.genreArtistSongRadioButton.Text = "radioButton1";
			// 
			// albumSongRadioButton
			// 
			this.albumSongRadioButton.Location = new System.Drawing.Point(24, 130);
			this.albumSongRadioButton.Size = new System.Drawing.Size(16, 20);
			// 
			// artistAlbumSongRadioButton
			// 
			this.artistAlbumSongRadioButton.Location = new System.Drawing.Point(24, 104);
			this.artistAlbumSongRadioButton.Size = new System.Drawing.Size(16, 20);
			// 
			// bottomSeparatorPanel
			// 
			this.bottomSeparatorPanel.BackColor = System.Drawing.Color.Black;
			this.bottomSeparatorPanel.Location = new System.Drawing.Point(0, 180);
			this.bottomSeparatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// middleSeparatorPanel
			// 
			this.middleSeparatorPanel.BackColor = System.Drawing.Color.Black;
			this.middleSeparatorPanel.Location = new System.Drawing.Point(0, 80);
			this.middleSeparatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// verticalSeparatorPanel
			// 
			this.verticalSeparatorPanel.BackColor = System.Drawing.Color.Black;
			this.verticalSeparatorPanel.Location = new System.Drawing.Point(70, 26);
			this.verticalSeparatorPanel.Size = new System.Drawing.Size(1, 154);
			// 
			// downloadLabel
			// 
			this.downloadLabel.Location = new System.Drawing.Point(82, 42);
			this.downloadLabel.Size = new System.Drawing.Size(160, 36);
			this.downloadLabel.Text = "Download selected Libraries";
			// 
			// autoLoadCheckBox
			// 
			this.autoLoadCheckBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.autoLoadCheckBox.Location = new System.Drawing.Point(14, 196);
			this.autoLoadCheckBox.Size = new System.Drawing.Size(250, 20);
			this.autoLoadCheckBox.Text = "Auto Load Default Library On Startup";
			// 
			// topSeparatorPanel
			// 
			this.topSeparatorPanel.BackColor = System.Drawing.Color.Black;
			this.topSeparatorPanel.Location = new System.Drawing.Point(0, 26);
			this.topSeparatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleLabel.ForeColor = System.Drawing.Color.Blue;
			this.titleLabel.Location = new System.Drawing.Point(10, 4);
			this.titleLabel.Size = new System.Drawing.Size(194, 22);
			this.titleLabel.Text = "Library Configuration";
			// 
			// LibraryConfigForm
			// 
			this.Controls.Add(this.topSeparatorPanel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.autoLoadCheckBox);
			this.Controls.Add(this.downloadLabel);
			this.Controls.Add(this.bottomSeparatorPanel);
			this.Controls.Add(this.artistAlbumSongRadioButton);
			this.Controls.Add(this.albumSongRadioButton);
			this.Controls.Add(this.genreArtistSongRadioButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.albumSongCheckBox);
			this.Controls.Add(this.genreArtistSongCheckBox);
			this.Controls.Add(this.artistAlbumSongCheckBox);
			this.Controls.Add(this.libraryLabel);
			this.Controls.Add(this.verticalSeparatorPanel);
			this.Controls.Add(this.middleSeparatorPanel);
			this.Text = "Tortavo ToGo";
		}
		#endregion


		/// <summary>
		/// Every control change made since Load is dropped here, because only saveButton_Click
		/// copies controls into the settings object.
		/// </summary>
		private void closeButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Nothing is written unless at least one view is checked. The default view is stored as 1
		/// for Artist/Album/Song, 2 for Album/Song and 3 for Genre/Artist/Song.
		/// </summary>
		private void saveButton_Click(object sender, EventArgs e)
		{
			// For example, with only Album/Song checked and its radio button selected, this stores
			// ArtistAlbum false, Album true, Genre false and DefaultLibrary 2, then saves and
			// closes.
			if (ValidateSelection ())
			{
				config.ArtistAlbum = artistAlbumSongCheckBox.Checked;
				config.Album = albumSongCheckBox.Checked;
				config.Genre = genreArtistSongCheckBox.Checked;
				config.AutoLoad = autoLoadCheckBox.Checked;
				// If no radio button is checked, the stored default stays unchanged.
				if (albumSongRadioButton.Checked)
				{
					config.DefaultLibrary = 2;
				}
				// The three radio buttons share the form as their parent, so they exclude one
				// another and at most one of these tests matches.
				if (artistAlbumSongRadioButton.Checked)
				{
					config.DefaultLibrary =1;
				}
				if (genreArtistSongRadioButton.Checked)
				{
					config.DefaultLibrary =3;
				}
				// The form closes without setting DialogResult.
				config.save();
				
				base.Close ();
			}
		}
		/// <summary>
		/// Checks only the view boxes. A selection with no default radio button checked still
		/// passes.
		/// </summary>
		private bool ValidateSelection ()
		{
			if (!genreArtistSongCheckBox.Checked && !artistAlbumSongCheckBox.Checked && !albumSongCheckBox.Checked)
			{
				MessageBox.Show ("At least one library type has to be selected");
				return false;
			}
			return true;

		}
		/// <summary>
		/// Choosing a default also checks its view, which keeps the default among the downloaded
		/// views.
		/// </summary>
		private void genreArtistSongRadioButton_Click(object sender, EventArgs e)
		{
			// Setting Checked here does not raise the check box's Click, so its guard does not
			// run. If the box was already checked, it stays checked.
			genreArtistSongCheckBox.Checked = true;
		}
		private void artistAlbumSongRadioButton_Click(object sender, EventArgs e)
		{
			artistAlbumSongCheckBox.Checked = true;
		}

		private void albumSongRadioButton_Click(object sender, EventArgs e)
		{
			albumSongCheckBox.Checked = true;
		}
		/// <summary>
		/// Click has already toggled the box. If that unchecked the current default, the box is
		/// checked again and the user is told why.
		/// </summary>
		private void genreArtistSongCheckBox_Click(object sender, EventArgs e)
		{
			// Unchecking a view that is not the default is allowed, so the last checked box can be
			// cleared here; saveButton_Click catches that case through ValidateSelection.
			if (!genreArtistSongCheckBox.Checked && genreArtistSongRadioButton.Checked)
			{
				genreArtistSongCheckBox.Checked = true;
				MessageBox.Show ("You can't uncheck the selected default library, please change the default library radio button, and try again");
			}
		}
		private void artistAlbumSongCheckBox_Click(object sender, EventArgs e)
		{
			if (!artistAlbumSongCheckBox.Checked && artistAlbumSongRadioButton.Checked)
			{
				artistAlbumSongCheckBox.Checked = true;
				MessageBox.Show ("You can't uncheck the selected default library, please change the default library radio button, and try again");
			}
		}
		private void albumSongCheckBox_Click(object sender, EventArgs e)
		{
			if (!albumSongCheckBox.Checked && albumSongRadioButton.Checked)
			{
				albumSongCheckBox.Checked = true;
				MessageBox.Show ("You can't uncheck the selected default library, please change the default library radio button, and try again");
			}
		}

		/// <summary>
		/// A stored default outside 1 to 3 leaves every radio button unchecked.
		/// </summary>
		private void LibraryConfigForm_Load(object sender, EventArgs e)
		{
			// Overwrites the designer's default, in which only Artist/Album/Song starts checked,
			// with the stored values.
			artistAlbumSongCheckBox.Checked = config.ArtistAlbum;
			albumSongCheckBox.Checked = config.Album;
			genreArtistSongCheckBox.Checked = config.Genre;
			autoLoadCheckBox.Checked = config.AutoLoad;
			if (config.DefaultLibrary == 2)
				albumSongRadioButton.Checked = true ;
			if (config.DefaultLibrary == 1)
				artistAlbumSongRadioButton.Checked = true ;
			if (config.DefaultLibrary == 3)
				genreArtistSongRadioButton.Checked = true ;

		}
	}
}
