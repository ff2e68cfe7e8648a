using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DraroZa;

namespace TalvaTia
{
	/// <summary>
	/// The remote's playlist manager over the server's playlists in \xml\playlist.xml
	/// (&lt;playlists&gt;&lt;playlist name=.../&gt;). New, Delete and Rename put the server's
	/// command in msg and raise OnSendText at once (pl_add@name, pl_delete@name,
	/// pl_rename@old@new); OK picks the selected playlist (selectedNode), and Add To picks it and
	/// asks the caller to open the library.
	/// </summary>
	public class FormPlaylist : Form
	{
		public event sendTextDelegate OnSendText;

		public string playlistName = "";
		public TreeNode selectedNode;
		public string msg = "";
		public string DialogResultToolbar = "";

		private TextBox nameTextBox = new TextBox();
		private TreeView playlistTreeView = new TreeView();
		private Button newButton = new Button();
		private Button renameButton = new Button();
		private Button deleteButton = new Button();
		private Button okButton = new Button();
		private Button addToButton = new Button();
		private Button cancelButton = new Button();

		public FormPlaylist(string isReg)
		{
			InitializeComponent();
			Load += new EventHandler(FormPlaylist_Load);
		}

		private void InitializeComponent()
		{
			Label titleLabel = new Label();
			titleLabel.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			titleLabel.ForeColor = Color.Blue;
			titleLabel.Location = new Point(12, 6);
			titleLabel.Size = new Size(194, 22);
			titleLabel.Text = "Playlist Manager";
			Button[] buttons = { newButton, renameButton, deleteButton, okButton, addToButton, cancelButton };
			string[] captions = { "New", "Rename", "Delete", "OK", "Add To", "Cancel" };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Text = captions[i];
				buttons[i].Location = new Point(11 + (i % 3) * 74, 32 + (i / 3) * 26);
				buttons[i].Size = new Size(66, 22);
				Controls.Add(buttons[i]);
			}
			newButton.Click += new EventHandler(newButton_Click);
			renameButton.Click += new EventHandler(renameButton_Click);
			deleteButton.Click += new EventHandler(deleteButton_Click);
			okButton.Click += new EventHandler(okButton_Click);
			addToButton.Click += new EventHandler(addToButton_Click);
			cancelButton.Click += new EventHandler(cancelButton_Click);
			nameTextBox.Location = new Point(11, 86);
			nameTextBox.Size = new Size(218, 26);
			playlistTreeView.Location = new Point(11, 114);
			playlistTreeView.Size = new Size(218, 150);
			playlistTreeView.HideSelection = false;
			Controls.Add(titleLabel);
			Controls.Add(nameTextBox);
			Controls.Add(playlistTreeView);
			ClientSize = new Size(240, 272);
			Text = "Tortavo";
		}

		/// <summary>
		/// Clears the previous result so that a reused form never returns an earlier choice.
		/// </summary>
		private void FormPlaylist_Load(object sender, EventArgs e)
		{
			msg = "";
			DialogResultToolbar = "";
			selectedNode = null;
			nameTextBox.Text = "";
			LoadPlaylists();
		}

		private void LoadPlaylists()
		{
			playlistTreeView.Nodes.Clear();
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities.
				doc.XmlResolver = null;
				doc.Load(Logger.filePath("\\xml\\playlist.xml"));
				foreach (XmlElement playlist in doc.SelectNodes("/playlists/playlist"))
				{
					TreeNode node = playlistTreeView.Nodes.Add(playlist.GetAttribute("name"));
					// Preselects the playlist whose name the caller put in playlistName.
					if (node.Text == playlistName)
						playlistTreeView.SelectedNode = node;
				}
			}
			catch (Exception ex)
			{
				// On a load failure the list stays empty and the error is only logged.
				Logger.Log("FormPlaylist " + ex.Message);
			}
		}

		/// <summary>Keeps \xml\playlist.xml in step with the server after New, Rename and Delete.</summary>
		private void SavePlaylists()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// Rewrites the whole file from the tree in node order, so the file matches what
				// the tree now shows.
				doc.LoadXml("<playlists/>");
				foreach (TreeNode node in playlistTreeView.Nodes)
					((XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("playlist"))).SetAttribute("name", node.Text);
				doc.Save(Logger.filePath("\\xml\\playlist.xml"));
			}
			catch (Exception ex)
			{
				Logger.Log("FormPlaylist " + ex.Message);
			}
		}

		/// <summary>The first name "Tortavo N" that no playlist uses yet.</summary>
		private string SuggestName()
		{
			ArrayList names = new ArrayList();
			foreach (TreeNode node in playlistTreeView.Nodes)
				names.Add(node.Text);
			int index = 0;
			// For example, with "Tortavo 0" and "Tortavo 1" taken, this returns "Tortavo 2".
			while (names.Contains("Tortavo " + index))
				index++;
			return "Tortavo " + index;
		}

		private void Send(string command)
		{
			msg = command;
			if (OnSendText != null)
				OnSendText(this, EventArgs.Empty);
		}

		private void newButton_Click(object sender, EventArgs e)
		{
			// An empty name only fills in a suggestion. A second click on New creates the
			// playlist.
			if (nameTextBox.Text.Trim() == "")
			{
				nameTextBox.Text = SuggestName();
				nameTextBox.Focus();
				nameTextBox.SelectAll();
				return;
			}
			selectedNode = playlistTreeView.Nodes.Add(nameTextBox.Text.Trim());
			Send("pl_add@" + selectedNode.Text);
			SavePlaylists();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void renameButton_Click(object sender, EventArgs e)
		{
			TreeNode node = playlistTreeView.SelectedNode;
			string newName = nameTextBox.Text.Trim();
			if (node == null || newName == "" || newName == node.Text)
				return;
			// The command is sent before the node is renamed because it needs the old name. The
			// form stays open.
			Send("pl_rename@" + node.Text + "@" + newName);
			node.Text = newName;
			SavePlaylists();
			nameTextBox.Text = "";
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			TreeNode node = playlistTreeView.SelectedNode;
			if (node == null)
				return;
			// The command is sent before removal because it uses the node's text.
			Send("pl_delete@" + node.Text);
			node.Remove();
			SavePlaylists();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			selectedNode = playlistTreeView.SelectedNode;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void addToButton_Click(object sender, EventArgs e)
		{
			// The flag must be set before okButton_Click closes the form.
			DialogResultToolbar = "AddTo";
			okButton_Click(sender, e);
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			selectedNode = null;
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
