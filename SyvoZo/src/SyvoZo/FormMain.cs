/*
 * Hosts an embedded media player inside panel1 through a COM wrapper and relays control between
 * that player and a remote client connected over a socket. Text from the client arrives as
 * '@'-separated commands that OnMessageReceived dispatches to player controls, playlist edits,
 * library builds and settings. Player events come back through a COM connection-point sink
 * (PlayerEvents) into PlayStateChange, OpenStateChange and PositionChange, which answer through
 * SendText. A library build chains two background workers, playlist first and then library, which
 * share the abort and prev_percentValue fields for progress and completion reporting. The server
 * XML document oDoc maps song ids to file paths for add and info requests. The constructor must
 * initialize the form before the player is bound to panel1's handle, and the socket manager exists
 * only once Load has run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.IO;
using System.Diagnostics;
using InTheHand.Identity;

using Tortavo.WMP.Library;
using WRAPWMPLib;
using TortavoUtils;
using TortavoUtils.Log;
using TortavoUtils.Sockets;
using LanleVo.Sockets;
using TortavoUtils.SpecialServices;
using TortavoUtils.Online;
using TortavoUtils.BackGroundWorker;

namespace SyvoZo
{
	/// <summary>
	/// Main window. It owns the player wrapper, the socket manager, the two workers and the listbox
	/// that mirrors the player's current playlist row for row.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		
		#region InitializeComponent

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemConnectWaitfor;
		private System.Windows.Forms.MenuItem menuItemConnectStop;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemSync;
		private System.Windows.Forms.MenuItem menuItemStop;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemOptions;
		private System.Windows.Forms.MenuItem menuItemInstall;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemContents;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButtonConnect;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSync;
		private System.Windows.Forms.ToolBarButton toolBarButtonStop;
		private System.Windows.Forms.ToolBarButton toolBarButtonOptions;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ListBox listAction;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenuStart;
		private System.Windows.Forms.MenuItem menuItemRestore;
		private System.Windows.Forms.MenuItem menuItemExit;
		/// <summary>
		/// Cleared when CreateLibrary starts and set by Stop or by a failed library build;
		/// OnLibraryCompleted reads it to choose between the aborted message and the success path.
		/// </summary>
		private bool abort = false;
		
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel12;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.MenuItem menuItemSkin;
		/// <summary>
		/// True means the next skin click switches the player to the "full" UI mode; each click
		/// flips it.
		/// </summary>
		private bool skinToggle = true;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ListBox CurrentPlayList;
		private System.Windows.Forms.TextBox txtCurrentPlaylist;
		
		/// <summary>
		/// The toolbar button order set here fixes the indexes that toolBar1_ButtonClick switches
		/// on (0 connect, 1 separator, 2 sync, 3 stop, 4 options, 5 media library), so reordering
		/// buttons changes what each click does.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemConnectWaitfor = new System.Windows.Forms.MenuItem();
			this.menuItemConnectStop = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemSync = new System.Windows.Forms.MenuItem();
			this.menuItemStop = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItemInstall = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemContents = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButtonConnect = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSync = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOptions = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.statusBar2 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.panel12 = new System.Windows.Forms.Panel();
			this.CurrentPlayList = new System.Windows.Forms.ListBox();
			this.txtCurrentPlaylist = new System.Windows.Forms.TextBox();
			this.listAction = new System.Windows.Forms.ListBox();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStart = new System.Windows.Forms.ContextMenu();
			this.menuItemSkin = new System.Windows.Forms.MenuItem();
			this.menuItemRestore = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			this.panel12.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemConnectWaitfor,
																					  this.menuItemConnectStop});
			this.menuItem1.Text = "Connection";
			// 
			// menuItemConnectWaitfor
			// 
			this.menuItemConnectWaitfor.Index = 0;
			this.menuItemConnectWaitfor.Text = "&Wait";
			this.menuItemConnectWaitfor.Click += new System.EventHandler(this.menuItemConnectWaitfor_Click);
			// 
			// menuItemConnectStop
			// 
			this.menuItemConnectStop.Index = 1;
			this.menuItemConnectStop.Text = "&Stop";
			this.menuItemConnectStop.Click += new System.EventHandler(this.menuItemConnectStop_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemSync,
																					  this.menuItemStop});
			this.menuItem2.Text = "&Library";
			// 
			// menuItemSync
			// 
			this.menuItemSync.Index = 0;
			this.menuItemSync.Text = "&Synchronize";
			this.menuItemSync.Click += new System.EventHandler(this.menuItemSync_Click);
			// 
			// menuItemStop
			// 
			this.menuItemStop.Index = 1;
			this.menuItemStop.Text = "S&top";
			this.menuItemStop.Click += new System.EventHandler(this.menuItemStop_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemOptions,
																					  this.menuItemInstall});
			this.menuItem3.Text = "&Configure";
			// 
			// menuItemOptions
			// 
			this.menuItemOptions.Index = 0;
			this.menuItemOptions.Text = "&Options...";
			this.menuItemOptions.Click += new System.EventHandler(this.menuItemOptions_Click);
			// 
			// menuItemInstall
			// 
			this.menuItemInstall.Index = 1;
			this.menuItemInstall.Text = "&Install Tortavo Remote for the Pocket PC";
			this.menuItemInstall.Click += new System.EventHandler(this.menuItemInstall_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemContents,
																					  this.menuItemAbout});
			this.menuItem4.Text = "&Help";
			// 
			// menuItemContents
			// 
			this.menuItemContents.Index = 0;
			this.menuItemContents.Text = "&Online Help";
			this.menuItemContents.Click += new System.EventHandler(this.menuItemContents_Click);
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 1;
			this.menuItemAbout.Text = "&About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButtonConnect,
																						this.toolBarButton1,
																						this.toolBarButtonSync,
																						this.toolBarButtonStop,
																						this.toolBarButtonOptions,
																						this.toolBarButton2});
			this.toolBar1.ButtonSize = new System.Drawing.Size(40, 40);
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(461, 50);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButtonConnect
			// 
			this.toolBarButtonConnect.ImageIndex = 3;
			this.toolBarButtonConnect.Pushed = true;
			this.toolBarButtonConnect.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonConnect.Text = "Connection";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonSync
			// 
			this.toolBarButtonSync.ImageIndex = 1;
			this.toolBarButtonSync.Text = "Sync Library";
			// 
			// toolBarButtonStop
			// 
			this.toolBarButtonStop.ImageIndex = 2;
			this.toolBarButtonStop.Text = "Stop";
			// 
			// toolBarButtonOptions
			// 
			this.toolBarButtonOptions.ImageIndex = 0;
			this.toolBarButtonOptions.Text = "Options";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.ImageIndex = 6;
			this.toolBarButton2.Text = "Media Library";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(22, 22);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBar2
			// 
			this.statusBar2.Location = new System.Drawing.Point(0, 283);
			this.statusBar2.Name = "statusBar2";
			this.statusBar2.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanel3,
																						  this.statusBarPanel2});
			this.statusBar2.ShowPanels = true;
			this.statusBar2.Size = new System.Drawing.Size(461, 21);
			this.statusBar2.TabIndex = 1;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel3.Width = 295;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.Width = 150;
			// 
			// panel12
			// 
			this.panel12.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.CurrentPlayList,
																				  this.txtCurrentPlaylist});
			this.panel12.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel12.Location = new System.Drawing.Point(259, 50);
			this.panel12.Name = "panel12";
			this.panel12.Size = new System.Drawing.Size(202, 233);
			this.panel12.TabIndex = 5;
			// 
			// CurrentPlayList
			// 
			this.CurrentPlayList.BackColor = System.Drawing.Color.Black;
			this.CurrentPlayList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CurrentPlayList.ForeColor = System.Drawing.Color.Silver;
			this.CurrentPlayList.Location = new System.Drawing.Point(0, 20);
			this.CurrentPlayList.Name = "CurrentPlayList";
			this.CurrentPlayList.Size = new System.Drawing.Size(202, 212);
			this.CurrentPlayList.TabIndex = 8;
			// 
			// txtCurrentPlaylist
			// 
			this.txtCurrentPlaylist.BackColor = System.Drawing.SystemColors.WindowText;
			this.txtCurrentPlaylist.Dock = System.Windows.Forms.DockStyle.Top;
			this.txtCurrentPlaylist.ForeColor = System.Drawing.SystemColors.InactiveBorder;
			this.txtCurrentPlaylist.Location = new System.Drawing.Point(0, 0);
			this.txtCurrentPlaylist.Name = "txtCurrentPlaylist";
			this.txtCurrentPlaylist.ReadOnly = true;
			this.txtCurrentPlaylist.Size = new System.Drawing.Size(202, 20);
			this.txtCurrentPlaylist.TabIndex = 7;
			this.txtCurrentPlaylist.Text = "";
			// 
			// listAction
			// 
			this.listAction.Location = new System.Drawing.Point(114, 166);
			this.listAction.Name = "listAction";
			this.listAction.Size = new System.Drawing.Size(138, 95);
			this.listAction.TabIndex = 5;
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.Location = new System.Drawing.Point(8, 60);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(226, 94);
			this.listView1.TabIndex = 6;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "RefNo";
			this.columnHeader1.Width = 58;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "IP";
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenuStart;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "SyvoZo";
			this.notifyIcon1.Visible = true;
			// 
			// contextMenuStart
			// 
			this.contextMenuStart.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemSkin,
																							 this.menuItemRestore,
																							 this.menuItemExit});
			// 
			// menuItemSkin
			// 
			this.menuItemSkin.Index = 0;
			this.menuItemSkin.Text = "Enable Skin";
			this.menuItemSkin.Visible = false;
			// 
			// menuItemRestore
			// 
			this.menuItemRestore.Index = 1;
			this.menuItemRestore.Text = "Hide";
			this.menuItemRestore.Click += new System.EventHandler(this.menuItemRestore_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 2;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(256, 50);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 233);
			this.splitter1.TabIndex = 8;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 50);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(256, 233);
			this.panel1.TabIndex = 9;
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(461, 304);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.panel1,
																		   this.splitter1,
																		   this.listView1,
																		   this.panel12,
																		   this.statusBar2,
																		   this.toolBar1,
																		   this.listAction});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "Form2";
			this.Text = "SyvoZo";
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			this.panel12.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region [Main App]
		
		/// <summary>
		/// The COM-hosted player and WinForms both need the single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			
			// The instance check is keyed by product name; the using block disposes it only after
			// Application.Run returns, so the guard lasts for the whole session.
			using (SingleProgramInstance spi = new SingleProgramInstance(Application.ProductName))
			{
				// A second launch shows no window and calls RaiseOtherProcess on the first
				// instance instead.
				if (spi.IsSingleInstance)
					Application.Run(new FormMain());
				else
					spi.RaiseOtherProcess();
			}
		}
		/// <summary>
		/// Stays null until FormMain_Load creates it. SendText checks for null, but Closing,
		/// ShowConfigurationForm and the connection handlers call it directly.
		/// </summary>
		SocketManager socketMgr = null;
		

		#endregion

		#region Socket Functionallity
		
		/// <summary>
		/// Outgoing text is dropped without error when no socket manager exists yet, for example
		/// during construction.
		/// </summary>
		private void SendText(string data)
		{
			if (socketMgr!= null) socketMgr.SendText(data);
		}

		/// <summary>
		/// The socket layer reports the connection icon as a number in text, so "3" selects image
		/// 3; text that is not a number throws here and is only logged.
		/// </summary>
		private void OnConnectImageChange(object sender,LanleVo.Sockets.SocketEventArgs e)
		{
			try
			{
				toolBarButtonConnect.ImageIndex = Convert.ToInt16(e.SocketMsg);
			}
			catch (Exception ex)
			{
				TortavoUtils.Log.Logger.Log(ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+ ex.Message);
			}
		}

		/// <summary>
		/// Every socket status appears in the status bar, but messages starting with "Connected"
		/// stay out of the log.
		/// </summary>
		private void OnSockMessage(object sender,LanleVo.Sockets.SocketEventArgs e)
		{
			statusBarPanel3.Text=e.SocketMsg;
			if (! e.SocketMsg.StartsWith("Connected"))
				TortavoUtils.Log.Logger.Log("SocketMsg=" + e.SocketMsg);
		}

		/// <summary>
		/// Frame counter for the activity icon, cycling 1 to 4.
		/// </summary>
		private int iconPos=0;
		/// <summary>
		/// Each message is split on '@' into the command in arr[0] and its arguments, so
		/// "volume@50" sets the volume to 50. A missing argument throws IndexOutOfRange, which the
		/// catch below logs; unknown commands fall through the switch and do nothing.
		/// </summary>
		private void OnMessageReceived(object sender, LanleVo.Sockets.SocketEventArgs e)
		{
			//used for animating the icon
			iconPos++;
			// Starts at 0, so the first message shows icon1; after icon4 the next message wraps
			// back to icon1.
			if (iconPos > 4) iconPos=1;
			
			if (iconPos == 1) statusBarPanel3.Icon = icon1;	
			if (iconPos == 2) statusBarPanel3.Icon = icon2;	
			if (iconPos == 3) statusBarPanel3.Icon = icon3;	
			if (iconPos == 4) statusBarPanel3.Icon = icon4;	
			
			
			string msg = e.SocketMsg;
			string[] arr = msg.Split('@');

			try
			{
				string func = arr[0];
				switch (func)
				{
					// Seeks to the given position, then sends the full media info so the client
					// sees the new position.
					case "currentPosition":
						Console.WriteLine(wrapper.player.controls.currentPosition);
						wrapper.player.controls.currentPosition =  Convert.ToDouble(arr[1]);
						SendcurrentMediaInfo();
						break;
					case "sendInfoPos":
						SendInfoPos(arr[1]);	
						break;
					case "sendInfoID":	
						SendInfoID(arr[1]);	
						break;	
					case "log":	
						Logger.Log(arr[1]);		
						break;						
					case "add":	
						AddSongToPlayList(arr[1]);		
						break;
					case "up":
					case "down":
					case "remove":
					case "removeall":
						MoveSongInPlayList(arr[0],arr[1]);		
						break;		
					// Selecting the row that is already selected resumes a paused song instead of
					// restarting it; any other case goes through SelectSong.
					case "playNow":	
						if (CurrentPlayList.SelectedIndex == Convert.ToInt16(arr[1]))
						{
							if (wrapper.player.playState == WMPPlayState.wmppsPaused)
							{
								wrapper.player.controls.play();
							}
							else
								SelectSong(Convert.ToInt16(arr[1]));
						}
						else
							SelectSong(Convert.ToInt16(arr[1]));
						break;
					case "resume":	
						wrapper.player.controls.play();
						break;
					case "stop":	
						wrapper.player.controls.stop();
						break;
					case "pause":	
						if (wrapper.player.playState == WMPPlayState.wmppsPaused)
							wrapper.player.controls.play();
						else
							wrapper.player.controls.pause();
						break;
					// Toggles mute and echoes the new state, for example "mute@True".
					case "mute":	
						wrapper.player.settings.mute=!wrapper.player.settings.mute;
						SendText("mute@"+wrapper.player.settings.mute);
						break;
					case "volume":
						wrapper.player.settings.volume = Convert.ToInt16(arr[1]);
						break;
					case "next":	
						wrapper.player.controls.next();
						break;
					case "prev":	
						wrapper.player.controls.previous();
						break;		
					// Expects four boolean arguments in arr[1] to arr[4]; they are saved before
					// the build starts so the build sees them.
					case "createlibrary":
						ServerData.Current.Album=Convert.ToBoolean(arr[1]);
						ServerData.Current.Genre=Convert.ToBoolean(arr[2]);
						ServerData.Current.Video=Convert.ToBoolean(arr[3]);
						ServerData.Current.Radio=Convert.ToBoolean(arr[4]);
						ServerData.Current.save();
						CreateLibrary();
						break;
					// Stores the key, resends the whole playlist, then sends
					// "sendPlaylist-syncPlaylist"; the connect variant below does the same without
					// that final message.
					case "syncplaylist":
						zvalidateKey = arr[1];
						SyncPlaylist();
						SendText("sendPlaylist-syncPlaylist");
						break;
					case "connect-syncplaylist":
						zvalidateKey = arr[1];
						SyncPlaylist();
						break;
					case "abort":
						Stop();
						break;		
					// Setting the text box fires txtCurrentPlaylist_TextChanged, which reloads and
					// resends that playlist.
					case "pl_select":
						txtCurrentPlaylist.Text = arr[1];
						break;
					// After the create call, the text box takes the playlist wrapper's name, which
					// triggers the same reload.
					case "pl_add":
						playlist.create(arr[1]);
						txtCurrentPlaylist.Text = playlist.name;
						break;
					case "pl_delete":
						playlist.remove(arr[1]);
						break;
					case "pl_rename":
						playlist.rename(arr[1], arr[2]);
						break;	
					case "fullscreen":
						wrapper.player.fullScreen = !wrapper.player.fullScreen;
						break;
					case "shuffle":
						wrapper.player.settings.setMode( "shuffle", Convert.ToBoolean(arr[1]));
						break;
					case "loop":
					wrapper.player.settings.setMode("loop", Convert.ToBoolean(arr[1]));
						break;
					// arr[1] carries the registration code and arr[2] the owner name; settings are
					// saved only when at least one of them differs from the stored value.
					case "UnLoop":
						bool newdata = false;
						if (ServerData.Current.OwnerName != arr[2])
						{
							newdata = true;
							ServerData.Current.OwnerName = arr[2];
						}
						if (ServerData.Current.RegCode != arr[1])
						{
							newdata = true;
							ServerData.Current.RegCode = arr[1];
						}
						if (newdata)
							ServerData.Current.save();
						break;	
					case "Config":
						break;
					case "Version":
						SendText("Version@"+ServerData.Current.Version);
						break;

				}
			}
			catch (Exception ex)
			{
				//stops the infinint 
				if (wrapper.player.error.errorCount > 0)
				{
					// When the player has recorded errors, each error description is logged in
					// place of the exception message.
					for(int i = 0; i < wrapper.player.error.errorCount; i++)
					{
						TortavoUtils.Log.Logger.Log(ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name + " " + 
							wrapper.player.error.get_item(i).errorDescription + Convert.ToString(listAction.SelectedItem));
					}
				}else
					TortavoUtils.Log.Logger.Log(ex.Source.ToString()+((System.Reflection.MethodBase)System.Reflection.MethodBase.GetCurrentMethod()).Name+ ex.Message + Convert.ToString(listAction.SelectedItem));
			}
		}
		#endregion
		
		#region FormEvents


		/// <summary>
		/// Double-clicking the tray icon restores the window.
		/// </summary>
		private void notifyIcon1_DoubleClick(object Sender, EventArgs e)
		{
			form_show();
		}


		/// <summary>
		/// With MinimizedToTray set, minimizing hides the window entirely. panel1 follows the outer
		/// form size minus fixed margins, so a 480 by 340 form gives a 445 by 210 panel, and the
		/// wrapper then refits its video.
		/// </summary>
		private void FormMain_Resize(object sender, EventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized && ServerData.Current.MinimizedToTray)
				form_hide();
			panel1.Width = this.Width-35;
			panel1.Height = this.Height -130;
			wrapper.OnResize();

		}
		/// <summary>
		/// Size captured when hiding, restored by form_show.
		/// </summary>
		Size formSize;

		#endregion

		#region Tray Stuff
		
		/// <summary>
		/// Keeps the size for form_show and flips the tray menu entry to "Show".
		/// </summary>
		private void form_hide()
		{
			formSize = this.Size;
			this.Hide();
			menuItemRestore.Text = "Show";
		}

		/// <summary>
		/// A window that was minimized gets its saved size and Normal state back; the tray entry
		/// returns to "Hide".
		/// </summary>
		private void form_show()
		{
			this.Show();
			if (this.WindowState == FormWindowState.Minimized)
			{
				this.Size = formSize;
				this.WindowState = FormWindowState.Normal;
			}
			menuItemRestore.Text = "Hide";
			this.Activate();
		}

		#endregion


		#region tortavoUtils
		/// <summary>
		/// Kept so that a callback arriving on another thread can be marshalled onto the UI thread
		/// with Invoke.
		/// </summary>
		VersionEventHandler VersionCheckComplete;
		/// <summary>
		/// The version checker may call this from a worker thread, so it re-invokes itself on the
		/// UI thread; only there are the version stored, shown and the tray hiding applied.
		/// </summary>
		private void OnVersionCheckComplete(string version)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(VersionCheckComplete, new object[] { version });
			}
			else
			{
				ServerData.Current.Version = version;
				statusBarPanel2.Text = "Current version" + version;
				if (ServerData.Current.MinimizedToTray)
					this.Hide();
			}

		}

		#endregion
		
		#region Library Creation
		
		//library creation, sync playlists, get xml files and save them to the server folder xml
		// than info can be sent like album art , artist and location which will tell the windows ce app
		//the file names ect
		// some lib functionallity is continued here to remove dependencies on mp3 objects
		private TortavoUtils.BackGroundWorker.BackgroundWorker libraryBackGroundWorker;
		/// <summary>
		/// Builds the playlist XML and, when finished, starts libraryBackGroundWorker.
		/// </summary>
		private TortavoUtils.BackGroundWorker.BackgroundWorker playlistBackGroundWorker;
		/// <summary>
		/// COM wrapper around the embedded player; Destroy releases it and sets it to null.
		/// </summary>
		private WRAPWMPLib.IWMPWrapper wrapper;
		/// <summary>
		/// Sink that receives the player's COM events and forwards them to the internal handlers at
		/// the end of this class.
		/// </summary>
		PlayerEvents eventHandler;
		/// <summary>
		/// Connection point and cookie from Advise; Destroy needs both to detach the sink.
		/// </summary>
		System.Runtime.InteropServices.UCOMIConnectionPoint oConnectionPoint;
        private int eventsCookie;
		private SplashForm splashForm;
		/// <summary>
		/// Four animation frames for the status bar activity icon.
		/// </summary>
		private System.Drawing.Icon icon1;
		private System.Drawing.Icon icon2;
		private System.Drawing.Icon icon3;
		private System.Drawing.Icon icon4;
		/// <summary>
		/// Created new by each CreateLibrary and removed from the status bar on completion; the
		/// progress handlers write to it.
		/// </summary>
		private ProgressBar progressBarStatus;
		/// <summary>
		/// The last Library instance, kept so Stop can set its Abort flag while a build runs.
		/// </summary>
		private Library mp3;
		/// <summary>
		/// Set by the sync commands from the client.
		/// </summary>
		public string zvalidateKey;
		private byte[] rpn = new byte[64]; // registration key placeholder
		/// <summary>
		/// Counts plays while registration is not confirmed; sent as the third field of
		/// currentMedia1 messages.
		/// </summary>
		public int regiCounter = 0;
		/// <summary>
		/// The splash shows first, then the designer layout, so panel1 has a handle before the
		/// player is bound to it.
		/// </summary>
		public FormMain()
		{
			try
			{
				ShowSplashScreen();
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				
				wrapper = new WMPWrapperClass();
				
				wrapper.applicationName = "SyvoZo";
				// The player renders into panel1, which is why the panel is brought to the front
				// next.
				wrapper.Initialize((uint)(int)panel1.Handle);
				
				//ensure this is on top!
				panel1.BringToFront();
	
				//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/directx9_c/AttachingtheSink.asp
				System.Runtime.InteropServices.UCOMIConnectionPointContainer pContainer = 
					(System.Runtime.InteropServices.UCOMIConnectionPointContainer)wrapper.player;				
				
				// The event interface GUID finds the player's connection point; Advise attaches
				// the PlayerEvents sink and returns the cookie Destroy uses.
				Guid WMPClassID = typeof(WMPLib._WMPOCXEvents).GUID;

				pContainer.FindConnectionPoint(ref WMPClassID, out oConnectionPoint); 

				eventHandler = new PlayerEvents(this);

				oConnectionPoint.Advise(eventHandler, out eventsCookie); 
				
				//remove play back engine display elements from the app
				//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/directx9_c/uimode_wmp_obj_model_prog_ref.asp
				wrapper.player.uiMode = "custom";
				
				//check the online version
				System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				// Starts the online version check with the stored owner and code; completion
				// arrives in OnVersionCheckComplete.
				VersionInfo versioninfo = new VersionInfo(ServerData.Current.OwnerName, ServerData.Current.RegCode, a);
				versioninfo.OnVersionCheckComplete += new VersionEventHandler(OnVersionCheckComplete);
				VersionCheckComplete = new VersionEventHandler(OnVersionCheckComplete);
				versioninfo.Check();
				//Directory not existing means FormConfig.Check returned not valid...
				if (!Directory.Exists(Logger.FilePath(@"\xml")))
					Directory.CreateDirectory(Logger.FilePath(@"\xml"));

				//setup Event Handlers for Windows Events
				this.Load +=new EventHandler(FormMain_Load);
				menuItemSkin.Click += new EventHandler(menuItemSkin_Click);
				this.Closing +=new CancelEventHandler(FormMain_Closing);
				CurrentPlayList.SelectedIndexChanged+=new EventHandler(CurrentPlayList_SelectedIndexChanged);
				// Wait starts disabled and Stop starts disabled because the toggle helpers flip
				// these states, so the initial values must be the opposite of the active ones.
				menuItemConnectWaitfor.Enabled = false;
				toolBarButtonStop.Enabled =false;
				menuItemStop.Enabled=false;
				notifyIcon1.DoubleClick += new EventHandler (notifyIcon1_DoubleClick);
				this.Resize += new EventHandler(this.FormMain_Resize);
				this.StartPosition = FormStartPosition.CenterScreen;
				// Each icon is read from an embedded resource at 16 by 16 pixels.
				icon1 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.z1.ico"), 16, 16);
				icon2 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.z2.ico"), 16, 16);
				icon3 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.z3.ico"), 16, 16);
				icon4 = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.z4.ico"), 16, 16);

				// Library build events: work, completion and progress.
				libraryBackGroundWorker = new TortavoUtils.BackGroundWorker.BackgroundWorker();
				libraryBackGroundWorker.DoWork += new TortavoUtils.BackGroundWorker.DoWorkEventHandler(OnLibraryCreate);
				libraryBackGroundWorker.RunWorkerCompleted += new TortavoUtils.BackGroundWorker.RunWorkerCompletedEventHandler(OnLibraryCompleted);
				libraryBackGroundWorker.ProgressChanged += new TortavoUtils.BackGroundWorker.ProgressChangedEventHandler(OnLibraryProgressChanged);

				// Playlist build events; its work handler chains into the library worker.
				playlistBackGroundWorker = new TortavoUtils.BackGroundWorker.BackgroundWorker();
				playlistBackGroundWorker.DoWork += new TortavoUtils.BackGroundWorker.DoWorkEventHandler(OnPlaylistLibraryCreate);
				playlistBackGroundWorker.RunWorkerCompleted += new TortavoUtils.BackGroundWorker.RunWorkerCompletedEventHandler(OnPlaylistLibraryCompleted);
				playlistBackGroundWorker.ProgressChanged += new TortavoUtils.BackGroundWorker.ProgressChangedEventHandler(OnPlaylistProgressChanged);
				
				// The list is filled before TextChanged is hooked, so setting the playlist name
				// here does not reload the list a second time.
				playlist = new Playlist(wrapper.player);				
				LoadandFillPlaylist();
				//for Clie's sake .. setup their own playlist selection
				txtCurrentPlaylist.TextChanged +=new EventHandler(txtCurrentPlaylist_TextChanged);

				//load the server doc into mem	
				LoadServerDoc();
			}
			catch (Exception Ex)
			{
				// Shows the error to the user, logs source, message and stack, then rethrows so
				// construction fails.
				MessageBox.Show("There was an initalization error, please send the log file to customer service, support@vendor.example 'c:\\program files\\tortavo\\tortavo remote\\logs\\*.log' I hate bugs but i cant fix them unless i know they exist. many times this is corrected re-registering the Windows Media Player wrapper... Try this Start -> Run Regsvr32 'C:\\Program Files\\Tortavo\\Tortavo Remote\\WrapWMP.dll' and then restart the app. thanks Alex Sample." + Ex.Message);
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message + Ex.StackTrace);
				throw Ex;
			}
		}
		/// <summary>
		/// Set when the server document failed to load, which opens the configuration dialog before
		/// Load has created socketMgr; the flag blocks the reconnect there and Load clears it.
		/// </summary>
		private bool bFirstLoad = false;
		/// <summary>
		/// The finalizer also runs Destroy; Destroy's null check makes a second call do nothing.
		/// </summary>
		~FormMain()
		{
			Destroy();
		}

		/// <summary>
		/// Disposes components, detaches and releases the player, then removes the tray icon so it
		/// does not remain in the tray after exit.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				Destroy();
				if (notifyIcon1 != null)
				{
					notifyIcon1.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Unadvise runs before the wrapper is released, while the connection point is still valid;
		/// wrapper becomes null so later calls return early.
		/// </summary>
		protected void Destroy()
		{
			if (wrapper != null)
			{
				oConnectionPoint.Unadvise(eventsCookie);
				wrapper.OnDestroy();
				if (System.Runtime.InteropServices.Marshal.IsComObject(wrapper))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(wrapper);
				wrapper = null;
			}
		}
		private Playlist playlist = null;
		#region Library Creation for playlist

		/// <summary>
		/// Runs on the worker thread: the playlist build finishes first, then the progress
		/// threshold is reset and the library build starts, so the two builds run one after the
		/// other.
		/// </summary>
		private void OnPlaylistLibraryCreate(object sender, TortavoUtils.BackGroundWorker.DoWorkEventArgs e)
		{
			
			
			playlist.CreateLibrary(playlistBackGroundWorker);
			prev_percentValue = -1;
			libraryBackGroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// The playlist XML plus "\r" is encoded as UTF-8 and then Base64, so '@' inside the XML
		/// cannot break the message fields; a send failure is only logged.
		/// </summary>
		private void OnPlaylistLibraryCompleted(object sender, TortavoUtils.BackGroundWorker.RunWorkerCompletedEventArgs e)
		{
			try
			{
				byte[] data = Encoding.UTF8.GetBytes(playlist.PlaylistXML + "\r");
				
				SendText("playlistDoc@\\xml\\playlist.xml@" + Convert.ToBase64String(data));
			}
			catch (Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}

		/// <summary>
		/// Only values from 2 to 99 are shown. Sends are throttled: after sending 10 the threshold
		/// becomes 15, so the next value sent is 16 or higher.
		/// </summary>
		void OnPlaylistProgressChanged(object sender, TortavoUtils.BackGroundWorker.ProgressChangedEventArgs e)
		{
			if (e.Percentage > 1 && e.Percentage < 100)
			{
				progressBarStatus.Value = e.Percentage;
				Application.DoEvents();

				if (e.Percentage > prev_percentValue)
				{
					SendText("percentPlaylist@" + e.Percentage);
					prev_percentValue = e.Percentage + 5;
				}
			}
		}
		#endregion

		/// <summary>
		/// Progress threshold shared by both workers; -1 lets the first reported value through.
		/// </summary>
		int prev_percentValue;

		/// <summary>
		/// Clears abort, flips the sync and stop controls, places a 1 to 100 progress bar in the
		/// status bar, then starts only the playlist worker, which starts the library worker
		/// itself.
		/// </summary>
		private void CreateLibrary()
		{
			abort = false;
			EnableSyncButtons();
			
			progressBarStatus = new ProgressBar();
			this.statusBar2.Controls.Add(progressBarStatus);
			progressBarStatus.Minimum = 1;	
			progressBarStatus.Maximum = 100;
			prev_percentValue = -1;
			progressBarStatus.Step = 1;
			progressBarStatus.Width = 200;
			progressBarStatus.Height = statusBar2.Height -2;
			progressBarStatus.Location = new Point(2,2);

			//start the xml creation concurrently.. than run the library
			playlistBackGroundWorker.RunWorkerAsync();
			//possibly we want to Look later and sync the 2 if the user clicks cancel....
		}

		/// <summary>
		/// The Library is also stored in this.mp3 so Stop can reach it during the build; a failure
		/// sets abort so completion reports it as aborted.
		/// </summary>
		private void OnLibraryCreate(object sender, TortavoUtils.BackGroundWorker.DoWorkEventArgs e)
		{
			
			try
			{
				using (Library mp3 = this.mp3 = new Library(wrapper.player, libraryBackGroundWorker))
				{
					mp3.CreateLibrary();
					
				}
			}
			catch (Exception Ex)
			{
				TortavoUtils.Log.Logger.Log("lib"+Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
				// A library that failed is not reported as created.
				abort = true;
			}
			
		}
		

		/// <summary>
		/// Removes the progress bar and flips the controls back. Only on success are the server
		/// document reloaded and "librarycomplete" sent.
		/// </summary>
		private void OnLibraryCompleted(object sender, TortavoUtils.BackGroundWorker.RunWorkerCompletedEventArgs e)
		{
			statusBar2.Controls.Remove(progressBarStatus);
			EnableSyncButtons();
			if (abort)
			{
				statusBarPanel2.Text = "Library Aborted.";
			}
			else
			{
				statusBarPanel2.Text = "Library created.";
				TortavoUtils.Log.Logger.Log("Library created.");

				LoadServerDoc();

				SendText("librarycomplete");
			}
		}
		
		/// <summary>
		/// Same filtering and throttling as the playlist progress, but sent as "percent@".
		/// </summary>
		private void OnLibraryProgressChanged(object sender, TortavoUtils.BackGroundWorker.ProgressChangedEventArgs e)
		{
			if (e.Percentage > 1 && e.Percentage < 100)
			{
				progressBarStatus.Value = e.Percentage;
				Application.DoEvents();
				if (e.Percentage > prev_percentValue)
				{
					SendText("percent@" + e.Percentage);
					prev_percentValue = e.Percentage + 5;
				}
			}
		}

		#endregion
		
		/// <summary>
		/// Toggles rather than sets, so calls must come in pairs: one when a build starts and one
		/// when it completes.
		/// </summary>
		private void EnableSyncButtons()
		{
			toolBarButtonStop.Enabled =! toolBarButtonStop.Enabled;
			toolBarButtonSync.Enabled =!toolBarButtonSync.Enabled;
			menuItemStop.Enabled =! menuItemStop.Enabled;
			menuItemSync.Enabled =! menuItemSync.Enabled;
		}

		//load the server filedoc
		XmlDocument oDoc;

		/// <summary>
		/// If the XML cannot be loaded, the splash closes, oDoc stays null and the configuration
		/// dialog opens as dirty; until a later load succeeds, id lookups throw and are logged.
		/// </summary>
		private void LoadServerDoc()
		{
			try
			{
				oDoc = new XmlDocument();
				oDoc.Load(TortavoUtils.Log.Logger.FilePath(@"\xml\servermusic.xml"));
			}
			catch
			{
				if (splashForm != null)
				{
					splashForm.Close();
				}
				bFirstLoad = true;
				oDoc=null;
				ShowConfigurationForm(true);
			}
		}

		

		/// <summary>
		/// Quotes a value for an XPath expression. A value without ' is wrapped in single quotes;
		/// O'Brien has no double quote and becomes "O'Brien"; a value holding both, like a'b"c,
		/// becomes concat('a',"'",'b"c').
		/// </summary>
		private static string XPathLiteral(string value)
		{
			if (value.IndexOf('\'') < 0)
				return "'" + value + "'";
			if (value.IndexOf('"') < 0)
				return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Finds the s element whose id matches, plays its p attribute path, appends it to the
		/// listbox, the player playlist and the client, and starts it right away when the player is
		/// stopped or undefined.
		/// </summary>
		void AddSongToPlayList(string msg)
		{
			IWMPMedia mItem;
			try
			{
				XmlNode oNode = oDoc.SelectSingleNode("//s[@id=" + XPathLiteral(msg) + "]");
				
				if (oNode == null ) return;
				msg = oNode.SelectSingleNode("@p").InnerText;
				mItem = wrapper.player.newMedia(msg);
				//use a listbox to store names
				CurrentPlayList.Items.Add(mItem.name);
				//add to the player
				wrapper.player.currentPlaylist.appendItem(mItem);
				//add to the pda
				SendText("add@" + mItem.name);

				if (wrapper.player.playState == WMPPlayState.wmppsUndefined || wrapper.player.playState == WMPPlayState.wmppsStopped) 
				{
					wrapper.player.URL = mItem.sourceURL;
					// The new item is the last row, so selecting Count-1 marks it as playing and
					// the index is sent to the client.
					CurrentPlayList.SelectedIndex = CurrentPlayList.Items.Count-1;
					SendText("currentMedia@" + CurrentPlayList.SelectedIndex);
				}
			}
			catch(Exception Ex)
			{
				mItem = null;
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}
		
		/// <summary>
		/// Keeps the listbox and the player playlist in the same order by applying each change to
		/// both. pos is a zero-based row; "up" at row 0 and "down" at the last row do nothing, and
		/// "up" at 2 moves the item to 1.
		/// </summary>
		void MoveSongInPlayList(string direction,string topos)
		{
			
			int pos = Convert.ToInt16(topos);
			if (direction == "remove")
			{
				// Stops playback first when the removed row is the one selected.
				if (CurrentPlayList.SelectedIndex == pos)
					wrapper.player.controls.stop();
				CurrentPlayList.Items.RemoveAt(pos);
				wrapper.player.currentPlaylist.removeItem(wrapper.player.currentPlaylist.get_item(pos));
			}

			if (direction == "removeall")
			{
				CurrentPlayList.Items.Clear();
				wrapper.player.controls.stop();
				wrapper.player.currentPlaylist.clear();
			}
			
			if (direction == "up" && pos > 0)
			{
				object temp = CurrentPlayList.Items[pos];
				CurrentPlayList.Items.RemoveAt(pos);
				CurrentPlayList.Items.Insert(pos-1,temp);
				wrapper.player.currentPlaylist.moveItem(pos,pos-1);
			}

			if (direction == "down" && pos < CurrentPlayList.Items.Count - 1)
			{
				object temp = CurrentPlayList.Items[pos];
				CurrentPlayList.Items.RemoveAt(pos);
				CurrentPlayList.Items.Insert(pos+1,temp);
				wrapper.player.currentPlaylist.moveItem(pos,pos+1);
			}
		}

		/// <summary>
		/// Sends the playlist name, then one add per row, then the selected row with position 0 and
		/// the current media info.
		/// </summary>
		void SyncPlaylist()
		{
			ListBox listbox = CurrentPlayList;

			try
			{
				//clear out Clie and restart
				SendText("syncPlaylist@"+ wrapper.player.currentPlaylist.name);				
				//send over the names
				for(int i = 0; i < listbox.Items.Count; i++)
					SendText("add@" + listbox.Items[i]);
				
				//do a super sync....set the current value of the player and time to the pda
				if (CurrentPlayList.SelectedIndex != -1)
				{
					SendText("currentMedia1@" + CurrentPlayList.SelectedIndex + "@0");
					SendcurrentMediaInfo();
				}

			}
			catch (Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}
		//load the playlist
		void LoadandFillPlaylist()
		{
			// Rebuilds the listbox from the player's current playlist and selects the row whose
			// name matches the current media; when names repeat, the last match wins.
			try
			{
				CurrentPlayList.Items.Clear();
				txtCurrentPlaylist.Text = wrapper.player.currentPlaylist.name;
				if (wrapper.player.currentPlaylist != null)
				{
					for(int i=0; i < wrapper.player.currentPlaylist.count; i++)
					{
						CurrentPlayList.Items.Add(wrapper.player.currentPlaylist.get_item(i).name);
						if (wrapper.player.currentMedia.name.Equals(wrapper.player.currentPlaylist.get_item(i).name))
						{
							CurrentPlayList.SelectedIndex = i;
						}
					}
				}
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}
		//playing songs from clie
		void SelectSong(int pos)
		{
			// Plays row pos of the current playlist. Rows are checked against the listbox: with 5
			// rows, pos 6 sends "pl_reset" to the client and pos 5 logs "not ready" and returns.
			try
			{
				if (ServerData.Current.Debugger)
					for(int i = 0; i < wrapper.player.currentPlaylist.count; i++)
						TortavoUtils.Log.Logger.Log(wrapper.player.currentPlaylist.get_item(i).name);
				if (CurrentPlayList.Items.Count < pos)
				{
					TortavoUtils.Log.Logger.Log("out of sync attempting to resync playlist");
					SendText("pl_reset");
					return;
				}
				// Only logs whether the player playlist is long enough; it does not stop playback.
				if (pos <= wrapper.player.currentPlaylist.count)
				{
					if (ServerData.Current.Debugger)
						TortavoUtils.Log.Logger.Log("Selectsong successful: attempt to select position: " + pos);
				}
				else
				{
					TortavoUtils.Log.Logger.Log("SelectSong failed: attempt to select position: " + pos);
				}

				if (pos < CurrentPlayList.Items.Count )
				{
					CurrentPlayList.SelectedIndex = pos;
				}else
				{
					TortavoUtils.Log.Logger.Log("currentPlaylist is not ready , try again");
					return;
				}
				
				if (CurrentPlayList.SelectedIndex != -1)
				{
					if (ServerData.Current.Debugger)
						TortavoUtils.Log.Logger.Log("CurrentPlayList.SelectedIndex  successful: attempt to select position: " + CurrentPlayList.SelectedIndex);
				}
				else
					TortavoUtils.Log.Logger.Log("CurrentPlayList.SelectedIndex failed: attempt to select position: " + CurrentPlayList.SelectedIndex);

				//use the current playlist so the array handed back doesnt change for edge
				IWMPMedia myMedia = wrapper.player.currentPlaylist.get_item(CurrentPlayList.SelectedIndex);
				if (myMedia != null)
				{
					if (ServerData.Current.Debugger)
						TortavoUtils.Log.Logger.Log("get_item successful: "+myMedia.name);
				}
				else
					TortavoUtils.Log.Logger.Log("get_item failed:");
				wrapper.player.controls.playItem(myMedia);
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}
	
		/// <summary>
		/// Opens the configuration dialog modally and hands it the player; the socket reconnects
		/// only when the dialog asks for it and the startup case is over.
		/// </summary>
		private void ShowConfigurationForm(bool dirty)
		{
			try
			{
				FormConfig Configurations=new FormConfig(dirty);
				Configurations.player = wrapper.player;
				Configurations.ShowDialog();
				if( Configurations.restartConnection && !bFirstLoad)
				{
					socketMgr.CloseConnection();
					socketMgr.connect(true);
				}
				Configurations.Close();
				Configurations = null;
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message + Ex.StackTrace);
			}
		}

		/// <summary>
		/// Flips the menu items; from the menu the toolbar button is flipped too, while a toolbar
		/// click has already changed its own pushed state.
		/// </summary>
		void EnableConnectButtons(bool fromMenu)
		{
			menuItemConnectWaitfor.Enabled =!menuItemConnectWaitfor.Enabled;
			menuItemConnectStop.Enabled =! menuItemConnectStop.Enabled;
			if (fromMenu)
				toolBarButtonConnect.Pushed =!toolBarButtonConnect.Pushed;
		}

		/// <summary>
		/// Shows the embedded splash image and blocks the UI thread for one second so it finishes
		/// painting before construction continues.
		/// </summary>
		private void ShowSplashScreen()
		{
			Bitmap bm = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.Splash.gif"));
			splashForm = new SplashForm(bm);
			splashForm.Show();
			splashForm.Refresh();

			//This allow time for the form to show completly before loading
			System.Threading.Thread.Sleep(1000);
		}

		#region FormEvents
		
		/// <summary>
		/// Hides the window first, then closes the socket connection.
		/// </summary>
		private void FormMain_Closing(object sender, CancelEventArgs e)
		{
			this.Hide();
			socketMgr.CloseConnection();
		}

		//update and show any messages ect
		
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// The socket manager receives the three handlers: status text, connection image and
			// command messages.
			splashForm.Close();

			Delegate del = new MessageEventHandler(OnSockMessage);
			Delegate myconnect = new MessageEventHandler(OnConnectImageChange);
			Delegate msg = new MessageEventHandler(OnMessageReceived);
			IConnect config = ServerData.Current;
			socketMgr = new SocketManager(this, del, myconnect, msg, config);
			// Provide "callback functions" to the SocketManager that It will use for updates.
			// Refer to handlers OnConnectImageChange, OnSockMessage and OnMessageReceived...
			socketMgr.connect(true);
			// The configuration dialog may reconnect from now on.
			bFirstLoad = false;
			this.Activate();
			Process myprocess=Process.GetCurrentProcess();  
			Const.SetProcessWorkingSetSize(myprocess.Handle, -1, -1); 

            // Hide the form if it's been set..
			if (ServerData.Current.Minimized)
				this.WindowState = FormWindowState.Minimized;
		}
		
		#endregion Form Events

		#region toolBarEvents
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches on the button's position in the toolbar; index 1 is the separator and
			// does nothing.
			switch(toolBar1.Buttons.IndexOf(e.Button))
			{
				case 0:
					// A pushed button means connect and a released one means disconnect.
					socketMgr.connect(e.Button.Pushed);
					EnableConnectButtons(false);
					break;
				case 2:
					CreateLibrary();
					break;
				case 3:
					Stop();
					break;
				case 4:
					ShowConfigurationForm(false);
					break;
				case 5:
					ShowWindowsMediaPlayer();
					break;
				
			}
		}
		
		#endregion

		/// <summary>
		/// Any selection change, including one made in code, sends the row with regiCounter to the
		/// client; a cleared selection (-1) sends nothing.
		/// </summary>
		private void CurrentPlayList_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (CurrentPlayList.SelectedIndex != -1)
				{
					TortavoUtils.Log.Logger.Log(wrapper.player.playState + "playstate");
					SendText("currentMedia1@" + CurrentPlayList.SelectedIndex + "@" + regiCounter);
				}
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}

		void SendcurrentMediaInfo()
		{
			// The plain call includes album art and the extended tag info.
			SendcurrentMediaInfo(true);
		}
		
		void SendcurrentMediaInfo(bool extended)
		{
			// Fields are the wmppsPlaying label, duration, "name - author - album", position and
			// the actual play state; the first field is always the playing label whatever the
			// state.
			SendText( "playstate@" + WMPPlayState.wmppsPlaying + "@" + wrapper.player.currentMedia.duration + "@" + wrapper.player.currentMedia.name
				+" - " + wrapper.player.currentMedia.getItemInfo("Author") + " - " + wrapper.player.currentMedia.getItemInfo("Album")
				+ "@" + wrapper.player.controls.currentPosition + "@" + wrapper.player.playState);

			if (extended)
			{
				SendText("albumArt@" + GetImagePath(wrapper.player.currentMedia));
				SendText("extendedInfo@" + GetMediaInfo(wrapper.player.currentMedia));
			}
		}

		// open up the server windows media player for mobility
		private void ShowWindowsMediaPlayer()
		{
			// Switches the full player application to its media library pane.
			wrapper.playerServices.setTaskPane("MediaLibrary");
			wrapper.player.playerApplication.switchToPlayerApplication();
		}

		/// <summary>
		/// Resize a Image file
		/// </summary>
		/// <param name="path">OldPath name</param>
		/// <param name="width">width</param>
		/// <param name="height">height</param>
		public static void ResizeImageFile(string path, int width, int height)
		{
			// Overwrites the file in its original format; the source image is released before
			// saving over the same path.
			System.Drawing.Image oldimage = System.Drawing.Image.FromFile(path);
			System.Drawing.Imaging.ImageFormat format = oldimage.RawFormat;
			System.Drawing.Image newImage = ResizeImage(oldimage, width, height);
			oldimage.Dispose();
			newImage.Save(path, format);
			newImage.Dispose();
		}

		/// <summary>
		/// Resize a Image
		/// </summary>
		/// <param name="img">Image object for existing image</param>
		/// <param name="width">width</param>
		/// <param name="height">height</param>
		public static System.Drawing.Image ResizeImage(System.Drawing.Image img, int width, int height)
		{
			// Stretches to exactly width by height with no aspect correction and disposes the
			// input, so callers must not use img afterwards.
			System.Drawing.Image NewImage = new Bitmap(width, height);
			Graphics Graph = Graphics.FromImage(NewImage);
			Graph.DrawImage(img, 0, 0, width, height);
			Graph.Dispose();
			img.Dispose();
			return NewImage;
		}

		/// <summary>
		/// pos is a zero-based index into the player's current playlist.
		/// </summary>
		private void SendInfoPos(string pos)
		{			
			IWMPMedia myMedia =wrapper.player.currentPlaylist.get_item(Convert.ToInt16(pos));
			SendInfo(myMedia);
		}

		/// <summary>
		/// Same id to path lookup as AddSongToPlayList, but only sends info for the song without
		/// queuing it.
		/// </summary>
		void SendInfoID(string msg)
		{
			IWMPMedia mItem;
			try
			{
				XmlNode oNode = oDoc.SelectSingleNode("//s[@id=" + XPathLiteral(msg) + "]");
				
				if (oNode == null ) return;
				msg = oNode.SelectSingleNode("@p").InnerText;
				mItem = wrapper.player.newMedia(msg);

				SendInfo(mItem);
			
			}
			catch(Exception Ex)
			{
				mItem = null;
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}		
		}

		/// <summary>
		/// Sends tag info and album art under the MyformInfo prefixes; a null item sends nothing.
		/// </summary>
		void SendInfo(IWMPMedia myMedia)
		{
			if (myMedia !=null)
			{
				SendText("MyformInfoextendedInfo@" + GetMediaInfo(myMedia));
				SendText("MyformInfoImage@" + GetImagePath(myMedia));
			}
		}
		
		/// <summary>
		/// Builds name^value^ pairs for every non-empty attribute, for example "Author^A^Album^B^";
		/// carriage returns in lyrics become two tabs.
		/// </summary>
		private string  GetMediaInfo(IWMPMedia media)
		{	
			string myInfo = "";
			string attribInfo ="";

			for (int i=0; i < media.attributeCount;i++)
			{
				attribInfo = media.getItemInfo(media.getAttributeName(i));
				if(attribInfo!="")
				{
					if (media.getAttributeName(i).Equals("WM/Lyrics"))
					{
						myInfo=myInfo + media.getAttributeName(i) +"^";
						myInfo=myInfo + attribInfo.Replace("\r", "\t\t") +"^";
					}
					else
					{
						myInfo=myInfo + media.getAttributeName(i) +"^";
						myInfo=myInfo + attribInfo +"^";
					}
				}
			}
			return myInfo;
		}
		
		//image
		string GetImagePath(IWMPMedia media)
		{
			// Looks for AlbumArt_<collection id>_Large.jpg next to the media file and falls back
			// to the embedded default image.
			string imgFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(media.sourceURL),string.Format("AlbumArt_{0}_Large.jpg", media.getItemInfo("WM/WMCollectionID")));
			
			Bitmap newimage;
			if (File.Exists(imgFileName))
				newimage = new Bitmap(imgFileName);
			else
				newimage = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyvoZo.Images.AlbumArt_Large.jpg"));
			//desired to reduce image big is not convienant
			MemoryStream stream = new MemoryStream();
			// Only the stored resolution changes here; the pixel size is set by the 200 by 200
			// resize.
			newimage.SetResolution(20, 20);
			System.Drawing.Image NewImage = ResizeImage(newimage, 200, 200);
			ImageCodecInfo myImageCodecInfo;

			System.Drawing.Imaging.Encoder myEncoder;
			EncoderParameter myEncoderParameter;
			EncoderParameters myEncoderParameters;

		// Get an ImageCodecInfo object that represents the JPEG codec.
			myImageCodecInfo = GetEncoderInfo("image/jpeg");
			
		// Create an Encoder object based on the GUID
		
		// for the Quality parameter category.
			myEncoder = System.Drawing.Imaging.Encoder.Quality;
			
			
		// Create an EncoderParameters object.
		// An EncoderParameters object has an array of EncoderParameter
		// objects. In this case, there is only one
		// EncoderParameter object in the array.
			myEncoderParameters = new EncoderParameters(1);
			// JPEG quality 50, passed as a long because the encoder parameter takes a 64-bit
			// value; the result is returned as Base64.
			myEncoderParameter = new EncoderParameter(myEncoder, 50L);
			myEncoderParameters.Param[0] = myEncoderParameter;
			NewImage.Save(stream,myImageCodecInfo, myEncoderParameters);
			byte[] myData = stream.ToArray();
			//for cell cost controll
			//showing little or no song information may help performance, from 140kb to 30kb
			string attribInfo = System.Convert.ToBase64String(myData,0,myData.Length);
			NewImage.Dispose();
			stream.Close();

			return attribInfo;
		}
		
		// to cut down on bandwith 
		
		/// <summary>

		///  Returns the image codec with the given mime type 

		/// </summary>

		private ImageCodecInfo GetEncoderInfo(string mimeType)
		{

			// Returns the first installed encoder with an exact MIME type match, or null when none
			// matches.
			int j;

			ImageCodecInfo[] encoders;

			encoders = ImageCodecInfo.GetImageEncoders();

			for(j = 0; j < encoders.Length; j++)
			{
				if(encoders[j].MimeType == mimeType)
					return encoders[j];

			}

			return null;

		}

		#region Menu Event Handlers

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			Form FormAbout = new FormAbout();
			FormAbout.ShowDialog();
		}

		private void menuItemContents_Click(object sender, System.EventArgs e)
		{
			string url = "http://www.vendor.example/RemoteUserGuide.aspx";
			try
			{
				try
				{
					// If the shell cannot open the address directly, it is handed to xdg-open; any
					// other failure is only logged.
					Process.Start(url);
				}
				catch (Win32Exception)
				{
					// Where the shell can't start a URL itself, the desktop's opener is handed it.
					Process.Start("xdg-open", url);
				}
			}
			catch (Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}


		private void menuItemOptions_Click(object sender, System.EventArgs e)
		{
			ShowConfigurationForm(false);
		}

		private void menuItemSync_Click(object sender, System.EventArgs e)
		{
			CreateLibrary();
		}

		private void menuItemStop_Click(object sender, System.EventArgs e)
		{
			Stop();
		}

		/// <summary>
		/// Starts listening and flips the menu and toolbar connection states together.
		/// </summary>
		private void menuItemConnectWaitfor_Click(object sender, System.EventArgs e)
		{
			socketMgr.connect(true);
			EnableConnectButtons(true);
		}

		private void menuItemConnectStop_Click(object sender, System.EventArgs e)
		{
			// Stops the connection and flips the same states back.
			socketMgr.connect(false);
			EnableConnectButtons(true);
		}

		private void menuItemInstall_Click(object sender, System.EventArgs e)
		{
			// Shows the install dialog modally, then closes and disposes it.
			FormCheckReg FormCheckReg=new FormCheckReg();
			FormCheckReg.ShowDialog();
			FormCheckReg.Close();
			FormCheckReg.Dispose();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


		private void menuItemRestore_Click(object sender, System.EventArgs e)
		{
			// The tray entry acts as a toggle based on current visibility.
			if (this.Visible)
				form_hide();
			else
				form_show();
		}

		/// <summary>
		/// Sets Abort on the running Library and the global flag, so OnLibraryCompleted reports the
		/// build as aborted.
		/// </summary>
		private void Stop()
		{
			try
			{
				if (mp3 != null)
				{
					mp3.Abort = true;
				}
				abort =true;
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}
		}

		//needed for singleton with CLIE players
		private void menuItemSkin_Click(object sender, System.EventArgs e)
		{
			// Alternates the player's UI mode between "full" and "custom".
			if (skinToggle)
				wrapper.player.uiMode = "full";
			else
				wrapper.player.uiMode = "custom";
			skinToggle = !skinToggle;
		}

		#endregion

		#region media changed

		private void txtCurrentPlaylist_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Clears the rows and, for a non-empty name, loads that playlist, resends the
				// header and each item, and reselects the row matching the current media.
				CurrentPlayList.Items.Clear();
				
				if (txtCurrentPlaylist.Text != "")
				{
					IWMPPlaylist newlist = this.playlist.getPlaylistByName(txtCurrentPlaylist.Text, true);
					
					SendText("syncPlaylist@"+ wrapper.player.currentPlaylist.name);
					if (wrapper.player.currentPlaylist != null)
					{
						for(int i=0; i < wrapper.player.currentPlaylist.count; i++)
						{
							CurrentPlayList.Items.Add(wrapper.player.currentPlaylist.get_item(i).name);
							SendText("add@" + wrapper.player.currentPlaylist.get_item(i).name);

							if (wrapper.player.currentMedia.name.Equals(wrapper.player.currentPlaylist.get_item(i).name))
							{
								CurrentPlayList.SelectedIndex = i;
							}
						}
					}
				}
			}
			catch(Exception Ex)
			{
				TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name+  Ex.Message);
			}

		}
		internal void PlayerReconnect()
		{
			MessageBox.Show("reconnect");
		}

		/// <summary>
		/// Reads the state from the player rather than NewState. On MediaEnded at the last row with
		/// loop off, playback stops.
		/// </summary>
		internal void PlayStateChange(int NewState)
		{
			string strMedia = "";
			int i = 0;
			string strPlayState = wrapper.player.playState.ToString();
			try
			{
				switch((WMPPlayState) wrapper.player.playState)
				{
					case WMPPlayState.wmppsTransitioning:
					case WMPPlayState.wmppsReady:
						break;

					case WMPPlayState.wmppsMediaEnded:
						//move the selector for occasions when next doesn work
						i = CurrentPlayList.SelectedIndex + 1;
						if (i >= wrapper.player.currentPlaylist.count)
						{
							if (!wrapper.player.settings.getMode("loop"))
								wrapper.player.controls.stop();
						}
						SendText("playstate@" + WMPPlayState.wmppsMediaEnded);
						break;
					
					
					case WMPPlayState.wmppsPlaying:
					// Selects the row identical to the playing media, which also fires the
					// selection handler.
					for(int i1 = 0; i1 < wrapper.player.currentPlaylist.count; i1++)
						if (wrapper.player.currentMedia.get_isIdentical(wrapper.player.currentPlaylist.get_item(i1)))
						{
							CurrentPlayList.SelectedIndex=i1;
							break;
						}
					// Without a non-empty code and owner that pass the check, playback pauses when
					// the counter is even and nonzero: counts 0 and 1 play, 2 pauses, 3 plays, 4
					// pauses, and the counter rises on each play.
					if (ServerData.Current.RegCode.Length > 0  &&  ServerData.Current.OwnerName.Length > 0 && Registration.Check(rpn,ServerData.Current.RegCode,ServerData.Current.OwnerName))
					{
						SendText("currentMedia1@"+CurrentPlayList.SelectedIndex + "@"  + regiCounter);
					}
					else
					{
						if (regiCounter != 0 && regiCounter %2 == 0)
						{
							wrapper.player.controls.pause();
						}

						SendText("currentMedia1@"+CurrentPlayList.SelectedIndex + "@"  + regiCounter);
						
						regiCounter++;
					}
					
					SendcurrentMediaInfo();
					break;
					
					case WMPPlayState.wmppsPaused:
						SendText("playstate@" + WMPPlayState.wmppsPaused);
						break;
					case WMPPlayState.wmppsStopped:
						SendText("playstate@" + WMPPlayState.wmppsStopped);
						break;
				}
					
			}
			catch(Exception Ex)
			{
				//stops the infinint 
				if (wrapper.player.error.errorCount > 0)
				{
					for(int i1 = 0; i1 < wrapper.player.error.errorCount; i1++)
					{
						TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name + " " + 
							wrapper.player.error.get_item(i1).errorDescription + Convert.ToString(listAction.SelectedItem));
					}
				}else
					TortavoUtils.Log.Logger.Log(Ex.Source.ToString()+((System.Reflection.MemberInfo)System.Reflection.MethodBase.GetCurrentMethod()).Name + Ex.Message + "::" +  wrapper.player.playState + strMedia + " mypl " + strPlayState);
			}
		}
		/// <summary>
		/// Only written to the console.
		/// </summary>
		internal void CurrentPlaylistChange(WMPLib.WMPPlaylistChangeEventType change)
		{
			//I Play now still calls this for some reason
			Console.WriteLine("currentplaylistChange " + change);
		}
		//Checks during a playlist in the server UI
		internal void PlaylistCollectionChange()
		{
		}

		/// <summary>
		/// When NewState is 13 and the names differ, the text box takes the player's playlist name,
		/// which reloads and resends the list through TextChanged.
		/// </summary>
		internal void OpenStateChange(int NewState)
		{	
			if (NewState == 13)
				if (!wrapper.player.currentPlaylist.name.Equals(txtCurrentPlaylist.Text))
					txtCurrentPlaylist.Text = wrapper.player.currentPlaylist.name;
		}

		/// <summary>
		/// Position changes send the short info line without album art or tags.
		/// </summary>
		internal void PositionChange(double newPosition)
		{
			SendcurrentMediaInfo(false);
		}
		#endregion
	}
}
