using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.ComponentModel;
namespace Dialogs
{
	/// <summary>
	/// Lets the user pick an existing playlist or create one. Playlists live as elements of
	/// playlist.xml in the application folder. The result is returned through SelectedNode.
	/// </summary>
	public class PlaylistManagerForm : System.Windows.Forms.Form
	{
		
		private string playlistFolder = "";
		public string action;
		public  TreeNode SelectedNode;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Button newButton;
		private System.Windows.Forms.MainMenu mainMenu;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.TreeView playlistTreeView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Panel separatorPanel;
		private System.Windows.Forms.Label titleLabel;
		private bool firstLoad = true;
		private bool registered = true;

		public PlaylistManagerForm(bool _regi)
		{
			registered = _regi;
			
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			

			InitializeForm();
			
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
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.newButton = new System.Windows.Forms.Button();
			this.playlistTreeView = new System.Windows.Forms.TreeView();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.cancelButton = new System.Windows.Forms.Button();
			this.separatorPanel = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(11, 62);
			this.nameTextBox.Size = new System.Drawing.Size(218, 26);
			this.nameTextBox.Text = "";
			// 
			// newButton
			// 
			this.newButton.Location = new System.Drawing.Point(11, 34);
			this.newButton.Size = new System.Drawing.Size(66, 22);
			this.newButton.Text = "New";
			// 
			// playlistTreeView
			// 
			this.playlistTreeView.ImageIndex = -1;
			this.playlistTreeView.Location = new System.Drawing.Point(11, 90);
			this.playlistTreeView.SelectedImageIndex = -1;
			this.playlistTreeView.Size = new System.Drawing.Size(218, 172);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(162, 34);
			this.cancelButton.Size = new System.Drawing.Size(66, 22);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// separatorPanel
			// 
			this.separatorPanel.BackColor = System.Drawing.Color.Black;
			this.separatorPanel.Location = new System.Drawing.Point(0, 28);
			this.separatorPanel.Size = new System.Drawing.Size(240, 1);
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleLabel.ForeColor = System.Drawing.Color.Blue;
			this.titleLabel.Location = new System.Drawing.Point(12, 6);
			this.titleLabel.Size = new System.Drawing.Size(194, 22);
			this.titleLabel.Text = "Playlist Manager";
			// 
			// PlaylistManagerForm
			// 
			this.Controls.Add(this.separatorPanel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.newButton);
			this.Controls.Add(this.playlistTreeView);
			this.Menu = this.mainMenu;
			this.Text = "Tortavo ToGo";
		}
		#endregion


