/*
 * A three-tab window shows album art with artist and album labels, a media information list and a
 * multiline lyrics box. Its display controls are public, so other code fills them directly. The
 * constructor builds the layout and then colours the tab strip black.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalvaTia
{
	/// <summary>
	/// Summary description for FormInfo.
	/// </summary>
	public class FormInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage TabAlbum;
		public System.Windows.Forms.PictureBox p_AlbumArt;
		private System.Windows.Forms.TabPage TabInfo;
		public System.Windows.Forms.ListBox listBoxInfo;
		private System.Windows.Forms.TabPage tabILyrics;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label labelArtist;
		public System.Windows.Forms.Label labelAlbum;
		public System.Windows.Forms.TextBox textBoxLyrics;
	
		public FormInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This must come after InitializeComponent, because tabControl1 stays null until that
			// method creates it.
			tabControl1.BackColor = Color.Black;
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
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.TabAlbum = new System.Windows.Forms.TabPage();
			this.labelAlbum = new System.Windows.Forms.Label();
			this.labelArtist = new System.Windows.Forms.Label();
			this.p_AlbumArt = new System.Windows.Forms.PictureBox();
			this.TabInfo = new System.Windows.Forms.TabPage();
			this.listBoxInfo = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabILyrics = new System.Windows.Forms.TabPage();
			this.textBoxLyrics = new System.Windows.Forms.TextBox();
			this.tabControl1.Controls.Add(this.TabAlbum);
			this.tabControl1.Controls.Add(this.TabInfo);
			this.tabControl1.Controls.Add(this.tabILyrics);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(234, 296);
			// 
			// TabAlbum
			// 
			this.TabAlbum.Controls.Add(this.labelAlbum);
			this.TabAlbum.Controls.Add(this.labelArtist);
			this.TabAlbum.Controls.Add(this.p_AlbumArt);
			this.TabAlbum.Location = new System.Drawing.Point(4, 4);
			this.TabAlbum.Size = new System.Drawing.Size(226, 267);
			this.TabAlbum.Text = "Album Art";
			// 
			// labelAlbum
			// 
			this.labelAlbum.Location = new System.Drawing.Point(18, 230);
			this.labelAlbum.Size = new System.Drawing.Size(200, 36);
			this.labelAlbum.Text = "Album";
			this.labelAlbum.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelArtist
			// 
			this.labelArtist.Location = new System.Drawing.Point(18, 198);
			this.labelArtist.Size = new System.Drawing.Size(200, 32);
			this.labelArtist.Text = "Artist ";
			this.labelArtist.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p_AlbumArt
			// 
			this.p_AlbumArt.Location = new System.Drawing.Point(18, 0);
			this.p_AlbumArt.Size = new System.Drawing.Size(200, 197);
			// 
			// TabInfo
			// 
			this.TabInfo.Controls.Add(this.listBoxInfo);
			this.TabInfo.Controls.Add(this.label1);
			this.TabInfo.Location = new System.Drawing.Point(4, 4);
			this.TabInfo.Size = new System.Drawing.Size(226, 267);
			this.TabInfo.Text = "Info";
			// 
			// listBoxInfo
			// 
			this.listBoxInfo.Location = new System.Drawing.Point(0, 21);
			this.listBoxInfo.Size = new System.Drawing.Size(242, 254);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(42, 2);
			this.label1.Size = new System.Drawing.Size(170, 20);
			this.label1.Text = "Media Information";
			// 
			// tabILyrics
			// 
			this.tabILyrics.Controls.Add(this.textBoxLyrics);
			this.tabILyrics.Location = new System.Drawing.Point(4, 4);
			this.tabILyrics.Size = new System.Drawing.Size(226, 267);
			this.tabILyrics.Text = "Lyrics";
			// 
			// textBoxLyrics
			// 
			this.textBoxLyrics.Multiline = true;
			this.textBoxLyrics.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxLyrics.Size = new System.Drawing.Size(242, 275);
			this.textBoxLyrics.Text = "";
			// 
			// FormInfo
			// 
			this.ClientSize = new System.Drawing.Size(234, 296);
			this.Controls.Add(this.tabControl1);
			this.Text = "TalvaTia";
		}
		#endregion
	}
}
