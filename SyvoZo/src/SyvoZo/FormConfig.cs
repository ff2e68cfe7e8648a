using System;
using System.Drawing;
using System.Windows.Forms;
using WRAPWMPLib;

namespace SyvoZo
{
	/// <summary>
	/// The server's options: the connection (port, IP address, manual IP), the window, the debug
	/// log and the library views to build. OK saves them to ServerData; restartConnection tells
	/// the caller that a connection setting changed. On first run (dirty) OK always saves.
	/// </summary>
	public class FormConfig : Form
	{
		public IWMPPlayer4 player;
		public bool restartConnection = false;

		private readonly bool dirty;
		private TextBox textPort = new TextBox();
		private TextBox textIP = new TextBox();
		private CheckBox checkManualIP = new CheckBox();
		private CheckBox checkMinimized = new CheckBox();
		private CheckBox checkMinimizedToTray = new CheckBox();
		private CheckBox checkAutoStartUp = new CheckBox();
		private CheckBox checkDebugger = new CheckBox();
		private CheckBox checkArtistAlbum = new CheckBox();
		private CheckBox checkAlbum = new CheckBox();
		private CheckBox checkGenre = new CheckBox();
		private CheckBox checkVideo = new CheckBox();
		private CheckBox checkRadio = new CheckBox();
		private Label labelLibrary = new Label();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();

		public FormConfig(bool dirty)
		{
			this.dirty = dirty;
			InitializeComponent();
			ServerData data = ServerData.Current;
			textPort.Text = data.Port.ToString();
			textIP.Text = data.IPAddress;
			checkManualIP.Checked = data.ManualIP;
			checkMinimized.Checked = data.Minimized;
			checkMinimizedToTray.Checked = data.MinimizedToTray;
			checkAutoStartUp.Checked = data.AutoStartUp;
			checkDebugger.Checked = data.Debugger;
			checkArtistAlbum.Checked = data.ArtistAlbum;
			checkAlbum.Checked = data.Album;
			checkGenre.Checked = data.Genre;
			checkVideo.Checked = data.Video;
			checkRadio.Checked = data.Radio;
			// Hooked after the fields are filled. The library count needs player, which the caller
			// sets between construction and ShowDialog.
			Load += new EventHandler(FormConfig_Load);
		}

		private void FormConfig_Load(object sender, EventArgs e)
		{
			// Without a player the label stays empty.
			if (player != null)
				labelLibrary.Text = "Media library: " + player.mediaCollection.getAll().count + " items";
			if (dirty)
				Text = "SyvoZo Options - first run: choose the settings and press OK";
		}

		/// <summary>
		/// y advances 26 per text row and 22 per check box. Example: the text rows end at 64, the
		/// check boxes at 284, the buttons sit at 312 and the client height is 348.
		/// </summary>
		private void InitializeComponent()
		{
			int y = 12;
			AddRow("Port", textPort, ref y);
			AddRow("IP address", textIP, ref y);
			foreach (CheckBox box in new CheckBox[] { checkManualIP, checkMinimized, checkMinimizedToTray, checkAutoStartUp, checkDebugger,
				checkArtistAlbum, checkAlbum, checkGenre, checkVideo, checkRadio })
			{
				box.Location = new Point(12, y);
				box.Size = new Size(260, 20);
				Controls.Add(box);
				y += 22;
			}
			checkManualIP.Text = "Listen on this IP address only";
			checkMinimized.Text = "Start minimized";
			checkMinimizedToTray.Text = "Minimize to the tray";
			checkAutoStartUp.Text = "Start with Windows";
			checkDebugger.Text = "Debug log";
			checkArtistAlbum.Text = "Library by artist and album";
			checkAlbum.Text = "Library by album";
			checkGenre.Text = "Library by genre";
			checkVideo.Text = "Video library";
			checkRadio.Text = "Radio library";
			labelLibrary.Location = new Point(12, y);
			labelLibrary.Size = new Size(260, 20);
			Controls.Add(labelLibrary);
			y += 28;
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(116, y);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(197, y);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(284, y + 36);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "SyvoZo Options";
		}

		private void AddRow(string caption, TextBox box, ref int y)
		{
			Label label = new Label();
			label.Text = caption;
			label.Location = new Point(12, y + 3);
			label.Size = new Size(80, 20);
			box.Location = new Point(96, y);
			box.Size = new Size(176, 20);
			Controls.Add(label);
			Controls.Add(box);
			y += 26;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			int port;
			// The port must parse after trimming and lie in 1 to 65535. Otherwise the dialog stays
			// open and nothing is stored.
			if (!int.TryParse(textPort.Text.Trim(), out port) || port < 1 || port > 65535)
			{
				MessageBox.Show("The port must be a number from 1 to 65535.");
				return;
			}
			ServerData data = ServerData.Current;
			// Only the port, the IP address and the manual-IP flag count as connection changes.
			// The IP is compared trimmed, as it is stored.
			restartConnection = port != data.Port || textIP.Text.Trim() != data.IPAddress || checkManualIP.Checked != data.ManualIP;
			// Worked out before the assignments below, which would otherwise make every comparison
			// equal.
			bool changed = restartConnection || dirty
				|| checkMinimized.Checked != data.Minimized || checkMinimizedToTray.Checked != data.MinimizedToTray
				|| checkAutoStartUp.Checked != data.AutoStartUp || checkDebugger.Checked != data.Debugger
				|| checkArtistAlbum.Checked != data.ArtistAlbum || checkAlbum.Checked != data.Album
				|| checkGenre.Checked != data.Genre || checkVideo.Checked != data.Video || checkRadio.Checked != data.Radio;
			data.Port = port;
			data.IPAddress = textIP.Text.Trim();
			data.ManualIP = checkManualIP.Checked;
			data.Minimized = checkMinimized.Checked;
			data.MinimizedToTray = checkMinimizedToTray.Checked;
			data.AutoStartUp = checkAutoStartUp.Checked;
			data.Debugger = checkDebugger.Checked;
			data.ArtistAlbum = checkArtistAlbum.Checked;
			data.Album = checkAlbum.Checked;
			data.Genre = checkGenre.Checked;
			data.Video = checkVideo.Checked;
			data.Radio = checkRadio.Checked;
			// The values are copied into ServerData either way; only the file write depends on a
			// change or a first run.
			if (changed)
				data.save();
			// Setting DialogResult closes the modal dialog.
			DialogResult = DialogResult.OK;
		}
	}
}