		/// <summary>
		/// The playlists are read here, during construction, before the Load event. playlistFolder
		/// is empty, so the path becomes the application folder plus "\playlist.xml".
		/// </summary>
		private void InitializeForm()
		{
			
			playlistFolder = "";
			this.newButton.Enabled = true;
			// Stands in for the Pocket PC title-bar OK, which picks the selected playlist.
			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.Location = new System.Drawing.Point(86, 34);
			okButton.Size = new System.Drawing.Size(66, 22);
			okButton.DialogResult = DialogResult.OK;
			this.Controls.Add(okButton);
			inputPanel= new InputPanel();
			this.newButton.Click += new EventHandler (newButton_Click);
			this.Closing += new CancelEventHandler (PlaylistManagerForm_Closing);
			LoadPlaylists();
			this.Load += new EventHandler (PlaylistManagerForm_Load);
			
			

		}

		
		/// <summary>
		/// The first press with an empty name box fills in a suggested name. A press with a name
		/// present closes the form with OK, and Closing then creates the playlist.
		/// </summary>
		private void newButton_Click(object sender, EventArgs e)
		{
			try
			{
				inputPanel.Enabled = true;
				action = "new";
				if (this.nameTextBox.Text == "")
				{
					string _name = "";
					ArrayList _al = new ArrayList();
					int _i;
					for (_i = 0; _i < this.playlistTreeView.Nodes.Count ; _i ++)
					{
						_name = this.playlistTreeView.Nodes[_i].Text  ;
						if (_name.IndexOf("Tortavo", 0) > -1)
						{
							_al.Add (_name);
						}
					}
					_al.Sort ();
					string _newName = "";
					string _nameToCheck = "";
					int _nameIndex = 0;
					bool _check = false;
					if (_al.Count > 0)
					{
						// Finds the smallest n for which no existing name contains "Tortavo n".
						// For example, given "Tortavo 0" and "Tortavo 1", the suggestion is
						// "Tortavo 2". The test is a substring match, so "Tortavo 10" also
						// counts as taking 1.
						while (_newName.Length == 0)
						{
							for (int _ialCounter = 0; _ialCounter < _al.Count; _ialCounter ++)
							{
								_nameToCheck = "Tortavo " + _nameIndex;
								if (_al [_ialCounter].ToString().IndexOf( _nameToCheck ) > -1)
								{
									_check = true;
								}
							
							}
							if (!_check)
							{
								_newName = _nameToCheck;
							}
							_nameIndex ++;
							_check = false;

						}
					}
					else
						_newName = "Tortavo 0";


					this.nameTextBox.Text = _newName;
					this.nameTextBox.Focus() ;
					this.nameTextBox.SelectAll();
					
				}
				else
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
			catch (Exception _excep)
			{
				Logger.WriteLog ("NewPlaylist:" + _excep.Message);
			}
			
		}
		/// <summary>
		/// Each element at depth 1 with attributes becomes one tree node. Its first attribute is
		/// the node text, and its full XML is kept in Tag.
		/// </summary>
		private void LoadPlaylists()
		{
			XmlReader _xmlreader = null;
			string _name ="";
			int _counter =0;
			try
			{
				this.playlistTreeView.Nodes.Clear();
				this.playlistTreeView.BeginUpdate();
				_xmlreader = new XmlTextReader (Logger.ResolveAppPath (playlistFolder + "\\playlist.xml"));
				bool _onNextNode = false;
				while ((_onNextNode && !_xmlreader.EOF) || _xmlreader.Read())
				{
					_onNextNode = false;
					
					if (_xmlreader.Depth == 1 && _xmlreader.HasAttributes)
					{
						_name = _xmlreader [0];
						this.playlistTreeView.Nodes.Add(new TreeNode(_name));
						// _counter tracks the index of the node just added. ReadOuterXml also
						// moves the reader past that element, onto the node after it.
						this.playlistTreeView.Nodes[_counter].Tag= _xmlreader.ReadOuterXml();
						_onNextNode = true;
						_counter ++;
						
					}  
					

				}
			}
			catch (FileNotFoundException _fnotfoundexcep)
			{
				Logger.WriteLog ("LoadData:" + _fnotfoundexcep.Message );	
			}
			
			catch ( Exception _excep)
			{
				Logger.WriteLog ("LoadData:" + _excep.Message );	
			}
			finally
			{
				_xmlreader.Close();
				_xmlreader = null;
				this.playlistTreeView.EndUpdate();
			}
		}

		/// <summary>
		/// Appends the XML stored on the last tree node under the document's root element, then
		/// writes the file back. Returns whether the playlist was saved.
		/// </summary>
		private bool SavePlaylist()
		{
			XmlDocument _xmlnode = null;
			bool _saved = false;
			
			try
			{
				_xmlnode = new XmlDocument ();
				_xmlnode.Load (Logger.ResolveAppPath (playlistFolder + "\\playlist.xml"));
				
				XmlNode _n = _xmlnode.DocumentElement;
				if (_n != null)
				{
					string _outerxml = this.playlistTreeView.Nodes[this.playlistTreeView.Nodes.Count - 1].Tag.ToString ();
					XmlDocumentFragment _doc = _xmlnode.CreateDocumentFragment();
					_doc.InnerXml = _outerxml;
					_n.AppendChild(_doc);
					_xmlnode.Save (Logger.ResolveAppPath (playlistFolder + "\\playlist.xml"));
					_saved = true;
				}

			}
			catch (Exception _excep)
			{
				Logger.WriteLog ("LoadData:" + _excep.Message );	
			}
			return _saved;
		}
	
		/// <summary>
		/// A cancel skips this block. For "new", a node with an empty sequence is added, saved and
		/// returned only when saved. Otherwise the tree's selection is returned. The reset below runs
		/// on every close.
		/// </summary>
		private void PlaylistManagerForm_Closing(object sender, CancelEventArgs e)
		{
			if (DialogResult.Cancel != this.DialogResult )
			{
				switch (action)
				{
					case "new":
					{
						this.playlistTreeView.Nodes.Add (this.nameTextBox.Text);
						SelectedNode = this.playlistTreeView.Nodes [this.playlistTreeView.Nodes.Count - 1];
						SelectedNode.Tag = string.Format("<playlist n=\"{0}\" action=\"0\" type=\"new\" ><seq/></playlist>", System.Security.SecurityElement.Escape(SelectedNode.Text));
						if (!SavePlaylist())
						{
							// An unsaved playlist is not handed back, as it would be lost on restart.
							this.playlistTreeView.Nodes.Remove (SelectedNode);
							SelectedNode = null;
						}
						break;
					}
					
					default:
					{
						SelectedNode = this.playlistTreeView.SelectedNode;
						break;
					}
				}
			}
			action = "";
			this.nameTextBox.Text = "";
			inputPanel.Enabled = false;
			
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			SelectedNode = null;
			this.Close();
		}

		/// <summary>
		/// The hint is shown only once per form instance, and only when the form was created with
		/// false.
		/// </summary>
		private void PlaylistManagerForm_Load(object sender, EventArgs e)
		{
			SelectedNode = null;
			if (this.firstLoad && !registered)
			{
				// Waits half a second before the message box appears.
				Thread.Sleep (500);
				MessageBox.Show ("To select a different playlist, select from the list below and click the OK.");
				firstLoad = false ;
			}
			
		}
	}
}
