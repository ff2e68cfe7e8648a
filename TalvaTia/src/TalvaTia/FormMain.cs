/*
 * Drives the main window of a handheld remote for a media player on a host computer that it
 * reaches over a socket. The constructor creates bare controls and shows a splash panel. A
 * background thread then waits a second and marshals CustomInitializeComponent onto the UI thread,
 * which lays out the controls and calls InitializeMyForm and Portrait. InitializeMyForm wires the
 * SocketManager events, loads saved settings and may connect at once. Commands go to the host as
 * text of the form command@argument through SendText. Replies arrive on socket threads, reach the
 * UI thread through ControlInvoker and are dispatched by OnMessageReceiveUI, which updates the
 * playlist, slider, art and info views.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Globalization;
using InTheHand;
using Microsoft.WindowsCE.Forms;
using DraroZa;
using LanleVo;
using LanleVo.Sockets;
namespace TalvaTia
{
	/// <summary>
	/// The process's only main window: Main hands it to Application.Run. It owns FormLibrary,
	/// FormPlaylist and FormInfo, creates each lazily on first use and closes any that exist in
	/// Form1_Closing.
	/// </summary>
	public class FormMain:System.Windows.Forms.Form
	{

		/// <summary>
		/// startTickCount is read before any setup work so that InitializeMyForm can compare it
		/// with endTickCount once the deferred initialisation has finished.
		/// </summary>
		public FormMain() {
			startTickCount = System.Environment.TickCount;		

			
			// splashScreen must run first because it creates nearly every control field that
			// CustomInitializeComponent later parents and lays out; if it ran later, those fields
			// would still be null when the deferred handler runs.
			splashScreen();
			// The subscription goes through the locked add accessor and has to be in place before
			// the worker thread reaches Invoke, which reads customInitHandlers directly.
			this.CustomINIT+=new EventHandler(CustomInitializeComponent);
			// The constructor returns at once so that Application.Run can show the splash. The
			// worker thread does the delayed hand-off back to the UI thread.
			Thread thrCustom = new Thread(new ThreadStart(custom));
			thrCustom.Start();
		}

		// manages playlist manipulation commands and pretty much everything that doesnt pertain to
		// library creation and browsing.  See FormLibrary.cs
		#region Variables
		public string  regMessage = "This product is not registered. To avoid seeing the nag screen in the future, register the application with Handango or PocketGear. Press OK to continue.";
		public string regMessageRadioVideo = "This product is not registered. If you would like to add Radio or Video to your playlist, register the application with Handango or PocketGear. Press OK to continue.";
		/// <summary>
		/// Registration code as loaded from and saved to AppConfig. InitializeMyForm checks it
		/// together with rpn, and menuItemReg_Click replaces it with the key that the registration
		/// form returns.
		/// </summary>
		private string regCode = "";

		// Registration key placeholder
		private byte[] rpn = new byte[64];
		/// <summary>
		/// Byte table whose ASCII text is the value isReg is compared with. checkReg shows the nag
		/// message only while the two differ, and menuItemReg_Click and InitializeMyForm set isReg
		/// from it.
		/// </summary>
		private byte[] val = new byte[]{114,101,103,105};
		/// <summary>
		/// Holds the ASCII text of val once a registration check succeeds. It is also sent with
		/// every playlist sync request and passed to FormLibrary and FormPlaylist when they are
		/// created.
		/// </summary>
		private string isReg;

		// Toolbar buttons Initial declarations
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButtonUp;
		private System.Windows.Forms.ToolBarButton toolBarButtonDown;
		private System.Windows.Forms.ToolBarButton toolBarButtonRemove;
		private System.Windows.Forms.ImageList imageList1234;
		private System.Windows.Forms.ToolBarButton toolBarButtonMusic;
		private System.Windows.Forms.ToolBarButton toolBarButtonPlaylist;
		private System.Windows.Forms.ImageList imageListPlay;
		private System.Windows.Forms.ImageList imageListButtons;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonConnect;
		
		// Defines Media ListBox control
		private System.Windows.Forms.ListBox listBox1;
		

		// Defines Pictures used as buttons
		private System.Windows.Forms.PictureBox pictureBoxPause;
		private ScrollingText textBoxSong;
		private System.Windows.Forms.PictureBox pictureBoxMute;
		private System.Windows.Forms.PictureBox pictureBoxVolume;
		private System.Windows.Forms.PictureBox pictureBoxNext;
		private System.Windows.Forms.PictureBox pictureBoxPrev;
		private System.Windows.Forms.PictureBox pictureBoxVolumeBase;
		private System.Windows.Forms.PictureBox pictureBoxStop;
		private System.Windows.Forms.PictureBox pictureBoxPlay;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panelDebug;
		private System.Windows.Forms.TextBox txtDataRx;
		private System.Windows.Forms.Panel panelPlaylist;
		private System.Windows.Forms.ToolBarButton toolBarButtonDebug;
		private System.Windows.Forms.ImageList imageListcustomButton;
		private System.Windows.Forms.Panel panelBar;
		private System.Windows.Forms.ContextMenu contextMenuPL;
		private System.Windows.Forms.MenuItem menuItemManagePL;
		private System.Windows.Forms.MenuItem menuItemPlayList;
		private System.Windows.Forms.MenuItem menuItemAddMusic;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemRefresh;
		private System.Windows.Forms.MenuItem menuItemClear;
		private System.Windows.Forms.ProgressBar progressBarIP;
		private System.Windows.Forms.Panel panelSplash;
		private System.Windows.Forms.PictureBox pictureBoxSplash;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel2;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.ToolBarButton toolBarButtonfrmPlaylist;
		/// <summary>
		/// Tick counts from System.Environment.TickCount, in milliseconds, taken at construction
		/// and at the end of InitializeMyForm.
		/// </summary>
		private int startTickCount;
		private int endTickCount;
		private int timeTaken;
		private LabelImageButton lbPlaylist;
		private LabelImageButton lbRefresh;
		// Main Form menuItems
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemShuffle;
		private System.Windows.Forms.MenuItem menuItemLoop;
		private System.Windows.Forms.MenuItem menuItemMode;
		private System.Windows.Forms.MenuItem menuItemLoop2;
		private System.Windows.Forms.MenuItem menuItemShuffle2;
		private System.Windows.Forms.MenuItem menuItemPlaylistMode;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemDesktop;
		private System.Windows.Forms.MenuItem menuItemMarquee;
		private System.Windows.Forms.MenuItem menuItemMarqueeOn;
		private System.Windows.Forms.MenuItem menuItemMarqueeOff;
		private System.Windows.Forms.MenuItem menuItemFullScreen;
		private System.Windows.Forms.MenuItem menuItemReg;
		private System.Windows.Forms.MenuItem menuItemAbout;
		/// <summary>
		/// Set by formLibrary_OnPlaylistInfoChange and cleared by
		/// formLibrary_OnselectedNodeComplete, which then starts playback from row 0 if it was set.
		/// </summary>
		private bool PlaylistInfoChanged =false;
		private System.Windows.Forms.ImageList imageListConnect;
		private System.Windows.Forms.ImageList imageListDisconnect;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabNowPlaying;
		private System.Windows.Forms.TabPage TabAlbum;
		private System.Windows.Forms.PictureBox p_AlbumArt;
		private System.Windows.Forms.TabPage TabInfo;
		private System.Windows.Forms.ListBox listBoxInfo;
		private System.Windows.Forms.TabPage tabILyrics;
		private System.Windows.Forms.TextBox textBoxLyrics;
		private System.Windows.Forms.ToolBarButton toolBarButtonInfo;
		private System.Windows.Forms.Panel panelSync2;
		private System.Windows.Forms.CheckBox checkBoxConnect;
		private System.Windows.Forms.Label labelIPAddress;
		private System.Windows.Forms.PictureBox p_Connect;
		private System.Windows.Forms.PictureBox p_Disconnect;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.TextBox txtIP;
		private System.Windows.Forms.PictureBox p_Sync_BG;
		//Socket Communication 
		private LanleVo.Sockets.SocketManager socketManager;        
		/// <summary>
		/// en-US culture with its number format changed to zero decimal digits. convertSecToTime
		/// uses it so that seconds print as whole numbers.
		/// </summary>
		private CultureInfo myClt;
		private LabelImageButton lbTime;
		private Slider mySlider;
		/// <summary>
		/// Created on first use by FormLibrary_Show and reused after that, so its event
		/// subscriptions are made only once.
		/// </summary>
		private FormLibrary formLibrary;
		private FormInfo myformInfo;
		/// <summary>
		/// Track length taken from a playstate message and handed on to mySlider.length.
		/// </summary>
		private double duration;

		private MenuItem menuItemLibrary;
		private TextBox txtConnection;
		private PictureBox pictureBox1;
		private Panel panelReconnect;
		private TextBox txtConnection2;
		private ProgressBar progressBarReconnect;
		private Label lblIP;
		private Label labelReconnectHeader2;
		private Label labelReconnectHeader;
		private Label labelIP;
		private ComboBox comboBoxIP;
		private Button buttonRemove;
		private PictureBox pictureBoxSlider;
		private PictureBox pGrabber;
		private PictureBox pFill;
		private Label label1;
		private PictureBox pictureBoxPanelbar320;
		private PictureBox pictureBoxSlider_BG_320;
		private Panel panelCreateAndDownload;
		public Label lblDBPercent;
		private PictureBox p_Create_BG;
		private InTheHand.Windows.Forms.RegistrationForm regCheckForm;
		/// <summary>
		/// Carries socket callbacks, which are raised off the UI thread, over to it. It is created
		/// in InitializeMyForm just before socketManager, so it exists before the first socket
		/// event can be raised.
		/// </summary>
		ControlInvoker controlInvoker;
		/// <summary>
		/// Created on first use by menuItemManagePL_Click and reused, so each opening shows the
		/// same dialog instance with its playlistName refreshed.
		/// </summary>
		private FormPlaylist formPlaylist;
		private ToolBarButton toolBarButtonDisconnect;
		/// <summary>
		/// Backing delegate for CustomINIT. custom() passes it straight to Control.Invoke, so the
		/// subscribed handlers run on the UI thread.
		/// </summary>
		private System.EventHandler customInitHandlers;
		/// <summary>
		/// Explicit accessors lock on the form so that adding and removing handlers is serialised
		/// with other locked changes to the delegate.
		/// </summary>
		private event System.EventHandler CustomINIT 
		{
			add
			{
				lock(this)
				{
					customInitHandlers += value;
				}
			}
			remove
			{
				lock(this)
				{
					customInitHandlers -= value;
				}
			}
		}
		/// <summary>
		/// Backing delegate for AutoReconnect. StartRefresh hands it to Invoke on a worker thread
		/// after a socket error, and the constructor path subscribes OnAutoReconnect to it in
		/// InitializeMyForm.
		/// </summary>
		private System.EventHandler autoReconnectHandlers;
		private event System.EventHandler AutoReconnect
		{
			add
			{
				lock(this)
				{
					autoReconnectHandlers += value;
				}
			}
			remove
			{
				lock(this)
				{
					autoReconnectHandlers -= value;
				}
			}
		}


		// Setup form layout through resource files
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			
			this.menuItemRefresh = new System.Windows.Forms.MenuItem();
			
			this.menuItemClear = new System.Windows.Forms.MenuItem();
			
			this.menuItemMode = new System.Windows.Forms.MenuItem();
			
			this.menuItemShuffle = new System.Windows.Forms.MenuItem();
			
			this.menuItemLoop = new System.Windows.Forms.MenuItem();
			
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			
			this.toolBarButtonDisconnect = new System.Windows.Forms.ToolBarButton();
			
			this.toolBarButtonConnect = new System.Windows.Forms.ToolBarButton();
			
			this.toolBarButtonMusic = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPlaylist = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonfrmPlaylist = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUp = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDown = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRemove = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDebug = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonInfo = new System.Windows.Forms.ToolBarButton();
			this.imageList1234 = new System.Windows.Forms.ImageList();
			
			this.imageListPlay = new System.Windows.Forms.ImageList();
			
			this.imageListButtons = new System.Windows.Forms.ImageList();
			
			this.panelPlaylist = new System.Windows.Forms.Panel();
			
			this.tabControl1 = new System.Windows.Forms.TabControl();
			
			this.tabNowPlaying = new System.Windows.Forms.TabPage();
			
			this.pGrabber = new System.Windows.Forms.PictureBox();
			
			this.pFill = new System.Windows.Forms.PictureBox();
			this.pictureBoxSlider = new System.Windows.Forms.PictureBox();
			
			this.panelBar = new System.Windows.Forms.Panel();
			
			
			this.label1 = new System.Windows.Forms.Label();
			
			this.pictureBoxPause = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxMute = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxVolume = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxNext = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxPrev = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxVolumeBase = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxStop = new System.Windows.Forms.PictureBox();
			
			this.pictureBoxPlay = new System.Windows.Forms.PictureBox();
			
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBoxPanelbar320 = new System.Windows.Forms.PictureBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.pictureBoxSlider_BG_320 = new System.Windows.Forms.PictureBox();
			this.TabAlbum = new System.Windows.Forms.TabPage();
			this.p_AlbumArt = new System.Windows.Forms.PictureBox();
			this.TabInfo = new System.Windows.Forms.TabPage();
			this.listBoxInfo = new System.Windows.Forms.ListBox();
			this.tabILyrics = new System.Windows.Forms.TabPage();
			this.textBoxLyrics = new System.Windows.Forms.TextBox();
			this.panelDebug = new System.Windows.Forms.Panel();
			this.txtDataRx = new System.Windows.Forms.TextBox();
			this.imageListcustomButton = new System.Windows.Forms.ImageList();
			
			this.contextMenuPL = new System.Windows.Forms.ContextMenu();
			
			this.menuItemManagePL = new System.Windows.Forms.MenuItem();
			
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			
			this.menuItemAddMusic = new System.Windows.Forms.MenuItem();
			
			this.menuItemPlayList = new System.Windows.Forms.MenuItem();
			
			this.panelSplash = new System.Windows.Forms.Panel();
			
			this.pictureBoxSplash = new System.Windows.Forms.PictureBox();
			
			
			this.inputPanel2 = new Microsoft.WindowsCE.Forms.InputPanel();
			
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			
			this.menuItemPlaylistMode = new System.Windows.Forms.MenuItem();
			
			this.menuItemShuffle2 = new System.Windows.Forms.MenuItem();
			
			this.menuItemLoop2 = new System.Windows.Forms.MenuItem();
			
			this.menuItemMarquee = new System.Windows.Forms.MenuItem();
			
			this.menuItemMarqueeOn = new System.Windows.Forms.MenuItem();
			
			this.menuItemMarqueeOff = new System.Windows.Forms.MenuItem();
			
			this.menuItemLibrary = new System.Windows.Forms.MenuItem();
			
			this.menuItemDesktop = new System.Windows.Forms.MenuItem();
			
			this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
			
			this.menuItemReg = new System.Windows.Forms.MenuItem();
			
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			
			this.imageListConnect = new System.Windows.Forms.ImageList();
			
			this.imageListDisconnect = new System.Windows.Forms.ImageList();
			
			this.panelSync2 = new System.Windows.Forms.Panel();
			
			this.panelReconnect = new System.Windows.Forms.Panel();
			
			this.progressBarReconnect = new System.Windows.Forms.ProgressBar();
			
			this.labelReconnectHeader = new System.Windows.Forms.Label();
			
			this.labelReconnectHeader2 = new System.Windows.Forms.Label();
			
			this.txtConnection2 = new System.Windows.Forms.TextBox();
			
			this.lblIP = new System.Windows.Forms.Label();
			
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			
			this.buttonRemove = new System.Windows.Forms.Button();
			
			this.comboBoxIP = new System.Windows.Forms.ComboBox();
			
			this.labelIP = new System.Windows.Forms.Label();
			
			this.txtConnection = new System.Windows.Forms.TextBox();
			
			this.checkBoxConnect = new System.Windows.Forms.CheckBox();
			
			this.labelIPAddress = new System.Windows.Forms.Label();
			
			this.p_Connect = new System.Windows.Forms.PictureBox();
			
			this.p_Disconnect = new System.Windows.Forms.PictureBox();
			
			this.txtPort = new System.Windows.Forms.TextBox();
			
			this.txtIP = new System.Windows.Forms.TextBox();
			
			this.p_Sync_BG = new System.Windows.Forms.PictureBox();

			this.panelCreateAndDownload = new System.Windows.Forms.Panel();
			
			this.lblDBPercent = new System.Windows.Forms.Label();
			
			this.p_Create_BG = new System.Windows.Forms.PictureBox();
			

			// Initializes visuals for main menu under the tab labeld "Tools"
			// contextMenu1
			this.contextMenu1.MenuItems.Add(this.menuItemRefresh);
			this.contextMenu1.MenuItems.Add(this.menuItemClear);
			this.contextMenu1.MenuItems.Add(this.menuItemMode);
			// menuItemRefresh
			this.menuItemRefresh.Text="Refresh";
			this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
			// menuItemClear
			this.menuItemClear.Text="Clear (All)";
			this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
			// menuItemMode
			this.menuItemMode.MenuItems.Add(this.menuItemShuffle);
			this.menuItemMode.MenuItems.Add(this.menuItemLoop);
			this.menuItemMode.Text="Playlist Mode";
			// menuItemShuffle
			this.menuItemShuffle.Enabled=false;
			this.menuItemShuffle.Text="Shuffle";
			this.menuItemShuffle.Click += new System.EventHandler(this.menuItemShuffle_Click);
			// menuItemLoop
			this.menuItemLoop.Enabled=false;
			this.menuItemLoop.Text="Loop";
			this.menuItemLoop.Click += new System.EventHandler(this.menuItemLoop_Click);
			//
			// toolBar1
			this.toolBar1.Buttons.Add(this.toolBarButtonDisconnect);
			this.toolBar1.Buttons.Add(this.toolBarButtonConnect);
			this.toolBar1.Buttons.Add(this.toolBarButtonMusic);
			this.toolBar1.Buttons.Add(this.toolBarButtonPlaylist);
			this.toolBar1.Buttons.Add(this.toolBarButtonfrmPlaylist);
			this.toolBar1.Buttons.Add(this.toolBarButton1);
			this.toolBar1.Buttons.Add(this.toolBarButtonUp);
			this.toolBar1.Buttons.Add(this.toolBarButtonDown);
			this.toolBar1.Buttons.Add(this.toolBarButtonRemove);
			this.toolBar1.Buttons.Add(this.toolBarButtonDebug);
			this.toolBar1.Buttons.Add(this.toolBarButtonInfo);
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);

			// toolBarButtonConnect
			this.toolBarButtonConnect.Visible = false;
			// toolBarButton1
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// toolBarButtonDebug
			this.toolBarButtonDebug.Visible = false;
			// imageList1234
			this.imageList1234.ImageSize = new System.Drawing.Size(16, 16);
			
			
			
			// Handles Play button images. Images for when play buttons is down
			// and when play button is up.
			// imageListPlay
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource"))));
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource1"))));
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource2"))));
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource3"))));
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource4"))));
			this.imageListPlay.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource5"))));
			this.imageListPlay.ImageSize = new System.Drawing.Size(40, 40);
			
			// imageListButtons
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource6"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource7"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource8"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource9"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource10"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource11"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource12"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource13"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource14"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource15"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource16"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource17"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource18"))));
			this.imageListButtons.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource19"))));
			this.imageListButtons.ImageSize = new System.Drawing.Size(20, 20);
			//
			// panelPlaylist
			this.panelPlaylist.BackColor = System.Drawing.Color.Black;
			
			this.panelPlaylist.Controls.Add(this.tabControl1);
			this.panelPlaylist.Size = new System.Drawing.Size(240, 270);
			// Creates tab controls at bottom of form... holds the media list and music controls
			// In addition to creating the tabs and adding components to components it also include
			// the layout and sizing of each component.
			// tabControl1
			this.tabControl1.Controls.Add(this.tabNowPlaying);
			this.tabControl1.Controls.Add(this.TabAlbum);
			this.tabControl1.Controls.Add(this.TabInfo);
			this.tabControl1.Controls.Add(this.tabILyrics);
			this.tabControl1.SelectedIndex = 0;

			this.tabControl1.Size = new System.Drawing.Size(242, 270);
			
			//tabNowPlaying
			this.tabNowPlaying.Controls.Add(this.pGrabber);
			this.tabNowPlaying.Controls.Add(this.pFill);
			this.tabNowPlaying.Controls.Add(this.pictureBoxSlider);
			this.tabNowPlaying.Controls.Add(this.panelBar);
			this.tabNowPlaying.Controls.Add(this.listBox1);
			
			this.tabNowPlaying.Controls.Add(this.pictureBoxSlider_BG_320);
			this.tabNowPlaying.Location = new System.Drawing.Point(4, 4);
			this.tabNowPlaying.Size = new System.Drawing.Size(234, 244);
			this.tabNowPlaying.Text = "Now Playing";
			
			// pGrabber
			this.pGrabber.Image = ((System.Drawing.Bitmap)(resources.GetObject("pGrabber.Image")));
			this.pGrabber.Location = new System.Drawing.Point(18, 72);
			this.pGrabber.Size = new System.Drawing.Size(23, 11);
			//
			// pFill
			this.pFill.Image = ((System.Drawing.Bitmap)(resources.GetObject("pFill.Image")));
			this.pFill.Location = new System.Drawing.Point(16, 72);
			this.pFill.Size = new System.Drawing.Size(8, 12);
			//
			// pictureBoxSlider
			this.pictureBoxSlider.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxSlider.Image")));
			this.pictureBoxSlider.Location = new System.Drawing.Point(0, 71);
			this.pictureBoxSlider.Size = new System.Drawing.Size(240, 13);
			//
			// panelBar
			this.panelBar.BackColor = System.Drawing.Color.White;
			
			this.panelBar.Controls.Add(this.label1);
			this.panelBar.Controls.Add(this.pictureBoxPause);
			this.panelBar.Controls.Add(this.pictureBoxMute);
			this.panelBar.Controls.Add(this.pictureBoxVolume);
			this.panelBar.Controls.Add(this.pictureBoxNext);
			this.panelBar.Controls.Add(this.pictureBoxPrev);
			this.panelBar.Controls.Add(this.pictureBoxVolumeBase);
			this.panelBar.Controls.Add(this.pictureBoxStop);
			this.panelBar.Controls.Add(this.pictureBoxPlay);
			this.panelBar.Controls.Add(this.pictureBox2);
			this.panelBar.Controls.Add(this.pictureBoxPanelbar320);
			this.panelBar.Location = new System.Drawing.Point(0, 23);
			this.panelBar.Size = new System.Drawing.Size(240, 50);
			// label1
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			
			this.label1.ForeColor = System.Drawing.SystemColors.WindowFrame;
			
			this.label1.Location = new System.Drawing.Point(44, 6);
			this.label1.Size = new System.Drawing.Size(38, 14);
			this.label1.Text = "mm:ss";
			// pictureBoxPause
			this.pictureBoxPause.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxPause.Image")));
			this.pictureBoxPause.Location = new System.Drawing.Point(40, 28);
			this.pictureBoxPause.Size = new System.Drawing.Size(20, 20);
			// pictureBoxMute
			this.pictureBoxMute.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxMute.Image")));
			this.pictureBoxMute.Location = new System.Drawing.Point(218, 28);
			this.pictureBoxMute.Size = new System.Drawing.Size(20, 20);
			// pictureBoxVolume
			this.pictureBoxVolume.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxVolume.Image")));
			this.pictureBoxVolume.Location = new System.Drawing.Point(128, 28);
			this.pictureBoxVolume.Size = new System.Drawing.Size(50, 20);
			// pictureBoxNext
			this.pictureBoxNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxNext.Image")));
			this.pictureBoxNext.Location = new System.Drawing.Point(106, 28);
			this.pictureBoxNext.Size = new System.Drawing.Size(20, 20);
			// pictureBoxPrev
			this.pictureBoxPrev.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxPrev.Image")));
			this.pictureBoxPrev.Location = new System.Drawing.Point(86, 28);
			this.pictureBoxPrev.Size = new System.Drawing.Size(20, 20);
			// pictureBoxVolumeBase
			this.pictureBoxVolumeBase.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxVolumeBase.Image")));
			this.pictureBoxVolumeBase.Location = new System.Drawing.Point(128, 28);
			this.pictureBoxVolumeBase.Size = new System.Drawing.Size(89, 20);
			// pictureBoxStop
			this.pictureBoxStop.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxStop.Image")));
			this.pictureBoxStop.Location = new System.Drawing.Point(60, 28);
			this.pictureBoxStop.Size = new System.Drawing.Size(20, 20);
			// pictureBoxPlay
			this.pictureBoxPlay.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxPlay.Image")));
			this.pictureBoxPlay.Location = new System.Drawing.Point(0, 4);
			this.pictureBoxPlay.Size = new System.Drawing.Size(40, 40);
			// pictureBox2
			this.pictureBox2.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Size = new System.Drawing.Size(240, 50);
			// pictureBoxPanelbar320
			this.pictureBoxPanelbar320.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxPanelbar320.Image")));
			this.pictureBoxPanelbar320.Size = new System.Drawing.Size(320, 50);
			// listBox1
			this.listBox1.ContextMenu = this.contextMenu1;

			this.listBox1.Location = new System.Drawing.Point(0, 84);
			this.listBox1.Size = new System.Drawing.Size(240, 156);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);

			// pictureBoxSlider_BG_320
			this.pictureBoxSlider_BG_320.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxSlider_BG_320.Image")));
			this.pictureBoxSlider_BG_320.Location = new System.Drawing.Point(0, 72);
			this.pictureBoxSlider_BG_320.Size = new System.Drawing.Size(320, 13);
			// TabAlbum
			this.TabAlbum.Controls.Add(this.p_AlbumArt);
			
			this.TabAlbum.Location = new System.Drawing.Point(4, 4);
			
			this.TabAlbum.Size = new System.Drawing.Size(234, 244);
			this.TabAlbum.Text = "Album Art";
			// p_AlbumArt
			
			this.p_AlbumArt.Location = new System.Drawing.Point(14, 2);
			this.p_AlbumArt.Size = new System.Drawing.Size(200, 197);
			// TabInfo
			this.TabInfo.Controls.Add(this.listBoxInfo);
			this.TabInfo.Location = new System.Drawing.Point(4, 4);
			this.TabInfo.Size = new System.Drawing.Size(234, 244);
			this.TabInfo.Text = "Info";
			// listBoxInfo
			this.listBoxInfo.Size = new System.Drawing.Size(238, 240);
			// tabILyrics
			this.tabILyrics.Controls.Add(this.textBoxLyrics);
			this.tabILyrics.Location = new System.Drawing.Point(4, 4);
			this.tabILyrics.Size = new System.Drawing.Size(234, 244);
			this.tabILyrics.Text = "Lyrics";
			// textBoxLyrics
			this.textBoxLyrics.Multiline = true;
			this.textBoxLyrics.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxLyrics.Size = new System.Drawing.Size(226, 240);
			this.textBoxLyrics.Text = "";
			//
			// panelDebug
			this.panelDebug.Controls.Add(this.txtDataRx);
			
			this.panelDebug.Size = new System.Drawing.Size(240, 196);
			// txtDataRx
			this.txtDataRx.Location = new System.Drawing.Point(4, 2);
			this.txtDataRx.Multiline = true;
			
			this.txtDataRx.Size = new System.Drawing.Size(226, 91);
			this.txtDataRx.Text = "";
			// 
			// imageListcustomButton
			this.imageListcustomButton.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource20"))));
			this.imageListcustomButton.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource21"))));
			this.imageListcustomButton.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource22"))));
			this.imageListcustomButton.ImageSize = new System.Drawing.Size(16, 16);
			
			// contextMenuPL
			this.contextMenuPL.MenuItems.Add(this.menuItemManagePL);
			this.contextMenuPL.MenuItems.Add(this.menuItem1);
			this.contextMenuPL.MenuItems.Add(this.menuItemAddMusic);
			this.contextMenuPL.MenuItems.Add(this.menuItemPlayList);
			// menuItemManagePL
			this.menuItemManagePL.Text="Manage Playlist...";
			this.menuItemManagePL.Click += new System.EventHandler(this.menuItemManagePL_Click);
			// menuItem1
			this.menuItem1.Text="-";
			// menuItemAddMusic
			this.menuItemAddMusic.Text="Add Music...";
			this.menuItemAddMusic.Click += new System.EventHandler(this.menuItemAddMusic_Click);
			// menuItemPlayList
			this.menuItemPlayList.Text="Now Playing...";
			this.menuItemPlayList.Click += new System.EventHandler(this.menuItemPlayList_Click);

			// panelSplash
			this.panelSplash.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.panelSplash.Controls.Add(this.pictureBoxSplash);
			this.panelSplash.Size = new System.Drawing.Size(242, 184);
			// pictureBoxSplash
			this.pictureBoxSplash.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBoxSplash.Image")));
			this.pictureBoxSplash.Location = new System.Drawing.Point(18, 34);
			this.pictureBoxSplash.Size = new System.Drawing.Size(162, 118);


			// mainMenu1
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// menuItem2
			this.menuItem2.MenuItems.Add(this.menuItemPlaylistMode);
			this.menuItem2.MenuItems.Add(this.menuItemLibrary);
			this.menuItem2.MenuItems.Add(this.menuItemDesktop);
			this.menuItem2.MenuItems.Add(this.menuItemReg);
			this.menuItem2.MenuItems.Add(this.menuItemAbout);
			this.menuItem2.Text="Tools";
			// menuItemPlaylistMode
			this.menuItemPlaylistMode.MenuItems.Add(this.menuItemShuffle2);
			this.menuItemPlaylistMode.MenuItems.Add(this.menuItemLoop2);
			this.menuItemPlaylistMode.MenuItems.Add(this.menuItemMarquee);
			this.menuItemPlaylistMode.Text="Playlist ";
			// menuItemShuffle2
			this.menuItemShuffle2.Enabled=false;
			this.menuItemShuffle2.Text="Shuffle";
			this.menuItemShuffle2.Click += new System.EventHandler(this.menuItemShuffle2_Click);
			// menuItemLoop2
			this.menuItemLoop2.Enabled=false;
			this.menuItemLoop2.Text="Loop";
			this.menuItemLoop2.Click += new System.EventHandler(this.menuItemLoop2_Click);
			// menuItemMarquee
			this.menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOn);
			this.menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOff);
			this.menuItemMarquee.Text="Marquee";
			// menuItemMarqueeOn
			this.menuItemMarqueeOn.Checked=true;
			this.menuItemMarqueeOn.Text="On";
			// menuItemMarqueeOff
			this.menuItemMarqueeOff.Text="Off";
			// menuItemLibrary
			this.menuItemLibrary.Text="Create Library";
			this.menuItemLibrary.Click += new System.EventHandler(this.menuItemLibrary_Click);
			// menuItemDesktop
			this.menuItemDesktop.MenuItems.Add(this.menuItemFullScreen);
			this.menuItemDesktop.Text="Desktop";
			// menuItemFullScreen
			this.menuItemFullScreen.Text="FullScreen";
			// menuItemReg
			this.menuItemReg.Text="Registration...";
			this.menuItemReg.Click += new System.EventHandler(this.menuItemReg_Click);
			// menuItemAbout
			this.menuItemAbout.Text="About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// menuItem3
			this.menuItem3.Text="";
			// 
			// imageListConnect
			this.imageListConnect.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource23"))));
			this.imageListConnect.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource24"))));
			this.imageListConnect.ImageSize = new System.Drawing.Size(96, 30);
			// 
			// imageListDisconnect
			this.imageListDisconnect.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource25"))));
			this.imageListDisconnect.Images.Add(((System.Drawing.Bitmap)(resources.GetObject("resource26"))));
			this.imageListDisconnect.ImageSize = new System.Drawing.Size(96, 30);
			// 
			// panelSync2
			this.panelSync2.BackColor = System.Drawing.Color.White;
			
			this.panelSync2.Controls.Add(this.panelReconnect);
			this.panelSync2.Controls.Add(this.buttonRemove);
			this.panelSync2.Controls.Add(this.comboBoxIP);
			this.panelSync2.Controls.Add(this.labelIP);
			this.panelSync2.Controls.Add(this.txtConnection);
			this.panelSync2.Controls.Add(this.checkBoxConnect);
			this.panelSync2.Controls.Add(this.labelIPAddress);
			this.panelSync2.Controls.Add(this.p_Connect);
			this.panelSync2.Controls.Add(this.p_Disconnect);
			this.panelSync2.Controls.Add(this.txtPort);
			this.panelSync2.Controls.Add(this.txtIP);
			this.panelSync2.Controls.Add(this.p_Sync_BG);
			
			this.panelSync2.Size = new System.Drawing.Size(240, 270);
			
			// panelReconnect
			this.panelReconnect.Controls.Add(this.progressBarReconnect);
			this.panelReconnect.Controls.Add(this.labelReconnectHeader);
			this.panelReconnect.Controls.Add(this.labelReconnectHeader2);
			this.panelReconnect.Controls.Add(this.txtConnection2);
			this.panelReconnect.Controls.Add(this.lblIP);
			this.panelReconnect.Controls.Add(this.pictureBox1);
			this.panelReconnect.Location = new System.Drawing.Point(16, 50);
			this.panelReconnect.Size = new System.Drawing.Size(205, 108);
			// progressBarReconnect
			this.progressBarReconnect.Location = new System.Drawing.Point(6, 46);
			this.progressBarReconnect.Size = new System.Drawing.Size(184, 10);
			// labelReconnectHeader
			this.labelReconnectHeader.Location = new System.Drawing.Point(12, 6);
			this.labelReconnectHeader.Size = new System.Drawing.Size(156, 16);
			this.labelReconnectHeader.Text = "Attempting to reconnect";
			// labelReconnectHeader2
			this.labelReconnectHeader2.Location = new System.Drawing.Point(10, 26);
			this.labelReconnectHeader2.Size = new System.Drawing.Size(66, 18);
			this.labelReconnectHeader2.Text = "IP Address";
			// txtConnection2
			this.txtConnection2.Location = new System.Drawing.Point(6, 60);
			this.txtConnection2.Multiline = true;
			this.txtConnection2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtConnection2.Size = new System.Drawing.Size(188, 34);
			this.txtConnection2.Text = "";
			// lblIP
			this.lblIP.Location = new System.Drawing.Point(80, 26);
			this.lblIP.Size = new System.Drawing.Size(108, 16);
			this.lblIP.Text = "10.0.1.32";
			// pictureBox1
			this.pictureBox1.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Size = new System.Drawing.Size(205, 108);


			// buttonRemove
			this.buttonRemove.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.buttonRemove.Location = new System.Drawing.Point(142, 120);
			this.buttonRemove.Size = new System.Drawing.Size(62, 20);
			this.buttonRemove.Text = "Remove";
			// comboBoxIP
			this.comboBoxIP.Location = new System.Drawing.Point(94, 62);

			this.comboBoxIP.Size = new System.Drawing.Size(110, 22);
			// 
			// labelIP
			this.labelIP.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.labelIP.Location = new System.Drawing.Point(74, 144);
			this.labelIP.Size = new System.Drawing.Size(62, 12);
			this.labelIP.Text = "IP Address:";
			// txtConnection
			this.txtConnection.Location = new System.Drawing.Point(18, 194);
			this.txtConnection.Multiline = true;
			this.txtConnection.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtConnection.Size = new System.Drawing.Size(210, 70);
			this.txtConnection.Text = "";
			this.txtConnection.Visible= false;
			// checkBoxConnect
			this.checkBoxConnect.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.checkBoxConnect.Location = new System.Drawing.Point(20, 120);
			this.checkBoxConnect.Size = new System.Drawing.Size(140, 20);
			this.checkBoxConnect.Text = "Connect on StartUp";
			this.checkBoxConnect.CheckStateChanged += new System.EventHandler(this.checkBoxConnect_CheckStateChanged);
			// labelIPAddress
			this.labelIPAddress.Location = new System.Drawing.Point(140, 144);
			this.labelIPAddress.Size = new System.Drawing.Size(78, 12);
			this.labelIPAddress.Text = "10.0.1.32";
			// p_Connect
			this.p_Connect.Image = ((System.Drawing.Bitmap)(resources.GetObject("p_Connect.Image")));
			this.p_Connect.Location = new System.Drawing.Point(114, 162);
			
			this.p_Connect.Size = new System.Drawing.Size(96, 30);
			// p_Disconnect
			this.p_Disconnect.Image = ((System.Drawing.Bitmap)(resources.GetObject("p_Disconnect.Image")));
			this.p_Disconnect.Location = new System.Drawing.Point(16, 162);
			
			this.p_Disconnect.Size = new System.Drawing.Size(98, 30);
			// txtPort
			this.txtPort.Location = new System.Drawing.Point(94, 92);
			this.txtPort.Size = new System.Drawing.Size(110, 22);
			this.txtPort.Text = "998";
			// txtIP
			this.txtIP.BackColor = System.Drawing.Color.White;
			this.txtIP.Location = new System.Drawing.Point(94, 62);

			this.txtIP.Size = new System.Drawing.Size(110, 22);
			this.txtIP.Text = "10.0.1.79";

			// p_Sync_BG
			this.p_Sync_BG.Image = ((System.Drawing.Bitmap)(resources.GetObject("p_Sync_BG.Image")));
			this.p_Sync_BG.Location = new System.Drawing.Point(4, 8);
			this.p_Sync_BG.Size = new System.Drawing.Size(236, 262);
			//
			// panelCreateAndDownload
			this.panelCreateAndDownload.BackColor = System.Drawing.Color.White;
			this.panelCreateAndDownload.Controls.Add(this.lblDBPercent);
			this.panelCreateAndDownload.Controls.Add(this.p_Create_BG);
			this.panelCreateAndDownload.Location = new System.Drawing.Point(14, 83);
			this.panelCreateAndDownload.Size = new System.Drawing.Size(206, 78);
			// lblDBPercent
			this.lblDBPercent.Location = new System.Drawing.Point(14, 40);
			this.lblDBPercent.Size = new System.Drawing.Size(168, 32);
			// p_Create_BG
			this.p_Create_BG.Image = ((System.Drawing.Bitmap)(resources.GetObject("p_Create_BG.Image")));
			this.p_Create_BG.Size = new System.Drawing.Size(208, 96);
            
			// Sets the size of the main form 
			this.ClientSize = new System.Drawing.Size(242, 271);
			this.Controls.Add(this.panelSync2);
			this.Controls.Add(this.panelCreateAndDownload);
			this.Controls.Add(this.panelPlaylist);
			this.Controls.Add(this.panelDebug);
			this.Controls.Add(this.panelSplash);
			this.Controls.Add(this.toolBar1);
			this.Menu = this.mainMenu1;
			this.Text = "TalvaTia";
		
		}
		#endregion

		#region External_Sync

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region External
		/// <summary>
		/// Entry point: it builds the form, which starts its deferred setup thread, and runs the
		/// message loop until the form closes.
		/// </summary>
		private static void Main()
		{
			Application.Run(new FormMain());
		}
		#endregion

		#endregion

		/// <summary>
		/// Body of the thread started by the constructor; it touches no control itself.
		/// </summary>
		private void custom()
		{

			// The one-second pause gives the message loop time to start and paint the splash panel
			// before the heavier layout work runs.
			Thread.Sleep(1000);
			
			// Control.Invoke runs the CustomINIT handlers on the UI thread, which they require
			// because every handler touches controls.
			Invoke(customInitHandlers);
		}

		/// <summary>
		/// Breadcrumb trail that grows as setup advances. The catch blocks of splashScreen,
		/// CustomInitializeComponent and InitializeMyForm log it with the exception message to show
		/// how far setup got. It is never cleared, so later markers follow earlier ones.
		/// </summary>
		string where_was_i = "";
		/// <summary>
		/// Set by EnablePlaylistButtons. While it is false, the Next picture box neither swaps its
		/// image nor sends next@.
		/// </summary>
		private bool bNext=false;
		/// <summary>
		/// Prev counterpart of bNext; EnablePlaylistButtons clears it when row 0 is selected.
		/// </summary>
		private bool bPrev=false;
		/// <summary>
		/// True between a mouse-down and a mouse-up on either volume picture box. Mouse moves
		/// resize the volume bar only while it is set.
		/// </summary>
		private bool bVolumeMove=false;
		/// <summary>
		/// True while a playlist row is selected, as set by EnablePlaylistButtons. It gates Play,
		/// Stop and Pause, both their images and the commands they send.
		/// </summary>
		private bool bStopPlayPause=false;
		/// <summary>
		/// Handler for CustomINIT, run on the UI thread about a second after construction. It
		/// parents the controls created by splashScreen, loads their images from the form's
		/// resources and sets their bounds. It also fills the menus and the toolbar and wires their
		/// click handlers. It then calls InitializeMyForm and Portrait, so Portrait's bounds
		/// replace several set here. Any exception is logged with where_was_i and rethrown.
		/// </summary>
		private void CustomInitializeComponent(object sender, EventArgs e)
		{
		
			try
			{
				where_was_i +="cust begin";

				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));

				panelPlaylist.Parent = this;
				panelDebug.Parent = this;
				toolBar1.Parent = this;
				toolBar1.Dock = DockStyle.Bottom;
				this.Layout += new LayoutEventHandler(FormMain_Layout);
				panelSync2.Parent = this;
				panelReconnect.Parent = this;
				buttonRemove.Parent = panelSync2;
				comboBoxIP.Parent = panelSync2;
				
				pGrabber.Parent = this.tabNowPlaying;
				pFill.Parent = this.tabNowPlaying;
				panelCreateAndDownload.Parent = this;

				pictureBoxSlider.Parent = this.tabNowPlaying;
				pictureBoxSlider_BG_320.Parent = this.tabNowPlaying;
				where_was_i +="cust 1";

				// panelCreateAndDownload
				panelCreateAndDownload.BackColor = System.Drawing.Color.White;
				panelCreateAndDownload.Controls.Add(this.lblDBPercent);
				panelCreateAndDownload.Controls.Add(this.p_Create_BG);
				panelCreateAndDownload.Location = new System.Drawing.Point(14, 83);
				panelCreateAndDownload.Size = new System.Drawing.Size(206, 78);
				// lblDBPercent
				lblDBPercent.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
				lblDBPercent.Location = new System.Drawing.Point(14, 40);
				lblDBPercent.Size = new System.Drawing.Size(168, 32);
				// p_Create_BG
				p_Create_BG.Image = ((System.Drawing.Image)(resources.GetObject("p_Create_BG.Image")));
				p_Create_BG.Size = new System.Drawing.Size(208, 96);


				pGrabber.Image = ((System.Drawing.Image)(resources.GetObject("pGrabber.Image")));
				pGrabber.Location = new System.Drawing.Point(18, 69);
				pGrabber.Size = new System.Drawing.Size(23, 11);
				where_was_i +="cust 2";

				
				pFill.Image = ((System.Drawing.Image)(resources.GetObject("pFill.Image")));
				pFill.Location = new System.Drawing.Point(18,68);
				pFill.Size = new System.Drawing.Size(0, 13);
				where_was_i +="cust 3";
				pictureBoxSlider.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSlider.Image")));
				pictureBoxSlider.Bounds=new System.Drawing.Rectangle(0, 68, this.Width, 13);
				pictureBoxSlider_BG_320.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSlider_BG_320.Image")));
				pictureBoxSlider_BG_320.Bounds=new System.Drawing.Rectangle(0, 68, this.Width, 13);
				where_was_i +="cust 3";


				// The Pocket PC's combo box is a drop-down list, the only style it has.
				comboBoxIP.DropDownStyle = ComboBoxStyle.DropDownList;
				comboBoxIP.Location = new System.Drawing.Point(94, 98);
				comboBoxIP.Size = new System.Drawing.Size(110, 22);
				where_was_i +="cust 4";
				// buttonRemove
				buttonRemove.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
				buttonRemove.Location = new System.Drawing.Point(142, 146);
				buttonRemove.Size = new System.Drawing.Size(62, 20);
				buttonRemove.Text = "Remove";

				where_was_i +="cust 5";
				// panelSync2
				panelSync2.Controls.Add(this.labelIP);
				// panelReconnect
				panelReconnect.Controls.Add(this.progressBarReconnect);
				panelReconnect.Controls.Add(this.labelReconnectHeader);
				panelReconnect.Controls.Add(this.labelReconnectHeader2);
				panelReconnect.Controls.Add(this.txtConnection2);
				panelReconnect.Controls.Add(this.lblIP);
				panelReconnect.Controls.Add(this.pictureBox1);
				panelReconnect.Bounds=new System.Drawing.Rectangle(16, 50, 205, 108);
				where_was_i +="cust 7";
				// labelIP
				labelIP.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
				
				labelIP.Location = new System.Drawing.Point(74, 198);
				labelIP.Size = new System.Drawing.Size(62, 12);
				labelIP.Text = "IP Address:";
				// labelReconnectHeader
				labelReconnectHeader.Location = new System.Drawing.Point(12, 6);
				labelReconnectHeader.Size = new System.Drawing.Size(156, 16);
				labelReconnectHeader.Text = "Attempting to reconnect";
				// progressBarReconnect
				progressBarReconnect.Location = new System.Drawing.Point(6, 46);
				progressBarReconnect.Size = new System.Drawing.Size(184, 10);
				// labelReconnectHeader2
				labelReconnectHeader2.Location = new System.Drawing.Point(10, 26);
				labelReconnectHeader2.Size = new System.Drawing.Size(66, 18);
				labelReconnectHeader2.Text = "IP Address";
				// txtConnection2
				txtConnection2.Location = new System.Drawing.Point(6, 60);
				txtConnection2.Multiline = true;
				txtConnection2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
				txtConnection2.Size = new System.Drawing.Size(188, 34);
				txtConnection2.Text = "";
				// lblIP
				lblIP.Location = new System.Drawing.Point(80, 26);
				lblIP.Size = new System.Drawing.Size(108, 16);
				lblIP.Text = "10.0.1.32";
				where_was_i +="cust 8";
				// pictureBox1
				pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
				pictureBox1.Size = new System.Drawing.Size(205, 108);
				where_was_i +="cust 9";
				txtConnection.Location = new System.Drawing.Point(12, 216);
				txtConnection.Multiline = true;
				txtConnection.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
				txtConnection.Size = new System.Drawing.Size(210, 70);
				txtConnection.Text = "";
				where_was_i +="cust 10";

				panelSync2.Bounds=new System.Drawing.Rectangle(0, -36, 240, 306);
				p_Connect.Parent = panelSync2;
				p_Disconnect.Parent = panelSync2;
				checkBoxConnect.Parent = panelSync2;
				txtPort.Parent = panelSync2;
				txtIP.Parent = panelSync2;
				labelIPAddress.Parent = panelSync2;
				progressBarIP.Parent = panelSync2;
				txtConnection.Parent = panelSync2;
				p_Sync_BG.Parent = panelSync2;
				// p_Connect
				p_Connect.Image = ((System.Drawing.Image)(resources.GetObject("p_Connect.Image")));
				p_Connect.Bounds=new System.Drawing.Rectangle(112, 166, 96, 30);
				where_was_i +="cust 11";

				p_Disconnect.Image = ((System.Drawing.Image)(resources.GetObject("p_Disconnect.Image")));
				p_Disconnect.Bounds=new System.Drawing.Rectangle(10, 166, 96, 30);
				where_was_i +="cust 12";

				p_Sync_BG.Image = ((System.Drawing.Image)(resources.GetObject("p_Sync_BG.Image")));
				p_Sync_BG.Bounds=new System.Drawing.Rectangle(4, 42, 236, 262);
				where_was_i +="cust 13";

				// contextMenu1
				contextMenu1.MenuItems.Add(this.menuItemRefresh);
				contextMenu1.MenuItems.Add(this.menuItemClear);
				contextMenu1.MenuItems.Add(this.menuItemMode);
				// menuItemRefresh
				menuItemRefresh.Text="Refresh";
				menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
				// menuItemClear
				menuItemClear.Text="Clear (All)";
				menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
				// menuItemMode
				menuItemMode.MenuItems.Add(this.menuItemShuffle);
				menuItemMode.MenuItems.Add(this.menuItemLoop);
				menuItemMode.Text="Playlist Mode";
				// menuItemShuffle
				menuItemShuffle.Enabled=false;
				menuItemShuffle.Text="Shuffle";
				menuItemShuffle.Click += new System.EventHandler(this.menuItemShuffle_Click);
				// menuItemLoop
				menuItemLoop.Enabled=false;
				menuItemLoop.Text="Loop";
				menuItemLoop.Click += new System.EventHandler(this.menuItemLoop_Click);
				where_was_i +="cust 14";


				// mainMenu1
				mainMenu1.MenuItems.Add(this.menuItem2);
				// menuItem2
				menuItem2.MenuItems.Add(this.menuItemPlaylistMode);
				menuItem2.MenuItems.Add(this.menuItemLibrary);
				menuItem2.MenuItems.Add(this.menuItemDesktop);
				menuItem2.MenuItems.Add(this.menuItemReg);
				menuItem2.MenuItems.Add(this.menuItemAbout);
				menuItem2.Text="Tools";
				// menuItemPlaylistMode
				menuItemPlaylistMode.MenuItems.Add(this.menuItemShuffle2);
				menuItemPlaylistMode.MenuItems.Add(this.menuItemLoop2);
				menuItemPlaylistMode.MenuItems.Add(this.menuItemMarquee);
				menuItemPlaylistMode.Text="Playlist ";
				// menuItemShuffle2
				menuItemShuffle2.Enabled=false;
				menuItemShuffle2.Text="Shuffle";
				menuItemShuffle2.Click += new System.EventHandler(this.menuItemShuffle2_Click);
				// menuItemLoop2
				menuItemLoop2.Enabled=false;
				menuItemLoop2.Text="Loop";
				menuItemLoop2.Click += new System.EventHandler(this.menuItemLoop2_Click);
				// menuItemLibrary
				menuItemLibrary.Text="Create Library";
				menuItemLibrary.Click += new System.EventHandler(this.menuItemLibrary_Click);

				where_was_i +="cust 15";
				// menuItemMarquee
				menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOn);
				menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOff);
				menuItemMarquee.Text="Marquee";
				// menuItemMarqueeOn
				menuItemMarqueeOn.Checked=true;
				menuItemMarqueeOn.Text="On";
				menuItemMarqueeOn.Click += new System.EventHandler(this.menuItemMarqueeOn_Click);
				// menuItemMarqueeOff
				menuItemMarqueeOff.Text="Off";
				menuItemMarqueeOff.Click += new System.EventHandler(this.menuItemMarqueeOff_Click);
				// menuItemDesktop
				menuItemDesktop.MenuItems.Add(this.menuItemFullScreen);
				menuItemDesktop.Text="Desktop";
				// menuItemFullScreen
				menuItemFullScreen.Text="FullScreen";

				where_was_i +="cust 16";


				// toolBar1
				toolBar1.Buttons.Add(this.toolBarButtonDisconnect);
				toolBar1.Buttons.Add(this.toolBarButtonConnect);
				toolBar1.Buttons.Add(this.toolBarButtonMusic);
				toolBar1.Buttons.Add(this.toolBarButtonPlaylist);
				toolBar1.Buttons.Add(this.toolBarButtonfrmPlaylist);
				toolBar1.Buttons.Add(this.toolBarButton1);
				toolBar1.Buttons.Add(this.toolBarButtonUp);
				toolBar1.Buttons.Add(this.toolBarButtonDown);
				toolBar1.Buttons.Add(this.toolBarButtonRemove);
				toolBar1.Buttons.Add(this.toolBarButtonDebug);
				toolBar1.Buttons.Add(this.toolBarButtonInfo);
				
				toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);

				// toolBarButtonConnect
				toolBarButtonConnect.Visible = false;
				// toolBarButtonMusic
				toolBarButtonMusic.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
				// toolBarButton1
				toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
				// toolBarButtonDebug
				toolBarButtonDebug.Visible = false;
				// imageList1234
				imageList1234.ImageSize = new System.Drawing.Size(16, 16);
				where_was_i +="cust 17";
				
				// imageListPlay
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
				imageListPlay.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
				imageListPlay.ImageSize = new System.Drawing.Size(40, 40);
				where_was_i +="cust 18";
				
				// imageListButtons
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
				imageListButtons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
				where_was_i +="cust 19";
				imageListButtons.ImageSize = new System.Drawing.Size(20, 20);
				imageListConnect.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
				imageListConnect.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
				imageListConnect.ImageSize = new System.Drawing.Size(96, 30);
				imageListDisconnect.Images.Add(((System.Drawing.Image)(resources.GetObject("resource25"))));
				imageListDisconnect.Images.Add(((System.Drawing.Image)(resources.GetObject("resource26"))));
				imageListDisconnect.ImageSize = new System.Drawing.Size(96, 30);
				where_was_i +="cust 20";


				tabControl1.Parent = panelPlaylist;
				panelPlaylist.Size = new System.Drawing.Size(240, 270);

				listBox1.ContextMenu = contextMenu1;
				listBox1.Bounds=new System.Drawing.Rectangle(0, 78, 241, 180);
				panelBar.BackColor = System.Drawing.Color.White;

				pictureBoxPause.Parent = panelBar;
				textBoxSong.Parent = panelBar;
				pictureBoxMute.Parent = panelBar;
				pictureBoxVolume.Parent = panelBar;
				pictureBoxNext.Parent = panelBar;
				pictureBoxPrev.Parent = panelBar;
				pictureBoxVolumeBase.Parent = panelBar;
				pictureBoxStop.Parent = panelBar;
				pictureBoxPlay.Parent = panelBar;
				pictureBox2.Parent = panelBar;
				pictureBoxPanelbar320.Parent = panelBar;
				panelBar.Bounds = new System.Drawing.Rectangle(0, 20, this.Width, 50);
				where_was_i +="cust 21";
				
				// pictureBoxPause
				pictureBoxPause.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxPause.Image")));
				pictureBoxPause.Bounds = new System.Drawing.Rectangle(40, 28, 20, 20);
				// pictureBoxMute
				pictureBoxMute.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMute.Image")));
				pictureBoxMute.Bounds = new System.Drawing.Rectangle(218, 28, 20, 20);
				// pictureBoxVolume
				pictureBoxVolume.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxVolume.Image")));
				pictureBoxVolume.Bounds = new System.Drawing.Rectangle(128, 28, 50, 20);
				where_was_i +="cust 22";
				// pictureBoxNext
				pictureBoxNext.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxNext.Image")));
				pictureBoxNext.Bounds = new System.Drawing.Rectangle(106, 28, 20, 20);
				// pictureBoxPrev
				pictureBoxPrev.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxPrev.Image")));
				pictureBoxPrev.Bounds = new System.Drawing.Rectangle(86, 28, 20, 20);
				// pictureBoxVolumeBase
				pictureBoxVolumeBase.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxVolumeBase.Image")));
				pictureBoxVolumeBase.Bounds = new System.Drawing.Rectangle(128, 28, 89, 20);
				// pictureBoxStop
				pictureBoxStop.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStop.Image")));
				pictureBoxStop.Bounds = new System.Drawing.Rectangle(60, 28, 20, 20);
				where_was_i +="cust 22";
				// pictureBoxPlay
				pictureBoxPlay.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxPlay.Image")));
				pictureBoxPlay.Bounds = new System.Drawing.Rectangle(0, 4, 40, 40);
				// pictureBox2
				pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
				pictureBox2.Size = new System.Drawing.Size(240, 50);
				// pictureBoxPanelbar320
				pictureBoxPanelbar320.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxPanelbar320.Image")));
				pictureBoxPanelbar320.Size = new System.Drawing.Size(320, 50);
				// panelDebug
				txtDataRx.Parent = panelDebug;
				panelDebug.Size = new System.Drawing.Size(240, 270);
				where_was_i +="cust 23";
				// txtDataRx
				txtDataRx.Bounds = new System.Drawing.Rectangle(4, 16, 226, 91);
				txtDataRx.Multiline = true;
				txtDataRx.Text = "";
				txtDataRx.Visible= false;
				// 	labelIPAddress
				labelIPAddress.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
				
				labelIPAddress.Bounds = new System.Drawing.Rectangle(140, 198, 78, 12);
				labelIPAddress.Text = "10.0.1.32";
				// 	txtIP
				txtIP.Bounds = new System.Drawing.Rectangle(94, 98, 110, 22);
				// 	txtPort
				txtPort.Bounds = new System.Drawing.Rectangle(94, 122, 110, 22);
				where_was_i +="cust 25";


				// 
				// imageListcustomButton
				imageListcustomButton.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
				imageListcustomButton.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
				imageListcustomButton.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
				imageListcustomButton.ImageSize = new System.Drawing.Size(16, 16);
				where_was_i +="cust 26";
				// contextMenuPL
				contextMenuPL.MenuItems.Add(this.menuItemManagePL);
				contextMenuPL.MenuItems.Add(this.menuItem1);
				contextMenuPL.MenuItems.Add(this.menuItemAddMusic);
				contextMenuPL.MenuItems.Add(this.menuItemPlayList);
				// menuItemManagePL
				menuItemManagePL.Text="Manage Playlist...";
				menuItemManagePL.Click += new System.EventHandler(this.menuItemManagePL_Click);
				// menuItem1
				menuItem1.Text="-";
				// menuItemAddMusic
				menuItemAddMusic.Text="Add Music...";
				menuItemAddMusic.Click += new System.EventHandler(this.menuItemAddMusic_Click);
				// menuItemPlayList
				menuItemPlayList.Text="Now Playing...";
				menuItemPlayList.Click += new System.EventHandler(this.menuItemPlayList_Click);
				// Sets the size of the main form 
				this.ClientSize = new System.Drawing.Size(234, 265 + toolBar1.Height);
				
				// progressBarIP
				progressBarIP.Bounds = new System.Drawing.Rectangle(13, 216, 207, 10);
				progressBarIP.Minimum=0;
				progressBarIP.Maximum=50;
				menuItemReg.Text="Registration...";
				menuItemReg.Click += new System.EventHandler(this.menuItemReg_Click);
				menuItemAbout.Text="About...";
				menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
				//// checkBoxConnect
				checkBoxConnect.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
				
				checkBoxConnect.Bounds = new System.Drawing.Rectangle(26, 148, 140, 20);
				checkBoxConnect.Text = "Connect on Startup";
				checkBoxConnect.CheckStateChanged += new System.EventHandler(this.checkBoxConnect_CheckStateChanged);
				where_was_i +="cust 27";
				//
				// tabControl1
				this.tabControl1.Controls.Add(this.tabNowPlaying);
				this.tabControl1.Controls.Add(this.TabAlbum);
				this.tabControl1.Controls.Add(this.TabInfo);
				this.tabControl1.Controls.Add(this.tabILyrics);
				this.tabControl1.SelectedIndex = 0;
				this.tabControl1.Size = new System.Drawing.Size(234, 269);
				
				// p_AlbumArt
				p_AlbumArt.Parent = TabAlbum;
				// TabAlbum
				TabAlbum.Bounds=new System.Drawing.Rectangle(2, 4, 226, 239);
				TabAlbum.Text = "Album Art";
				TabAlbum.BackColor = System.Drawing.Color.Black;
				
				// listBoxInfo
				listBoxInfo.Parent = TabInfo;
				// TabInfo
				this.TabInfo.Location = new System.Drawing.Point(4, 4);
				this.TabInfo.Size = new System.Drawing.Size(238, 240);
				this.TabInfo.Text = "Info";
				// listBoxInfo
				this.listBoxInfo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
				this.listBoxInfo.Size = new System.Drawing.Size(241, 247);


				// textBoxLyrics

				textBoxLyrics.Parent = tabILyrics;
				// tabILyrics
				tabILyrics.Location = new System.Drawing.Point(4, 4);
				tabILyrics.Size = new System.Drawing.Size(226, 239);
				tabILyrics.Text = "Lyrics";
				// textBoxLyrics
				textBoxLyrics.Multiline = true;
				textBoxLyrics.Size = new System.Drawing.Size(241, 248);
				textBoxLyrics.Text = "";
				textBoxLyrics.ScrollBars = System.Windows.Forms.ScrollBars.Both;



				//tabNowPlaying
				listBox1.Parent = this.tabNowPlaying;
				panelBar.Parent = this.tabNowPlaying;

				this.tabNowPlaying.Location = new System.Drawing.Point(4, 4);
				this.tabNowPlaying.Size = new System.Drawing.Size(226, 239);
				this.tabNowPlaying.BackColor = System.Drawing.Color.Black;

				this.tabNowPlaying.Text = "Now Playing";
				
				

				p_AlbumArt.Bounds = new System.Drawing.Rectangle(20, 50, 200, 197);
				where_was_i +="cust 30";
				this.Text = "TalvaTia";
				where_was_i +="cust init";

				InitializeMyForm();
				//
				Portrait();
				where_was_i +="cust complete";
			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message + " :" +where_was_i);
				throw ex;
			}

		}


		/// <summary>
		/// Another setup sequence: InitializeComponent creates and lays out a full set of controls
		/// itself, and the same InitializeMyForm and Portrait steps that end
		/// CustomInitializeComponent follow.
		/// </summary>
		private void customCall() {

			InitializeComponent();
			InitializeMyForm();
			Portrait();

		}
		/// <summary>
		/// Hooked to Closing in InitializeMyForm. Child forms are created lazily, so each one is
		/// checked for null before it is closed.
		/// </summary>
		private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (formPlaylist!=null) formPlaylist.Close();
			if (formLibrary!=null) formLibrary.Close();
			if (myformInfo!=null) myformInfo.Close();
		}
		/// <summary>
		/// Called from the constructor on the UI thread. It creates nearly every control field
		/// without layout, parents the splash panel to the form, sizes it to cover the whole form,
		/// and shows it with its image. It then attaches the main menu, sets the title and
		/// refreshes so the splash paints before the constructor returns. An exception is logged
		/// with where_was_i and rethrown, which makes construction fail.
		/// </summary>
		private void splashScreen()
		{
			try
			{
				
				where_was_i +="splash begin";

				// Resources are looked up through FormMain's type; only the splash image is read
				// from them here.
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));

				// panelCreateAndDownload
				panelCreateAndDownload = new System.Windows.Forms.Panel();
				
				// lblDBPercent
				lblDBPercent = new System.Windows.Forms.Label();
				
				// p_Create_BG
				p_Create_BG = new System.Windows.Forms.PictureBox();
				
				// The wait cursor stays up through the deferred setup until the finally block of
				// InitializeMyForm resets it.
				Cursor.Current = Cursors.WaitCursor;
				Refresh();

				// Declarations of Picture Used in form
				pGrabber = new System.Windows.Forms.PictureBox();
				pFill = new System.Windows.Forms.PictureBox();
				where_was_i +="splash begin";
				pictureBoxSlider = new System.Windows.Forms.PictureBox();
				pictureBoxSlider_BG_320 = new System.Windows.Forms.PictureBox();
				// buttonRemove
				buttonRemove = new System.Windows.Forms.Button();
				
				// comboBoxIP
				comboBoxIP = new System.Windows.Forms.ComboBox();
				
				// 	labelIP
				labelIP = new System.Windows.Forms.Label();
				
				// 	panelReconnect
				panelReconnect = new System.Windows.Forms.Panel();
				
				// pictureBox1
				pictureBox1 = new System.Windows.Forms.PictureBox();
								
				// 	labelReconnectHeader
				labelReconnectHeader = new System.Windows.Forms.Label();
				
				// 	progressBarReconnect
				progressBarReconnect = new System.Windows.Forms.ProgressBar();
				
				// 	labelReconnectHeader2
				labelReconnectHeader2 = new System.Windows.Forms.Label();
				
				// 	txtConnection2
				txtConnection2 = new System.Windows.Forms.TextBox();
				
				// 	lblIP
				lblIP = new System.Windows.Forms.Label();
				
				where_was_i +=" splash2";
				// 	txtConnection
				txtConnection = new System.Windows.Forms.TextBox();
				
				// inputPanel2
				this.inputPanel2 = new Microsoft.WindowsCE.Forms.InputPanel();
				
				// 	contextMenu1
				contextMenu1 = new System.Windows.Forms.ContextMenu();
				
				where_was_i +=" splash3";
				// Toolbar buttons
				toolBar1 = new System.Windows.Forms.ToolBar();
				
				toolBarButtonDisconnect = new System.Windows.Forms.ToolBarButton();
				
				// toolBarButtonConnect
				toolBarButtonConnect = new System.Windows.Forms.ToolBarButton();
				
				// toolBarButtonMusic
				toolBarButtonMusic = new System.Windows.Forms.ToolBarButton();
				toolBarButtonPlaylist = new System.Windows.Forms.ToolBarButton();
				
				toolBarButton1 = new System.Windows.Forms.ToolBarButton();
				
				toolBarButtonUp = new System.Windows.Forms.ToolBarButton();
				
				toolBarButtonDown = new System.Windows.Forms.ToolBarButton();
				
				toolBarButtonRemove = new System.Windows.Forms.ToolBarButton();
				
				toolBarButtonfrmPlaylist = new System.Windows.Forms.ToolBarButton();
				
				// toolBarButtonDebug
				toolBarButtonDebug = new System.Windows.Forms.ToolBarButton();
				
				// imageList1234
				imageList1234 = new System.Windows.Forms.ImageList();
				
				// imageListPlay
				imageListPlay = new System.Windows.Forms.ImageList();
				
				// imageListButtons
				imageListButtons = new System.Windows.Forms.ImageList();
				where_was_i +=" splash4";
				
				// panelPlaylist
				panelPlaylist = new System.Windows.Forms.Panel();

				// listBox1
				listBox1 = new System.Windows.Forms.ListBox();

				// 	panelBar
				panelBar = new System.Windows.Forms.Panel();
				
				// pictureBoxPause
				pictureBoxPause = new System.Windows.Forms.PictureBox();
				
				// textBoxSong
				textBoxSong = new ScrollingText();
				
				// pictureBoxMute
				pictureBoxMute = new System.Windows.Forms.PictureBox();
				
				// pictureBoxVolume
				pictureBoxVolume = new System.Windows.Forms.PictureBox();
				
				// pictureBoxNext
				pictureBoxNext = new System.Windows.Forms.PictureBox();
				
				// pictureBoxPrev
				pictureBoxPrev = new System.Windows.Forms.PictureBox();
				
				// pictureBoxVolumeBase
				pictureBoxVolumeBase = new System.Windows.Forms.PictureBox();
				
				// pictureBoxStop
				pictureBoxStop = new System.Windows.Forms.PictureBox();
				
				// pictureBoxPlay
				pictureBoxPlay = new System.Windows.Forms.PictureBox();
				
				// pictureBox2
				pictureBox2 = new System.Windows.Forms.PictureBox();
				
				// panelDebug
				panelDebug = new System.Windows.Forms.Panel();
				
				where_was_i +=" splash3";
				// 	txtDataRx
				txtDataRx = new System.Windows.Forms.TextBox();
				
				// labelIPAddress
				labelIPAddress = new System.Windows.Forms.Label();

				where_was_i +=" splash4";
				// 	txtPort
				txtPort = new System.Windows.Forms.TextBox();
				
				// 	txtIP
				txtIP = new System.Windows.Forms.TextBox();

				where_was_i +=" splash5";
				// imageListcustomButton
				imageListcustomButton = new System.Windows.Forms.ImageList();
				
				// mainMenu1
				mainMenu1 = new System.Windows.Forms.MainMenu();
				
				// contextMenuPL
				contextMenuPL = new System.Windows.Forms.ContextMenu();
				
				// menuItemManagePL
				menuItemManagePL = new System.Windows.Forms.MenuItem();
				
				// menuItem1
				menuItem1 = new System.Windows.Forms.MenuItem();
				
				// menuItem2
				menuItem2 = new System.Windows.Forms.MenuItem();
				
				// menuItemAddMusic
				menuItemAddMusic = new System.Windows.Forms.MenuItem();
				
				// menuItemPlayList
				menuItemPlayList = new System.Windows.Forms.MenuItem();
				
				// 	progressBarIP
				progressBarIP = new System.Windows.Forms.ProgressBar();
				where_was_i +=" splash6";
				
				// menuItemMode
				menuItemMode = new System.Windows.Forms.MenuItem();
				
				// menuItemFullScreen
				menuItemFullScreen = new System.Windows.Forms.MenuItem();
				
				// menuItemShuffle2
				menuItemShuffle2 = new System.Windows.Forms.MenuItem();
				
				// menuItemLoop2
				menuItemLoop2 = new System.Windows.Forms.MenuItem();
				where_was_i +=" splash6";
				
				// menuItemPlaylistMode
				menuItemPlaylistMode = new System.Windows.Forms.MenuItem();
				
				// menuItemShuffle
				menuItemShuffle = new System.Windows.Forms.MenuItem();
				
				// menuItemLoop
				menuItemLoop = new System.Windows.Forms.MenuItem();
				
				// menuItemRefresh
				menuItemRefresh = new System.Windows.Forms.MenuItem();
				
				// menuItemClear
				menuItemClear = new System.Windows.Forms.MenuItem();
				
				// menuItemMarquee
				menuItemMarquee = new System.Windows.Forms.MenuItem();
				
				// menuItemMarqueeOn
				menuItemMarqueeOn = new System.Windows.Forms.MenuItem();
				
				// menuItemMarqueeOff
				menuItemMarqueeOff = new System.Windows.Forms.MenuItem();
				
				// menuItemDesktop
				menuItemDesktop = new System.Windows.Forms.MenuItem();
				
				// menuItemLibrary
				menuItemLibrary = new System.Windows.Forms.MenuItem();
				
				// panelSync2
				panelSync2 = new System.Windows.Forms.Panel();
				
				// p_Sync_BG
				p_Sync_BG = new System.Windows.Forms.PictureBox();
				
				where_was_i +=" splash7";
				// p_Connect
				p_Connect = new System.Windows.Forms.PictureBox();
				
				// p_Disconnect
				p_Disconnect = new System.Windows.Forms.PictureBox();
				
				// imageListConnect
				imageListConnect = new System.Windows.Forms.ImageList();
				
				// imageListDisconnect
				imageListDisconnect = new System.Windows.Forms.ImageList();
				
				// menuItemReg
				menuItemReg = new System.Windows.Forms.MenuItem();
				
				// menuItemAbout
				menuItemAbout = new System.Windows.Forms.MenuItem();
				
				// checkBoxConnect
				checkBoxConnect = new System.Windows.Forms.CheckBox();

				where_was_i +=" splash8";
				// panelSplash
				panelSplash = new System.Windows.Forms.Panel();
				
				// pictureBoxSplash
				pictureBoxSplash = new System.Windows.Forms.PictureBox();
				
				// 
				// panelSplash
				panelSplash.Parent = this;

				// 
				// pictureBoxSplash
				pictureBoxSplash.Parent = panelSplash;
				
				where_was_i +=" splash9";
                // The splash panel stays visible while the rest of setup runs, and
                // InitializeMyForm hides it just before deciding whether to connect.
                panelSplash.BringToFront();
                panelSplash.Visible = true;
				
				// 
				// pictureBoxPanelbar320
				pictureBoxPanelbar320 = new System.Windows.Forms.PictureBox();
				
				// pictureBoxSplash
				pictureBoxSplash.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSplash.Image")));
				// Offset
				// Show up to left corner
				pictureBoxSplash.Bounds = new System.Drawing.Rectangle(10, 10, 162, 118);
				// panelSplash
				panelSplash.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
				// Offset
				// Show up to left corner
				panelSplash.Bounds = new System.Drawing.Rectangle(0, 0, this.Width,this.Height);
				where_was_i +=" splash10";
								
				// 	tabControl1
				tabControl1 = new System.Windows.Forms.TabControl();
				
				// TabAlbum
				TabAlbum = new System.Windows.Forms.TabPage();
				
				// 	TabInfo
				TabInfo = new System.Windows.Forms.TabPage();
				
				// listBoxInfo
				listBoxInfo = new System.Windows.Forms.ListBox();
				
				// 	tabILyrics
				tabILyrics = new System.Windows.Forms.TabPage();
				
				// textBoxLyrics
				textBoxLyrics = new System.Windows.Forms.TextBox();
				where_was_i +=" splash11";
				// tabNowPlaying
				tabNowPlaying = new System.Windows.Forms.TabPage();
				
				// p_AlbumArt
				p_AlbumArt = new System.Windows.Forms.PictureBox();
				where_was_i +=" splash12";
				
				// toolBarButtonInfo
				toolBarButtonInfo = new System.Windows.Forms.ToolBarButton();
				// The menu is attached now, but its items are filled in and wired only later by
				// CustomInitializeComponent.
				this.Menu = this.mainMenu1;
				where_was_i +=" splash13";
				this.Text = "TalvaTia";
				where_was_i +=" splash14";
				// Forces an immediate paint so the splash shows even though the message loop has
				// not started yet.
				this.Refresh();

				where_was_i +=" splash finish";
			}
			catch (Exception ex)
			{
				// The breadcrumb in where_was_i shows which creation step failed.
				Logger.Log(ex.Message + " :" +where_was_i);
				throw ex;
			}
			
		}

		/// <summary>
		/// Last stage of setup, called from CustomInitializeComponent. It creates the socket
		/// manager and the slider, wires the control events, creates the config folders and loads
		/// the saved settings. It runs the registration check and hides the playlist editing
		/// buttons. It then either connects at once or shows the connection panel, depending on the
		/// saved Connect flag. Errors are logged with where_was_i and rethrown, and the finally
		/// block restores the default cursor even on failure.
		/// </summary>
		private void InitializeMyForm() {
			try
			{
				// Created before any socket event is wired, since every socket handler forwards
				// its call through this invoker.
				controlInvoker = new ControlInvoker(this);
				socketManager = new SocketManager();
				// The SocketManager events are wired before any Connect call made later in this
				// method, so the first connection's notifications reach their handlers.
				socketManager.Connected += new ConnectEventHandler(OnConnected);
				socketManager.Disconnected += new DisconnectEventHandler(OnDisconnected);
				socketManager.FileComplete +=new FileReceiveEventHandler(OnFileComplete);
				socketManager.FilePercentComplete +=new FileReceivedEventHandler(OnFilePercentComplete);
				socketManager.MessageReceived += new MessageEventHandler(OnMessageReceived);
				socketManager.SocketError += new SockErrEventHandler(OnSocketError);

				where_was_i +=" Init begin";
				// Passing false turns off user overrides, so the device's regional settings cannot
				// change the number format.
				myClt = new CultureInfo("en-US",false);
				// Zero decimal digits make the N format in convertSecToTime round seconds to a
				// whole number.
				myClt.NumberFormat.NumberDecimalDigits = 0;

				// Setups method definitions when changes occured on slider
				// control.  mySlider.OnHit (the method called)
				mySlider = new Slider(pFill, pGrabber, this);
				// The slider drives pFill and pGrabber. OnHit reports a tap as text for
				// mySlider_OnHit, and OnTimeChange reports elapsed milliseconds for lbTime.
				mySlider.OnHit += new EventHandler(mySlider_OnHit);
				mySlider.OnTimeChange += new EventHandler(mySlider_OnTimeChange);

				// Whenever it holds text, txtConnection shows itself and swaps the sync background
				// image; see txtConnection_TextChanged.
				txtConnection.TextChanged +=new EventHandler(txtConnection_TextChanged);

				this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);

				// Elapsed Time control on main display. Displays time of song elapsed.
				lbTime = new LabelImageButton();
				// Elapsed-time label placed over the player bar; mySlider_OnTimeChange rewrites
				// its text as the slider advances.
				lbTime.Parent = panelBar;
				lbTime.Bounds = new System.Drawing.Rectangle(41, 8, 33, 14);
				lbTime.BorderStyle = BorderStyle.None;
				lbTime.BackColor = Color.Black;
				lbTime.ForeColor = Color.White;
				lbTime.FontSize = 8;
				lbTime.FontStyle = FontStyle.Regular;
				lbTime.BringToFront();
				lbTime.Text ="mm:ss";
				txtConnection.Visible = false;


				// OnAutoReconnect runs both through StartRefresh after socket error 10004 and
				// directly at startup when no local address can be read.
				AutoReconnect += new EventHandler(OnAutoReconnect);
				where_was_i +=" Init 1";
				// Check for existence of XML local folder
				if(!(Directory.Exists(DraroZa.Logger.filePath("\\Config")))) 
					Directory.CreateDirectory(DraroZa.Logger.filePath("\\Config"));
				// The xml folder holds the library files that GetPCFile requests and the
				// librarycomplete case deletes, and OnFileCompleteUI checks it.
				if(!(Directory.Exists(DraroZa.Logger.filePath("\\xml")))) 
					Directory.CreateDirectory(DraroZa.Logger.filePath("\\xml"));

				where_was_i +=" Init 2";
				// Creates event handling
				comboBoxIP.SelectedIndexChanged +=new EventHandler(comboBoxIP_SelectedIndexChanged);
				buttonRemove.Click +=new EventHandler(buttonRemove_Click);
				// The Remove button and the new-address box stay hidden until
				// comboBoxIP_SelectedIndexChanged shows them for the two marker entries.
				buttonRemove.Visible = false;
				txtIP.Visible = false;
				// Tab changes move panelBar between the Now Playing and Album Art tabs and toggle
				// the playlist toolbar buttons.
				tabControl1.SelectedIndexChanged +=new EventHandler(tabControl1_SelectedIndexChanged);

				// Setups up Artist/Song scrolling control. Scrolling text control

				textBoxSong.BackColor = System.Drawing.Color.Black;
				textBoxSong.ForeColor = System.Drawing.Color.FromArgb(224,224,224);
				textBoxSong.Bounds = new System.Drawing.Rectangle(74, 4, 190, 22);
				textBoxSong.Parent = panelBar;
				


				where_was_i +=" Init 4";
				// Playlist Label control at top of main form that displays which playlist is playing
				// This is a label control based on an image png
				lbPlaylist = new LabelImageButton();
				// Header label over the playlist. Tapping it opens contextMenuPL just below it,
				// and its text is the current playlist name that menuItemManagePL_Click compares
				// with the chosen node.
				lbPlaylist.Parent = tabNowPlaying;
				lbPlaylist.Bounds = new System.Drawing.Rectangle(0, 0, 240, 20);
				lbPlaylist.BorderStyle = System.Windows.Forms.BorderStyle.None;
				lbPlaylist.BackColor = Color.LightGray;
				lbPlaylist.Text = "Select Playlist";
				// Uses images 0, 1 and 2 of imageListcustomButton, which CustomInitializeComponent
				// loads, so that list must be filled before this code runs.
				lbPlaylist.ImageButtonDown = this.imageListcustomButton.Images[0];
				lbPlaylist.ImageButtonUp = this.imageListcustomButton.Images[1];
				lbPlaylist.ImageASX = this.imageListcustomButton.Images[2];
				lbPlaylist.ContextMenu = contextMenuPL;
				lbPlaylist.labelClick+=new EventHandler(lbPlaylist_labelClick);
				// Refresh Button control to re sync expecially after connect. Image based label
				// same as lbPlaylist control
				lbRefresh = new LabelImageButton();
				// Link-styled label on the connection panel; tapping it re-reads the local address
				// through lbRefresh_labelClick.
				lbRefresh.Parent = panelSync2;
				lbRefresh.BringToFront();
				lbRefresh.Bounds = new System.Drawing.Rectangle(20, 198, 41, 14);
				lbRefresh.BorderStyle = System.Windows.Forms.BorderStyle.None;
				lbRefresh.BackColor = Color.White;
				lbRefresh.ForeColor = Color.Blue;
				lbRefresh.FontSize = 8;
				lbRefresh.FontStyle = FontStyle.Underline;
				lbRefresh.Text = "Refresh";
				lbRefresh.labelClick +=new EventHandler(lbRefresh_labelClick);

				where_was_i +=" Init 5";
				// Every selection change re-runs EnablePlaylistButtons, which keeps bPrev, bNext
				// and bStopPlayPause in step with the selected row.
				listBox1.SelectedIndexChanged += new EventHandler(listBox1_SelectedIndexChanged);



				//1234 imageList object creation for connect, add, play, etc... soft buttons
				where_was_i +=" Init Images";
				// The order matters, because SetToolBarImageList picks each button's image by its
				// position here, from add at 0 to info2 at 9. Inserting an icon shifts every later
				// index.
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.add.ico"), 16, 16));
				where_was_i +="a";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.play.ico"), 16, 16));
				where_was_i +="b";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.up.ico"), 16, 16));
				where_was_i +="c";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.down.ico"), 16, 16));
				where_was_i +="d";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.delete.ico"), 16, 16));
				where_was_i +="e";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.connect.ico"), 16, 16));
				where_was_i +="f";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.disconnect.ico"), 16, 16));
				where_was_i +="g";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.alpha.ico"), 16, 16));
				where_was_i +="h";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.playlist.ico"), 16, 16));
				where_was_i +="h";
				imageList1234.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.info2.ico"), 16, 16));
				where_was_i +="i";

				// Mouse and Button to make PictureBox act like a windows volume slider control
				pictureBoxVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolume_MouseUp);
				pictureBoxVolume.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolume_MouseMove);
				pictureBoxVolume.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolume_MouseDown);

				// The base image under the bar takes the same gestures, so a drag that starts
				// beyond the current level can still widen the bar. Both handlers set the width of
				// pictureBoxVolume.
				pictureBoxVolumeBase.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolumeBase_MouseUp);
				pictureBoxVolumeBase.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolumeBase_MouseDown);
				pictureBoxVolumeBase.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxVolumeBase_MouseMove);

				// Controls Play/Stop/Pause/Prev/Next/Mute Buttons
				pictureBoxPlay.Click +=new EventHandler(pictureBoxPlay_Click);
				// On each transport button, mouse down and mouse up swap the pressed and released
				// images and Click sends the command; every one of these handlers checks its gate
				// flag first.
				pictureBoxPlay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPlay_MouseUp);
				pictureBoxPlay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPlay_MouseDown);

				pictureBoxStop.Click +=new EventHandler(pictureBoxStop_Click);
				pictureBoxStop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxStop_MouseUp);
				pictureBoxStop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxStop_MouseDown);

				pictureBoxMute.Click +=new EventHandler(pictureBoxMute_Click);

				pictureBoxNext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxNext_MouseDown);
				pictureBoxNext.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxNext_MouseUp);
				pictureBoxNext.Click +=new EventHandler(pictureBoxNext_Click);

				pictureBoxPrev.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPrev_MouseDown);
				pictureBoxPrev.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPrev_MouseUp);
				pictureBoxPrev.Click +=new EventHandler(pictureBoxPrev_Click);

				pictureBoxPause.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPause_MouseDown);
				pictureBoxPause.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPause_MouseUp);
				pictureBoxPause.Click +=new EventHandler(pictureBoxPause_Click);
				// These Events handlers manage input panel on pocket pc
				txtIP.GotFocus +=new EventHandler(txtIP_GotFocus);
				// The focus handlers show the soft input panel only while the address or port box
				// is being edited.
				txtIP.LostFocus +=new EventHandler(txtIP_LostFocus);
				txtPort.GotFocus +=new EventHandler(txtPort_GotFocus);
				txtPort.LostFocus +=new EventHandler(txtPort_LostFocus);

				menuItemFullScreen.Click +=new EventHandler(menuItemFullScreen_Click);
				where_was_i +=" Init 6";
				// Loads saved settings
				loadAppData();

				where_was_i +=" Init 7";
				// Registration check
				if (InTheHand.Registration.Check(rpn,regCode)) {
					// isReg takes the ASCII text of val only when the check of rpn against the
					// saved code succeeds. Otherwise a null code from the settings is replaced by
					// an empty string.
					isReg = Encoding.ASCII.GetString(val, 0, val.Length);
				}
				else
				{	if(regCode==null) regCode ="";
				}
				where_was_i +=" Init 8";
		
				// Hides controls not used at launch
				// controls that disply toolbar buttons

				toolBarButtonDown.Visible = false;
				toolBarButtonUp.Visible = false;
				toolBarButtonRemove.Visible = false;
				toolBarButtonInfo.Visible = false;
				lblDBPercent.Text= "";
				// Starting out on the connection panel, the playlist editing buttons are hidden
				// and the playlist button is enabled.
				ShowToolbarButtons(false);
				where_was_i +=" Init 9";

				// Gets local Comp IP addres for connect panel
				GetLocalIP();
				// Stops display of splash screen on launch
				panelSplash.Visible = false;

				// attach Socket Communications after connect clicked
				p_Connect.Click +=new EventHandler(p_Connect_Click);
				p_Disconnect.Click +=new EventHandler(p_Disconnect_Click);
				progressBarIP.Visible = false;


				endTickCount = System.Environment.TickCount;
				timeTaken = startTickCount - endTickCount;
				where_was_i +=" Init 10";
				// From Saved settings determine if user wants to autoconnect on launch
				if(Tortavo.AppConfig.Current.Connect) {
					// With Connect saved as true, the form connects directly if a local address
					// was read. Otherwise it goes through OnAutoReconnect, which runs
					// synchronously here, polls for a non-loopback address and then connects. In
					// both cases the playlist panel is brought forward.
					if (GetLocalIP()==true)
						p_Connect_Click(new Object(),new EventArgs());
					else
						OnAutoReconnect(new Object(),new EventArgs());

					// Brings playlist box to front of form 
					panelPlaylist.BringToFront();
					ShowToolbarButtons(true);
				}
				else
					panelSync2.BringToFront();

				where_was_i +=" Init 11";
		
			


				// Assigned after imageList1234 has been filled, so the indexes refer to the icons
				// loaded above.
				SetToolBarImageList();


				where_was_i +=" Init 12";

				// resizes mainform
				this.Resize +=new EventHandler(Form1_Resize);

	


			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message + " :" +where_was_i);
				throw ex;
			}
			finally 
			{
				// Resets the wait cursor set in splashScreen, also when setup fails.
				Cursor.Current = Cursors.Default;
			}
		}

			/// <summary>
			/// The positions refer to the icon order in InitializeMyForm. Icon 7 goes to no button,
			/// and the Debug button gets no image.
			/// </summary>
			private void SetToolBarImageList()
				{
					toolBar1.ImageList = this.imageList1234;
					toolBarButtonMusic.ImageIndex=0;
					toolBarButtonPlaylist.ImageIndex =1;
					toolBarButtonUp.ImageIndex =2;
					toolBarButtonDown.ImageIndex=3;
					toolBarButtonRemove.ImageIndex=4;
					toolBarButtonConnect.ImageIndex =5;
					toolBarButtonDisconnect.ImageIndex=6;
					toolBarButtonfrmPlaylist.ImageIndex=8;
					toolBarButtonInfo.ImageIndex=9;
				}
	/// <summary>
	/// Thread body started by OnSocketErrorUI. Invoke runs the AutoReconnect handlers, and with
	/// them OnAutoReconnect, back on the UI thread.
	/// </summary>
	private void StartRefresh()
	{
		Invoke(autoReconnectHandlers);
	}
		#region FormLibrary

		/// Form Libray Creation
		/// 
		public void FormLibrary_Show()
		{
			string where = "showadd";
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				//new Library
				if (formLibrary==null) 
				{
					// The form is created once and reused, so the five subscriptions are made only
					// on first use, and isReg is fixed at the value it has at that moment.
					formLibrary = new FormLibrary(isReg);
					formLibrary.OnselectedNode +=new selectedNodeDelegate(formLibrary_OnselectedNode);
					formLibrary.OnselectedNodeComplete +=new selectedNodeDelegate(formLibrary_OnselectedNodeComplete);
					formLibrary.OnPlaylistInfoChange +=new PlaylistInfoChangeDelegate(formLibrary_OnPlaylistInfoChange);
					formLibrary.OnSendText +=new SendTextEventHandler(formLibrary_OnSendText);
					formLibrary.Closed +=new EventHandler(formLibrary_Closed);
				}
				formLibrary.BringToFront();
				// ShowDialog blocks until the library form closes; its Closed handler then decides
				// which panel to show.
				formLibrary.ShowDialog();


			}
			catch (Exception e)
			{
				Logger.Log(where + e.Message);
			}
			
		}
		private void formLibrary_OnselectedNode(object sender, EventArgs e)
		{
			string where = "OnSel";
			try
			{
				TreeNode tn = (TreeNode)sender;
				string[] temp = tn.Tag.ToString().Split('@');
				SendText("add@" + temp[0]);
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}
		/// <summary>
		/// After the library finishes a selection, the form returns to the Now Playing tab. If the
		/// playlist changed in the meantime, playback starts at row 0 and the flag is cleared.
		/// </summary>
		private void formLibrary_OnselectedNodeComplete(object sender, EventArgs e)
		{

			tabControl1.SelectedIndex = 0;			
			ShowToolbarButtons(true);
			if (PlaylistInfoChanged == true)
				{
					PlaylistInfoChanged = false;
					SendText("playNow@0");
				}
		}

		/// <summary>
		/// The sender is a string split on |. A first field of 0 clears the playlist locally and on
		/// the host through newMe. A first field of 1 sends pl_add with the second field, then
		/// empties the local list and refreshes the buttons. Example: 1|Party sends pl_add@Party.
		/// Any other first field only marks the playlist as changed.
		/// </summary>
		private void formLibrary_OnPlaylistInfoChange(object sender, EventArgs e)
		{			
			PlaylistInfoChanged =true;

			string param = (string)sender;
			string[] eventparam = param.Split('|');

			if (eventparam!=null)
			{
				if (eventparam[0]=="0")	newMe();
				else if (eventparam[0]=="1") 
				{
					SendText("pl_add@" + eventparam[1].ToString());
					listBox1.Items.Clear();

					EnablePlaylistButtons();
				}
			}
		}
		/// <summary>
		/// If the library form closed with DialogResultToolbar set to PlaylistManger, control
		/// passes to the playlist manager; any other value returns to the Now Playing tab.
		/// </summary>
		private void formLibrary_Closed(object sender, EventArgs e)
		{
			if (formLibrary.DialogResultToolbar=="PlaylistManger")
				menuItemManagePL_Click(new Object(),new EventArgs());
			else
			{
				panelPlaylist.BringToFront();
				ShowToolbarButtons(true);
				tabControl1.SelectedIndex=0;
			}

		}
		/// <summary>
		/// The sender is the full command text, which is forwarded unchanged.
		/// </summary>
		private void formLibrary_OnSendText(object sender, EventArgs e)
		{
			SendText((string)sender);
		}
		#endregion

		#region FormPlaylist
		/// <summary>
		/// Sends the playlist form's msg field, not the sender, so the form must set msg before it
		/// raises the event.
		/// </summary>
		private void formPlaylist_OnSendText(object sender, EventArgs e)
		{
			string where="29";
			try
			{
				SendText(formPlaylist.msg);
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}
		#endregion


		#region pictureBoxNext(Prev)
		// Controls Next Button
		private void pictureBoxNext_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Images 7 and 6 are the pressed and released Next images. While bNext is false, the
			// greyed image set by EnablePlaylistButtons stays in place.
			if (bNext) pictureBoxNext.Image = imageListButtons.Images[7];
		}

		private void pictureBoxNext_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bNext) pictureBoxNext.Image = imageListButtons.Images[6];
		}

		/// <summary>
		/// Sends next@ only when Next is enabled and a row is selected. mySlider_OnHit also calls
		/// this handler when the slider reports Ending.
		/// </summary>
		private void pictureBoxNext_Click(object sender, System.EventArgs e)
		{
			string where =" 7";
			try
			{

				int selid = listBox1.SelectedIndex;
				if(bNext && selid != -1)
					SendText("next@");
			}
			catch (Exception ex)
			{
				Logger.Log(where +ex.Message);
			}
		}


		/// <summary>
		/// Images 4 and 3 are the pressed and released Prev images; image 5, the greyed one, stays
		/// while bPrev is false.
		/// </summary>
		private void pictureBoxPrev_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bPrev) pictureBoxPrev.Image = imageListButtons.Images[4];
		}

		private void pictureBoxPrev_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bPrev)pictureBoxPrev.Image = imageListButtons.Images[3];
		}

		/// <summary>
		/// Same gating as Next: the flag must be set and a row selected.
		/// </summary>
		private void pictureBoxPrev_Click(object sender, System.EventArgs e)
		{
			string where ="8 ";
			try
			{
				int selid = listBox1.SelectedIndex;
				if(bPrev && selid != -1)
					SendText("prev@");
			}
			catch (Exception ex)
			{
				Logger.Log(where +ex.Message);
			}
		}
		#endregion

		#region pictureBoxPause
		// These are called when user presses pause,play,stop,volume buttons
		private void pictureBoxPause_Click(object sender, System.EventArgs e)
		{
			if (bStopPlayPause) SendText("pause");
		}

		private void pictureBoxPause_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(bStopPlayPause) pictureBoxPause.Image = imageListButtons.Images[12];
		}

		private void pictureBoxPause_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bStopPlayPause)pictureBoxPause.Image = imageListButtons.Images[11];
		}
		#endregion

		#region pictureBoxPlay
		/// <summary>
		/// Asks the host to play the selected row by its index; when Debugger is set in AppConfig,
		/// every row is logged first. With no row selected, EnablePlaylistButtons clears
		/// bStopPlayPause, so nothing is sent.
		/// </summary>
		private void pictureBoxPlay_Click(object sender, System.EventArgs e)
		{
			// Plays song at proper index based on which song is selected in the list
			if (bStopPlayPause)
			{
				if (Tortavo.AppConfig.Current.Debugger)
				{
					for (int nCounter = 0; nCounter < listBox1.Items.Count; nCounter++)
						Logger.Log("item " + nCounter + " " +  listBox1.Items[nCounter].ToString());
				}
				SendText("playNow@" + Convert.ToString(listBox1.SelectedIndex));
			}
		}

		/// <summary>
		/// Images 1 and 0 of imageListPlay are the pressed and released Play images; image 2 is the
		/// greyed one used without a selection.
		/// </summary>
		private void pictureBoxPlay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bStopPlayPause)  pictureBoxPlay.Image = imageListPlay.Images[1];
		}

		private void pictureBoxPlay_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(bStopPlayPause) pictureBoxPlay.Image = imageListPlay.Images[0];
		}
		#endregion

		#region pictureBoxStop

		/// <summary>
		/// Besides sending stop, it calls mySlider.Pause(false) locally instead of waiting for a
		/// playstate reply.
		/// </summary>
		private void pictureBoxStop_Click(object sender, System.EventArgs e)
		{
			if (bStopPlayPause)
			{
				SendText("stop");
				mySlider.Pause(false);	
			}
		}

		private void pictureBoxStop_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bStopPlayPause) pictureBoxStop.Image = imageListButtons.Images[1];
		}

		private void pictureBoxStop_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (bStopPlayPause)pictureBoxStop.Image = imageListButtons.Images[0];
		}
		#endregion

		#region pictureBoxMute
		/// <summary>
		/// Sent without any gate flag. The mute reply handled in OnMessageReceiveUI sets the icon,
		/// not this handler.
		/// </summary>
		private void pictureBoxMute_Click(object sender, System.EventArgs e)
		{
			SendText("mute");
		}
		#endregion

		#region pictureBoxVolume
		private void pictureBoxVolume_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bVolumeMove = true;
		}
		
		/// <summary>
		/// The bar's width is the volume level. A move sets it to the pen's X only for values from
		/// 7 to 88, so the bar stays inside its 89-pixel base.
		/// </summary>
		private void pictureBoxVolume_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			string where = "9 ";
			try
			{
				// Determines if to move slider controlling the volume based on the mouse move coords
				if (bVolumeMove && e.X < 89 && e.X >6) pictureBoxVolume.Width=(e.X);
			}
			catch (Exception erx)
			{
				Logger.Log(where + erx.Message);
			}
		}

		/// <summary>
		/// Ends a drag and sends the level as the bar width times 1.1, rounded. A width of 50 gives
		/// 55 and is sent as volume@55; the widest bar, 88, gives 96.8 and is sent as 97. A tap
		/// without movement also sends the current level.
		/// </summary>
		private void pictureBoxVolume_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			string where= " 10";
			try
			{
				// Stops user form dragging volume control and sends new volume based on its width
				bVolumeMove = false;
const double newValue = 1.1;				double nVol = Math.Round(pictureBoxVolume.Width * newValue);
				SendText("volume@" + nVol);
			}
			catch (Exception erx)
			{
				Logger.Log(where + erx.Message);
			}
		}
		#endregion


		#region pictureBoxVolumeBase
		/// <summary>
		/// Does the same as the bar's own MouseUp, so a release over the base also ends the drag
		/// and sends the level.
		/// </summary>
		private void pictureBoxVolumeBase_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			string where = "11 ";
			try
			{
				bVolumeMove = false;
				double nVol = Math.Round(pictureBoxVolume.Width * 1.1);
				SendText("volume@" + nVol);
			}
			catch (Exception erx)
			{
				Logger.Log(where + erx.Message);
			}
		}

		private void pictureBoxVolumeBase_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bVolumeMove = true;
		}

		/// <summary>
		/// The pen's X over the base maps straight onto the bar width, because both pictures start
		/// at the same x position, 128, in the panel bar.
		/// </summary>
		private void pictureBoxVolumeBase_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			string where = " 12";
			try
			{
				if (bVolumeMove && e.X < 89 && e.X >6) pictureBoxVolume.Width=(e.X);
			}
			catch (Exception erx)
			{
				Logger.Log(where + erx.Message);
			}
		}
		#endregion


		#region External_Sync

		#region GetLocatIP
		/// <summary>
		/// Resolves the device's own host name and copies the first address returned into both
		/// address labels, reporting whether there was one. Any exception, such as no network,
		/// yields false and leaves the labels as they were. OnAutoReconnect compares the label with
		/// the loopback address to tell whether a network has come up.
		/// </summary>
		private bool GetLocalIP()
		{
			bool blnReturn =false;
			try
			{
				IPHostEntry objIpHostEntry = Dns.GetHostByName(Dns.GetHostName());
				if (objIpHostEntry.AddressList.Length > 0)
				{
					labelIPAddress.Text = objIpHostEntry.AddressList[0].ToString();
					lblIP.Text = labelIPAddress.Text;
					blnReturn =true;
				}
			}
			catch(Exception )
			{
			}
			return blnReturn;

		}
		#endregion GetLocatIP
		// Sends the last error log if it exists to the host.
		private void SendErrorLog()
		{
			try
			{
				try
				{
					// Each log line goes to the host as log@line followed by a carriage return.
					// The file is deleted only if at least one line was read, so an empty log file
					// is kept.
					bool send = false;
					// A missing log file raises FileNotFoundException, which the inner catch
					// swallows as the normal case.
					StreamReader file = new StreamReader(DraroZa.Logger.filePath("\\TortavoLog.log"));
					while(file.Peek() >= 0 )
					{
						SendText("log@" + file.ReadLine() + "\r");
						send = true;
					}
					file.Close();
					if(send)
						File.Delete(DraroZa.Logger.filePath("\\TortavoLog.log"));
                
				}
				catch (System.IO.FileNotFoundException)
				{
                
				}
			}
			catch (Exception ex)
			{
				// Other failures are prepended to txtConnection, whose TextChanged handler then
				// makes it visible.
				txtConnection.Text = ex.Message + txtConnection.Text + "\r\n";
				Logger.Log("sendmess" + ex.Message);
			}
		}
		#endregion

		#region Manage_Playlist

		/// <summary>
		/// Removes the selected row on the host first and locally only if SendText reports success,
		/// so both lists stay aligned. The selection then moves to the row above, or stays at 0.
		/// Example: with rows a, b, c and b (1) deleted, a (0) becomes selected; deleting a (0)
		/// selects the former b. The buttons are refreshed either way.
		/// </summary>
		private void deleteMe()
		{
			string where = "13 ";
			try
			{
				// delete selected item
				int selid = listBox1.SelectedIndex;
				if (selid != -1)
				{
					if(SendText("remove@"+selid))
					{
						listBox1.Items.RemoveAt(selid);
						if(listBox1.Items.Count != 0)
							listBox1.SelectedIndex = (selid == 0)?selid:selid-1;
					}
					EnablePlaylistButtons();
				}
			}
            catch (Exception ex)
            {
				Logger.Log(where + ex.Message);
            }
		}

		/// <summary>
		/// Plays the selected row. With no row selected and a non-empty list, it first selects row
		/// 0 and plays that; an empty list sends nothing.
		/// </summary>
		private void playMe()
		{
			string where = "14 ";
			try
			{
				int selid = listBox1.SelectedIndex;
				if (selid != -1) SendText("playNow@"+selid);
				else if(listBox1.Items.Count > 0)
				{
					listBox1.SelectedIndex = 0;
					SendText("playNow@0");
				}
			}
            catch (Exception ex)
            {
				Logger.Log(where + ex.Message);
            }
		}

		/// <summary>
		/// Moves the selected row up one place, changing the host's list first. Example: with rows
		/// a, b, c and c (2) selected, up@2 is sent, c is removed and reinserted at 1, giving a, c,
		/// b with c still selected. The toolbar's Up button is disabled on row 0 by
		/// EnablePlaylistButtons.
		/// </summary>
		private void upMe()
		{
			string where = "15";
			try
			{
				object tmp = listBox1.SelectedItem;
				int selid = listBox1.SelectedIndex;
				if (selid != -1 && SendText("up@"+selid))
				{
					listBox1.Items.Remove(tmp);
					listBox1.Items.Insert(selid-1, tmp);
					listBox1.SelectedIndex = selid-1;
				}
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}

		/// <summary>
		/// Mirror of upMe: after down@ succeeds, the row is reinserted one place lower and stays
		/// selected.
		/// </summary>
		private void downMe()
		{
			string where = "16 ";
			try
			{
				object tmp = listBox1.SelectedItem;
				int selid = listBox1.SelectedIndex;
				// The Down button is disabled on the last item, which keeps selid+1 in range.
				if (selid != -1 && SendText("down@"+selid))
				{
					listBox1.Items.Remove(tmp);
					listBox1.Items.Insert(selid+1, tmp);
					listBox1.SelectedIndex = selid+1;
				}
			}
            catch (Exception ex)
            {
				Logger.Log(where + ex.Message);
            }
		}

		/// <summary>
		/// Clears the local list before telling the host, then refreshes the buttons so the
		/// transport controls grey out for the empty list.
		/// </summary>
		private void newMe()
		{
			string where = "17 ";
			try
			{
				//new playlist
				listBox1.Items.Clear();
				EnablePlaylistButtons();
				SendText("removeall@0");
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}

		#endregion


		#region Miscellaneous

		// Nag Screen
		private void checkReg(int regCounter)
		{
			// While unregistered, the nag appears on every even, non-zero counter from a
			// currentMedia1 message: counters 2, 4 and 6 show it, while 0, 1 and 3 do not. After
			// OK, resume is sent to the host.
			if(isReg != Encoding.ASCII.GetString(val, 0, val.Length) && regCounter != 0 && regCounter % 2 == 0)
			{
				MessageBox.Show(regMessage);
				SendText("resume");
			}
		}

		/// <summary>
		/// Opens a second connection, of type 2, to the selected server and port and sends the file
		/// request on that socket. OnConnectedUI and OnDisconnectedUI act only on type 1, so this
		/// connection does not reset the main view.
		/// </summary>
		private void GetPCFile(string filename)
		{
			int soc = socketManager.Connect(2, comboBoxIP.Text, txtPort.Text);
			SendText("sendfileheader@" + filename, soc);
		}
		
		// These methods make soft buttons visible, etc...
		private void EnablePlaylistButtons()
		{
			// Maps the current selection to the transport controls. It sets bPrev, bNext and
			// bStopPlayPause, their images, and the Up, Down, Remove and Info toolbar buttons.
			int selid = listBox1.SelectedIndex;
			// With no selection, everything is turned off and images 5, 8, 13 and 2 are the greyed
			// ones. bPrev and bNext keep their old values, but the Next and Prev handlers also
			// require a selection.
			if (selid == -1)
			{
				toolBarButtonUp.Enabled = false;
				toolBarButtonDown.Enabled = false;
				toolBarButtonRemove.Enabled = false;
				toolBarButtonInfo.Enabled = false;
				
				
				
				pictureBoxPrev.Image = imageListButtons.Images[5];
				pictureBoxNext.Image = imageListButtons.Images[8];
				pictureBoxPause.Image = imageListButtons.Images[13];
				pictureBoxPlay.Image = this.imageListPlay.Images[2];
				pictureBoxStop.Image = imageListButtons.Images[2];
				bStopPlayPause = false;
			}
			else
			{
				pictureBoxPause.Image = imageListButtons.Images[11];
				pictureBoxPlay.Image = this.imageListPlay.Images[0];
				pictureBoxStop.Image = imageListButtons.Images[0];
				bStopPlayPause = true;

				// Row 0 has nothing above it, so Up and Prev are turned off.
				if (selid == 0)
				{
					toolBarButtonUp.Enabled = false;
					pictureBoxPrev.Image = imageListButtons.Images[5];
					bPrev = false;
				}
				else
				{
					toolBarButtonUp.Enabled = true;
					pictureBoxPrev.Image = imageListButtons.Images[3];
					bPrev = true;
				}

				// When Loop is checked, Next stays enabled on the last item so that playback can
				// wrap. Down moves within the list and stays disabled there.
				if (selid == listBox1.Items.Count-1 && menuItemLoop2.Checked == false)
				{
					toolBarButtonDown.Enabled = false;
					pictureBoxNext.Image = imageListButtons.Images[8];
					bNext = false;
				}
				else
				{
					// Example: with three rows, Loop checked and row 2 selected, Next stays on but
					// Down is off, because 2 equals Count-1.
					toolBarButtonDown.Enabled = selid != listBox1.Items.Count-1;
					pictureBoxNext.Image = imageListButtons.Images[6];
					bNext = true;
				}

				if(selid == -1)
				{
					toolBarButtonRemove.Enabled = false;
					toolBarButtonInfo.Enabled = false;
				}
				else
				{
					toolBarButtonRemove.Enabled = true;
					toolBarButtonInfo.Enabled = true;
				}
			}
		}
		/// <summary>
		/// An argument of true means disconnected and ready to connect: Connect is enabled with its
		/// image 1, Disconnect is disabled with its image 0, and the Loop and Shuffle items are
		/// greyed. False flips all of these. Convert.ToInt16 of a bool gives 1 or 0, which picks
		/// the image. The library form's create button follows the same rule when that form exists.
		/// </summary>
		private void EnableConnectButtons(bool abEnableConnectButtons) {
			p_Connect.Enabled = abEnableConnectButtons;
			p_Connect.Image = imageListConnect.Images[Convert.ToInt16(abEnableConnectButtons)];
			p_Disconnect.Enabled = !abEnableConnectButtons;
			p_Disconnect.Image   = imageListDisconnect.Images[Convert.ToInt16(!abEnableConnectButtons)];
            toolBarButtonConnect.Visible = !abEnableConnectButtons;
            toolBarButtonDisconnect.Visible = abEnableConnectButtons;
			menuItemShuffle.Enabled = !abEnableConnectButtons;
			menuItemLoop.Enabled   = !abEnableConnectButtons;
			menuItemShuffle2.Enabled = !abEnableConnectButtons;
			menuItemLoop2.Enabled   = !abEnableConnectButtons;
			if (formLibrary!=null) formLibrary.p_CreateDB.Enabled   = !abEnableConnectButtons;
			
		}
		/// <summary>
		/// True shows the four playlist editing buttons and disables the Playlist button; false
		/// hides them and enables it.
		/// </summary>
		private void ShowToolbarButtons(bool bShowToolbarButtons) 
		{
			toolBarButtonPlaylist.Enabled = !bShowToolbarButtons;
			toolBarButtonDown.Visible = bShowToolbarButtons;
			toolBarButtonUp.Visible = bShowToolbarButtons;
			toolBarButtonRemove.Visible = bShowToolbarButtons;
			toolBarButtonInfo.Visible = bShowToolbarButtons;
		}
		// Save Literally what the name says
		private void saveAppData()
		{
			// The server list is stored as one comma-separated string of every combo item except
			// the last two, the markers that loadAppData appends. Example: the items a, b, <new
			// server>, <remove server> give a,b, with a trailing comma that loadAppData skips as
			// an empty entry. p_Connect_Click inserts new servers at index 0, which keeps the
			// markers last.
			string tmpIP = "";
			for (int i = 0; i < comboBoxIP.Items.Count-2; i++)
			{
				tmpIP += comboBoxIP.Items[i].ToString();
				if (i<comboBoxIP.Items.Count-2) tmpIP += ",";
			}
			Tortavo.AppConfig.Current.ServerName = tmpIP;
			Tortavo.AppConfig.Current.Port = txtPort.Text;
			Tortavo.AppConfig.Current.RegCode = regCode;


			Tortavo.AppConfig.Current.Loop = menuItemLoop.Checked;
			Tortavo.AppConfig.Current.Shuffle = menuItemShuffle.Checked;
			Tortavo.AppConfig.Current.Marquee = menuItemMarqueeOn.Checked;
			Tortavo.AppConfig.Current.Connect = checkBoxConnect.Checked;
			// Writes all settings in one go. Every toggle handler calls this method, so each
			// change persists at once.
			Tortavo.AppConfig.Current.Save();

		}
		private void loadAppData()
		{

			// Empty entries are skipped, and the two marker entries are always appended last.
			// SelectedIndex 0 picks the first saved server, or <new server> when none was saved,
			// in which case comboBoxIP_SelectedIndexChanged, already wired, shows txtIP.
			string[] tmpIP = Tortavo.AppConfig.Current.ServerName.Split(',');
			foreach (string sIP in tmpIP) 
				if (sIP.Length>0) comboBoxIP.Items.Add(sIP);
			comboBoxIP.Items.Add("<new server>");
			comboBoxIP.Items.Add("<remove server>");
			comboBoxIP.SelectedIndex =0;
			// Main form related... connect
			txtPort.Text = Tortavo.AppConfig.Current.Port;
			// Both Loop items mirror one setting, as do both Shuffle items, and the two Marquee
			// items are kept opposite to each other.
			regCode = Tortavo.AppConfig.Current.RegCode;
			menuItemLoop.Checked = Tortavo.AppConfig.Current.Loop;
			menuItemLoop2.Checked = Tortavo.AppConfig.Current.Loop;
			menuItemShuffle2.Checked = Tortavo.AppConfig.Current.Shuffle;
			menuItemShuffle.Checked = Tortavo.AppConfig.Current.Shuffle;
			menuItemMarqueeOn.Checked = Tortavo.AppConfig.Current.Marquee;
			menuItemMarqueeOff.Checked = !Tortavo.AppConfig.Current.Marquee;
			textBoxSong.StartStop(Tortavo.AppConfig.Current.Marquee);
			checkBoxConnect.Checked = Tortavo.AppConfig.Current.Connect;

		}

		// Used to display latest blank playlist screen
		private void ClearAllPlayNow()
		{
			// Resets every view of the current track (list, slider, title, art, info and lyrics)
			// and then greys the transport controls through EnablePlaylistButtons.
			listBox1.Items.Clear();
			mySlider.StartStop(false);
			lbPlaylist.Text = "Retrieving Current Playlist";
			textBoxSong.Text = "";
			p_AlbumArt.Image = null;
			listBoxInfo.Items.Clear();
			textBoxLyrics.Text = "";
			EnablePlaylistButtons();
		}

		#endregion

		#region SocketManager_Associated

		// Majority of socket communication done through here
		private bool SendText (string msg)
		{
			// Returns socketManager's success flag. deleteMe, upMe, downMe, the Loop and Shuffle
			// handlers and menuItemManagePL_Click check it before changing local state.
			return socketManager.SendText(msg);
		}

		/// <summary>
		/// Sends on the socket number that socketManager.Connect returned; GetPCFile uses this
		/// overload for the file connection.
		/// </summary>
		private bool SendText (string msg, int nSoc)
		{
			return socketManager.SendText(msg, nSoc);
		}

		/// <summary>
		/// Raised on a socket thread. The handler only packs the event arguments and runs
		/// OnConnectedUI on the UI thread through controlInvoker; the other socket handlers below
		/// follow the same pattern.
		/// </summary>
		private void OnConnected (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnConnectedUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}

		private void OnDisconnected (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnDisconnectedUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}

		private void OnMessageReceived (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnMessageReceiveUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}
		private void OnSocketError (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnSocketErrorUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}
		private void OnConnectClose (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnConnectCloseUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}

		private void OnFilePercentComplete (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnFilePercentCompleteUI);
			object [] o = new object [] {e};
			c.Invoke(m, o);
		}

		/// <summary>
		/// Passes no arguments, since OnFileCompleteUI reads nothing from the event.
		/// </summary>
		private void OnFileComplete (object sender, SocketEventArgs e) {
			ControlInvoker c = controlInvoker;
			MethodCallInvoker m = new MethodCallInvoker(OnFileCompleteUI);
			c.Invoke(m, new object[]{});
		}

		// File names from the host must stay below the application folder
		private static bool IsRelativeFileName(string name)
		{
			// Rejects a null or empty name and any name with a colon, which could carry a drive or
			// device. It then rejects any segment that, once trimmed, consists of two or more dots
			// only. Example: \xml\a.xml passes, while \xml\..\x fails; a single-dot segment
			// passes.
			if (name == null || name.Length == 0 || name.IndexOf(':') >= 0) return false;
			foreach (string part in name.Split('\\', '/'))
			{
				string p = part.Trim();
				if (p.Length > 1 && p.Trim('.').Length == 0) return false;
			}
			return true;
		}

		// Maps each message command received from the host to its handling case
		private static Hashtable messageReturnMap;

		private void OnMessageReceiveUI (object[] arguments)
		{
			// Built on the first message and then reused; being static, it is filled only once.
			// Its keys are the text before the first @, and each value is the case number below.
			// An unknown command finds null and is ignored without logging.
			if (messageReturnMap==null)
			{
				messageReturnMap = new Hashtable(32,0.5f);
	
				messageReturnMap.Add("playlistDoc",0);
				messageReturnMap.Add("MyformInfoextendedInfo",1);
				messageReturnMap.Add("MyformInfoImage",2);
				messageReturnMap.Add("albumArt",3);
				messageReturnMap.Add("playstate",4);
				messageReturnMap.Add("extendedInfo",5);
				messageReturnMap.Add("currentMedia1",6);
				messageReturnMap.Add("librarycomplete",7);
				messageReturnMap.Add("sendPlaylist-syncPlaylist",8);
				messageReturnMap.Add("mute",9);
				messageReturnMap.Add("syncPlaylist",10);
				messageReturnMap.Add("add",11);
				messageReturnMap.Add("percent",12);
				messageReturnMap.Add("percentPlaylist",13);
				messageReturnMap.Add("pl_reset",14);
			}
			SocketEventArgs e = (SocketEventArgs)arguments[0];
			string where = "4";
			try
			{
				string[] result;
				string[] tmp2;
				FileStream fs = null;
				byte[] bytesToSave;
				int counter;
				byte[] decodedBytes;
				byte[] decodedBytes2;
				int i;

				char[] delimiterChars = {'@'};
				// Messages have the form command@field@field, and each case reads its fields by
				// position. Base64 fields cannot contain @, since that alphabet uses only letters,
				// digits, +, / and =.
				tmp2 = e.SocketMsg.ToString().Split(delimiterChars);

				object messageIndex = messageReturnMap[tmp2[0]];
				if (messageIndex != null)
				switch ((int)messageIndex)
				{
					#region case 0 messageReturnMap["playlistDoc"]
					// playlistDoc@name@base64: the name must pass IsRelativeFileName and is
					// resolved under the log path, and FileMode.Create replaces any existing file
					// of that name with the decoded bytes.
					case 0 : 
						if (!IsRelativeFileName(tmp2[1]))
						{
							Logger.Log(where + " invalid file name " + tmp2[1]);
							break;
						}
						fs = new FileStream(DraroZa.Logger.filePath(tmp2[1]),FileMode.Create,FileAccess.Write, FileShare.None);
						bytesToSave = System.Convert.FromBase64String(tmp2[2]);

						fs.Write(bytesToSave,0,bytesToSave.Length);
						fs.Close();

						break;
					#endregion
					#region case 1 messageReturnMap["MyformInfoextendedInfo"]
					// Fills FormInfo from a ^-separated list. A WM/Lyrics entry takes the next
					// entry as the lyrics, with each pair of tabs turned into a line break, or a
					// fixed hint when that entry is empty. Author and WM/AlbumTitle set the labels
					// from the next entry, which is also listed. Example: Author^Band lists both
					// entries and sets the artist label to Band.
					case 1 : 
						if (myformInfo == null) myformInfo = new FormInfo();
						myformInfo.labelAlbum.Text = "";
						myformInfo.labelArtist.Text = "";
						myformInfo.textBoxLyrics.Text = "";
						myformInfo.listBoxInfo.Items.Clear();
						string strtmp = tmp2[1].ToString();
						char[] delimiterCharsInfo = {'^'};
						result = strtmp.Split(delimiterCharsInfo);

						for (counter = 0; counter < result.Length; counter++)
						{
							if (result[counter].ToString().Equals("WM/Lyrics"))
							{
								if (result[counter + 1].Length > 0)
									myformInfo.textBoxLyrics.Text = result[counter + 1].Replace("\t\t","\r");
								else
									myformInfo.textBoxLyrics.Text = "How do I add Lyrics to Windows Media Player? \r";

								counter++;
							}
							else
								myformInfo.listBoxInfo.Items.Add(result[counter]);

							if (result[counter].ToString().Equals("Author")) myformInfo.labelArtist.Text = result[counter + 1].ToString();
							if (result[counter].ToString().Equals("WM/AlbumTitle")) myformInfo.labelAlbum.Text = result[counter + 1].ToString();

						}
						break;
					#endregion
					#region case 2 messageReturnMap["MyformInfoImage"]
					case 2 : 
						// Decodes the picture into FormInfo and shows that form modally, so this
						// UI call does not return until the info form closes.
						if (myformInfo == null) myformInfo = new FormInfo();
						// An empty image field clears the art on the info form.
						if (tmp2[1] != "") 
						{
							decodedBytes = System.Convert.FromBase64String(tmp2[1]);
							myformInfo.p_AlbumArt.Image = new Bitmap(new Bitmap(new MemoryStream(decodedBytes)));
						}
						else
						{
							myformInfo.p_AlbumArt.Image = null;
						} 
						myformInfo.ShowDialog();
						break;

					#endregion
					#region case 3 messageReturnMap["albumArt"]
					case 3 : 
						if (tmp2[1] != "") 
						{
							decodedBytes2 = System.Convert.FromBase64String(tmp2[1]);
							// The last track's picture, and the decoded copy of this one, are released.
							Image previousArt = p_AlbumArt.Image;
							using (Bitmap decoded = new Bitmap(new MemoryStream(decodedBytes2)))
								p_AlbumArt.Image = new Bitmap(decoded);
							if (previousArt != null)
								previousArt.Dispose();
							p_AlbumArt.Refresh();
						}
						else
						{
							p_AlbumArt.Image = null;
						} 
						break;
					#endregion
					#region case 4 messageReturnMap["playstate"]
					// Format is playstate@state@length@title@position@state2. For wmppsPlaying,
					// the title and length are taken; only when state2 is also wmppsPlaying does
					// the slider resume at the position times 1000, so a position of 42 resumes at
					// 42000 ms. wmppsMediaEnded blanks the art and title and stops the slider,
					// while Paused and Stopped act on the slider only.
					case 4 :

						if (tmp2.Length > 0)
						{
							if (tmp2[1] == "wmppsPlaying")
							{
								textBoxSong.Text = tmp2[3];
								duration = Convert.ToDouble(tmp2[2]);
								mySlider.length = duration;

								if (tmp2[5].ToString().Equals("wmppsPlaying")) 
									mySlider.Continue(Convert.ToDouble(tmp2[4]) * 1000);
							}
							else if (tmp2[1] == "wmppsMediaEnded") 
							{
								p_AlbumArt.Image = null;
								p_AlbumArt.Refresh();
								textBoxSong.Text = "";
								mySlider.StartStop(false);
							}
							else if (tmp2[1] == "wmppsPaused") mySlider.Pause(false);
							else if (tmp2[1] == "wmppsStopped") mySlider.StartStop(false);
						} 
						else
						{
							Logger.Log("found it");
						}
						break;
					#endregion
					#region case 5 messageReturnMap["extendedInfo"]
					// Same ^-separated list as case 1, but for this form's Info and Lyrics tabs:
					// WM/Lyrics takes the next entry as the lyrics, and every other entry is
					// listed.
					case 5 : 
						listBoxInfo.Items.Clear();
						textBoxLyrics.Text = "";
						strtmp = tmp2[1].ToString();
						char[] delimiterCharsInfo1 = {'^'};
						result = strtmp.Split(delimiterCharsInfo1);
						for (i = 0; i <result.Length; i++)
							if (result[i].ToString().Equals("WM/Lyrics"))
							{
								textBoxLyrics.Text = result[i+1].Replace("\t\t","\r");

								i++;
							}
							else
								listBoxInfo.Items.Add(result[i]);

						break;
					#endregion
					#region case 6 messageReturnMap["currentMedia1"]
					// Format is currentMedia1@index@counter. Selecting the row also fires
					// listBox1_SelectedIndexChanged; then the buttons are refreshed and the
					// counter goes to checkReg.
					case 6 : 
						listBox1.SelectedIndex = Convert.ToInt16(tmp2[1]);
						EnablePlaylistButtons();
						checkReg(Convert.ToInt16(tmp2[2]));
						break;
					#endregion
					#region case 7 messageReturnMap["librarycomplete"]
					// When the host reports that the library is complete, each of the five library
					// files whose AppConfig flag is set is requested over its own file connection.
					// Otherwise any local copy is deleted, so OnFileCompleteUI disables that
					// file's menu in FormLibrary.
					case 7 : 
						lblDBPercent.Text="Create Library: 100%";
						if (Tortavo.AppConfig.Current.ArtistAlbum) 
							GetPCFile("\\xml\\music.xml");
						else 
							if (File.Exists(DraroZa.Logger.filePath("\\xml\\music.xml"))) File.Delete(DraroZa.Logger.filePath("\\xml\\music.xml"));
						if (Tortavo.AppConfig.Current.Album) 
							GetPCFile("\\xml\\Album.xml");
						else
							if (File.Exists(DraroZa.Logger.filePath("\\xml\\Album.xml"))) File.Delete(DraroZa.Logger.filePath("\\xml\\Album.xml"));
						if (Tortavo.AppConfig.Current.Genre) 
							GetPCFile("\\xml\\Genre.xml");
						else if (File.Exists(DraroZa.Logger.filePath("\\xml\\Genre.xml"))) File.Delete(DraroZa.Logger.filePath("\\xml\\Genre.xml"));
						if (Tortavo.AppConfig.Current.Video) 
							GetPCFile("\\xml\\video.xml");
						else if (File.Exists(DraroZa.Logger.filePath("\\xml\\video.xml"))) File.Delete(DraroZa.Logger.filePath("\\xml\\video.xml"));
						if (Tortavo.AppConfig.Current.Radio) 
							GetPCFile("\\xml\\radio.xml");
						else if (File.Exists(DraroZa.Logger.filePath("\\xml\\radio.xml"))) File.Delete(DraroZa.Logger.filePath("\\xml\\radio.xml"));

						break;
					#endregion
					#region case 8 messageReturnMap["sendPlaylist-syncPlaylist"]
					case 8 : 
						break;
					#endregion
					#region case 9 messageReturnMap["mute"]
					// mute@True shows image 10 and any other value shows image 9.
					case 9 : 
						int nStat=0;
						if (tmp2[1] == "True") nStat=1; else nStat =0;
						pictureBoxMute.Image = imageListButtons.Images[9+nStat];
						break;
					#endregion
					#region case 10 messageReturnMap["syncPlaylist"]
					// syncPlaylist@name clears every track view and puts the playlist name in the
					// header.
					case 10 : 
						ClearAllPlayNow();
						lbPlaylist.Text = tmp2[1];
						break;
					#endregion
					#region case 11 messageReturnMap["add"]
					// add@row appends one row and leaves the selection unchanged.
					case 11 : 
						listBox1.Items.Add(tmp2[1]);
						break;
					#endregion
					#region case 12 messageReturnMap["percent"]
					// The percentage text is shown on panelCreateAndDownload, which
					// menuItemLibrary_Click brought forward.
					case 12 : 
						
						lblDBPercent.Text ="Creating Library: " + tmp2[1].ToString() + " %"; 
						break;
					#endregion
					#region case 13 messageReturnMap["percentPlaylist"]
					case 13 : 
						lblDBPercent.Text = "Creating Playlist Library: " + tmp2[1].ToString() + " %";
						break;
					#endregion
					#region case 14 messageReturnMap["pl_reset"]
					// Asks the host to resend the current playlist, with isReg attached as in the
					// connect request.
					case 14 : 
						SendText("syncplaylist@"+ isReg);
						break;
					#endregion

				}
			}

			catch(Exception ex)
			{
				// A malformed message, such as one missing a field that its case reads, ends up
				// here and is logged with the raw text.
				Logger.Log(where + ex.Message + e.SocketMsg);
			}
		}
		#endregion

		// Retries up to 30 times until a network address other than the loopback address is found
		private void OnAutoReconnect (object sender, EventArgs e) {
			// Each of up to 30 rounds shows the reconnect panel, waits one second and steps a
			// 101-step bar with 10 ms sleeps, then re-reads the local address. A round takes a
			// little over two seconds, all of it on the calling thread.
			for(int i =0;i<30;i++)
			{
				panelReconnect.BringToFront();
				panelReconnect.Visible=true;
				progressBarReconnect.Visible = true;
				progressBarReconnect.Value=0;
				// Masked text shown until GetLocalIP fills lblIP.
				lblIP.Text ="XXX.XXX.XXX.XXX";
				this.Refresh();
				Thread.Sleep(1000);
				progressBarReconnect.Maximum=100;
				for (int j =0;j <=progressBarReconnect.Maximum;j++)
				{
					Thread.Sleep(10);
					progressBarReconnect.Value=j;
				}


				GetLocalIP();
				txtConnection2.Text = "Attempting to connect " + i + "\r\n" + txtConnection2.Text;
				txtConnection.Text = "Attempting to connect " + i + "\r\n" + txtConnection.Text;
				progressBarReconnect.Visible = false;
				if (!labelIPAddress.Text.Equals("127.0.0.1"))
				{
					break;
				}


			}
			// If no address other than loopback came up after all rounds, the connection panel is
			// shown; a connection is attempted in either case.
			panelReconnect.Visible = false;
			if (labelIPAddress.Text.Equals("127.0.0.1"))
				panelSync2.BringToFront();

			p_Connect_Click(new Object(),new EventArgs());
		}



		#region External_SockManMethodAscc

		/// <summary>
		/// Shows the file name and percentage from the event, for example Downloading
		/// \xml\Album.xml :40 %.
		/// </summary>
		private void OnFilePercentCompleteUI (object[] arguments)
		{
			try
			{
				SocketEventArgs e = (SocketEventArgs)arguments[0];
				lblDBPercent.Text ="Downloading " + e.FileName + " :" + e.SocketMsg + " %"; 
				lblDBPercent.Refresh();

			}
			catch (Exception ex)
			{
				txtConnection.Text = "OnFilePerecntCompleteUI :" + ex.Message + txtConnection.Text + "\r\n"; 
				Logger.Log("OnFilePerecntCompleteUI: " + ex.Message);
			}
		}
		/// <summary>
		/// Hides the progress panel. If the library form exists, each library menu is enabled only
		/// when its xml file is present locally, and the load button is enabled.
		/// </summary>
		private void OnFileCompleteUI (object[] arguments)
		{
			try
			{
				lblDBPercent.Text ="Download Complete";
				lblDBPercent.Refresh();
				panelCreateAndDownload.Visible = false;
				if (formLibrary!=null)
				{
					formLibrary.menuItemAlbumSong.Enabled = DraroZa.Logger.findLocalfile("\\xml\\Album.xml");
					formLibrary.menuItemGenreSong.Enabled = DraroZa.Logger.findLocalfile("\\xml\\Genre.xml");
					formLibrary.menuItemArtistAlbumSong.Enabled = DraroZa.Logger.findLocalfile("\\xml\\music.xml");
					formLibrary.menuItemVideo.Enabled =  DraroZa.Logger.findLocalfile("\\xml\\video.xml");
					formLibrary.menuItemRadio.Enabled =  DraroZa.Logger.findLocalfile("\\xml\\radio.xml");
					formLibrary.p_Load.Enabled = true;
					formLibrary.Refresh();
				}
			}
			catch (Exception ex)
			{
				txtConnection.Text = "OnFilePerecntCompleteUI :" + ex.Message +  txtConnection.Text + "\r\n";
				Logger.Log("OnFilePerecntCompleteUI: " + ex.Message);
			}
		}

		/// <summary>
		/// Same body as OnDisconnectedUI.
		/// </summary>
		private void OnConnectCloseUI (object[] arguments) {
			string where = " OnConnectCloseUI";
			try
			{
				SocketEventArgs e = (SocketEventArgs)arguments[0];
				where +="a";
				if (e.ConnectType == 1) 
				{
					where +="b";
					lblDBPercent.Text = "";
					ShowToolbarButtons(false);
					where +="c";
					EnableConnectButtons(true);
					where +="d";
				}
				where +="f";
				GetLocalIP();
			}
			catch (Exception ex)
			{
				Logger.Log(where +ex.Message);
			}
		}

		/// <summary>
		/// The error text 10004 starts a thread that runs StartRefresh, so the reconnect loop
		/// begins on the UI thread after this handler returns. Any other error is only prepended to
		/// txtConnection.
		/// </summary>
		private void OnSocketErrorUI (object[] arguments) {
			string where = "OnSocketErrorUI";
			try
			{

				SocketEventArgs e = (SocketEventArgs)arguments[0];
				
			    Logger.Log(where + e.SocketMsg);
				if(e.SocketMsg.Equals("10004"))
				{
					txtConnection.Text = "Reconnecting..." + txtConnection.Text + "\r\n";
					txtConnection2.Text = "Reconnecting..." + txtConnection2.Text + "\r\n";
					Thread thrRefresh = new Thread(new ThreadStart(StartRefresh));
					thrRefresh.Start();
				}
				else
					txtConnection.Text = e.SocketMsg + "\r\n" + txtConnection.Text;
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}

		/// <summary>
		/// Only the control connection, type 1, resets the UI: the progress text is cleared, the
		/// playlist buttons are hidden and Connect is enabled again. A file connection only
		/// refreshes the address.
		/// </summary>
		private void OnDisconnectedUI (object[] arguments) {
			string where = " 24";
			try
			{
				SocketEventArgs e = (SocketEventArgs)arguments[0];
				where +="a";
				if (e.ConnectType == 1) 
				{
					where +="b";
					lblDBPercent.Text = "";
					ShowToolbarButtons(false);
					where +="c";
					EnableConnectButtons(true);
					where +="d";
				}
				where +="f";
				GetLocalIP();
			}
			catch (Exception ex)
			{
				Logger.Log(where +ex.Message);
			}
		}

		/// <summary>
		/// On the control connection the order is: clear the views, flush the error log, request
		/// the playlist, switch the buttons to the connected state, then push the saved Shuffle and
		/// Loop states and the registration details. Every connection type refreshes the local
		/// address.
		/// </summary>
		private void OnConnectedUI (object[] arguments) {
			// Clearing txtConnection also hides it through its TextChanged handler.
			txtConnection.Text = "";
			string where = "OnConnectedUI ";
			if (Tortavo.AppConfig.Current.Debugger) Logger.Log(where + "OnConnectedUI ");
			try
			{
				SocketEventArgs e = (SocketEventArgs)arguments[0];
				if (e.ConnectType == 1) 
				{
					ClearAllPlayNow();
					SendErrorLog();
					SendText("connect-syncplaylist@" + isReg);
			
					EnableConnectButtons(false);
					lblDBPercent.Text = "";

					SendText("shuffle@" + menuItemShuffle.Checked);
					SendText("loop@" + menuItemLoop.Checked);
					SendText("UnLoop@" + Tortavo.AppConfig.Current.RegCode + "@" + Tortavo.AppConfig.Current.OwnerName);
				}
				GetLocalIP();
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}
		
		#endregion 




		/// <summary>
		/// Keeps the gate flags in step with every selection, including ones made from code, such
		/// as by the currentMedia1 message.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnablePlaylistButtons();

		}
		/// <summary>
		/// Toolbar positions follow the Add order in CustomInitializeComponent: 0 Disconnect, 1
		/// Connect, 2 Music, 3 Playlist, 4 frmPlaylist, 5 separator, 6 Up, 7 Down, 8 Remove, 9
		/// Debug, 10 Info. Adding or reordering buttons shifts these numbers in both the switch and
		/// the test below.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Any toolbar tap hides the soft input panel.
			inputPanel2.Enabled = false;

			// Buttons 3, 6 to 8 and 10 keep the playlist editing buttons shown; every other button
			// hides them.
			if (toolBar1.Buttons.IndexOf(e.Button) == 3 ||(toolBar1.Buttons.IndexOf(e.Button) >= 6 && toolBar1.Buttons.IndexOf(e.Button) <= 8) || toolBar1.Buttons.IndexOf(e.Button) == 10)
				ShowToolbarButtons(true);
			else
				ShowToolbarButtons(false);


			switch(toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0:
				case 1:
					panelSync2.BringToFront();
					break;
				case 2:
					FormLibrary_Show();
					break;
				case 3:
					panelPlaylist.BringToFront();
					break;
				case 4:
					menuItemManagePL_Click(sender,new EventArgs());
					break;
				case 5:
					break;
				case 6:
					upMe();
					break;
				case 7:
					downMe();
					break;
				case 8:
					deleteMe();
					break;
				case 9:
					panelDebug.BringToFront();
					break;
				case 10:
					// request info
					SendText("sendInfoPos@" + listBox1.SelectedIndex);
					break;
			}
		}

		/// <summary>
		/// Tab 0 moves panelBar back onto Now Playing and shows the playlist buttons. In portrait,
		/// tab 1 moves panelBar onto the Album Art tab and the art down to y 50 below it; in
		/// landscape only the art moves.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabControl1.SelectedIndex == 0) 
			{
				this.panelBar.Parent = tabNowPlaying;
				panelBar.Bounds=new System.Drawing.Rectangle(0, 20, this.Width, 50);
				this.panelBar.BringToFront();
				ShowToolbarButtons(true);
			}
			else 
			{
				ShowToolbarButtons(false);		
				toolBarButtonPlaylist.Enabled = false;	
			}
			
			bool Landscape = false;
			if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height) Landscape = true;

			if (tabControl1.SelectedIndex == 1) 
				if (Landscape)
				{
					p_AlbumArt.Bounds=new System.Drawing.Rectangle(10, 10, 200, 197);
				}
				else 
				{
					p_AlbumArt.Bounds=new System.Drawing.Rectangle(20, 50, 200, 197);
					this.panelBar.Parent = TabAlbum;
					panelBar.Bounds=new System.Drawing.Rectangle(0, 0, this.Width, 50);
					this.panelBar.BringToFront();
				}

		}

		/// <summary>
		/// Pops up the playlist menu just below the header label, one pixel above its bottom edge.
		/// </summary>
		private void lbPlaylist_labelClick(object sender, EventArgs e)
		{
			contextMenuPL.Show(lbPlaylist, new Point(0, lbPlaylist.Height-1));
		}
		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			deleteMe();
		}

		private void menuItemPlay_Click(object sender, System.EventArgs e)
		{
			playMe();
		}

		private void menuItemUp_Click(object sender, System.EventArgs e)
		{
			upMe();
		}

		private void menuItemDown_Click(object sender, System.EventArgs e)
		{
			downMe();
		}
		private void menuItemAddMusic_Click(object sender, System.EventArgs e)
		{
			FormLibrary_Show();
		}
		/// <summary>
		/// Shows the playlist manager modally. If OK was pressed on a node whose name differs from
		/// the current playlist and pl_select succeeds, the header takes the name and, after a
		/// one-second pause, playback starts at row 0. If the dialog sent pl_add or returned AddTo,
		/// the library opens next; otherwise the Now Playing tab is shown.
		/// </summary>
		private void menuItemManagePL_Click(object sender, System.EventArgs e)
		{
			try
			{

				if (formPlaylist==null) 
				{
					formPlaylist = new FormPlaylist(isReg);
					formPlaylist.OnSendText +=new sendTextDelegate(formPlaylist_OnSendText);
				}

				formPlaylist.playlistName = lbPlaylist.Text;
				formPlaylist.ShowDialog();
				if (formPlaylist.DialogResult == DialogResult.OK && formPlaylist.selectedNode!=null)
					if (!(lbPlaylist.Text.Equals(formPlaylist.selectedNode.Text)))

					if (SendText("pl_select@" + formPlaylist.selectedNode.Text))
					{
						lbPlaylist.Text = formPlaylist.selectedNode.Text;
						Thread.Sleep(1000);
						SendText("playNow@0");
					}

				if (formPlaylist.msg.IndexOf("pl_add",0)>-1 || formPlaylist.DialogResultToolbar=="AddTo")
					menuItemAddMusic_Click(sender,e);
				else 
				{
					panelPlaylist.BringToFront();
					tabControl1.SelectedIndex=0;
					ShowToolbarButtons(true);
				}

			}
			catch (Exception ex)
			{
				txtConnection.Text = ex.Message + txtConnection.Text + "\r\n";
				Logger.Log(ex.Message);
			}

		}
		private void menuItemPlayList_Click(object sender, System.EventArgs e)
		{
			panelPlaylist.BringToFront();
			ShowToolbarButtons(true);
		}
		/// <summary>
		/// Same request that the pl_reset message triggers in OnMessageReceiveUI.
		/// </summary>
		private void menuItemRefresh_Click(object sender, System.EventArgs e)
		{
			SendText("syncplaylist@"+ isReg);
		}

		private void menuItemClear_Click(object sender, System.EventArgs e)
		{
			newMe();
		}
		private void menuItemFullScreen_Click(object sender, System.EventArgs e)
		{
			SendText("fullscreen");
		}
		/// <summary>
		/// The item is toggled only after the host accepts loop@ with the new value; for example,
		/// unchecked sends loop@True. Both Loop items change together before saving, and the
		/// Shuffle handlers below follow the same pattern.
		/// </summary>
		private void menuItemLoop_Click(object sender, System.EventArgs e)
		{
			if (SendText("loop@" + !(menuItemLoop.Checked)))
			{
				menuItemLoop2.Checked = !(menuItemLoop.Checked);
				menuItemLoop.Checked = !(menuItemLoop.Checked);
				saveAppData();
			}
		}

		private void menuItemShuffle_Click(object sender, System.EventArgs e)
		{
			if (SendText("shuffle@" + !(menuItemShuffle.Checked)))
			{
				menuItemShuffle2.Checked = !(menuItemShuffle.Checked);
				menuItemShuffle.Checked = !(menuItemShuffle.Checked);
				saveAppData();
			}
		}
		private void menuItemLoop2_Click(object sender, System.EventArgs e)
		{
			if (SendText("loop@" + !(menuItemLoop2.Checked)))
			{
				menuItemLoop.Checked = !(menuItemLoop2.Checked);
				menuItemLoop2.Checked = !(menuItemLoop2.Checked);
				saveAppData();
			}
		}

		private void menuItemShuffle2_Click(object sender, System.EventArgs e)
		{
			if (SendText("shuffle@" + !(menuItemShuffle2.Checked)))
			{
				menuItemShuffle.Checked = !(menuItemShuffle2.Checked);
				menuItemShuffle2.Checked = !(menuItemShuffle2.Checked);
				saveAppData();
			}
		}

		/// <summary>
		/// The marquee setting is local only: nothing is sent to the host, and both items and the
		/// scrolling text change before saving.
		/// </summary>
		private void menuItemMarqueeOff_Click(object sender, System.EventArgs e)
		{
			menuItemMarqueeOn.Checked = false;
			menuItemMarqueeOff.Checked = true;
			textBoxSong.StartStop(false);
			saveAppData();
		}

		private void menuItemMarqueeOn_Click(object sender, System.EventArgs e)
		{
			menuItemMarqueeOn.Checked = true;
			menuItemMarqueeOff.Checked = false;
			textBoxSong.StartStop(true);
			saveAppData();
		}

		/// <summary>
		/// A successful registration saves the key, sets isReg, shows a message and closes the main
		/// form. Cancel leaves everything unchanged.
		/// </summary>
		private void menuItemReg_Click(object sender, System.EventArgs e)
		{
			string where = "30 ";
			try
			{
				regCheckForm = new InTheHand.Windows.Forms.RegistrationForm(rpn);

				regCheckForm.ShowDialog();
				if (regCheckForm.DialogResult != DialogResult.Cancel)
				{					
					if(regCheckForm.IsRegistered)
					{
						regCode = regCheckForm.Key;
						saveAppData();
						isReg = Encoding.ASCII.GetString(val, 0, val.Length);
						MessageBox.Show("Thank you for registering. The remote will automatically shutdown, please restart the remote to use the registered features.");
						this.Close();
					}
					else
						isReg = val.ToString() + "a";
				}
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			FormAbout frmAbout = new FormAbout(Tortavo.AppConfig.Current.RegCode,rpn);
			frmAbout.ShowDialog();
			frmAbout.Close();
		}
		/// <summary>
		/// Shows the progress panel and asks the host to build the library with four AppConfig
		/// flags, each as True or False, in the order createlibrary@Album@Genre@Video@Radio.
		/// Progress then comes back as percent and percentPlaylist messages, and librarycomplete
		/// triggers the downloads.
		/// </summary>
		private void menuItemLibrary_Click(object sender, System.EventArgs e)
		{
			panelCreateAndDownload.BringToFront();
			panelCreateAndDownload.Visible = true;
			lblDBPercent.Text = "Creating Playlist Library: 0%"; 
			this.Refresh();
			SendText("createlibrary@" 
				+ Tortavo.AppConfig.Current.Album + "@"
				+ Tortavo.AppConfig.Current.Genre + "@"
				+ Tortavo.AppConfig.Current.Video + "@"
				+ Tortavo.AppConfig.Current.Radio);
		}
		/// <summary>
		/// If the new-address box is visible, its text is matched against the saved servers; a new
		/// server is inserted at index 0 and selected. Settings are saved, the buttons are set to
		/// the disconnected state, and a type 1 connection is opened to the selected server and
		/// port. OnConnectedUI flips the buttons once the connection is made.
		/// </summary>
		private void p_Connect_Click(object sender, System.EventArgs e)
		{
			string where = "3";
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				bool newIP = true;
				if (txtIP.Visible)
				{
					for (int i = 0; i < comboBoxIP.Items.Count; i++)
						if (comboBoxIP.Items[i].ToString().Equals(txtIP.Text)) 
						{
							newIP = false;
							comboBoxIP.SelectedIndex = i;
							break;
						}
					if(newIP && txtIP.Text.Length > 0)
					{
						comboBoxIP.Items.Insert(0, txtIP.Text);
						comboBoxIP.SelectedIndex = 0;
					}
					if(buttonRemove.Visible) buttonRemove.Visible = false;
					txtIP.Visible = false;
				}
				saveAppData();
				EnableConnectButtons(true);
				int nSoc = socketManager.Connect(1, comboBoxIP.Text, txtPort.Text);
			}
			catch (Exception ex)
			{
				Logger.Log(where + ex.Message);
				txtConnection.Text = ex.Message + txtConnection.Text + "\r\n";
				EnableConnectButtons(true);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		/// <summary>
		/// The buttons return to the disconnected state right away, without waiting for a
		/// Disconnected event.
		/// </summary>
		private void p_Disconnect_Click(object sender, System.EventArgs e)
		{
			string where = "2a";
			try
			{
				socketManager.Disconnect();

				EnableConnectButtons(true);
			}
			catch (Exception ex)
			{
				txtConnection.Text = ex.Message + txtConnection.Text + "\r\n";
				Logger.Log(where + ex.Message);
			}
		}


		private void checkBoxConnect_CheckStateChanged(object sender, System.EventArgs e)
		{
			saveAppData();
		}

		/// <summary>
		/// More than one character shows the box over the login.png background; one character or
		/// none hides it and uses login2.png.
		/// </summary>
		private void txtConnection_TextChanged(object sender, System.EventArgs e)
		{
			if (txtConnection.Text.Length >1)
			{
				txtConnection.Visible = true;
				this.p_Sync_BG.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.login.png"));
			}
			else
			{
				this.p_Sync_BG.Image = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TalvaTia.Images.login2.png"));
				txtConnection.Visible = false;
			}
		}

		/// <summary>
		/// Only a real server entry can be removed. The selection then returns to row 0, which
		/// becomes &lt;new server&gt; once the last saved server has been removed.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{

			if (comboBoxIP.SelectedItem != null 
				&& !(comboBoxIP.SelectedItem.ToString().Equals("<remove server>")) 
				&& !(comboBoxIP.SelectedItem.ToString().Equals("<new server>"))) 
			{
				comboBoxIP.Items.RemoveAt(comboBoxIP.SelectedIndex);
				comboBoxIP.SelectedIndex = 0;
				saveAppData();
			}
			buttonRemove.Visible = false;
		}

		private void comboBoxIP_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Removing the selected server leaves nothing selected for a moment.
			if (comboBoxIP.SelectedItem == null) return;
			// <new server> reveals txtIP, which Portrait places exactly over the combo box, for
			// typing an address; p_Connect_Click reads it.
			if (comboBoxIP.SelectedItem.ToString().Equals("<new server>"))
			{
				txtIP.BringToFront();
				txtIP.Visible = true;
				txtIP.Focus();
			}
			// Once shown, the Remove button stays visible across later selection changes until
			// buttonRemove_Click or p_Connect_Click hides it.
			if(buttonRemove.Visible || comboBoxIP.SelectedItem.ToString().Equals("<remove server>")) 
			{
				buttonRemove.Text = "Remove" ;
				buttonRemove.Visible = true;
			}
			else buttonRemove.Visible = false;
		}
		/// <summary>
		/// Each text box turns the soft input panel on when it gains focus and off when it loses
		/// it.
		/// </summary>
		private void txtIP_GotFocus(object sender, EventArgs e)
		{
			inputPanel2.Enabled = true;
		}

		private void txtIP_LostFocus(object sender, EventArgs e)
		{
			inputPanel2.Enabled = false;
		}

		private void txtPort_GotFocus(object sender, EventArgs e)
		{
			inputPanel2.Enabled = true;
		}

		private void txtPort_LostFocus(object sender, EventArgs e)
		{
			inputPanel2.Enabled = false;
		}
		// Method that gets IP address
		private void lbRefresh_labelClick(object sender, EventArgs e)
		{

			// Steps a 61-step bar with 10 ms sleeps, about 0.6 s on the UI thread, before
			// re-reading the address.
			progressBarIP.Visible = true;
			progressBarIP.Value=0;
			labelIPAddress.Text ="XXX.XXX.XXX.XXX";
			this.Refresh();
			progressBarIP.Maximum=60;
			for (int j =0;j <=progressBarIP.Maximum;j++)
			{
				Thread.Sleep(10);
				progressBarIP.Value=j;
			}

			GetLocalIP();
			progressBarIP.Visible = false;
		}

		/// <summary>
		/// The slider reports a tap as text: Beginning replays the selected row, Ending acts like
		/// Next, and currentPosition@value is forwarded to the host unchanged.
		/// </summary>
		private void mySlider_OnHit(object sender, EventArgs e)
		{
			string param = (string)sender;
			string[] eventparam = param.Split('@');

			switch (eventparam[0])
			{
				case "Beginning":
					SendText("playNow@" + Convert.ToString(listBox1.SelectedIndex));
					break;
				case "Ending":
					pictureBoxNext_Click(sender,e);
					break;
				case "currentPosition":
					SendText(param);
					break;
			}
		}

		/// <summary>
		/// The sender is the elapsed time in milliseconds as a boxed double; any other sender
		/// throws, and the error is ignored.
		/// </summary>
		private void mySlider_OnTimeChange(object sender, EventArgs e)
		{
			try
			{
				lbTime.Text = convertSecToTime(((double)sender/1000));
			}
			catch (Exception )
			{
			}
		}

		private string convertSecToTime(double timeInSeconds)
		{
			string timeToConvert = "";
			double seconds = (timeInSeconds) % 60;
			double minutes = (timeInSeconds- seconds)/60;
			double hours = 0;
			if (minutes >0)
			{
				hours = minutes % 60;
				minutes = (minutes - hours)/60;
			}
			double days = 0;
			if (minutes > 0)
				days = minutes % 24;
			// Seconds print as a whole number through myClt, and a one-character result gets a
			// leading zero, so 7 becomes 07.
			string sSec = seconds.ToString("N",myClt);
			if (sSec.Length == 1) sSec = "0" +sSec; 
			return timeToConvert = days.ToString().TrimStart('0') + " " + hours.ToString() + ":" + sSec;
		}

		// On the device the toolbar sits in the command bar below the client area: here it docks
		// at the bottom, stays in front and the window grows by its height.
		private void FormMain_Layout(object sender, LayoutEventArgs e)
		{
			toolBar1.BringToFront();
		}

		/// <summary>
		/// Portrait runs in both cases and checks the screen's shape itself, so every layout
		/// decision is made there.
		/// </summary>
		private void Form1_Resize(object sender, System.EventArgs e)
		{
				//Mode Landscape, for mobile and pocket are now default
				//If the resolution is a landscape mode, TalvaTia display be in portraint mode
				if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height)
				{
					Landscape();
					Portrait();
				}
				else Portrait();

		}
		/// <summary>
		/// Fits the panels to the current form size and puts the connection panel's controls at
		/// fixed positions. Landscape, where the screen is wider than tall, uses the 320-pixel
		/// slider background, moves txtConnection to the right and makes the list the form height
		/// minus 100. Portrait uses the narrow slider and a 170-pixel list. Example: a form 240
		/// high gives the info and lyrics boxes a height of 240 - 20 + 4 = 224.
		/// </summary>
		private void Portrait()
		{
			bool Landscape = false;
			if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height) Landscape = true;

			int formHeight = this.Height;
			
			//Resize the panels
			const int adj = 20;
			const int adj2 = 4;


			//panelSync2
			panelSync2.Bounds = new System.Drawing.Rectangle(0, 0, this.Width, formHeight);
			//panelPlaylist
			panelPlaylist.Size = new System.Drawing.Size(this.Width, formHeight);
			//panelBar
			panelBar.Bounds=new System.Drawing.Rectangle(0, 20, this.Width, 50);
			panelBar.BackColor = Color.Blue;
			//panelDebug
			panelDebug.Size = new System.Drawing.Size(this.Width, formHeight);
	

			//tabControl1: the tab panel holding sub panels
			tabControl1.Size = new System.Drawing.Size(this.Width, formHeight + adj2);
			// TabInfo and tabILyrics for Info and Lyrics tab
			//TabAlbum: for Album Art tab
			//listBoxInfo: for Info tab
			listBoxInfo.Size = new System.Drawing.Size(this.Width,formHeight-adj+adj2);
			textBoxLyrics.Size = new System.Drawing.Size(this.Width,formHeight-adj+adj2);

			//real update is using Bounds, possibly because Location and Size not work
			//on controls Parent to another. 

			
			TabAlbum.Bounds=new System.Drawing.Rectangle(2, 4, 226, formHeight);
			tabNowPlaying.Bounds=new System.Drawing.Rectangle(4, 4, 226, formHeight);
			TabInfo.Bounds = new System.Drawing.Rectangle(4, 4, 238, formHeight);
			tabILyrics.Bounds=new System.Drawing.Rectangle(4, 4, 226, formHeight);

			//controls inside main form.
			lbPlaylist.Bounds = new System.Drawing.Rectangle(0,0,this.Width,20);

			textBoxSong.Bounds = new System.Drawing.Rectangle(74, 4, this.Width-50, 22);

			lbRefresh.Bounds = new System.Drawing.Rectangle(20, 144, 41, 14);


			labelIP.Bounds = new System.Drawing.Rectangle(74, 144, 62, 12);
			comboBoxIP.Bounds = new System.Drawing.Rectangle(94, 62, 110, 22);
			p_Sync_BG.Bounds = new System.Drawing.Rectangle(4, 6, 236, 262);

			labelIPAddress.Bounds = new System.Drawing.Rectangle(140, 144, 78, 12);
			txtIP.Bounds = new System.Drawing.Rectangle(94, 62, 110, 22);
			txtPort.Bounds = new System.Drawing.Rectangle(94, 92, 110, 22);
			checkBoxConnect.Bounds = new System.Drawing.Rectangle(20, 120, 140, 20);
			lbTime.Text = this.Width.ToString();
			p_Connect.Bounds = new System.Drawing.Rectangle(114, 162, 96, 30);
			p_Disconnect.Bounds = new System.Drawing.Rectangle(16, 162, 98, 30);
			if (Landscape)
			{
				txtConnection.Bounds = new System.Drawing.Rectangle(220, 5, 100, 175);
				pictureBoxSlider_BG_320.Visible=true;
				pictureBoxSlider.Visible=false;
				listBox1.Bounds = new System.Drawing.Rectangle(0, 81, this.Width, formHeight-100);
				}
			else
			{
				txtConnection.Bounds = new System.Drawing.Rectangle(18, 194, 210, 70);
				pictureBoxSlider_BG_320.Visible=false;
				pictureBoxSlider.Visible=true;
				listBox1.Bounds = new System.Drawing.Rectangle(0, 81, this.Width, 170);

			}

		}
		private void Landscape()
		{

		}
	}
}
