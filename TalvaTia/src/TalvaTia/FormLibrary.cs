/*
 * Lets the user browse a media library stored as XML files and pick items from it by checking tree
 * nodes. A library file is streamed into treeMusic with one top-level node per item; for
 * hierarchical libraries each item's children stay as raw XML in its Tag until the node is
 * selected or checked, when treeMusic_AfterSelect or treeMusicExpandSelected turns them into child
 * nodes through AddNode. While loading, setAlphaPos records the first item for each initial letter
 * in pos, posVideo or posRadio, and the letter buttons read these tables through
 * setTreeMusicSelected to jump in the tree. The playlist menu items first confirm through
 * FindChecked that something is checked, may raise OnPlaylistInfoChange, then close the form; on
 * Closed, if a node is selected, OnselectedNode is raised for each checked node with a non-empty
 * Tag and OnselectedNodeComplete once after them. The toolbar can instead close the form with a
 * request left in DialogResultToolbar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.IO;
using System.Xml;

namespace TalvaTia
{
	/// <summary>
	/// FormLibrary use to select 
	/// and load track
	/// </summary>
	public class FormLibrary : System.Windows.Forms.Form
	{

		#region Init vars & struts
		/// <summary>
		/// Public, so it can be read after the form closes: toolbar buttons 1 and 2 set it to
		/// "NowPlaying" or "PlaylistManger" right before Close, and FormLibrary_Load clears it to
		/// ""; other close paths leave it as it was.
		/// </summary>
		public string DialogResultToolbar = "";
		/// <summary>
		/// Relative folder prefixed to every library file name; DraroZa.Logger.filePath turns the
		/// combined name into the path that is opened or tested.
		/// </summary>
		private string platformPath;
		/// <summary>
		/// Together with plat_y, the point in form coordinates at which toolbar button 4 shows
		/// contextMenuSort.
		/// </summary>
		private int plat_x;
		private int plat_y;
		
		/// <summary>
		/// Matches a non-word character followed by a space; Replace swaps each match for one space
		/// when a node name becomes a playlist name, so "Hello, World" becomes "Hello World".
		/// </summary>
		private System.Text.RegularExpressions.Regex _Regex = new System.Text.RegularExpressions.Regex("\\W[ ]");
		/// <summary>
		/// Shared result flag for the checked-node walks: FindChecked and FormLibrary_Closed reset
		/// it, and CheckForChecks and checkSelected set it on finding a checked node, so the
		/// recursion reports through this field rather than only through return values.
		/// </summary>
		private bool bOnSelectedNode = false;
		/// <summary>
		/// Letter slot last jumped to by the alphabet buttons; setTreeMusicSelected advances it
		/// within a button's range so repeated taps step through that button's letters.
		/// </summary>
		private int repeater = 0;
		/// <summary>
		/// Percentage at or above which the loading label is next refreshed; starting at -1 lets
		/// the first computed value, 0 included, show.
		/// </summary>
		private int prev_percentValue = -1;
		private int percentValue = 0;
		/// <summary>
		/// Attribute holding an item's display name in the nested XML read by AddNode and the two
		/// expand methods.
		/// </summary>
		private string cName = "n";
		/// <summary>
		/// Attribute copied into a leaf node's Tag; leaves without it get an empty Tag and are
		/// skipped when checked nodes are reported.
		/// </summary>
		private string cSize = "sz";
		/// <summary>
		/// Passed unchanged to each FormPlaylist this form opens.
		/// </summary>
		string isRegi = null;
		#endregion Init vars & struts

		#region Delegate Helpers
		/// <summary>
		/// Raised once per checked node with a non-empty Tag when the form closes, with the
		/// TreeNode as first argument; OnselectedNodeComplete follows once if any was raised.
		/// </summary>
		public event selectedNodeDelegate OnselectedNode;
		public event selectedNodeDelegate OnselectedNodeComplete;
		/// <summary>
		/// Raised before the form closes by the Make new and Replace actions, with "1|" plus a
		/// playlist name or with "0|" alone.
		/// </summary>
		public event PlaylistInfoChangeDelegate OnPlaylistInfoChange;
		/// <summary>
		/// Raised by toolbar button 6 with "sendInfoID@" and the part of the selected node's Tag
		/// before its first '@'.
		/// </summary>
		public event SendTextEventHandler OnSendText;

		/// <summary>
		/// Sets the library folder and sort-menu point, then loads toolbar and tree icons from
		/// embedded resources; it needs the controls made by InitializeComponent, so the
		/// constructor calls it after that.
		/// </summary>
		private void platformSpec()
		{ 
		 	base.Width = this.Width;
			
			#region PPC2003
			platformPath = "\\xml";
			plat_x = 174;
			plat_y = 184;
			#endregion PPC2003

			#region Image List
			// Icons are added in a fixed order and the ImageIndex values assigned below refer to
			// these positions, so reordering the Add calls changes which icon each button shows.
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.sort.ico"),16,16));
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.alpha.ico"),16,16));
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.info2.ico"),16,16));
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.add.ico"),16,16));
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.play.ico"),16,16));
			imageListToolbar.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.playlist.ico"),16,16));

			// Tree icons by position: 0 for the root and items of an Artist/Album/Song load, 1 for
			// those of Album/Song and for children built by the expand methods, 2 for other loads
			// and for leaves set by AddNode.
			imageList1.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.artist.ico"),16,16));
			imageList1.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.cd.ico"),16,16));
			imageList1.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.song.ico"),16,16));

			toolBar1.ImageList = imageListToolbar;
			this.toolBarButtonSort.ImageIndex = 0;
			this.toolBarButtonAlpha.ImageIndex = 1;
			this.toolBarButtonInfo.ImageIndex = 2;
			this.toolBarButtonAddTo.ImageIndex = 3;
			this.toolBarButtonNowPlaying.ImageIndex = 4;
			this.toolBarButtonPlaylist.ImageIndex = 5;
			#endregion

			LandscapePortraitResize();

		}
		#endregion Delegate Helpers

		#region Constructor
		/// <summary>
		/// Creates the library form.
		/// </summary>
		public FormLibrary(string _isRegi)
		{
			
			isRegi = _isRegi;
			InitializeComponent();
			toolBarButtonAddTo.Enabled = false;
			
			this.platformSpec();
			this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.Load +=new EventHandler(FormLibrary_Load);
			this.Layout +=new LayoutEventHandler(FormLibrary_Layout);
			
			this.menuItemAlpha_Show.Click +=new EventHandler(menuItemAlpha_Show_Click);
			this.menuItemAlpha_Hide.Click +=new EventHandler(menuItemAlpha_Hide_Click);
			this.menuItemUncheckAll2.Click +=new System.EventHandler(this.menuItemUncheckAll_Click);
			
			// Letter tables for the three library kinds, 27 slots each; LockUIPanelSync replaces
			// them again at the start of every load.
			pos = new int[27];
			pos.SetValue(0,0);
		    
			posVideo = new int[27];
			posVideo.SetValue(0,0);
			
			posRadio = new int[27];
			posRadio.SetValue(0,0);
		    
			this.p_ab.Click +=new EventHandler(p_ab_Click);
			this.p_cde.Click +=new EventHandler(p_cde_Click);
			this.p_fgh.Click +=new EventHandler(p_fgh_Click);
			this.p_ijk.Click +=new EventHandler(p_ijk_Click);
			this.p_lmn.Click +=new EventHandler(p_lmn_Click);
			this.p_opq.Click +=new EventHandler(p_opq_Click);
			this.p_rst.Click +=new EventHandler(p_rst_Click);
			this.p_uvw.Click +=new EventHandler(p_uvw_Click);
			this.p_xyz.Click +=new EventHandler(p_xyz_Click);
			
			this.menuItemGenreSong.Click +=new EventHandler(this.menuItemGenreSong_Click);
			this.menuItemArtistAlbumSong.Click +=new EventHandler(this.menuItemArtistAlbumSong_Click);
			this.menuItemAlbumSong.Click +=new EventHandler(this.menuItemAlbumSong_Click);
			this.menuItemConfigLibrary.Click +=new EventHandler(this.menuItemConfigLibrary_Click);
			this.menuItemConfigLib2.Click +=new EventHandler(this.menuItemConfigLibrary_Click);
			
			// The menu item and the p_Load picture share one handler, which loads the library
			// chosen by AppConfig's DefaultLibrary.
			this.menuItemReload.Click +=new EventHandler(this.OnLoadLibrary);
			//button
			this.p_Load.Click +=new EventHandler(this.OnLoadLibrary);
			
			
			this.menuItemVideo.Click +=new EventHandler(this.menuItemVideo_Click);
			this.menuItemRadio.Click +=new EventHandler(this.menuItemRadio_Click);

			// Each library menu entry is enabled only if its file exists under the path resolved
			// by DraroZa.Logger.filePath.
			this.menuItemAlbumSong.Enabled = findLocalfile(platformPath +  @"\Album.xml");
			this.menuItemGenreSong.Enabled = findLocalfile(platformPath + @"\Genre.xml");
			this.menuItemArtistAlbumSong.Enabled = findLocalfile(platformPath + @"\music.xml");
			
			this.menuItemVideo.Enabled = findLocalfile(platformPath + @"\video.xml");
			this.menuItemRadio.Enabled = findLocalfile(platformPath + @"\radio.xml");
			
			// AfterSelect is not hooked here: loadTreeData attaches it once a load has finished,
			// so selecting nodes before then does not try to parse XML Tags.
			this.treeMusic.AfterCheck +=new TreeViewEventHandler(treeMusic_AfterCheck);
			
			// Checked nodes are reported from Closed, so every path that calls Close, toolbar or
			// menu, raises OnselectedNode for the current checks.
			this.Closed +=new EventHandler(FormLibrary_Closed);
			this.menuItemMakeNew.Click +=new EventHandler(this.menuItemMakeNew_Click);
			this.menuItemMakeNewRoot1.Click +=new EventHandler(this.menuItemMakeNewRoot1_Click);
			this.menuItemReplace.Click +=new EventHandler(this.menuItemReplace_Click);
			this.menuItemAppend.Click +=new EventHandler(this.menuItemAppend_Click);
			
			// The main menu's Tap-And-Hold submenu repeats the context menu's actions with the
			// same handlers.
			this.menuItemMakeNew2.Click +=new EventHandler(this.menuItemMakeNew_Click);
			this.menuItemMakeNewRoot2.Click +=new EventHandler(this.menuItemMakeNewRoot1_Click);
			this.menuItemReplace2.Click +=new EventHandler(this.menuItemReplace_Click);
			this.menuItemAppend2.Click +=new EventHandler(this.menuItemAppend_Click);
			this.treeMusic.ContextMenu = this.contextMenuLibrary;
			this.p_CreateDB.Click +=new EventHandler(this.menuItemCreate_Click);
			this.Resize +=new EventHandler(this.FormLibrary_Resize);
		}

		#endregion Constructor

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormLibrary));
			this.panelAddto = new System.Windows.Forms.Panel();
			this.panelReload = new System.Windows.Forms.Panel();
			this.p_Load = new System.Windows.Forms.PictureBox();
			this.lblUpdatingPercent = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panelCreateAndDownload = new System.Windows.Forms.Panel();
			this.lblDBPercent = new System.Windows.Forms.Label();
			this.p_CreateDB = new System.Windows.Forms.PictureBox();
			this.p_Create_BG = new System.Windows.Forms.PictureBox();
			this.panelAlpha = new System.Windows.Forms.Panel();
			this.p_xyz = new System.Windows.Forms.PictureBox();
			this.p_uvw = new System.Windows.Forms.PictureBox();
			this.p_rst = new System.Windows.Forms.PictureBox();
			this.p_opq = new System.Windows.Forms.PictureBox();
			this.p_lmn = new System.Windows.Forms.PictureBox();
			this.p_ijk = new System.Windows.Forms.PictureBox();
			this.p_fgh = new System.Windows.Forms.PictureBox();
			this.p_cde = new System.Windows.Forms.PictureBox();
			this.p_ab = new System.Windows.Forms.PictureBox();
			this.treeMusic = new System.Windows.Forms.TreeView();
			this.contextMenuLibrary = new System.Windows.Forms.ContextMenu();
			this.menuItemAppend = new System.Windows.Forms.MenuItem();
			this.menuItemReplace = new System.Windows.Forms.MenuItem();
			this.menuItemMakeNewRoot1 = new System.Windows.Forms.MenuItem();
			this.menuItemMakeNew = new System.Windows.Forms.MenuItem();
			this.menuItemUncheckAll = new System.Windows.Forms.MenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButtonAddTo = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonNowPlaying = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPlaylist = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSort = new System.Windows.Forms.ToolBarButton();
			this.contextMenuSort = new System.Windows.Forms.ContextMenu();
			this.menuItemConfigLib2 = new System.Windows.Forms.MenuItem();
			this.menuItemRadio = new System.Windows.Forms.MenuItem();
			this.menuItemVideo = new System.Windows.Forms.MenuItem();
			this.menuItemGenreSong = new System.Windows.Forms.MenuItem();
			this.menuItemAlbumSong = new System.Windows.Forms.MenuItem();
			this.menuItemArtistAlbumSong = new System.Windows.Forms.MenuItem();
			this.toolBarButtonAlpha = new System.Windows.Forms.ToolBarButton();
			this.contextMenuAlpha = new System.Windows.Forms.ContextMenu();
			this.menuItemAlpha_Hide = new System.Windows.Forms.MenuItem();
			this.menuItemAlpha_Show = new System.Windows.Forms.MenuItem();
			this.toolBarButtonInfo = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemConfigLibrary = new System.Windows.Forms.MenuItem();
			this.menuItemReload = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemAppend2 = new System.Windows.Forms.MenuItem();
			this.menuItemReplace2 = new System.Windows.Forms.MenuItem();
			this.menuItemMakeNewRoot2 = new System.Windows.Forms.MenuItem();
			this.menuItemMakeNew2 = new System.Windows.Forms.MenuItem();
			this.menuItemUncheckAll2 = new System.Windows.Forms.MenuItem();
			this.menuItemTapHelp = new System.Windows.Forms.MenuItem();
			this.imageListGo = new System.Windows.Forms.ImageList();
			// 
			// panelAddto
			// 
			this.panelAddto.BackColor = System.Drawing.Color.DimGray;
			this.panelAddto.Controls.Add(this.panelReload);
			this.panelAddto.Controls.Add(this.panelCreateAndDownload);
			this.panelAddto.Controls.Add(this.panelAlpha);
			this.panelAddto.Controls.Add(this.treeMusic);
			this.panelAddto.Size = new System.Drawing.Size(240, 270);
			// 
			// panelReload
			// 
			this.panelReload.Controls.Add(this.p_Load);
			this.panelReload.Controls.Add(this.lblUpdatingPercent);
			this.panelReload.Controls.Add(this.pictureBox1);
			this.panelReload.Location = new System.Drawing.Point(19, 100);
			this.panelReload.Size = new System.Drawing.Size(202, 84);
			// 
			// p_Load
			// 
			this.p_Load.Image = ((System.Drawing.Image)(resources.GetObject("p_Load.Image")));
			this.p_Load.Location = new System.Drawing.Point(142, 36);
			this.p_Load.Size = new System.Drawing.Size(51, 33);
			// 
			// lblUpdatingPercent
			// 
			this.lblUpdatingPercent.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblUpdatingPercent.Location = new System.Drawing.Point(16, 40);
			this.lblUpdatingPercent.Size = new System.Drawing.Size(114, 20);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 2);
			this.pictureBox1.Size = new System.Drawing.Size(202, 80);
			// 
			// panelCreateAndDownload
			// 
			this.panelCreateAndDownload.BackColor = System.Drawing.Color.White;
			this.panelCreateAndDownload.Controls.Add(this.lblDBPercent);
			this.panelCreateAndDownload.Controls.Add(this.p_CreateDB);
			this.panelCreateAndDownload.Controls.Add(this.p_Create_BG);
			this.panelCreateAndDownload.Location = new System.Drawing.Point(17, 22);
			this.panelCreateAndDownload.Size = new System.Drawing.Size(206, 78);
			this.panelCreateAndDownload.Visible = false;
			// 
			// lblDBPercent
			// 
			this.lblDBPercent.Location = new System.Drawing.Point(14, 40);
			this.lblDBPercent.Size = new System.Drawing.Size(130, 32);
			// 
			// p_CreateDB
			// 
			this.p_CreateDB.Image = ((System.Drawing.Image)(resources.GetObject("p_CreateDB.Image")));
			this.p_CreateDB.Location = new System.Drawing.Point(146, 36);
			this.p_CreateDB.Size = new System.Drawing.Size(51, 33);
			// 
			// p_Create_BG
			// 
			this.p_Create_BG.Image = ((System.Drawing.Image)(resources.GetObject("p_Create_BG.Image")));
			this.p_Create_BG.Size = new System.Drawing.Size(208, 96);
			// 
			// panelAlpha
			// 
			this.panelAlpha.BackColor = System.Drawing.Color.Green;
			this.panelAlpha.Controls.Add(this.p_xyz);
			this.panelAlpha.Controls.Add(this.p_uvw);
			this.panelAlpha.Controls.Add(this.p_rst);
			this.panelAlpha.Controls.Add(this.p_opq);
			this.panelAlpha.Controls.Add(this.p_lmn);
			this.panelAlpha.Controls.Add(this.p_ijk);
			this.panelAlpha.Controls.Add(this.p_fgh);
			this.panelAlpha.Controls.Add(this.p_cde);
			this.panelAlpha.Controls.Add(this.p_ab);
			this.panelAlpha.Location = new System.Drawing.Point(1, 0);
			this.panelAlpha.Size = new System.Drawing.Size(240, 20);
			// 
			// p_xyz
			// 
			this.p_xyz.Image = ((System.Drawing.Image)(resources.GetObject("p_xyz.Image")));
			this.p_xyz.Location = new System.Drawing.Point(200, 0);
			this.p_xyz.Size = new System.Drawing.Size(26, 20);
			// 
			// p_uvw
			// 
			this.p_uvw.Image = ((System.Drawing.Image)(resources.GetObject("p_uvw.Image")));
			this.p_uvw.Location = new System.Drawing.Point(174, 0);
			this.p_uvw.Size = new System.Drawing.Size(26, 20);
			// 
			// p_rst
			// 
			this.p_rst.Image = ((System.Drawing.Image)(resources.GetObject("p_rst.Image")));
			this.p_rst.Location = new System.Drawing.Point(152, 0);
			this.p_rst.Size = new System.Drawing.Size(22, 20);
			// 
			// p_opq
			// 
			this.p_opq.Image = ((System.Drawing.Image)(resources.GetObject("p_opq.Image")));
			this.p_opq.Location = new System.Drawing.Point(126, 0);
			this.p_opq.Size = new System.Drawing.Size(26, 20);
			// 
			// p_lmn
			// 
			this.p_lmn.Image = ((System.Drawing.Image)(resources.GetObject("p_lmn.Image")));
			this.p_lmn.Location = new System.Drawing.Point(100, 0);
			this.p_lmn.Size = new System.Drawing.Size(26, 20);
			// 
			// p_ijk
			// 
			this.p_ijk.Image = ((System.Drawing.Image)(resources.GetObject("p_ijk.Image")));
			this.p_ijk.Location = new System.Drawing.Point(78, 0);
			this.p_ijk.Size = new System.Drawing.Size(22, 20);
			// 
			// p_fgh
			// 
			this.p_fgh.Image = ((System.Drawing.Image)(resources.GetObject("p_fgh.Image")));
			this.p_fgh.Location = new System.Drawing.Point(52, 0);
			this.p_fgh.Size = new System.Drawing.Size(26, 20);
			// 
			// p_cde
			// 
			this.p_cde.Image = ((System.Drawing.Image)(resources.GetObject("p_cde.Image")));
			this.p_cde.Location = new System.Drawing.Point(26, 0);
			this.p_cde.Size = new System.Drawing.Size(26, 20);
			// 
			// p_ab
			// 
			this.p_ab.Image = ((System.Drawing.Image)(resources.GetObject("p_ab.Image")));
			this.p_ab.Size = new System.Drawing.Size(26, 20);
			// 
			// treeMusic
			// 
			this.treeMusic.CheckBoxes = true;
			this.treeMusic.ContextMenu = this.contextMenuLibrary;
			this.treeMusic.ImageList = this.imageList1;
			this.treeMusic.Location = new System.Drawing.Point(0, 20);
			this.treeMusic.Size = new System.Drawing.Size(240, 250);
			// 
			// contextMenuLibrary
			// 
			this.contextMenuLibrary.MenuItems.Add(this.menuItemAppend);
			this.contextMenuLibrary.MenuItems.Add(this.menuItemReplace);
			this.contextMenuLibrary.MenuItems.Add(this.menuItemMakeNewRoot1);
			this.contextMenuLibrary.MenuItems.Add(this.menuItemMakeNew);
			this.contextMenuLibrary.MenuItems.Add(this.menuItemUncheckAll);
			// 
			// menuItemAppend
			// 
			this.menuItemAppend.Text = "Append To current Playlist";
			// 
			// menuItemReplace
			// 
			this.menuItemReplace.Text = "Replace current Playlist ";
			// 
			// menuItemMakeNewRoot1
			// 
			this.menuItemMakeNewRoot1.Text = "Make new: current Name";
			// 
			// menuItemMakeNew
			// 
			this.menuItemMakeNew.Text = "Make new playlist...";
			// 
			// menuItemUncheckAll
			// 
			this.menuItemUncheckAll.Text = "Uncheck All";
			this.menuItemUncheckAll.Click +=new System.EventHandler(this.menuItemUncheckAll_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.toolBarButtonAddTo);
			this.toolBar1.Buttons.Add(this.toolBarButtonNowPlaying);
			this.toolBar1.Buttons.Add(this.toolBarButtonPlaylist);
			this.toolBar1.Buttons.Add(this.toolBarButton1);
			this.toolBar1.Buttons.Add(this.toolBarButtonSort);
			this.toolBar1.Buttons.Add(this.toolBarButtonAlpha);
			this.toolBar1.Buttons.Add(this.toolBarButtonInfo);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonSort
			// 
			this.toolBarButtonSort.DropDownMenu = this.contextMenuSort;
			this.toolBarButtonSort.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// contextMenuSort
			// 
			this.contextMenuSort.MenuItems.Add(this.menuItemConfigLib2);
			this.contextMenuSort.MenuItems.Add(this.menuItemRadio);
			this.contextMenuSort.MenuItems.Add(this.menuItemVideo);
			this.contextMenuSort.MenuItems.Add(this.menuItemGenreSong);
			this.contextMenuSort.MenuItems.Add(this.menuItemAlbumSong);
			this.contextMenuSort.MenuItems.Add(this.menuItemArtistAlbumSong);
			// 
			// menuItemConfigLib2
			// 
			this.menuItemConfigLib2.Text = "Configure Library Options";
			// 
			// menuItemRadio
			// 
			this.menuItemRadio.Text = "Radio";
			// 
			// menuItemVideo
			// 
			this.menuItemVideo.Text = "Video";
			// 
			// menuItemGenreSong
			// 
			this.menuItemGenreSong.Text = "Genre/Artist/Song";
			// 
			// menuItemAlbumSong
			// 
			this.menuItemAlbumSong.Text = "Album/Song";
			// 
			// menuItemArtistAlbumSong
			// 
			this.menuItemArtistAlbumSong.Text = "Artist/Album/Song";
			// 
			// toolBarButtonAlpha
			// 
			this.toolBarButtonAlpha.DropDownMenu = this.contextMenuAlpha;
			this.toolBarButtonAlpha.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// contextMenuAlpha
			// 
			this.contextMenuAlpha.MenuItems.Add(this.menuItemAlpha_Hide);
			this.contextMenuAlpha.MenuItems.Add(this.menuItemAlpha_Show);
			// 
			// menuItemAlpha_Hide
			// 
			this.menuItemAlpha_Hide.Text = "Hide Alphabet";
			// 
			// menuItemAlpha_Show
			// 
			this.menuItemAlpha_Show.Text = "Show Alphabet";
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItemConfigLibrary);
			this.menuItem1.MenuItems.Add(this.menuItemReload);
			this.menuItem1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "Library";
			// 
			// menuItemConfigLibrary
			// 
			this.menuItemConfigLibrary.Text = "Library Configure...";
			// 
			// menuItemReload
			// 
			this.menuItemReload.Text = "Load Default Library";
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItemAppend2);
			this.menuItem2.MenuItems.Add(this.menuItemReplace2);
			this.menuItem2.MenuItems.Add(this.menuItemMakeNewRoot2);
			this.menuItem2.MenuItems.Add(this.menuItemMakeNew2);
			this.menuItem2.MenuItems.Add(this.menuItemUncheckAll2);
			this.menuItem2.MenuItems.Add(this.menuItemTapHelp);
			this.menuItem2.Text = "Tap-And-Hold";
			// 
			// menuItemAppend2
			// 
			this.menuItemAppend2.Text = "Append To current Playlist";
			// 
			// menuItemReplace2
			// 
			this.menuItemReplace2.Text = "Replace current Playlist ";
			// 
			// menuItemMakeNewRoot2
			// 
			this.menuItemMakeNewRoot2.Text = "Make new: current Name";
			// 
			// menuItemMakeNew2
			// 
			this.menuItemMakeNew2.Text = "Make new playlist...";
			// 
			// menuItemUncheckAll2
			// 
			this.menuItemUncheckAll2.Text = "Uncheck All";
			// 
			// menuItemTapHelp
			// 
			this.menuItemTapHelp.Text = "Tap-and-Hold Help ";
			this.menuItemTapHelp.Click +=new System.EventHandler(this.menuItemTapHelp_Click);
			// 
			// imageListGo
			// 
			this.imageListGo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageListGo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageListGo.ImageSize = new System.Drawing.Size(51, 33);
			// 
			// FormLibrary
			// 
			this.Controls.Add(this.panelAddto);
			this.Controls.Add(this.toolBar1);
			this.Menu = this.mainMenu1;
			this.Text = "TalvaTia";
			this.toolBar1.Dock = DockStyle.Bottom;
			this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height + this.toolBar1.Height);

		}
		#endregion

		/// <summary>
		/// Dispatches on the button's position in toolBar1.Buttons, not on the button object: 0
		/// AddTo, 1 NowPlaying, 2 Playlist, 3 the separator, 4 Sort, 5 Alpha, 6 Info; inserting a
		/// button shifts every case.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			switch (toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0: //Add to Playlist
					break;
				case 1: //Now Playing
					DialogResultToolbar = "NowPlaying";
					this.Close();
					break;
				case 2: //Manage play list
					DialogResultToolbar = "PlaylistManger";
					this.Close();
					break;
				case 3:
					break;
				case 4:
					//must use context menu due to toolbar Drop down menu bug
					this.contextMenuSort.Show(this, new Point(plat_x, plat_y));
					break;
				case 5:
					ShowPanelAlpha(!panelAlpha.Visible);
					break;
				case 6:
					// Needs a handler, a selected node and a Tag; leaf Tags hold the "sz" value,
					// Video and Radio items hold their second attribute, and unexpanded items hold
					// raw XML.
					if (OnSendText != null && this.treeMusic.SelectedNode != null && this.treeMusic.SelectedNode.Tag != null)
					{
						// Split returns at least one element, so tagParts[0] is the text before
						// the first '@', or the whole Tag when there is none: a Tag "12@x" sends
						// "sendInfoID@12".
						string[] tagParts = this.treeMusic.SelectedNode.Tag.ToString().Split('@');
						if (tagParts != null && tagParts.Length > 0)
							OnSendText("sendInfoID@" + tagParts[0], new System.EventArgs());
					}
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Reports whether the file exists after mapping through DraroZa.Logger.filePath;
		/// FileInfo.Exists gives false rather than throwing for a missing file.
		/// </summary>
		private bool findLocalfile(string filename)
		{
		    System.IO.FileInfo MyFile;

		    MyFile = new System.IO.FileInfo(DraroZa.Logger.filePath(filename));
		    return (MyFile.Exists);
		}
		#region Load TreeData
		/// <summary>
		/// Expands the selected node on demand: when its Tag still holds XML from loadTreeData,
		/// each child element of that XML's root becomes a child node and AddNode builds everything
		/// beneath it; otherwise the node is just expanded. It also renames the Make new: menu
		/// items after the selection.
		/// </summary>
		private void treeMusic_AfterSelect(object sender, TreeViewEventArgs e)
		{
			string isClass = "5";
			XmlDocument xmlDoc = new XmlDocument();
			TreeNode tNode1 = null;
			
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				tNode1 = treeMusic.SelectedNode;
				setContextLibraryMenu(tNode1.Text);
				// A Tag starting with "<" marks unparsed XML; leaf Tags from "sz" and nodes
				// already expanded here (Tag "") skip parsing.
				if (tNode1.Tag != null && tNode1.Tag.ToString() != "" && tNode1.Tag.ToString().Substring(0, 1) == "<")
				{
					treeMusic.BeginUpdate();
					TreeNode tNodeXml = new TreeNode();
					xmlDoc.LoadXml(Convert.ToString(tNode1.Tag));
					// Clearing the Tag right after parsing means the XML is built once; if a later
					// step throws, the children added so far stay and the node is not parsed
					// again. The empty Tag also makes FormLibrary_Closed skip this node.
					tNode1.Tag = "";
					XmlNodeList nodeList1 = xmlDoc.DocumentElement.ChildNodes;

					// XML child i becomes tree child i, so tNode1.Nodes[i] lines up because a node
					// filled by loadTreeData has no children before this.
					for(int i=0;i<=nodeList1.Count-1;i++)
					{
						tNode1.Nodes.Add(new TreeNode(xmlDoc.DocumentElement.ChildNodes[i].Attributes.GetNamedItem(cName).InnerText));
						tNodeXml = tNode1.Nodes[i];
						tNodeXml.SelectedImageIndex = 1;
						tNodeXml.ImageIndex = 1;
						AddNode(nodeList1.Item(i), tNodeXml);

					}
					tNode1.Expand();
					treeMusic.EndUpdate();
				}
				else
					tNode1.Expand();
			
			}
			catch(Exception eX1)
			{
				treeMusic.EndUpdate();
				MessageBox.Show("LoadDataExpand: " + eX1.Message);
				DraroZa.Logger.Log(isClass + eX1.Message);
			}
			finally
			{
				xmlDoc = null;
				Cursor.Current = Cursors.Default;
			}
		}
		
		/// <summary>
		/// Puts the cleaned selection name into both Make new: items, e.g. "Hello, World" shows as
		/// "Make new playlist: Hello World".
		/// </summary>
		private void setContextLibraryMenu(string Name)
		{
			menuItemMakeNewRoot1.Text = "Make new playlist: " + _Regex.Replace(Name, " ");
			menuItemMakeNewRoot2.Text = menuItemMakeNewRoot1.Text;
		}
		/// <summary>
		/// Same expansion as treeMusic_AfterSelect for a given node, used when a node is checked
		/// rather than selected; the menu text is left alone and the Tag becomes null instead of
		/// "".
		/// </summary>
		private void treeMusicExpandSelected(TreeNode myNode)
		{
			string isClass = "5";
			XmlDocument xmlDoc = new XmlDocument();
			
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Tests length instead of a leading "<"; both callers pass only nodes whose Tag
				// starts with "<", and even an empty wrapper "<albums></albums>" is 17 characters.
				if (myNode.Tag != null && myNode.Tag.ToString().Length > 10 )
				{
					treeMusic.BeginUpdate();
					TreeNode tNodeXml = new TreeNode();
					xmlDoc.LoadXml(Convert.ToString(myNode.Tag));
					myNode.Tag = null;
					XmlNodeList nodeList1 = xmlDoc.DocumentElement.ChildNodes;

					for(int i=0;i<=nodeList1.Count-1;i++)
					{
						myNode.Nodes.Add(new TreeNode(xmlDoc.DocumentElement.ChildNodes[i].Attributes.GetNamedItem(cName).InnerText));
						tNodeXml = myNode.Nodes[i];
						tNodeXml.SelectedImageIndex = 1;
						tNodeXml.ImageIndex = 1;
						AddNode(nodeList1.Item(i), tNodeXml);

					}
					myNode.Expand();
					treeMusic.EndUpdate();
				}
				else
					myNode.Expand();

			}
			catch(Exception eX1)
			{
				treeMusic.EndUpdate();
				MessageBox.Show("LoadDataExpand: " + eX1.Message);
				DraroZa.Logger.Log(isClass + eX1.Message);
			}
			finally
			{
				xmlDoc = null;
				Cursor.Current = Cursors.Default;
			}
		}
		private void OnLoadLibrary(object sender, EventArgs e)
		{
			loadDefaultLibrary();
			// panelReload stays visible only if the tree has no nodes at all after loading.
			panelReload.Visible = (treeMusic.Nodes.Count == 0);
		}
		private void menuItemReload_Click(object sender, System.EventArgs e)
		{
			loadDefaultLibrary();
			panelReload.Visible = (treeMusic.Nodes.Count == 0);
		}

		/// <summary>
		/// Maps AppConfig's DefaultLibrary to a file and root label: 2 Album, 3 Genre, 4 video, 5
		/// radio, any other value music.xml with Artist/Album/Song. defaultLibraryPath must keep
		/// the same mapping, since it decides whether the reload controls are enabled.
		/// </summary>
		private void loadDefaultLibrary()
		{
			if (Tortavo.AppConfig.Current.DefaultLibrary == 2)
				loadTreeData(platformPath + @"\Album.xml", "Album/Song");
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 3)
				loadTreeData(platformPath + @"\Genre.xml", "Genre/Artist/Song");
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 4)
				loadTreeData(platformPath + @"\video.xml", "Video");
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 5)
				loadTreeData(platformPath + @"\radio.xml", "Radio");
			else
				loadTreeData(platformPath + @"\music.xml", "Artist/Album/Song");
		}

		private string defaultLibraryPath()
		{
			if (Tortavo.AppConfig.Current.DefaultLibrary == 2)
				return platformPath + @"\Album.xml";
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 3)
				return platformPath + @"\Genre.xml";
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 4)
				return platformPath + @"\video.xml";
			else if (Tortavo.AppConfig.Current.DefaultLibrary == 5)
				return platformPath + @"\radio.xml";
			else
				return platformPath + @"\music.xml";
		}

		private void AddToPlaylist(TreeNode myTreeNode)
		{
			if (myTreeNode.GetNodeCount(false) >= 1)
			{
			  for (int i1 = 0; i1 < myTreeNode.GetNodeCount(false); i1++)
			    AddToPlaylist(myTreeNode.Nodes[i1]);
			}
			else
				MessageBox.Show("need code fix");
		}

		/// <summary>
		/// Recursively mirrors an XML subtree: an element with children gets one tree child per
		/// child node, named from its "n" attribute, and a childless element becomes a leaf with
		/// Tag set to its "sz" value or "" and icon 2. Intermediate nodes made here keep the
		/// default icon.
		/// </summary>
		private void AddNode(XmlNode inXmlNode, TreeNode inTreeNode)
		{
			if (inXmlNode.HasChildNodes)
			{
				XmlNode newXmlNode;
				XmlNodeList nodeList = inXmlNode.ChildNodes;
				for(int i=0;i<nodeList.Count;i++)
				{
				    newXmlNode = inXmlNode.ChildNodes[i];

				    // Each child must be an element with an "n" attribute; otherwise GetNamedItem
				    // or Attributes gives null, InnerText throws, and the calling expand method
				    // shows and logs the error.
				    TreeNode inTreeNewTreeNode = new TreeNode(newXmlNode.Attributes.GetNamedItem(cName).InnerText);
					inTreeNode.Nodes.Add(inTreeNewTreeNode);
				    AddNode(newXmlNode,inTreeNewTreeNode);
				}

			}
			else
			{
			    XmlNode Xmltype = inXmlNode.Attributes.GetNamedItem(cSize);
			    string fileType = "";
			    if (Xmltype != null)
			    	fileType = Xmltype.InnerText;
			    else
			    	fileType = "";
			    inTreeNode.Tag = fileType;
				// The text is set again from "n", which for nodes created above repeats the name
				// they were given.
				inTreeNode.Text = inXmlNode.Attributes.GetNamedItem(cName).InnerText ;
				inTreeNode.SelectedImageIndex = 2;
				inTreeNode.ImageIndex = 2;
			}

		}
		/// <summary>
		/// Streams a library file into a fresh tree under one root node labelled root, one child
		/// per depth-1 element. Hierarchical libraries keep each child's inner XML in its Tag for
		/// later expansion; Video and Radio store the element's second attribute. Letter positions
		/// and a percent label are updated as items arrive, and selection handling is reattached at
		/// the end.
		/// </summary>
		private void loadTreeData( string fileName, string root )
		{
			XmlTextReader xmlTR=null;
			int startTime = Environment.TickCount;
			int EndTime, TimeDif;
			string isClass = "1";

			try
			{
				// Detached during loading so adding nodes does not run the expansion handler;
				// removing a new delegate works because delegates compare by target and method,
				// and removing first keeps repeated loads from attaching it twice. After a load
				// that throws it stays detached until a later load completes.
				treeMusic.AfterSelect-=new TreeViewEventHandler(treeMusic_AfterSelect);
				LockUIPanelSync("beginloadData");
				xmlTR = new XmlTextReader(DraroZa.Logger.filePath( fileName ));
				int imageIndex = 0;
				// The root label picks the icon for the root and its items: 0 or 1 for the two
				// Artist and Album layouts, 2 for Genre, Video and Radio.
				if (root == "Artist/Album/Song")
					imageIndex = 0;
				else if(root == "Album/Song")
					imageIndex = 1;
				else
					imageIndex = 2;

				treeMusic.BeginUpdate();
				// Old nodes go before the read starts, so a file that cannot be read leaves only
				// the root label node.
				treeMusic.Nodes.Clear();
				
				TreeNode artist = new TreeNode(root);
				artist.ImageIndex = imageIndex;
				artist.SelectedImageIndex = imageIndex;
				
				treeMusic.Nodes.Add( artist );
				TreeNode _theNode = treeMusic.Nodes[0];
				int rootStart = 0;
				prev_percentValue=-1;
				percentValue = 0;
				double ItemTotalCount=0;
				bool onNextNode = false;
				// Read is skipped on the pass after ReadInnerXml, which already left the reader on
				// the next node; calling Read there would step past that node, which may be the
				// next item's start tag.
				while( (onNextNode && !xmlTR.EOF) || xmlTR.Read())
				{
					onNextNode = false;
					//get header for count
					if (xmlTR.Depth == 0 && xmlTR.HasAttributes)
						ItemTotalCount=Convert.ToDouble(xmlTR["count"]);
					// Each depth-1 element with attributes becomes one item, named by its first
					// attribute by position whatever that attribute is called; Video and Radio
					// items need a second attribute too, or xmlTR[1] throws and the load stops.
					if(xmlTR.Depth == 1 && xmlTR.HasAttributes)
					{
						string Item = xmlTR[0].ToString();
							_theNode.Nodes.Add(new TreeNode(Item));
						// Video and Radio fill their own letter tables; every other root label
						// fills pos.
						setAlphaPos(Item, root == "Video" || root == "Radio" ? root : "Music", rootStart);
						// Hierarchical libraries keep each item's children as raw XML in the Tag,
						// wrapped in <albums> to form a single document that treeMusic_AfterSelect
						// parses on first selection. ReadInnerXml also moves the reader past the
						// element, onto the node after it, so its children are not seen at depth 2
						// by this loop.
						if (root == "Artist/Album/Song" || root == "Album/Song" || root == "Genre/Artist/Song")
						{
							_theNode.Nodes[rootStart].Tag = ("<albums>" + xmlTR.ReadInnerXml() + "</albums>");
							onNextNode = true;
						}
						else
							_theNode.Nodes[rootStart].Tag = xmlTR[1].ToString();
						_theNode.Nodes[rootStart].ImageIndex = imageIndex;
						_theNode.Nodes[rootStart].SelectedImageIndex = imageIndex;
						rootStart++;
						if (ItemTotalCount != 0)
						{
							// Percent of items read so far, e.g. with count 200: item 1 gives 0.5,
							// rounded to 0 by Convert.ToInt16, and item 10 gives 5.
							percentValue = Convert.ToInt16((Convert.ToDouble(rootStart)/ItemTotalCount)*100);
							if (percentValue >=prev_percentValue)
							{
								// The next refresh waits for 5 points more, so with count 200 the
								// label shows 0, 5, 10 and so on instead of redrawing per item.
								prev_percentValue = percentValue + 5;
								lblUpdatingPercent.Text = "Loading: " + percentValue.ToString() + " %";
								panelReload.Refresh();
								lblUpdatingPercent.Refresh();
							}
						}
					}
				}
				treeMusic.AfterSelect+=new TreeViewEventHandler(treeMusic_AfterSelect);
				LockUIPanelSync("endloadData");
			}
			catch(System.IO.FileNotFoundException)
			{
				// A missing library file ends the load here; the tree keeps only its root node.
				MessageBox.Show("Music library not found, re-create library and try again");
				DraroZa.Logger.Log("Database not found, re-create database and try again");
				// Leaves the reload controls disabled.
				LockUIPanelSync("failloadData");
			}
			catch(Exception exc)
			{
				DraroZa.Logger.Log(isClass + exc.Message); 
				MessageBox.Show("LoadData:" +exc.Message);
			}
			finally
			{
				// EndUpdate pairs with BeginUpdate above and runs after success and failure alike.
				treeMusic.EndUpdate();
				xmlTR.Close();
				xmlTR = null;

			}
			EndTime = Environment.TickCount;
			TimeDif = startTime - EndTime;
		}
		/// <summary>
		/// Loader that reads the whole file into an XmlDocument instead of streaming: each child of
		/// the root element, named by its "n" attribute, gets its inner XML wrapped in
		/// &lt;albums&gt; as a Tag and its letter recorded in pos.
		/// </summary>
		private void loadTreeData2( string fileName, string root )
		{
			XmlTextReader xmlTR=null;
			int startTime = Environment.TickCount;
			int EndTime, TimeDif;
			string isClass = "1";
			
			try
			{
				treeMusic.AfterSelect-=new TreeViewEventHandler(treeMusic_AfterSelect);
				LockUIPanelSync("beginloadData");
				
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(DraroZa.Logger.filePath( fileName));
				// This reader is only closed in finally; the nodes come from xmlDoc.
				xmlTR = new XmlTextReader(DraroZa.Logger.filePath( fileName ));
				int imageIndex = 0;
				if (root == "Artist/Album/Song")
					imageIndex = 0;
				else if(root == "Album/Song")
					imageIndex = 1;
				else
					imageIndex = 2;

				treeMusic.BeginUpdate();
				treeMusic.Nodes.Clear();
				
				TreeNode artist = new TreeNode(root);
				artist.ImageIndex = imageIndex;
				artist.SelectedImageIndex = imageIndex;
				
				treeMusic.Nodes.Add( artist );
				TreeNode _theNode = treeMusic.Nodes[0];
				prev_percentValue=-1;
				percentValue = 0;
				// Progress here divides by this fixed total rather than a count read from the
				// file, and by the zero-based i, so the first item shows 0 %.
				double ItemTotalCount=310;
				XmlNodeList nodeList1 = xmlDoc.DocumentElement.ChildNodes;

				for(int i=0;i<=nodeList1.Count-1;i++)
				{
						string Item = xmlDoc.DocumentElement.ChildNodes[i].Attributes.GetNamedItem(cName).InnerText ;
							_theNode.Nodes.Add(Item);
						setAlphaPos(Item, "Music", i);
							_theNode.Nodes[i].Tag = ("<albums>" + nodeList1[i].InnerXml + "</albums>");
						_theNode.Nodes[i].ImageIndex = imageIndex;
						_theNode.Nodes[i].SelectedImageIndex = imageIndex;
						if (ItemTotalCount != 0)
						{
							percentValue = Convert.ToInt16((Convert.ToDouble(i)/ItemTotalCount)*100);
							if (percentValue >=prev_percentValue)
							{
								prev_percentValue = percentValue + 5;
								lblUpdatingPercent.Text = "Loading : " + percentValue.ToString() + " %";
								panelReload.Refresh();
								lblUpdatingPercent.Refresh();
							}
						}


				}
				treeMusic.AfterSelect+=new TreeViewEventHandler(treeMusic_AfterSelect);
				
				LockUIPanelSync("endloadData");
			}
			catch(System.IO.FileNotFoundException)
			{
				MessageBox.Show("Music library not found, re-create library and try again");
				DraroZa.Logger.Log("Database not found, re-create database and try again");
				LockUIPanelSync("failloadData");
			}
			catch(Exception exc)
			{
				DraroZa.Logger.Log(isClass + exc.Message);
				MessageBox.Show("LoadData:" +exc.Message);
			}
			finally
			{
				treeMusic.EndUpdate();
				xmlTR.Close();
				xmlTR = null;
			}
			EndTime = Environment.TickCount;
			TimeDif = startTime - EndTime;
		}
		/// <summary>
		/// Updates the loading panel for a stage name, then sets p_Load and menuItemReload. They
		/// end up enabled only for "endloadData" or an unrecognised stage, and then only if the
		/// default library file exists; "endCreate", "beginloadData" and "failloadData" disable
		/// them.
		/// </summary>
		private void LockUIPanelSync(string msg)
		{
			bool doRestUIPanel = true;
			switch(msg)
			{
				case "endCreate": 
					lblDBPercent.Text="Creating Library: Completed";
					doRestUIPanel = false;
					break;
				case "beginloadData":
					this.Refresh();
					this.panelReload.BringToFront();
					panelReload.Visible = true;
					lblUpdatingPercent.Text="Loading Music: 0 %";
					doRestUIPanel = false;
					this.panelReload.Refresh();
					// The letter tables are replaced with fresh 27-slot arrays. Slot 0 is unused by
					// setAlphaPos.
					pos = new int[27];
					pos.SetValue(0,0);
					posVideo = new int[27];
					posRadio = new int[27];
					break;
				case "failloadData":
					lblUpdatingPercent.Text="Library not found!";
					doRestUIPanel = false;
					break;
				case "endloadData":
					panelReload.BringToFront();
					lblUpdatingPercent.Text="Music: Completed";
					panelReload.Hide();
					break;
				default:
					break;
			}
			// The check uses defaultLibraryPath, not the file just loaded, so after loading Video
			// the reload controls follow the default library's file.
			System.IO.FileInfo MyFile = new System.IO.FileInfo(DraroZa.Logger.filePath( defaultLibraryPath()));
			
			if  (MyFile.Exists && doRestUIPanel != false)
			{
				this.p_Load.Enabled = true;
				this.menuItemReload.Enabled = true;
			}
			else
			{
				this.p_Load.Enabled = false;
				this.menuItemReload.Enabled = false;
			}
		}
		#endregion Load TreeData

		#region actions
		private void menuItemArtistAlbumSong_Click(object sender, EventArgs e)
		{
			this.loadTreeData(platformPath + @"\music.xml", "Artist/Album/Song");
		}
		private void menuItemAlbumSong_Click(object sender, EventArgs e)
		{
			this.loadTreeData(platformPath + @"\Album.xml", "Album/Song");
		}
		private void menuItemGenreSong_Click(object sender, EventArgs e)
		{
			this.loadTreeData(platformPath + @"\Genre.xml", "Genre/Artist/Song");
		}
		/// <summary>
		/// Blocks until the configuration dialog is dismissed; the tree is not reloaded afterwards.
		/// </summary>
		private void menuItemConfigLibrary_Click(object sender, EventArgs e)
		{
			Tortavo.FormLibraryConfig frmConfig = new Tortavo.FormLibraryConfig();
			frmConfig.ShowDialog();
			frmConfig.Close();
		}
		#endregion actions

		#region Alpha Panel
		private void menuItemAlpha_Show_Click(object sender, EventArgs e)
		{
			ShowPanelAlpha(true);
		}		
		private void menuItemAlpha_Hide_Click(object sender, EventArgs e)
		{
			ShowPanelAlpha(false);
		}
		/// <summary>
		/// Brings panelAddto to the front, then gives the tree the 20-pixel strip of the letter
		/// buttons when they hide, or moves it below them when they show, at a fixed width of 240.
		/// </summary>
		private void ShowPanelAlpha(bool visible)
		{
			panelAddto.BringToFront();
			panelAlpha.Visible = visible;
			if (panelAlpha.Visible)
				treeMusic.Bounds = new Rectangle(0, 20, 240, 250);
			else
				treeMusic.Bounds = new Rectangle(0, 0, 240, 270);
		}
		#endregion Alpha Panel
		#region Alpha buttons
		/// <summary>
		/// Jumps to the first top-level item whose name starts with a letter in slots min..max of
		/// the current library's table. Each call first updates repeater so taps on the same button
		/// step through its letters. If no node is selected yet, the call only selects the root
		/// node. Errors, such as a FullPath shorter than five characters, are logged and ignored.
		/// </summary>
		private void setTreeMusicSelected(int min, int max)
		{
			try
			{
				#region Initialize values
					// Every library keeps its items under the single root node at index 0.
					int XMLMusic = 0;
					int XMLVideo = 0;
					int XMLRadio = 0;
					int pos1 = 0;
				#endregion Initialize values
				// Cycling, e.g. p_cde (3, 5) after another button: repeater becomes 3 and the
				// search starts at c; the next tap makes it 4 (d), the next 5 (e), and the next
				// falls back to 3 because 5 is not below max.
				if (repeater >= min && repeater < max)
				{
					repeater++;
					min = repeater;
				}
				else
					repeater = min;
				
				// The else belongs to the inner if: with nodes present, an empty selection selects
				// the root, otherwise the switch runs.
				if (treeMusic.Nodes.Count > 0)
					if (treeMusic.SelectedNode == null)
						treeMusic.SelectedNode = treeMusic.Nodes[0];
					else
				switch(treeMusic.SelectedNode.FullPath.Substring(0, 5))
				{
					// FullPath starts with the root label, so its first five characters name the
					// library; the Artist, Album and Genre trees share pos.
					case "Artis":
					case "Album":
					case "Genre":
						// Slot 0 is never written, so pos[0] is 0 and this picks the first item;
						// p_ab reaches it whenever repeater falls back to 0.
						if (min == 0)
							treeMusic.SelectedNode = treeMusic.Nodes[XMLMusic].Nodes[pos[min]];
						else
						{
							
							// Scans from min through max inclusive and takes the first letter
							// present, so a tap meant for d with no d items lands on e; table
							// values are index plus one, hence the -1.
							for (pos1 = min; pos1 <=max; pos1++)
							{
								if (!pos[pos1].Equals(0))
								{
									treeMusic.SelectedNode = treeMusic.Nodes[XMLMusic].Nodes[pos[pos1] - 1];
									break;
								}
							}
						}
						break;
					case "Music":
						if (min == 0)
							treeMusic.SelectedNode = treeMusic.Nodes[XMLMusic].Nodes[pos[min]];
						else
						{
							
							for (pos1 = min; pos1 <=max; pos1++)
							{
								if (!pos[pos1].Equals(0))
								{
									treeMusic.SelectedNode = treeMusic.Nodes[XMLMusic].Nodes[pos[pos1] - 1];
									break;
								}
							}
						}
						break;
					case "Video":
						if (min == 0)
							treeMusic.SelectedNode = treeMusic.Nodes[XMLVideo].Nodes[posVideo[min]];
						else
						{
							
							for (pos1 = min; pos1 <=max; pos1++)
							{
								if (!posVideo[pos1].Equals(0))
								{
									treeMusic.SelectedNode = treeMusic.Nodes[XMLVideo].Nodes[posVideo[pos1] - 1];
									break;
								}
							}
						}
						break;
					case "Radio":
						if (min == 0)
							treeMusic.SelectedNode = treeMusic.Nodes[XMLRadio].Nodes[posRadio[min]];
						else
						{							
							for (pos1 = min; pos1 <=max; pos1++)
							{
								if (!posRadio[pos1].Equals(0))
								{
									treeMusic.SelectedNode = treeMusic.Nodes[XMLRadio].Nodes[posRadio[pos1] - 1];
									break;
								}
							}
						}
						break;
					default:
						break;
				}
			}
			catch(Exception exAlphaPanelInput )
			{
				DraroZa.Logger.Log("alpa" + exAlphaPanelInput.Message);
			}
			
		}

		/// <summary>
		/// Each letter button passes three consecutive slots: slot 0 with a and b here, then c..e
		/// as 3..5 and so on up to x..z as 24..26.
		/// </summary>
		private void p_ab_Click(object sender, EventArgs e)
		{
			int min = 0;
			int max = 2;
			setTreeMusicSelected(min, max);
		}

		private void p_cde_Click(object sender, EventArgs e)
		{
			int min = 3;
			int max = 5;
			setTreeMusicSelected(min, max);
		}

		private void p_fgh_Click(object sender, EventArgs e)
		{
			int min = 6;
			int max = 8;
			setTreeMusicSelected(min, max);
		}

		private void p_ijk_Click(object sender, EventArgs e)
		{
			int min = 9;
			int max = 11;
			setTreeMusicSelected(min, max);
		}

		private void p_lmn_Click(object sender, EventArgs e)
		{	
			int min = 12;
			int max = 14;
			setTreeMusicSelected(min, max);
		}

		private void p_opq_Click(object sender, EventArgs e)
		{
			int min = 15;
			int max = 17;
			setTreeMusicSelected(min, max);
		}

		private void p_rst_Click(object sender, EventArgs e)
		{
			int min = 18;
			int max = 20;
			setTreeMusicSelected(min, max);
		}

		private void p_uvw_Click(object sender, EventArgs e)
		{
			int min = 21;
			int max = 23;
			setTreeMusicSelected(min, max);
		}

		private void p_xyz_Click(object sender, EventArgs e)
		{
			int min = 24;
			int max = 26;
			setTreeMusicSelected(min, max);
		}
		
		#endregion Alpha buttons

		#region Search Pos
		/// <summary>
		/// Stores the first top-level index seen for a letter, plus one, since 0 counts as unset;
		/// later items with the same letter never overwrite it.
		/// </summary>
		private void setalphaPosLetter(int index, string type, int posIn)
		{
			switch(type)
			{
				case "Music":
					if (pos.GetValue(index).Equals(0))
						pos.SetValue(posIn + 1, index);
					break;
				case "Video":
					if (posVideo.GetValue(index).Equals(0))
						posVideo.SetValue(posIn + 1, index);
					break;
				case "Radio":
					if (posRadio.GetValue(index).Equals(0))
						posRadio.SetValue(posIn + 1, index);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Records item posIn under the slot for its lowercased first character, a as 1 through z
		/// as 26; names starting with anything else, and empty names, are not recorded. E.g.
		/// "Bravo" as item 4 in an empty table sets pos[2] to 5, which setTreeMusicSelected turns
		/// back into Nodes[4].
		/// </summary>
		private void setAlphaPos(string Item, string type, int posIn)
		{
			if (Item != "")
			{
				string defaultPos = Item.Substring(0, 1).ToLower();
				switch(defaultPos)
				{
					case "a":
						setalphaPosLetter(1, type, posIn);
						return;
					case "b":
						setalphaPosLetter(2, type, posIn);
						return;
					case "c":
						setalphaPosLetter(3, type, posIn);
						return;
					case "d":
						setalphaPosLetter(4, type, posIn);
						return;
					case "e":
						setalphaPosLetter(5, type, posIn);
						return;
					case "f":
						setalphaPosLetter(6, type, posIn);
						return;
					case "g":
						setalphaPosLetter(7, type, posIn);
						return;
					case "h":
						setalphaPosLetter(8, type, posIn);
						return;
					case "i":
						setalphaPosLetter(9, type, posIn);
						return;
					case "j":
						setalphaPosLetter(10, type, posIn);
						return;
					case "k":
						setalphaPosLetter(11, type, posIn);
						return;
					case "l":
						setalphaPosLetter(12, type, posIn);
						return;
					case "m":
						setalphaPosLetter(13, type, posIn);
						return;
					case "n":
						setalphaPosLetter(14, type, posIn);
						return;
					case "o":
						setalphaPosLetter(15, type, posIn);
						return;
					case "p":
						setalphaPosLetter(16, type, posIn);
						return;
					case "q":
						setalphaPosLetter(17, type, posIn);
						return;
					case "r":
						setalphaPosLetter(18, type, posIn);
						return;
					case "s":
						setalphaPosLetter(19, type, posIn);
						return;
					case "t":
						setalphaPosLetter(20, type, posIn);
						return;
					case "u":
						setalphaPosLetter(21, type, posIn);
						return;
					case "v":
						setalphaPosLetter(22, type, posIn);
						return;
					case "w":
						setalphaPosLetter(23, type, posIn);
						return;
					case "x":
						setalphaPosLetter(24, type, posIn);
						return;
					case "y":
						setalphaPosLetter(25, type, posIn);
						return;
					case "z":
						setalphaPosLetter(26, type, posIn);break;
					default:
						break;
				}
			}
		}
		#endregion Set Alpha
		#region Form Events
		// On the device the toolbar sits in the command bar below the client area: here it docks
		// at the bottom, stays in front and the window grows by its height.
		private void FormLibrary_Layout(object sender, LayoutEventArgs e)
		{
			toolBar1.BringToFront();
		}

		#region FormLibrary_Load
		/// <summary>
		/// Clears any earlier toolbar request, loads the default library if AutoLoad is on and the
		/// tree is empty, otherwise brings panelReload to the front, then clears all checks and
		/// sets the reload controls from the default file's existence.
		/// </summary>
		private void FormLibrary_Load(object sender, System.EventArgs e)
		{
			DialogResultToolbar = "";
			if (Tortavo.AppConfig.Current.AutoLoad )
				if (treeMusic.Nodes.Count == 0)
				{
					loadDefaultLibrary( );
					treeMusic.BringToFront();
				}
				else
					panelReload.BringToFront();
			else
				panelReload.BringToFront();
			
			
			// The unchecking runs only when a node is selected; each change fires AfterCheck with
			// an Unknown action, which that handler ignores.
			if (this.treeMusic.SelectedNode != null )
			{
				foreach(TreeNode baseNode in this.treeMusic.Nodes)
				{
					baseNode.Checked= false;
					uncheckSelected( baseNode );
				}
			}
			// Same rule as the end of LockUIPanelSync after a completed load.
			if (System.IO.File.Exists( DraroZa.Logger.filePath( defaultLibraryPath() ) ) )
			{
				this.p_Load.Enabled = true;
				this.menuItemReload.Enabled = true;
			}
			else
			{
				this.p_Load.Enabled = false;
				this.menuItemReload.Enabled = false;
			}			
			Cursor.Current = Cursors.Default;
		}
		#endregion FormLibrary_Load

		#region TreeMuisc
		/// <summary>
		/// Propagates a user's check to all descendants, building them first when they are still
		/// stored as XML.
		/// </summary>
		private void treeMusic_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Programmatic changes arrive with TreeViewAction.Unknown; ignoring them stops
			// CheckAllChildNodes and uncheckSelected from re-entering this handler for each node
			// they set.
			if (e.Action != TreeViewAction.Unknown)
			{
				// A node whose children were never built gets them now, so checking it checks its
				// songs instead of handing on its raw XML.
				if (e.Node.Tag != null && e.Node.Tag.ToString().StartsWith("<"))
					treeMusicExpandSelected(e.Node);
				if (e.Node.Nodes.Count > 0)
				{
					/* Calls the CheckAllChildNodes method, passing in the current 
					Checked value of the TreeNode whose checked state changed. */
					this.CheckAllChildNodes(e.Node, e.Node.Checked);
				}
			}

		}
		private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked) 
		{
			foreach (TreeNode node in treeNode.Nodes) 
			{
				// A node whose children were never built gets them first, so checking the
				// library's root checks its songs.
				if (node.Tag != null && node.Tag.ToString().StartsWith("<"))
					treeMusicExpandSelected(node);
				node.Checked = nodeChecked;
				if (node.Nodes.Count > 0) 
				{
					// If the current node has child nodes, call the CheckAllChildNodes method recursively.
					this.CheckAllChildNodes(node, nodeChecked);
				}
			}
		}
		#endregion TreeMuisc
		#region Closing
		/// <summary>
		/// Reports the checks when the form closes: each checked node with a non-empty Tag,
		/// depth-first with parents before children, goes to OnselectedNode, then
		/// OnselectedNodeComplete runs once if any did. Nothing is reported when no node is
		/// selected, and an exception ends the walk silently.
		/// </summary>
		private void FormLibrary_Closed(object sender, System.EventArgs e)
		{
			bOnSelectedNode = false;
			string msg;
			try
			{
				if (this.treeMusic.SelectedNode != null)
					foreach(TreeNode baseNode in this.treeMusic.Nodes)
					{
						// Top-level nodes are tested here and their descendants by checkSelected,
						// which sets the same flag.
						if (baseNode.Checked && baseNode.Tag != null && baseNode.Tag.ToString() != "")
						{
							bOnSelectedNode = true;
							if ( OnselectedNode != null )
								OnselectedNode(baseNode, e);
						}
						checkSelected( baseNode );
					}
					// This test sits outside the foreach; bOnSelectedNode was reset above, so it
					// stays false when no node was selected.
					if (bOnSelectedNode && OnselectedNodeComplete != null)
						OnselectedNodeComplete(sender, e);
			}
			catch(Exception err)
			{
				msg = err.Message;

			}
			
		}
		/// <summary>
		/// Depth-first search for any checked descendant of nodeIn, whatever its Tag; the result
		/// lives in bOnSelectedNode, so the caller must reset it first, and once it is set the loop
		/// stops descending into further siblings.
		/// </summary>
		private bool CheckForChecks (TreeNode nodeIn)
		{
			string msg;
			try
			{
				if (this.treeMusic.SelectedNode != null)
					foreach(TreeNode checkSelectedNode in nodeIn.Nodes)
					{
						if (checkSelectedNode.Checked)
						{
							bOnSelectedNode = true;
							break;
						}
						else if (!bOnSelectedNode)
							CheckForChecks(checkSelectedNode);
					}
			}
			catch(Exception err)
			{
				msg = err.Message;
			}
			return bOnSelectedNode;
		}
		/// <summary>
		/// Tells the playlist actions whether anything is checked: a checked top-level node with a
		/// non-empty Tag, or any checked descendant. Returns false whenever no node is selected,
		/// even if nodes are checked.
		/// </summary>
		private bool FindChecked()
		{
			bOnSelectedNode = false;
			string msg;
			try
			{
				if (this.treeMusic.SelectedNode != null)
					foreach(TreeNode baseNode in this.treeMusic.Nodes)
					{
						if (baseNode.Checked && baseNode.Tag != null && baseNode.Tag.ToString() != "")
						{
							bOnSelectedNode = true;
							break;
						}
						else if (CheckForChecks(baseNode))
						{
							bOnSelectedNode = true;
							break;
						}
					}
		}
			catch(Exception err)
			{
				msg = err.Message;
			}
			return bOnSelectedNode;
		}
		/// <summary>
		/// Raises OnselectedNode for each checked descendant of nodeIn with a non-empty Tag,
		/// recursing into every child whether checked or not.
		/// </summary>
		private void checkSelected(TreeNode nodeIn)
		{
			string msg;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				foreach(TreeNode checkSelectedNode in nodeIn.Nodes)
				{
					// Parents expanded by selection or checking have Tag "" or null and are
					// skipped here, as are leaves without an "sz" value.
					if (checkSelectedNode.Checked && checkSelectedNode.Tag != null && checkSelectedNode.Tag.ToString() != "")
					{
						bOnSelectedNode = true;
						if ( OnselectedNode != null )
							OnselectedNode(checkSelectedNode, new EventArgs());
					}
					checkSelected(checkSelectedNode);
				}
			}
			catch(Exception err)
			{
				msg = err.Message;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		/// <summary>
		/// Clears every descendant's check; the top-level node is cleared by the caller.
		/// </summary>
		private void uncheckSelected(TreeNode nodeIn)
		{
			string msg;
			try
			{
				foreach(TreeNode checkSelectedNode in nodeIn.Nodes)
				{
					checkSelectedNode.Checked = false;
					uncheckSelected(checkSelectedNode);
				}
			}
			catch(Exception err)
			{
				msg = err.Message;
			}
		}
		private void buttonOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion Closing
		#endregion Form Events
		#region Toolbar Action
		/// <summary>
		/// Needs at least one check; opens FormPlaylist modally and, only when a node was picked
		/// there, raises "1|" plus its text and closes, which reports the checks through
		/// FormLibrary_Closed. If nothing was picked the form stays open.
		/// </summary>
		private void menuItemMakeNew_Click(object sender, System.EventArgs e)
		{
			string msg = "";
			if (FindChecked() )
			{
				FormPlaylist frmPlaylist = new FormPlaylist(isRegi);
				frmPlaylist.playlistName = "";
				frmPlaylist.BringToFront();
				frmPlaylist.ShowDialog();
				if (frmPlaylist.selectedNode != null)
				{
					msg = "1|" + frmPlaylist.selectedNode.Text;
					if (OnPlaylistInfoChange != null)
						OnPlaylistInfoChange(msg, new System.EventArgs());
					this.Close();	
				}
			}
			else
				MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
			}

		private void menuItemMakeNewRoot1_Click(object sender, System.EventArgs e)
		{
			string msg = "";
			if (FindChecked() )
			{
				// Names the new playlist after the selected node's cleaned text, e.g. "Hello,
				// World" is sent as "1|Hello World"; FindChecked returning true implies a node is
				// selected.
				msg = "1|" +  _Regex.Replace(treeMusic.SelectedNode.Text, " ");
				if (OnPlaylistInfoChange != null)
					OnPlaylistInfoChange(msg, new System.EventArgs());
				this.Close();
			}
			else
				MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
		}

		private void menuItemReplace_Click(object sender, System.EventArgs e)
		{
			// "0|" is raised before Close, so the handler sees the replace request before the
			// checked nodes arrive from FormLibrary_Closed.
			string msg = "0|";
			if (FindChecked() )
			{
				if (OnPlaylistInfoChange != null)
					OnPlaylistInfoChange(msg, new System.EventArgs());
				this.Close();
			}
			else
				MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
		}
		/// <summary>
		/// Raises no playlist message; closing alone delivers the checked nodes through
		/// FormLibrary_Closed.
		/// </summary>
		private void menuItemAppend_Click(object sender, System.EventArgs e)
		{
			if (FindChecked() )
				this.Close();
			else
				MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
		}
		#endregion Toolbar Action
		
		#region Unimplemented
		#region createLibrary
		private void menuItemCreate_Click(object sender, System.EventArgs e)
		{
		}
		#endregion createLibrary
		#endregion Unimplemented
		#region Video playlist
		private void menuItemVideo_Click(object sender, System.EventArgs e)
		{
			this.loadTreeData(platformPath + @"\video.xml", "Video");
		}
		#endregion Video playlist

		#region Radio playlist
		private void menuItemRadio_Click(object sender, System.EventArgs e)
		{
			this.loadTreeData(platformPath + @"\radio.xml", "Radio");
		}
		#endregion Radio playlist

		#region Tap-And-Help
		private void menuItemTapHelp_Click(object sender, EventArgs e)
		{
			#region TapAndHoldHelp
			string ver = "";
			#region getVersion
			// Labels a few exact runtime version strings; any other leaves ver empty.
			switch (Environment.Version.ToString())
			{
				case "1.0.2268.0":
					ver = "RTM";
					break;
				case "1.0.3111.0":
					ver = "SP1";
					break;
				case "1.0.3226.0":
					ver = "SP2 Recall";
					break;
				case "1.0.3227.0":
					ver = "SP2 Beta";
					break;
				case "1.0.3316.0":
					ver = "SP2";
					break;
				default:
					break;
				
			}
			#endregion getVersion

			string ver2 = "";
			// Only this exact version gets the usage tip; any other gets a message quoting its
			// label and version string.
			if (Environment.Version.ToString().Equals("1.0.3316.0"))
				ver2 = " Select a item in the tree and hold the stylus down until you see the context menu.";
			else
				ver2 =  " You have .NETcf version " + ver + " " + Environment.Version.ToString() + " You need .NETcf SP2 1.0.3316.0 for them to work. Goto Tortavo.example/download for help.";
			
			#endregion TapAndHoldHelp
			MessageBox.Show("Did you know that there is a tap-and-hold menu to append, replace and create new playlists" + ver2);
		}
		#endregion Tap-And-Help

		/// <summary>
		/// Clears all checks, but only while a node is selected, as FormLibrary_Load does.
		/// </summary>
		private void menuItemUncheckAll_Click(object sender, System.EventArgs e)
		{
			if (this.treeMusic.SelectedNode != null )
			{
				foreach(TreeNode baseNode in this.treeMusic.Nodes)
				{
					baseNode.Checked= false;
					uncheckSelected( baseNode );
				}
			}
		}

		private void FormLibrary_Resize(object sender, System.EventArgs e)
		{
			
		}
		#region LandscapePortraitResize
		private void Form1_Resize(object sender, System.EventArgs e)
		{
			LandscapePortraitResize();
		}

		/// <summary>
		/// Stretches the tree to the form width below the 20-pixel letter strip and sizes the strip
		/// and panelAddto to match; the constructor reaches it through platformSpec.
		/// </summary>
		private void LandscapePortraitResize()
		{
			int y1 = this.Height;
			this.treeMusic.Bounds = new System.Drawing.Rectangle(0, 20, this.Width, y1 - 20);
			this.panelAlpha.Size = new System.Drawing.Size(Width, 20);
			this.panelAddto.Size = new System.Drawing.Size(Width, y1);
		}
		
		
		#endregion
		#region VarandStructs

		/// <summary>
		/// Letter tables: slots 1..26 hold one plus the top-level index of the first item starting
		/// with a..z, 0 meaning none; slot 0 stays 0 and stands for the first item.
		/// </summary>
		private int[] pos;
		private int[] posVideo;
		private int[] posRadio;

		#region Panel Add To Playlist
		private System.Windows.Forms.Panel panelAddto;
		#endregion Panel Add To Playlist
		#region Panel Alpha
		private System.Windows.Forms.Panel panelAlpha;
		private System.Windows.Forms.PictureBox p_xyz;
		private System.Windows.Forms.PictureBox p_uvw;
		private System.Windows.Forms.PictureBox p_rst;
		private System.Windows.Forms.PictureBox p_opq;
		private System.Windows.Forms.PictureBox p_lmn;
		private System.Windows.Forms.PictureBox p_ijk;
		private System.Windows.Forms.PictureBox p_fgh;
		private System.Windows.Forms.PictureBox p_cde;
		private System.Windows.Forms.PictureBox p_ab;
		#endregion Panel Alpha
		#region toolBar1
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSort;
		private System.Windows.Forms.ToolBarButton toolBarButtonAlpha;
		#endregion toolBar1

		#region Context Menus
		#region ContextMenuAlpha
		private System.Windows.Forms.ContextMenu contextMenuAlpha;
		private System.Windows.Forms.MenuItem menuItemAlpha_Hide;
		private System.Windows.Forms.MenuItem menuItemAlpha_Show;
		#endregion ContextMenuAlpha
		#region ContextMenuSort
		private System.Windows.Forms.ContextMenu contextMenuSort;
		private System.Windows.Forms.MenuItem menuItemConfigLib2;
		public System.Windows.Forms.MenuItem menuItemGenreSong;
		public System.Windows.Forms.MenuItem menuItemAlbumSong;
		public System.Windows.Forms.MenuItem menuItemArtistAlbumSong;
		#endregion ContextMenuSort
		#endregion Context Menus

		#region Images
		private System.Windows.Forms.ImageList imageListToolbar;
		#endregion Images
		#region Load Panel
		private System.Windows.Forms.Panel panelReload;

		public System.Windows.Forms.PictureBox p_Load;
		
		private System.Windows.Forms.Label lblUpdatingPercent;
		private System.Windows.Forms.PictureBox pictureBox1;
		#endregion Load Panel

		#region Main Form
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemConfigLibrary;
		private System.Windows.Forms.MenuItem menuItemReload;
		#endregion Main Form
		#region Image
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ImageList imageListGo;
		#endregion Image

		#region Library
		private System.Windows.Forms.ContextMenu contextMenuLibrary;
		
		private System.Windows.Forms.MenuItem menuItemAppend;
		private System.Windows.Forms.MenuItem menuItemReplace;
		private System.Windows.Forms.MenuItem menuItemMakeNewRoot1;
		private System.Windows.Forms.MenuItem menuItemMakeNew;
		#endregion Library
		#region Create Library
		private System.Windows.Forms.Panel panelCreateAndDownload;
		public System.Windows.Forms.Label lblDBPercent;
		public System.Windows.Forms.PictureBox p_CreateDB;
		private PictureBox p_Create_BG;
		#endregion Create Library

		#region Video playlist
		public System.Windows.Forms.MenuItem menuItemVideo;
		#endregion Video playlist

		#region Radio playlist
		public System.Windows.Forms.MenuItem menuItemRadio;
		#endregion Radio playlist

		#region controls
		private TreeView treeMusic;
		#endregion controls
		#region toolBarButtonInfo
		private ToolBarButton toolBarButtonInfo;
		#endregion toolBarButtonInfo
		#region OKButtons
		
		private MenuItem menuItem2;
		private MenuItem menuItemAppend2;
		private MenuItem menuItemReplace2;
		private MenuItem menuItemMakeNewRoot2;
		private MenuItem menuItemMakeNew2;
		private MenuItem menuItemTapHelp;
		#endregion OKButtons
		#region Uncheck all menu items
		private MenuItem menuItemUncheckAll;
		private MenuItem menuItemUncheckAll2;
		#endregion Uncheck all menu items
		#region toolBar1
		private ToolBarButton toolBarButtonAddTo;
		private ToolBarButton toolBarButtonNowPlaying;
		private ToolBarButton toolBarButtonPlaylist;
		private ToolBarButton toolBarButton1;
		#endregion toolBar1

		#endregion VarandStructs
	}
}
