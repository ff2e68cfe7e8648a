/*
 * Runs the main window of a device music-transfer tool. Playlists are XML files in an In folder,
 * their media rows are shown in a list view, and an estimated download size is tracked against a
 * copy limit. Initialize loads the config and storage figures, sets maxCopyMb from the
 * registration check, wires the handlers, then ReloadPlaylists loads the files in stored order.
 * Selecting a playlist runs ShowPlaylist, which sets the shared playlistDocument and
 * mediaContainer; the move, delete, add and clear operations then edit these and save through
 * SavePlaylist. The running total lives as text in estDownloadLabel, and its TextChanged handler
 * redraws the storage figures and bar.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using InTheHand;
using InTheHand.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;

namespace Dialogs {
    /// <summary>
    /// The form is both the program's entry point (Main) and the owner of the playlist state.
    /// AddNewPlaylist, AddPlaylistByName, ReloadPlaylists, ShowLibraryBrowser and LoadStorageInfo
    /// are public and can also be called from outside.
    /// </summary>
    public class MainForm : Form {
        /// <summary>
        /// Raised by SavePlaylist after a playlist document has been written to disk, with a fresh
        /// object as sender. It is not raised when the save throws.
        /// </summary>
        public event EventHandler Saved;

        /// <summary>
        /// Raised after the storage bar is resized. ReloadPlaylists raises it only when the in-use
        /// figure is not "0.00", and DownloadSizeChanged only when the total space is non-zero.
        /// </summary>
        public event EventHandler SpaceChanged;
        /// <summary>
        /// P/Invoke into coredll.dll. ApplyGradientStyle uses it to send a raw window message to a
        /// native list-view handle.
        /// </summary>
        [DllImport("coredll.dll")]

        private static extern int SendMessage(IntPtr hWnd, UInt32 Msg, int wParam, int lParam);

        /// <summary>
        /// Returns the handle of the window holding mouse capture. ApplyGradientStyle uses this to
        /// obtain the native handle of a managed control.
        /// </summary>
        [DllImport("coredll.dll")]

        public static extern IntPtr GetCapture();

        /// <summary>
        /// Sends message 4150 with lParam 536870912 (the values of LvmSetExtendedStyle and
        /// LvsExGradient) to the list view's native window. Capture is taken first so that
        /// GetCapture yields that window, then released, and the control is repainted. GetCapture
        /// must run while the list view still holds capture.
        /// </summary>
        private void ApplyGradientStyle(ListView listView) {
            uint message = 4150u;
            listView.Capture = true;
            var handle = GetCapture();
            SendMessage(handle, message, 0, 536870912);
            listView.Capture = false;
            listView.Refresh();
        }
        /// <summary>
        /// Defaults to true and is overwritten in Initialize from Registration.Check.
        /// MarkOversizedItems, MarkOverflowItems and RecalculateSizes pick their warning text from
        /// it.
        /// </summary>
        private bool isRegistered = true;

        /// <summary>
        /// Copy limit in MB that the running download total is compared against. Initialize sets it
        /// to free space plus the program's own used space when registered, or to 10 when not. It
        /// stays 0.0 if Initialize fails before that point.
        /// </summary>
        private double maxCopyMb = 0.0;
        private const int LvsExGradient = 536870912;
        private const int LvmSetExtendedStyle = 4150;

        /// <summary>
        /// Prepares the toolbar images and the player choice. The icons are appended in a fixed
        /// order, so their list indices are add 0, alpha 1, delete 2, down 3, playlist 4, up 5,
        /// sort 6. The ImageIndex values set in InitializeComponent (playlist 4, add 0, up 5, down
        /// 3, delete 2) depend on this order. This runs from Initialize, after InitializeComponent
        /// has created toolBarImageList.
        /// </summary>
        public void LoadToolBarIcons() {
            minListHeight = 174;
            maxListHeight = 184;
            // The player executable is chosen once, by whether the first one exists under
            // \windows. PlayPlaylist launches whichever was picked, passing the playlist's .asx
            // path.
            if (File.Exists("\\windows\\wmplayer.exe"))
                playerExe = "wmplayer.exe";
            else
                playerExe = "player.exe";

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.add.ico"),16,16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.alpha.ico"),
                                    16,
                                    16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.delete.ico"),
                                    16,
                                    16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.down.ico"), 16, 16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.playlist.ico"),
                                    16,
                                    16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.up.ico"), 16, 16));

            toolBarImageList.Images.Add(new Icon(Assembly.GetExecutingAssembly()
                                    .GetManifestResourceStream("PelreVia.Images.sort.ico"),
                                    16,
                                    16));
        }

        /// <summary>
        /// Set when AddNewPlaylist or AddPlaylistByName adds or replaces an entry. The next
        /// PlaylistSelectionChanged then saves through SaveModified instead of a plain save, and
        /// clears the flag. ReloadPlaylists resets it before each selection.
        /// </summary>
        private bool playlistChanged = false;

        /// <summary>
        /// Child list of whichever container ShowPlaylist read last.
        /// </summary>
        private XmlNodeList mediaNodes = null;

        /// <summary>
        /// Document of the playlist last shown by ShowPlaylist. SetPlaylistState and SavePlaylist
        /// modify and write this document, not one looked up from the path they receive. The
        /// playlist to be saved must therefore be the one last shown.
        /// </summary>
        private XmlDocument playlistDocument = null;

        /// <summary>
        /// After ShowPlaylist, this is the first child of the document element, and ShowPlaylist
        /// adds one mediaListView row per child in the same order. The move, delete, add and clear
        /// operations rely on row i matching ChildNodes[i].
        /// </summary>
        private XmlNode
            mediaContainer = null;

        private int minListHeight;

        private int maxListHeight;

        /// <summary>
        /// Attribute names used in the playlist XML. The root element carries the name and order
        /// attributes, plus type and action. Each media element carries name, id, size, artist,
        /// album and track. The size attribute holds two numbers as duration@bitrate; AddMediaNode
        /// writes it and AddMediaRow reads it back.
        /// </summary>
        private string attrName = "n";
        private string attrId = "id";
        private string attrSize = "sz";
        private string attrArtist = "a";
        private string attrAlbum = "c";
        private string attrTrack = "t";
        private string mediaElement = "media";
        /// <summary>
        /// Order attribute on the root element, giving the playlist's position in the active list.
        /// ReloadPlaylists sorts the files by it, and the add methods set it to the entry's index.
        /// </summary>
        private string attrOrder = "o";
        /// <summary>
        /// Replaced with a new instance on each LoadStorageInfo call. Initialize calls
        /// LoadStorageInfo again after saving the scanned figures, so the labels show them.
        /// </summary>
        private PelreVia.AppConfig storage;

        /// <summary>
        /// Storage location plus the music subfolder, with a trailing backslash. Each entry's
        /// Description is this folder plus the playlist name plus ".asx". Initialize sets it before
        /// ReloadPlaylists, which needs it.
        /// </summary>
        private string musicFolder;

        private string playerExe;

        /// <summary>
        /// An en-US copy with zero decimal digits, used only by FormatDuration so that "N" prints
        /// whole seconds.
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Created on first use and then reused. The registration result passed to its constructor
        /// is the one from that first call.
        /// </summary>
        private PlaylistManagerForm playlistManager;

        /// <summary>
        /// Created on first use. Its three events are subscribed only at creation, so reopening it
        /// does not attach the handlers twice.
        /// </summary>
        private LibraryForm libraryBrowser;

        private string registrationState;

        private byte[] registrationPrefix = new byte[] {
            114,
            101,
            103,
            105
        };

        private string registrationKey = "";

        // Product registration key bytes; supply the real key.
        private byte[] productKey = new byte[64];
        private MenuItem toolsMenuItem;
        private MenuItem registrationMenuItem;
        private ToolBar toolBar;
        private ToolBarButton addButton;
        private ToolBarButton playlistButton;
        private Panel mainPanel;
        /// <summary>
        /// Created in Initialize, not in InitializeComponent. Its SelectedItem is the entry that
        /// ShowPlaylist fills and that most handlers act on.
        /// </summary>
        private PlaylistView playlistView;
        private ImageList bannerImageList;
        private MenuItem libraryMenuItem;
        private ImageList toolBarImageList;
        private ToolBarButton separatorButton;
        private ToolBarButton upButton;
        private ToolBarButton downButton;
        private ToolBarButton deleteButton;
        private MenuItem libraryConfigureMenuItem;
        private ImageList stateImageList;
        private PictureBox addPictureBox;
        private Panel welcomePanel;

        private MenuItem encodingMenuItem;

        private ColumnHeader idColumn;

        private ColumnHeader titleColumn;

        private ColumnHeader sizeColumn;

        private ColumnHeader lengthColumn;

        /// <summary>
        /// AddMediaRow builds the rows in the column order set in InitializeComponent. DeleteItem
        /// reads the encoded size from SubItems[5].
        /// </summary>
        private ListView mediaListView;

        private ColumnHeader bitRateColumn;

        private ColumnHeader origSizeColumn;

        private ColumnHeader artistColumn;

        private ColumnHeader albumColumn;

        private ColumnHeader trackColumn;
        private Label mbLabel;
        private Label totalMbLabel;

        private Label totalCaptionLabel;

        private Label estFreeCaptionLabel;

        private Panel estFreePanel;

        private Label estDownloadCaptionLabel;

        private Panel estDownloadPanel;

        private Panel inUsePanel;

        private Label estFreeLabel;

        private Label estDownloadLabel;

        private Label inUseCaptionLabel;

        /// <summary>
        /// Hidden overlay, shown by the Storage Space menu item and hidden again by the Close
        /// button.
        /// </summary>
        private Panel
            storagePanel;

        private Button closeButton;

        private MenuItem storageMenuItem;

        private Panel barBorderPanel;

        /// <summary>
        /// Inner 218-pixel track of the storage bar. ReloadPlaylists and DownloadSizeChanged size
        /// the coloured panels inside it in proportion to MB over total space.
        /// </summary>
        private Panel barPanel;

        private Panel downloadBarPanel;

        private Panel inUseBarPanel;

        private Label storageTitleLabel;

        private Panel separatorPanel;

        private PictureBox playlistPictureBox;

        /// <summary>
        /// Shows the MB used by other programs, computed in ReloadPlaylists. DownloadSizeChanged
        /// parses it back.
        /// </summary>
        private Label inUseLabel;

        private MenuItem deleteOnSyncMenuItem;

        private MenuItem playMenuItem;

        private MenuItem errorInfoMenuItem;

        private MenuItem addMusicMenuItem;

        private ContextMenu playlistContextMenu;

        private ContextMenu mediaContextMenu;

        private MenuItem upMenuItem;

        private MenuItem downMenuItem;

        private MenuItem deleteMenuItem;

        private MenuItem clearAllMenuItem;

        private Label unregisteredLabel;

        private Label downloadedLabel;

        private Panel downloadedPanel;

        private Label downloadedCaptionLabel;

        private Label freeSpaceLabel;

        private Panel freeSpacePanel;

        private Label freeSpaceCaptionLabel;

        private Panel freeBarPanel;

        private Panel downloadedBarPanel;

        private Label welcomeLabel;

        private MenuItem aboutMenuItem;

        private MainMenu mainMenu;

        /// <summary>
        /// Shows the wait cursor while the controls are built and Initialize runs.
        /// InitializeComponent must come first, because Initialize reads those controls and wires
        /// handlers to them.
        /// </summary>
        public MainForm() {
            Cursor.Current = Cursors.WaitCursor;

            InitializeComponent();
            Initialize();

            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Only forwards to the base class; no fields are released here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates and lays out the designer controls without attaching any handler; the handlers
        /// and the playlist view are added in Initialize. The ID column has width 0, so it holds
        /// the media id without showing it. The storage panel starts hidden. The client height adds
        /// the toolbar height to the 259-pixel content area.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.Resources.ResourceManager(typeof(MainForm));
            mainMenu = new MainMenu();
            toolsMenuItem = new MenuItem();
            aboutMenuItem = new MenuItem();
            registrationMenuItem = new MenuItem();
            libraryMenuItem = new MenuItem();
            libraryConfigureMenuItem = new MenuItem();
            encodingMenuItem = new MenuItem();
            storageMenuItem = new MenuItem();
            toolBar = new ToolBar();
            playlistButton = new ToolBarButton();
            addButton = new ToolBarButton();
            separatorButton = new ToolBarButton();
            upButton = new ToolBarButton();
            downButton = new ToolBarButton();
            deleteButton = new ToolBarButton();
            toolBarImageList = new ImageList();
            mainPanel = new Panel();
            welcomePanel = new Panel();
            playlistPictureBox = new PictureBox();
            addPictureBox = new PictureBox();
            welcomeLabel = new Label();
            mediaListView = new ListView();
            idColumn = new ColumnHeader();
            trackColumn = new ColumnHeader();
            titleColumn = new ColumnHeader();
            artistColumn = new ColumnHeader();
            albumColumn = new ColumnHeader();
            sizeColumn = new ColumnHeader();
            lengthColumn = new ColumnHeader();
            bitRateColumn = new ColumnHeader();
            origSizeColumn = new ColumnHeader();
            mediaContextMenu = new ContextMenu();
            upMenuItem = new MenuItem();
            downMenuItem = new MenuItem();
            deleteMenuItem = new MenuItem();
            clearAllMenuItem = new MenuItem();
            bannerImageList = new ImageList();
            stateImageList = new ImageList();
            storagePanel = new Panel();
            freeSpaceCaptionLabel = new Label();
            freeSpacePanel = new Panel();
            freeSpaceLabel = new Label();
            downloadedCaptionLabel = new Label();
            downloadedPanel = new Panel();
            downloadedLabel = new Label();
            unregisteredLabel = new Label();
            separatorPanel = new Panel();
            storageTitleLabel = new Label();
            barBorderPanel = new Panel();
            barPanel = new Panel();
            freeBarPanel = new Panel();
            downloadedBarPanel = new Panel();
            downloadBarPanel = new Panel();
            inUseBarPanel = new Panel();
            closeButton = new Button();
            mbLabel = new Label();
            totalMbLabel = new Label();
            totalCaptionLabel = new Label();
            estFreeCaptionLabel = new Label();
            estFreePanel = new Panel();
            estFreeLabel = new Label();
            estDownloadCaptionLabel = new Label();
            estDownloadPanel = new Panel();
            estDownloadLabel = new Label();
            inUsePanel = new Panel();
            inUseLabel = new Label();
            inUseCaptionLabel = new Label();
            playlistContextMenu = new ContextMenu();
            deleteOnSyncMenuItem = new MenuItem();
            playMenuItem = new MenuItem();
            errorInfoMenuItem = new MenuItem();
            addMusicMenuItem = new MenuItem();
            //
            //mainMenu
            //
            mainMenu.MenuItems.Add(toolsMenuItem);
            //
            //toolsMenuItem
            //
            //Create the menu items.
            toolsMenuItem.MenuItems.Add(aboutMenuItem);
            toolsMenuItem.MenuItems.Add(registrationMenuItem);
            toolsMenuItem.MenuItems.Add(libraryMenuItem);
            toolsMenuItem.MenuItems.Add(encodingMenuItem);
            toolsMenuItem.MenuItems.Add(storageMenuItem);
            toolsMenuItem.Text = "Tools";
            //
            //aboutMenuItem
            //
            aboutMenuItem.Text = "About";
            //
            //registrationMenuItem
            //
            registrationMenuItem.Text = "Registration...";
            //
            //libraryMenuItem
            //
            libraryMenuItem.MenuItems.Add(libraryConfigureMenuItem);
            libraryMenuItem.Text = "Library";
            //
            //libraryConfigureMenuItem
            //
            libraryConfigureMenuItem.Text = "Library Configure... ";
            //
            //encodingMenuItem
            //
            encodingMenuItem.Text = "Encoding Options...";
            //
            //storageMenuItem
            //
            storageMenuItem.Text = "Storage Space...";
            //
            //toolBar
            //
            toolBar.Buttons.Add(playlistButton);
            toolBar.Buttons.Add(addButton);
            toolBar.Buttons.Add(separatorButton);
            toolBar.Buttons.Add(upButton);
            toolBar.Buttons.Add(downButton);
            toolBar.Buttons.Add(deleteButton);
            toolBar.ImageList = toolBarImageList;
            // On the device the toolbar sits in the command bar below the client area: here it
            // docks at the bottom, stays in front and the window grows by its height.
            toolBar.Dock = DockStyle.Bottom;
            //
            //playlistButton
            //
            playlistButton.ImageIndex = 4;
            //
            //addButton
            //
            addButton.ImageIndex = 0;
            //
            //separatorButton
            //
            separatorButton.Style = ToolBarButtonStyle.Separator;
            //
            //upButton
            //
            upButton.ImageIndex = 5;
            //
            //downButton
            //
            downButton.ImageIndex = 3;
            //
            //deleteButton
            //
            deleteButton.ImageIndex = 2;
            //
            //toolBarImageList
            //
            toolBarImageList.ImageSize = new Size(16, 16);
            //
            //mainPanel
            //
            mainPanel.BackColor = Color.Silver;
            mainPanel.Controls.Add(welcomePanel);
            mainPanel.Controls.Add(mediaListView);
            mainPanel.Size = new Size(240, 270);
            //
            //welcomePanel
            //
            welcomePanel.BackColor = Color.White;
            welcomePanel.Controls.Add(playlistPictureBox);
            welcomePanel.Controls.Add(addPictureBox);
            welcomePanel.Controls.Add(welcomeLabel);
            welcomePanel.Location = new Point(2, 2);
            welcomePanel.Size = new Size(236, 82);
            //
            //playlistPictureBox
            //
            playlistPictureBox.Image = ((Image)(resources.GetObject("pictureBox2.Image")));
            playlistPictureBox.Location = new Point(64, 60);
            playlistPictureBox.Size = new Size(16, 16);
            //
            //addPictureBox
            //
            addPictureBox.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            addPictureBox.Location = new Point(138, 30);
            addPictureBox.Size = new Size(16, 14);
            //
            //welcomeLabel
            //
            welcomeLabel.Location = new Point(2, 2);
            welcomeLabel.Size = new Size(240, 88);
            welcomeLabel.Text = "Welcome to Tortavo ToGo,to begin select/create a playlist from the playlist manager toolbar button      , then add music to your playlist by pressing the Add To button ";
            //
            //mediaListView
            //
            mediaListView.Columns.Add(idColumn);
            mediaListView.Columns.Add(trackColumn);
            mediaListView.Columns.Add(titleColumn);
            mediaListView.Columns.Add(artistColumn);
            mediaListView.Columns.Add(albumColumn);
            mediaListView.Columns.Add(sizeColumn);
            mediaListView.Columns.Add(lengthColumn);
            mediaListView.Columns.Add(bitRateColumn);
            mediaListView.Columns.Add(origSizeColumn);
            mediaListView.ContextMenu = mediaContextMenu;
            mediaListView.FullRowSelect = true;
            mediaListView.Location = new Point(0, 87);
            mediaListView.Size = new Size(240, 182);
            mediaListView.View = View.Details;
            //
            //idColumn
            //
            idColumn.Text = "ID";
            idColumn.Width = 0;
            //
            //trackColumn
            //
            trackColumn.Text = "";
            trackColumn.Width = 25;
            //
            //titleColumn
            //
            titleColumn.Text = "Song Title";
            titleColumn.Width = 118;
            //
            //artistColumn
            //
            artistColumn.Text = "Artist";
            artistColumn.Width = 60;
            //
            //albumColumn
            //
            albumColumn.Text = "Album";
            albumColumn.Width = 60;
            //
            //sizeColumn
            //
            sizeColumn.Text = "Size";
            sizeColumn.Width = 50;
            //
            //lengthColumn
            //
            lengthColumn.Text = "Length";
            lengthColumn.Width = 60;
            //
            //bitRateColumn
            //
            bitRateColumn.Text = "BitRate";
            bitRateColumn.Width = 60;
            //
            //origSizeColumn
            //
            origSizeColumn.Text = "Orig Size";
            origSizeColumn.Width = 60;
            //
            //mediaContextMenu
            //
            mediaContextMenu.MenuItems.Add(upMenuItem);
            mediaContextMenu.MenuItems.Add(downMenuItem);
            mediaContextMenu.MenuItems.Add(deleteMenuItem);
            mediaContextMenu.MenuItems.Add(clearAllMenuItem);
            //
            //upMenuItem
            //
            upMenuItem.Text = "Up Item";
            //
            //downMenuItem
            //
            downMenuItem.Text = "Down Item";
            //
            //deleteMenuItem
            //
            deleteMenuItem.Text = "Delete Item";
            //
            //clearAllMenuItem
            //
            clearAllMenuItem.Text = "Clear All";
            //
            //bannerImageList
            //
            bannerImageList.Images.Add(((Image)(resources.GetObject("resource"))));
            bannerImageList.Images.Add(((Image)(resources.GetObject("resource1"))));
            bannerImageList.ImageSize = new Size(51, 33);
            //
            //stateImageList
            //
            stateImageList.Images.Add(((Image)(resources.GetObject("resource2"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource3"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource4"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource5"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource6"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource7"))));
            stateImageList.Images.Add(((Image)(resources.GetObject("resource8"))));
            stateImageList.ImageSize = new Size(16, 16);
            //
            //storagePanel
            //
            storagePanel.Controls.Add(freeSpaceCaptionLabel);
            storagePanel.Controls.Add(freeSpacePanel);
            storagePanel.Controls.Add(downloadedCaptionLabel);
            storagePanel.Controls.Add(downloadedPanel);
            storagePanel.Controls.Add(unregisteredLabel);
            storagePanel.Controls.Add(separatorPanel);
            storagePanel.Controls.Add(storageTitleLabel);
            storagePanel.Controls.Add(barBorderPanel);
            storagePanel.Controls.Add(closeButton);
            storagePanel.Controls.Add(mbLabel);
            storagePanel.Controls.Add(totalMbLabel);
            storagePanel.Controls.Add(totalCaptionLabel);
            storagePanel.Controls.Add(estFreeCaptionLabel);
            storagePanel.Controls.Add(estFreePanel);
            storagePanel.Controls.Add(estDownloadCaptionLabel);
            storagePanel.Controls.Add(estDownloadPanel);
            storagePanel.Controls.Add(inUsePanel);
            storagePanel.Controls.Add(inUseCaptionLabel);
            storagePanel.Size = new Size(248, 268);
            storagePanel.Visible = false;
            //
            //freeSpaceCaptionLabel
            //
            freeSpaceCaptionLabel.Location = new Point(60, 148);
            freeSpaceCaptionLabel.Size = new Size(100, 16);
            freeSpaceCaptionLabel.Text = "Free Space";
            //
            //freeSpacePanel
            //
            freeSpacePanel.BackColor = Color.CornflowerBlue;
            freeSpacePanel.Controls.Add(freeSpaceLabel);
            freeSpacePanel.Location = new Point(8, 146);
            freeSpacePanel.Size = new Size(48, 18);
            //
            //freeSpaceLabel
            //
            freeSpaceLabel.Size = new Size(48, 18);
            freeSpaceLabel.Text = "0";
            freeSpaceLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //downloadedCaptionLabel
            //
            downloadedCaptionLabel.Location = new Point(60, 126);
            downloadedCaptionLabel.Size = new Size(158, 16);
            downloadedCaptionLabel.Text = "Downloaded";
            //
            //downloadedPanel
            //
            downloadedPanel.BackColor = Color.MediumBlue;
            downloadedPanel.Controls.Add(downloadedLabel);
            downloadedPanel.Location = new Point(8, 124);
            downloadedPanel.Size = new Size(48, 18);
            //
            //downloadedLabel
            //
            downloadedLabel.ForeColor = Color.White;
            downloadedLabel.Size = new Size(48, 18);
            downloadedLabel.Text = "0";
            downloadedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //unregisteredLabel
            //
            unregisteredLabel.ForeColor = Color.Red;
            unregisteredLabel.Location = new Point(10, 218);
            unregisteredLabel.Size = new Size(218, 20);
            unregisteredLabel.Text = "Unregistered Max Copy 32 MBs";
            //
            //separatorPanel
            //
            separatorPanel.BackColor = Color.Black;
            separatorPanel.Location = new Point(0, 28);
            separatorPanel.Size = new Size(240, 1);
            //
            //storageTitleLabel
            //
            storageTitleLabel.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            storageTitleLabel.ForeColor = Color.Blue;
            storageTitleLabel.Location = new Point(6, 6);
            storageTitleLabel.Size = new Size(194, 22);
            storageTitleLabel.Text = "Storage Information";
            //
            //barBorderPanel
            //
            barBorderPanel.BackColor = Color.Black;
            barBorderPanel.Controls.Add(barPanel);
            barBorderPanel.Location = new Point(8, 66);
            barBorderPanel.Size = new Size(220, 24);
            //
            //barPanel
            //
            barPanel.BackColor = Color.LightSteelBlue;
            barPanel.Controls.Add(freeBarPanel);
            barPanel.Controls.Add(downloadedBarPanel);
            barPanel.Controls.Add(downloadBarPanel);
            barPanel.Controls.Add(inUseBarPanel);
            barPanel.Location = new Point(1, 1);
            barPanel.Size = new Size(218, 22);
            //
            //freeBarPanel
            //
            freeBarPanel.BackColor = Color.CornflowerBlue;
            freeBarPanel.Location = new Point(21, 0);
            freeBarPanel.Size = new Size(200, 10);
            //
            //downloadedBarPanel
            //
            downloadedBarPanel.BackColor = Color.MediumBlue;
            downloadedBarPanel.Location = new Point(-3, 0);
            downloadedBarPanel.Size = new Size(200, 10);
            //
            //downloadBarPanel
            //
            downloadBarPanel.BackColor = Color.SteelBlue;
            downloadBarPanel.Location = new Point(38, 0);
            downloadBarPanel.Size = new Size(142, 42);
            //
            //inUseBarPanel
            //
            inUseBarPanel.BackColor = Color.Orange;
            inUseBarPanel.Size = new Size(38, 42);
            //
            //closeButton
            //
            closeButton.Location = new Point(154, 238);
            closeButton.Size = new Size(72, 22);
            closeButton.Text = "Close";
            //
            //mbLabel
            //
            mbLabel.Location = new Point(212, 38);
            mbLabel.Size = new Size(38, 18);
            mbLabel.Text = "MB";
            //
            //totalMbLabel
            //
            totalMbLabel.Location = new Point(166, 38);
            totalMbLabel.Size = new Size(42, 20);
            totalMbLabel.Text = "0";
            totalMbLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //totalCaptionLabel
            //
            totalCaptionLabel.Location = new Point(6, 38);
            totalCaptionLabel.Size = new Size(178, 18);
            totalCaptionLabel.Text = "Total Storage Card memory:";
            //
            //estFreeCaptionLabel
            //
            estFreeCaptionLabel.Location = new Point(60, 192);
            estFreeCaptionLabel.Size = new Size(158, 20);
            estFreeCaptionLabel.Text = "Estimated Free Space";
            //
            //estFreePanel
            //
            estFreePanel.BackColor = Color.LightSteelBlue;
            estFreePanel.Controls.Add(estFreeLabel);
            estFreePanel.Location = new Point(8, 192);
            estFreePanel.Size = new Size(48, 18);
            //
            //estFreeLabel
            //
            estFreeLabel.Size = new Size(48, 18);
            estFreeLabel.Text = "0";
            estFreeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //estDownloadCaptionLabel
            //
            estDownloadCaptionLabel.Location = new Point(60, 170);
            estDownloadCaptionLabel.Size = new Size(200, 16);
            estDownloadCaptionLabel.Text = "Estimated Media  Download";
            //
            //estDownloadPanel
            //
            estDownloadPanel.BackColor = Color.SteelBlue;
            estDownloadPanel.Controls.Add(estDownloadLabel);
            estDownloadPanel.Location = new Point(8, 168);
            estDownloadPanel.Size = new Size(48, 18);
            //
            //estDownloadLabel
            //
            estDownloadLabel.ForeColor = Color.White;
            estDownloadLabel.Size = new Size(48, 18);
            estDownloadLabel.Text = "0";
            estDownloadLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //inUsePanel
            //
            inUsePanel.BackColor = Color.Orange;
            inUsePanel.Controls.Add(inUseLabel);
            inUsePanel.Location = new Point(8, 100);
            inUsePanel.Size = new Size(48, 18);
            //
            //inUseLabel
            //
            inUseLabel.ForeColor = Color.Black;
            inUseLabel.Size = new Size(48, 18);
            inUseLabel.Text = "0";
            inUseLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            //inUseCaptionLabel
            //
            inUseCaptionLabel.Location = new Point(58, 100);
            inUseCaptionLabel.Size = new Size(158, 20);
            inUseCaptionLabel.Text = "In Use (other programs)";
            //
            //playlistContextMenu
            //
            playlistContextMenu.MenuItems.Add(deleteOnSyncMenuItem);
            playlistContextMenu.MenuItems.Add(playMenuItem);
            playlistContextMenu.MenuItems.Add(errorInfoMenuItem);
            playlistContextMenu.MenuItems.Add(addMusicMenuItem);
            //
            //deleteOnSyncMenuItem
            //
            deleteOnSyncMenuItem.Text = "Delete On Next Sync";
            //
            //playMenuItem
            //
            playMenuItem.Text = "Play";
            //
            //errorInfoMenuItem
            //
            errorInfoMenuItem.Text = "Error Info";
            //
            //addMusicMenuItem
            //
            addMusicMenuItem.Text = "Add Music";
            //
            //MainForm
            //
            ClientSize = new Size(234, 259 + toolBar.Height);
            Controls.Add(storagePanel);
            Controls.Add(mainPanel);
            Controls.Add(toolBar);
            Menu = mainMenu;
            Text = "Tortavo ToGo";
            Layout += (sender,e) => toolBar.BringToFront();
        }
        /// <summary>
        /// Runs the message loop on a new MainForm. It returns when the form closes, for instance
        /// after RegistrationClick calls Close.
        /// </summary>
        private static void RunApplication() {
            Application.Run(new MainForm());
        }
        [STAThread]
        private static void Main() {
            RunApplication();
        }

        /// <summary>
        /// Completes start-up in a fixed order: storage config and scan, registration limit, folder
        /// creation, the playlist view and event handlers, then the music folder, ReloadPlaylists
        /// and UpdateButtons. The whole sequence shares one try block. An exception at any step is
        /// logged, and the later steps, including the handler wiring, are skipped.
        /// </summary>
        private void Initialize() {
            var step = "init";
            try {
                culture = new CultureInfo("en-US",false);
                // With useUserOverride false and zero decimal digits, "N" on this culture formats
                // 5.0 as "5". FormatDuration then pads it to "05".
                culture.NumberFormat.NumberDecimalDigits = 0;
                LoadToolBarIcons();
                // Creates storage before the scanner, which needs StorageLocation.
                LoadStorageInfo();
                var scanner = new StorageScanner();
                scanner.RootPath = storage.StorageLocation + "\\Tortavo Music";
                scanner.MusicPath = storage.StorageLocation + "\\Tortavo Music\\Music";
                // A null result leaves the stored figures as they were.
                var storageInfo = scanner.GetStorageInfo();
                if(storageInfo != null) {
                    // Byte counts become MB by dividing by 1048576 (1024 × 1024): 2147483648 total
                    // bytes gives 2048.0.
                    storage.StorageLocationTotalSpace = Convert.ToDouble(storageInfo.TotalBytes) / 1048576.0;
                    storage.StorageLocationAvailableSpace = Convert.ToDouble(storageInfo.FreeBytes) / 1048576.0;
                    storage.TortavoBytes = Convert.ToDouble(storageInfo.UsedBytes) / 1048576.0;
                    // The figures are saved and the config reloaded, so totalMbLabel and storage
                    // reflect them.
                    storage.save();
                    LoadStorageInfo();
                }

                // The result fixes maxCopyMb for this run. A later registration takes effect only
                // after a restart, as RegistrationClick's message says.
                isRegistered = Registration.Check(productKey,storage.regCode);
                if(isRegistered) {
                    // The registered limit is everything the program could occupy: 1200 MB free
                    // plus 300 MB already used by it gives 1500 MB.
                    maxCopyMb = storage.StorageLocationAvailableSpace + storage.TortavoBytes;
                    unregisteredLabel.Text = "";
                }

                else {
                    // Unregistered runs are capped at 10 MB, and the label reads "Unregistered Max
                    // Copy: 10 MBs".
                    maxCopyMb = 10.0;
                    unregisteredLabel.Text = "Unregistered Max Copy: " + maxCopyMb + " MBs";
                }

                // Creates the In, Logs and Config folders under the application path if they are
                // missing. ReloadPlaylists enumerates In, so it must exist first.
                if(!Directory.Exists(
                    Logger.ResolveAppPath(
                        "\\In"))) {
                    Directory.CreateDirectory(
                        Logger.ResolveAppPath(
                            "\\In"));
                }

                if(!System.IO.Directory.Exists(
                    Logger.ResolveAppPath(
                        "\\Logs"))) {
                    Directory.CreateDirectory(
                        Logger.ResolveAppPath(
                            "\\Logs"));
                }

                if(!Directory.Exists(
                    Logger.ResolveAppPath(
                        "\\Config"))) {
                    Directory.CreateDirectory(
                        Logger.ResolveAppPath(
                            "\\Config"));
                }

                // Placed at the top-left of mainPanel with height 91 and the form's width. Its
                // events are wired just below.
                playlistView = new PlaylistView();
                playlistView.ContextMenu = playlistContextMenu;
                playlistView.Height = 91;
                playlistView.Width = Width;
                playlistView.Location = new Point(0,0);
                playlistView.Font = new Font("Tahoma",7.8f,FontStyle.Regular);
                playlistView.Icons = stateImageList;
                playlistView.Parent = mainPanel;
                // The view's own buttons and the items of playlistContextMenu below are wired to
                // the same handlers.
                playlistView.PlayClicked += PlayPlaylist;
                playlistView.ErrorInfoClicked += ShowErrorInfo;
                playlistView.DeleteClicked += MarkForDeletion;
                playlistView.AddMusicClicked += AddMusic;
                toolBar.ButtonClick += ToolBarButtonClick;
                encodingMenuItem.Click += EncodingOptionsClick;
                mediaListView.SelectedIndexChanged += MediaSelectionChanged;
                playlistView.SelectionChanged += PlaylistSelectionChanged;
                libraryConfigureMenuItem.Click += LibraryConfigureClick;
                // Wired before ReloadPlaylists, so the totals it writes already update the
                // free-space figure and bar.
                estDownloadLabel.TextChanged += DownloadSizeChanged;
                closeButton.Click += CloseStorageClick;
                // The storage panel covers the main panel until closeButton hides it again.
                storageMenuItem.Click += (sender,e) => {
                    storagePanel.BringToFront();
                    storagePanel.Visible = true;
                };
                registrationMenuItem.Click += RegistrationClick;
                upMenuItem.Click += MoveItemUp;
                downMenuItem.Click += MoveItemDown;
                deleteMenuItem.Click += DeleteItem;
                deleteOnSyncMenuItem.Click += MarkForDeletion;
                errorInfoMenuItem.Click += ShowErrorInfo;
                playMenuItem.Click += PlayPlaylist;
                addMusicMenuItem.Click += AddMusic;
                clearAllMenuItem.Click += ClearAllClick;
                aboutMenuItem.Click += AboutClick;
                musicFolder = storage.StorageLocation + "\\Tortavo Music\\";
                // Loads the playlists; UpdateButtons then sets the command states for the loaded
                // selection.
                ReloadPlaylists();
                UpdateButtons();
            }

            catch(Exception ex) {
                // Each log line is the step tag followed directly by the exception message.
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Maps toolbar buttons by position: 0 opens the playlist manager, 1 the library browser, 3
        /// moves up, 4 moves down and 5 deletes. Index 2 is the separator and falls to the default.
        /// Reordering toolBar.Buttons changes this mapping.
        /// </summary>
        private void ToolBarButtonClick(object sender,ToolBarButtonClickEventArgs e) {
            switch(toolBar.Buttons.IndexOf(e.Button)) {
                case 0:
                    AddNewPlaylist();
                    break;
                case 1:
                    ShowLibraryBrowser();
                    break;
                case 3:
                    MoveItemUp(sender,new EventArgs());
                    break;
                case 4:
                    MoveItemDown(sender,new EventArgs());
                    break;
                case 5:
                    DeleteItem(sender,new EventArgs());
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// Opens the library settings modally; nothing is reloaded afterwards.
        /// </summary>
        private void LibraryConfigureClick(object sender,EventArgs e) {
            var configForm = new LibraryConfigForm(storage);
            configForm.ShowDialog();
        }

        /// <summary>
        /// Lets the user pick a playlist in the manager and puts it in the active list. If an entry
        /// of that name exists, the user may replace its document in place, keeping its position;
        /// declining leaves everything unchanged. Otherwise a new entry is appended, with an order
        /// attribute equal to its index. Either way, the new or replaced entry is selected and
        /// RecalculateSizes rechecks the limit. Failures are only logged.
        /// </summary>
        public void AddNewPlaylist() {
            var step = "playshow";
            try {
                if(playlistManager == null) {
                    playlistManager = new PlaylistManagerForm(Registration.Check(productKey,storage.regCode));
                }

                playlistManager.ShowDialog();

                // A null SelectedNode means the dialog was closed without a choice, and nothing
                // changes.
                if(playlistManager.SelectedNode != null) {
                    var entries = playlistView.Items;
                    var found = false;
                    var index = 0;
                    foreach(var item in entries) {
                        var entry = (PlaylistEntry)item;
                        if(entry.Name.Equals(playlistManager.SelectedNode.Text)) {
                            if(MessageBox.Show("The playlist already exists in the Active list. Replace?","Tortavo ToGo",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1)
                               == DialogResult.Yes) {
                                // A null document here makes the next line throw, which ends the
                                // method in its catch block.
                                var document = LoadPlaylistDocument(playlistManager.SelectedNode);

                                var orderItem = document.FirstChild.Attributes.GetNamedItem(attrOrder);
                                if(orderItem != null) {
                                    // The replacement keeps the position of the entry it replaces:
                                    // index 2 writes "2".
                                    orderItem.InnerText = index.ToString();
                                }

                                else {
                                    var orderAttribute = document.CreateAttribute(attrOrder);
                                    orderAttribute.InnerText = index.ToString();
                                    document.FirstChild.Attributes.Append(orderAttribute);
                                }

                                var node = new TreeNode();
                                node.Text = playlistManager.SelectedNode.Text;
                                // The chosen node's text is copied before SelectedNode is cleared.
                                playlistManager.SelectedNode = null;
                                node.Tag = document;
                                entry.TreeNode = node;
                                found = true;
                                playlistChanged = true;
                                // Setting -1 first makes the following assignment a change even
                                // when this entry was already selected, so the selection handler
                                // can show the new document.
                                playlistView.SelectedIndex = -1;
                                playlistView.SelectedIndex = index;
                                RecalculateSizes();
                                break;
                            }
                            // Reached when the user declines. found stays true so no duplicate is
                            // appended, but the loop continues.
                            found = true;
                        }

                        index++;
                    }

                    if(!found) {
                        var newDocument = LoadPlaylistDocument(playlistManager.SelectedNode);

                        var namedItem = newDocument.FirstChild.Attributes.GetNamedItem(attrOrder);
                        if(namedItem != null) {
                            // The new entry will be appended, so the current count is its index:
                            // with 3 entries it gets "3".
                            namedItem.InnerText = playlistView.Items.Count.ToString();
                        }

                        else {
                            var newAttribute = newDocument.CreateAttribute(attrOrder);
                            newAttribute.InnerText = playlistView.Items.Count == 0 ? "0" : playlistView.Items.Count.ToString();
                            newDocument.FirstChild.Attributes.Append(newAttribute);
                        }

                        var newEntry = new PlaylistEntry();
                        newEntry.Name = playlistManager.SelectedNode.Text;
                        newEntry.ImageIndex = 3;
                        var newNode = new TreeNode();
                        newNode.Text = playlistManager.SelectedNode.Text;
                        playlistManager.SelectedNode = null;
                        newNode.Tag = newDocument;
                        newEntry.TreeNode = newNode;
                        playlistManager.SelectedNode = null;
                        newEntry.TreeNode.Tag = newDocument;
                        // The .asx path whose existence PlayPlaylist and UpdateButtons check.
                        newEntry.Description = musicFolder + newEntry.Name + ".asx";
                        playlistView.Items.Add(newEntry);
                        playlistView.RefreshItems();
                        playlistChanged = true;
                        playlistView.SelectedIndex = playlistView.Items.Count - 1;
                        RecalculateSizes();
                    }
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as AddNewPlaylist for a name passed in, for example from LibraryCommand. Here
        /// the document always comes from CreatePlaylistDocument, so replacing an existing entry
        /// gives it a new, empty playlist with that name.
        /// </summary>
        public void AddPlaylistByName(string name) {
            var step = "playprocess";
            var found = false;
            try {
                var index = 0;
                var entries = playlistView.Items;
                foreach(PlaylistEntry entry in entries) {
                    if(entry.Name.Equals(name)) {
                        if(MessageBox.Show("The playlist already exists in the Active list. Replace?","Tortavo ToGo",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1)
                           == DialogResult.Yes) {
                            var document = CreatePlaylistDocument(name);
                            var orderItem = document.FirstChild.Attributes.GetNamedItem(attrOrder);
                            if(orderItem != null) {
                                orderItem.InnerText = index.ToString();
                            }

                            else {
                                var orderAttribute = document.CreateAttribute(attrOrder);
                                orderAttribute.InnerText = index.ToString();
                                document.FirstChild.Attributes.Append(orderAttribute);
                            }

                            var node = new TreeNode();
                            node.Text = name;
                            node.Tag = document;
                            entry.TreeNode = node;
                            found = true;
                            playlistChanged = true;
                            playlistView.SelectedIndex = -1;
                            playlistView.SelectedIndex = index;
                            RecalculateSizes();
                            break;
                        }
                        found = true;
                    }

                    index++;
                }

                if(!found) {
                    var newDocument = CreatePlaylistDocument(name);

                    var namedItem = newDocument.FirstChild.Attributes.GetNamedItem(attrOrder);
                    if(namedItem != null) {
                        namedItem.InnerText = playlistView.Items.Count.ToString();
                    }

                    else {
                        var newAttribute = newDocument.CreateAttribute(attrOrder);
                        newAttribute.InnerText = playlistView.Items.Count == 0 ? "0" : playlistView.Items.Count.ToString();
                        newDocument.FirstChild.Attributes.Append(newAttribute);
                    }

                    var newEntry = new PlaylistEntry();
                    newEntry.Name = name;
                    newEntry.ImageIndex = 3;
                    var newNode = new TreeNode();
                    newNode.Text = name;
                    newNode.Tag = newDocument;
                    newEntry.TreeNode = newNode;
                    newEntry.TreeNode.Tag = newDocument;
                    newEntry.Description = musicFolder + newEntry.Name + ".asx";
                    playlistView.Items.Add(newEntry);
                    playlistView.RefreshItems();
                    playlistChanged = true;
                    playlistView.SelectedIndex = playlistView.Items.Count - 1;
                    RecalculateSizes();
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }
        /// <summary>
        /// Builds the document for a manager node. A Tag whose text is longer than 10 characters is
        /// parsed as XML; otherwise a new empty playlist is made from the node's text. Returns null
        /// when parsing fails. The wait cursor is restored in both cases.
        /// </summary>
        private XmlDocument LoadPlaylistDocument(TreeNode node) {
            var step = "5";

            var xmlDocument = new XmlDocument();
            try {
                Cursor.Current = Cursors.WaitCursor;

                var treeView = node;
                if(treeView.Tag != null && (treeView.Tag).ToString().Length > 10) {
                    xmlDocument.LoadXml(Convert.ToString(treeView.Tag));
                }

                else {
                    // Escape turns markup characters into entities, so "Rock & Roll" becomes "Rock
                    // &amp; Roll" and the name cannot break the XML. The single seq child is the
                    // container that ShowPlaylist reads as ChildNodes[0].
                    xmlDocument.LoadXml(
                        "<playlist n=\"" + System.Security.SecurityElement.Escape(treeView.Text) + "\" type=\"new\"><seq/></playlist>");
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
                return null;
            }

            finally {
                Cursor.Current = Cursors.Default;
            }

            return xmlDocument;
        }
        /// <summary>
        /// Builds a new empty playlist document for a name, with the same shape as
        /// LoadPlaylistDocument's fallback. Returns null if LoadXml fails.
        /// </summary>
        private XmlDocument CreatePlaylistDocument(string name) {
            var step = "5";

            var xmlDocument = new XmlDocument();
            try {
                xmlDocument.LoadXml("<playlist n=\"" + System.Security.SecurityElement.Escape(name) + "\" type=\"new\"><seq/></playlist>");
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
                return null;
            }

            return xmlDocument;
        }

        /// <summary>
        /// Walks the active list in order, keeping a running total of non-deleted sizes. An entry
        /// is flagged Error when the total so far, or its own size, reaches maxCopyMb; a warning is
        /// shown and appended to its Tag. Other non-deleted entries whose flags are not None are
        /// saved as Modified. With a 10 MB limit and sizes 4, 5, 3, the totals are 4, 9, 12, so
        /// only the third is flagged. The original selection is restored at the end.
        /// </summary>
        private void MarkOversizedItems() {
            var step = "changeOnSize";
            try {
                var selected = playlistView.SelectedIndex;
                var entries = playlistView.Items;
                double total = 0;
                for(var i = 0; i <= entries.Count - 1; i++) {
                    var entry = (PlaylistEntry)entries[i];

                    if(entry.Flags != ItemState.Delete) {
                        total += entry.SizeMb;
                    }

                    if(entry.Flags != ItemState.Delete) {
                        if(total >= maxCopyMb || entry.SizeMb >= maxCopyMb) {
                            // Selecting the entry makes SelectedItem refer to it, both for the
                            // warning and for the path passed to SavePlaylist.
                            playlistView.SelectedIndex = i;

                            if(!isRegistered) {
                                playlistView.SelectedItem.InfoText = "UnRegistered Max Copy: " + maxCopyMb + " Megs!";
                                playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\nUnRegistered Max Copy: " + maxCopyMb + " Megs!";
                            }

                            else {
                                playlistView.SelectedItem.InfoText = "Error: May not fit!";
                                playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\n Error: May not fit!";
                            }
                            SavePlaylist(playlistView.SelectedItem.InputPath,ItemState.Error);
                            // Skips the Modified step, so the Error state just saved is kept.
                            continue;
                        }
                    }

                    // Entries still under the limit lose any earlier Error state. Entries with
                    // flag None are left unsaved.
                    if(entry.Flags != ItemState.None && entry.Flags != ItemState.Delete) {
                        playlistView.SelectedIndex = i;
                        SavePlaylist(playlistView.SelectedItem.InputPath,ItemState.Modified);
                    }
                }
                playlistView.SelectedIndex = selected;
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }
        /// <summary>
        /// A variant of MarkOversizedItems that also flags the last non-deleted entry whatever the
        /// totals, and never resets any entry to Modified.
        /// </summary>
        private void MarkOverflowItems() {
            var step = "changeOnSize";
            try {
                var selected = playlistView.SelectedIndex;
                var entries = playlistView.Items;
                double total = 0;
                for(var i = 0; i <= entries.Count - 1; i++) {
                    var entry = (PlaylistEntry)entries[i];

                    if(entry.Flags != ItemState.Delete) {
                        total += entry.SizeMb;
                    }

                    if(entry.Flags != ItemState.Delete) {
                        if(i == entries.Count - 1 || total >= maxCopyMb || entry.SizeMb >= maxCopyMb) {
                            playlistView.SelectedIndex = i;

                            if(!isRegistered) {
                                playlistView.SelectedItem.InfoText = "UnRegistered Max Copy: " + maxCopyMb + " Megs!";
                                playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\nUnRegistered Max Copy: " + maxCopyMb + " Megs!";
                            }

                            else {
                                playlistView.SelectedItem.InfoText = "Error: May not fit!";
                                playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\n Error: May not fit!";
                            }
                            SavePlaylist(playlistView.SelectedItem.InputPath,ItemState.Error);
                        }
                    }
                }
                playlistView.SelectedIndex = selected;
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }
        /// <summary>
        /// Moves the selected media row up one place in both mediaListView and mediaContainer, so
        /// row i keeps matching ChildNodes[i], then saves. With no selection, SelectedIndices[0]
        /// throws, and the move is logged and skipped. UpdateButtons disables Up for the first row.
        /// </summary>
        private void MoveItemUp(object sender,EventArgs e) {
            var step = " 15 ";
            try {
                var listViewItem = mediaListView.Items[mediaListView.SelectedIndices[0]];
                var selectedIndex = mediaListView.SelectedIndices[0];
                if(selectedIndex != -1) {
                    mediaListView.Items.Remove(listViewItem);
                    mediaListView.Items.Insert(
                        selectedIndex - 1,
                        listViewItem);

                    // With rows A, B, C and B selected, the list becomes B, A, C, and node B is
                    // inserted before its previous sibling A.
                    var xmlNode = mediaContainer.ChildNodes[selectedIndex];
                    mediaContainer.InsertBefore(xmlNode, xmlNode.PreviousSibling);
                    // Over the limit, MarkOversizedItems re-marks and saves the entries. Otherwise
                    // only the selected playlist is saved as Modified.
                    if(Convert.ToDouble(estDownloadLabel.Text) > maxCopyMb) {
                        MarkOversizedItems();
                    }

                    else {
                        SaveModified(playlistView.SelectedItem.InputPath);
                    }
                }
                UpdateButtons();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Mirror of MoveItemUp. The extra bound check leaves the last row where it is.
        /// </summary>
        private void MoveItemDown(object sender,EventArgs e) {
            var step = "16 ";
            try {
                var listViewItem = mediaListView.Items[mediaListView.SelectedIndices[0]];
                var selectedIndex = mediaListView.SelectedIndices[0];
                if(selectedIndex != -1 && mediaListView.Items.Count - 1 > selectedIndex) {
                    mediaListView.Items.Remove(listViewItem);
                    mediaListView.Items.Insert(
                        selectedIndex + 1,
                        listViewItem);

                    // The node at the old index moves after its next sibling: A, B, C with A
                    // selected becomes B, A, C in both places.
                    var xmlNode = mediaContainer.ChildNodes[selectedIndex];
                    mediaContainer.InsertAfter(
                        xmlNode, xmlNode.NextSibling);
                    if(Convert.ToDouble(estDownloadLabel.Text) > maxCopyMb) {
                        MarkOversizedItems();
                    }

                    else {
                        SaveModified(playlistView.SelectedItem.InputPath);
                    }
                }
                UpdateButtons();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Removes the selected media row and its XML node, subtracts its encoded size from the
        /// playlist and from the running total, and saves. If the total is still over the limit, it
        /// re-marks the entries. If the removal crossed from over to under, for example 12 MB down
        /// to 9 MB against a 10 MB limit, it runs RecalculateSizes so earlier Error states can be
        /// cleared.
        /// </summary>
        private void DeleteItem(object sender,EventArgs e) {
            var step = "13 ";
            double previousTotal = 0;
            try {
                var selectedIndex = mediaListView.SelectedIndices[0];
                if(selectedIndex != -1) {
                    previousTotal = Convert.ToDouble(estDownloadLabel.Text);
                    var listViewItem = mediaListView.Items[selectedIndex];
                    // Column 5 holds text such as "3.52 MB"; dropping the last three characters
                    // leaves "3.52".
                    var itemSize = Convert.ToDouble(listViewItem.SubItems[5].Text.Substring(
                        0, listViewItem.SubItems[5].Text.Length - 3));

                    playlistView.SelectedItem.SizeMb -= itemSize;
                    playlistView.Refresh();
                    // This write raises DownloadSizeChanged, which redraws the estimate.
                    estDownloadLabel.Text = Convert.ToString(Convert.ToDouble(estDownloadLabel.Text) - itemSize);
                    mediaListView.Items.RemoveAt(selectedIndex);
                    // The node is taken by the row's old index, which matches because the rows and
                    // child nodes are kept in the same order.
                    var xmlNode = mediaContainer.ChildNodes[selectedIndex];
                    mediaContainer.RemoveChild(xmlNode);
                    SaveModified(playlistView.SelectedItem.InputPath);
                    if(Convert.ToDouble(estDownloadLabel.Text) > maxCopyMb) {
                        MarkOversizedItems();
                    }

                    if(previousTotal > maxCopyMb && Convert.ToDouble(estDownloadLabel.Text) < maxCopyMb) {
                        RecalculateSizes();
                    }
                }
                UpdateButtons();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Derives the command states from the current selections. With no media row selected,
        /// SelectedIndices[0] throws and the selection is treated as -1. With 5 rows and row 4
        /// selected, Up and Delete are enabled but Down is not. A playlist marked Delete disables
        /// the editing commands. Error Info needs a non-empty Tag, and Play needs the .asx file to
        /// exist. The welcome panel is shown only while the active list is empty.
        /// </summary>
        private void UpdateButtons() {
            var selected = -1;
            try {
                selected = mediaListView.SelectedIndices[0];
            }

            catch(Exception) {
                selected = -1;
            }

            upButton.Enabled = selected != 0 && selected != -1;
            downButton.Enabled = selected != mediaListView.Items.Count - 1 && selected != -1;
            deleteButton.Enabled = selected != -1;
            upMenuItem.Enabled = selected != 0 && selected != -1;
            downMenuItem.Enabled = selected != mediaListView.Items.Count - 1 && selected != -1;
            deleteMenuItem.Enabled = selected != -1;
            playlistView.DeleteButton.Enabled = playlistView.SelectedIndex != -1;
            deleteOnSyncMenuItem.Enabled = playlistView.SelectedIndex != -1;

            if(playlistView.SelectedItem != null) {
                if(playlistView.SelectedItem.Flags == ItemState.Delete) {
                    upButton.Enabled = false;
                    downButton.Enabled = false;
                    deleteButton.Enabled = false;
                    upMenuItem.Enabled = false;
                    downMenuItem.Enabled = false;
                    deleteMenuItem.Enabled = false;
                    deleteOnSyncMenuItem.Enabled = false;
                }

                errorInfoMenuItem.Enabled = playlistView.SelectedItem.Tag.Length > 0;
                playMenuItem.Enabled = File.Exists(playlistView.SelectedItem.Description);
                playlistView.PlayButton.Enabled = File.Exists(playlistView.SelectedItem.Description);
            }

            else {
                playlistView.PlayButton.Enabled = false;
                playMenuItem.Enabled = false;
            }

            if(playlistView.Items.Count == 0) {
                welcomePanel.BringToFront();
                welcomePanel.Visible = true;
            }

            else {
                welcomePanel.Visible = false;
            }
        }

        /// <summary>
        /// Shows the newly selected playlist's document. After an add or replace (playlistChanged
        /// set), the document is saved as Modified. Otherwise it is written to its path with its
        /// action attribute untouched. Command states are refreshed in both cases.
        /// </summary>
        private void PlaylistSelectionChanged(object sender,EventArgs e) {
            if(playlistView.SelectedItem != null && playlistView.SelectedIndex != -1) {
                if(playlistChanged) {
                    ShowPlaylist(
                        (XmlDocument)
                        playlistView.SelectedItem.TreeNode.Tag);
                    SaveModified(
                        playlistView.SelectedItem.InputPath);

                    playlistChanged = false;
                }

                else {
                    ShowPlaylist(
                        (XmlDocument)
                        playlistView.SelectedItem.TreeNode.Tag);
                    playlistDocument.Save(
                        playlistView.SelectedItem.InputPath);
                }
            }
            UpdateButtons();
        }

        /// <summary>
        /// Launches the chosen player with the playlist's .asx file, but only if that file exists.
        /// </summary>
        private void PlayPlaylist(object sender,EventArgs e) {
            var step = "playc";
            try {
                if(File.Exists(
                    playlistView.SelectedItem.Description)) {
                    ProcessLauncher.Launch(
                        playerExe,
                        playlistView.SelectedItem.Description);
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        /// <summary>
        /// Shows the selected entry's Tag: the item/reason text collected by ShowPlaylist plus any
        /// size warnings.
        /// </summary>
        private void ShowErrorInfo(object sender,EventArgs e) {
            var step = "loadplay";
            try {
                var errorForm = new ErrorForm(playlistView.SelectedItem.Tag);
                errorForm.ShowDialog();
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        /// <summary>
        /// Marks the selected playlist for deletion on the next sync. Its size leaves the running
        /// total only if it was not already marked, and the action attribute is saved as Delete
        /// either way. If the total was over the limit beforehand, the entries are re-marked. The
        /// outer finally block refreshes the command states even after a logged failure.
        /// </summary>
        private void MarkForDeletion(object sender,EventArgs e) {
            var step = "xd ";
            try {
                try {
                    if(playlistView.SelectedIndex != -1) {
                        // The total is read before the subtraction, so the over-limit check uses
                        // the old total.
                        var previousTotal = Convert.ToDouble(estDownloadLabel.Text);
                        if(playlistView.SelectedItem.Flags != ItemState.Delete) {
                            // The size is formatted with "N" and parsed back, so the subtracted
                            // amount is rounded to the current culture's decimal digits.
                            estDownloadLabel.Text =
                                Convert.ToString(
                                    Convert.ToDouble(estDownloadLabel.Text) - Convert.ToDouble(playlistView.SelectedItem.SizeMb.ToString("N")));
                        }

                        SavePlaylist(
                            playlistView.SelectedItem.InputPath,
                            ItemState.Delete);
                        if(previousTotal > maxCopyMb) {
                            MarkOversizedItems();
                        }
                    }
                }

                catch(Exception ex) {
                    Logger.WriteLog(
                        step + ex.Message);
                }
            }

            finally {
                UpdateButtons();
            }
        }

        /// <summary>
        /// Context-menu and view path to the library browser, the same as toolbar button 1.
        /// </summary>
        private void AddMusic(object sender,EventArgs e) {
            ShowLibraryBrowser();
        }

        /// <summary>
        /// Loads one playlist file into a new active-list entry. The parsed document becomes the
        /// Tag of a TreeNode named from the name attribute, and the action attribute becomes the
        /// entry's Flags. Description points at the matching .asx in musicFolder. A file that fails
        /// to load or parse is logged, and no entry is added.
        /// </summary>
        private void LoadPlaylistFile(string path) {
            var step = " load";
            try {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(path);
                var treeItem = new TreeNode();
                treeItem.Tag = xmlDocument;
                var namedItem = xmlDocument.FirstChild.Attributes.GetNamedItem(
                    attrName);

                if(namedItem != null) {
                    treeItem.Text = namedItem.InnerText;
                }

                var namedItem2 = xmlDocument.FirstChild.Attributes.GetNamedItem(
                    attrOrder);

                if(namedItem2 != null) {
                    // Only an existing order attribute is rewritten, in memory, to the count so
                    // far, so the third file loaded gets "2". The file changes only when the
                    // document is next saved.
                    namedItem2.InnerText = playlistView.Items.Count == 0 ? "0" : playlistView.Items.Count.ToString();
                }

                var rowData = new PlaylistEntry();
                rowData.Description = musicFolder + treeItem.Text + ".asx";
                rowData.Name = treeItem.Text;
                rowData.ImageIndex = 3;
                rowData.TreeNode = treeItem;
                var namedItem3 = xmlDocument.FirstChild.Attributes.GetNamedItem(
                    "action");

                if(namedItem3 != null) {
                    // The action attribute holds the integer written by SetPlaylistState.
                    rowData.Flags = (ItemState)Convert.ToInt16(namedItem3.InnerText);
                }

                playlistView.Items.Add(rowData);
                playlistView.RefreshItems();
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }
        /// <summary>
        /// Adds one row to mediaListView for a media element and returns its original and encoded
        /// sizes in MB. Missing name, id, artist or album attributes become empty text, and a
        /// missing track becomes "0". If any step throws, the row is not added, and the out values
        /// keep what was set before the failure, starting at 1.0.
        /// </summary>
        private void AddMediaRow(XmlNode media,out double originalSize,out double encodedSize) {
            originalSize = 1.0;
            encodedSize = 1.0;

            var step = "addlist";

            try {
                var mediaId = media.Attributes.GetNamedItem(attrId) != null ? media.Attributes.GetNamedItem(attrId).InnerText : "";
                 var title = media.Attributes.GetNamedItem(attrName) != null ? media.Attributes.GetNamedItem(attrName).InnerText : "";
                 var artist = media.Attributes.GetNamedItem(attrArtist) != null ? media.Attributes.GetNamedItem(attrArtist).InnerText : "";
                 var album = media.Attributes.GetNamedItem(attrAlbum) != null ? media.Attributes.GetNamedItem(attrAlbum).InnerText : "";
                 var track = media.Attributes.GetNamedItem(attrTrack) != null ? media.Attributes.GetNamedItem(attrTrack).InnerText : "0";
                string[] sizeParts = null;
                double duration = 0;
                double bitRate = 0;

                double sizeMb;

                string sizeText;
                double encodedMb;

                string lengthText;
                string[] columns;

                if(media.Attributes.GetNamedItem(attrSize) != null) {
                    var sizeValue = media.Attributes.GetNamedItem(attrSize).InnerText;

                    sizeParts = sizeValue.Split(
                        '@');
                }

                // If the attribute is missing or malformed, placeholder values are used (1 s at 1000
                // kbps) so the row still shows and the totals stay numeric.
                if(sizeParts != null && sizeParts.Length == 2) {
                    duration = Convert.ToDouble(sizeParts[0]);
                    bitRate = Convert.ToDouble(sizeParts[1]);
                }

                else {
                    Logger.WriteLog(step + "Failed to retrieve data playlistxml corrupt");
                    duration = 1.0;
                    bitRate = 1000.0;
                }

                // Duration in seconds times bitrate in kbps × 1000 / 8 gives bytes, and dividing
                // by 1048576 gives MB. 240 s at 128 kbps is 3,840,000 bytes, about 3.66 MB. The
                // placeholder case gives 125,000 bytes, about 0.12 MB.
                sizeMb = Convert.ToDouble(duration * (bitRate * 1000.0 / 8.0)) / Convert.ToDouble(1048576);

                // The size is rounded through "N" text and parsed back, so originalSize equals
                // what the Orig Size column shows, for example 3.66.
                sizeText = sizeMb.ToString("N");
                originalSize = Convert.ToDouble(sizeText);

                // A configured bitrate of 0 means no re-encoding, so the encoded size equals the
                // original.
                if(storage.BitRate == 0) {
                    encodedSize = Convert.ToDouble(originalSize);
                }

                else {
                    // Here the configured bitrate is divided by 8 without the ×1000 factor, so it
                    // is taken in bits per second. 240 s at 64000 gives 1,920,000 bytes, or
                    // 1.8310546875 MB.
                    encodedMb = duration * (storage.BitRate / 8) / 1048576.0;
                    var encodedText = encodedMb.ToString();
                    // The text is cut two places after the point, which truncates rather than
                    // rounds: "1.8310546875" becomes "1.83".
                    if(encodedText.IndexOf(".") > -1) {
                        encodedText = encodedText.Substring(0,encodedText.IndexOf(".") + 3);
                    }

                    else {
                        encodedText = encodedText.ToString();
                    }
                    encodedSize = Convert.ToDouble(encodedText);
                }

                lengthText = FormatDuration(duration);

                // Column order matches InitializeComponent: id, track, title, artist, album,
                // encoded size, length, bitrate, original size.
                columns = new[] {
                    mediaId, track, title,
                    artist, album, encodedSize.ToString("0.00") + " MB",
                    lengthText, bitRate.ToString() + " kps", sizeText + " MB"
                };
                var newItem = new ListViewItem(columns);
                mediaListView.Items.Add(newItem);
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }
        /// <summary>
        /// Derives artist and album from the library tree path of a song node. The path must start
        /// with one of three fixed root texts; after the root and its separator, the remaining
        /// levels give the values. For example, "Artist/Album/Song\Some Artist\Some Album\Track"
        /// yields artist "Some Artist" and album "Some Album". Other paths leave both empty. A path
        /// with too few levels throws, and the outputs keep what was already assigned, such as an
        /// artist without an album.
        /// </summary>
        private void GetArtistAndAlbum(TreeNode node,out string artist,out string album) {
            var step = "returnAA";

            artist = "";
            album = "";

            try {
                var fullPath = node.FullPath;
                var stringToCheckForAA = "Artist/Album/Song";
                var stringToCheckForA = "Album/Song";
                var stringToCheckForC = "Genre/Artist/Song";

                if(fullPath.StartsWith(stringToCheckForAA)) {
                    fullPath = fullPath.Substring(stringToCheckForAA.Length + 1);

                    var levels = fullPath.Split('\\');

                    artist = levels[0];
                    album = levels[1];
                }

                else if(fullPath.StartsWith(stringToCheckForA)) {
                    // Album/Song paths carry only the album, in their first level.
                    fullPath = fullPath.Substring(stringToCheckForA.Length + 1);
                    var levels = fullPath.Split('\\');
                    album = levels[0];
                }

                else if(fullPath.StartsWith(stringToCheckForC)) {
                    // Genre/Artist/Song paths have the genre first, so the artist is the second
                    // level.
                    fullPath = fullPath.Substring(stringToCheckForC.Length + 1);

                    var levels = fullPath.Split('\\');
                    artist = levels[1];
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }
        /// <summary>
        /// Formats seconds as hours, minutes and two-digit seconds. 3725 s gives 5 seconds and 62
        /// minutes, reduced to 2 minutes with 1 hour, so "1 2:05". 185 s gives hours 0, which
        /// TrimStart turns into "", so " 3:05". Minutes are not padded, hours wrap at 24, and
        /// fractional seconds are rounded by the zero-digit culture.
        /// </summary>
        private string FormatDuration(double duration) {
            var seconds = duration % 60.0;
            var rest = (duration - seconds) / 60.0;
            var minutes = 0.0;

            if(rest > 0.0) {
                minutes = rest % 60.0;
                rest = (rest - minutes) / 60.0;
            }

            var hours = 0.0;

            if(rest > 0.0) {
                hours = rest % 24.0;
            }
            var text = seconds.ToString("N", culture);
            if(text.Length == 1) {
                text = "0" + text;
            }

            var items =
                string.Concat(new string[] {
                    hours.ToString().TrimStart('0'),
                    " ",
                    minutes.ToString(),
                    ":",
                    text
                });
            return items;
        }
        /// <summary>
        /// Fills mediaListView from a playlist document and makes it the shared playlistDocument.
        /// Child 1 of the document element, when present, is read first as an error list whose item
        /// and reason attributes build the selected entry's Tag. Child 0 is then taken as
        /// mediaContainer, and each media element becomes a row whose sizes are summed into the
        /// entry's Length and SizeMb. A selected entry in playlistView is required.
        /// </summary>
        private void ShowPlaylist(XmlDocument document) {
            mediaListView.BeginUpdate();
            mediaListView.Items.Clear();

            // A null document just leaves the list empty.
            if(document == null) {
                return;
            }

            playlistDocument = document;
            var text = "fill";
            var i = 0;
            try {
                Cursor.Current = Cursors.WaitCursor;

                // For a new playlist with only its seq child, index 1 is out of range and the
                // XmlNodeList indexer returns null, so the error pass is skipped.
                mediaContainer = playlistDocument.DocumentElement.ChildNodes[1];
                if(mediaContainer != null) {
                    playlistView.SelectedItem.Tag = "";
                    mediaNodes = mediaContainer.ChildNodes;
                    if(mediaNodes != null) {
                        for(var j = 0; j <= mediaNodes.Count - 1; j++) {
                            // Each item/reason pair is appended followed by "\n\r". A child
                            // lacking either attribute throws and ends the fill.
                            playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag +
                                       mediaNodes.Item(
                                       j).Attributes.GetNamedItem(
                                       "item").InnerText +
                                       mediaNodes.Item(
                                       j).Attributes.GetNamedItem(
                                       "reason").InnerText + "\n\r";
                        }
                    }
                }

                // From here on, mediaContainer is the media list that the editing handlers change.
                mediaContainer = document.DocumentElement.ChildNodes[0];
                if(mediaContainer == null) {
                    return;
                }

                mediaNodes = mediaContainer.ChildNodes;

                if(mediaNodes != null) {
                    double totalOriginal = 0;
                    double totalEncoded = 0;

                    double original = 0;
                    double encoded = 0;
                    for(i = 0; i <= mediaNodes.Count - 1; i++) {
                        AddMediaRow(mediaNodes.Item(
                               i), out original, out encoded);
                        totalOriginal += original;
                        totalEncoded += encoded;
                    }
                    // Length holds the original-size total and SizeMb the encoded total: rows of
                    // 3.66 and 2.10 original MB give a Length of 5.76.
                    playlistView.SelectedItem.Length = totalOriginal;
                    playlistView.SelectedItem.SizeMb = totalEncoded;
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    text + ex.Message);
            }

            finally {
                Cursor.Current = Cursors.Default;
                mediaListView.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the active list from the *.xml files in the In folder, ordered by each file's
        /// order attribute, and recomputes the download total and storage figures. It first blocks
        /// the calling thread for 500 ms. A file that cannot be read, or lacks a numeric order
        /// attribute, is logged and left out. The progress characters in the log show how far the
        /// method got.
        /// </summary>
        public void ReloadPlaylists() {
            Thread.Sleep(500);

            var progress = "1";
            var step = "geta";
            try {
                playlistView.Items.Clear();
                mediaListView.Items.Clear();
                playlistView.SelectedItem = null;
                playlistView.RefreshItems();
                estDownloadLabel.Text = "0";
                UpdateButtons();

                var directoryInfo = new DirectoryInfo(Logger.ResolveAppPath("\\In"));
                var files = directoryInfo.GetFiles("*.xml");

                var xmlDocument = new XmlDocument();
                progress += "2";
                var orderedPaths = new ArrayList();

                foreach(var file in files) {
                    try {
                        progress += "3";
                        xmlDocument = new XmlDocument();
                        xmlDocument.Load(file.FullName);
                        progress += "3a";
                        // Convert.ToInt16 accepts -32768 to 32767; other values throw, and the
                        // file is skipped.
                        int order = Convert.ToInt16(
                            xmlDocument.FirstChild.Attributes.GetNamedItem(attrOrder).InnerText);

                        // Zero-padding makes string order numeric. Orders 2 and 10 become "00002
                        // ..." and "00010 ...", which sort correctly, whereas "10" would sort
                        // before "2".
                        orderedPaths.Add(order.ToString("D5") + " " + file.FullName);
                        xmlDocument = null;
                    }

                    catch(Exception ex) {
                        Logger.WriteLog(step + progress + ex.Message);
                    }
                }
                orderedPaths.Sort();
                progress += "4";
                for(var i = 0; i < orderedPaths.Count; i++) {
                    progress += "5";
                    var line = orderedPaths[i].ToString();
                    // The path follows the first space, which is the one after the padded number,
                    // so paths containing spaces survive.
                    LoadPlaylistFile(line.Substring(line.IndexOf(' ') + 1));
                    // Cleared so that the selection change below saves without marking the
                    // playlist Modified.
                    playlistChanged = false;
                    // ShowPlaylist sets SizeMb for the selected entry, so the entry is selected
                    // before its size is added. Playlists marked Delete are left out of the total.
                    playlistView.SelectedIndex = i;
                    if(playlistView.SelectedItem.Flags != ItemState.Delete) {
                        estDownloadLabel.Text = Convert.ToString(Convert.ToDouble(estDownloadLabel.Text) + playlistView.SelectedItem.SizeMb);
                    }
                }
                progress += "6";
                // In-use space is whatever is neither free nor the program's. 1900 MB total, 1200
                // free and 300 used by the program give 400.00.
                inUseLabel.Text = (storage.StorageLocationTotalSpace - (storage.StorageLocationAvailableSpace + storage.TortavoBytes)).ToString("#0.00");
                // Estimated free space subtracts the planned download and other programs' use.
                // With 150 MB planned, 1900 − (150 + 400) = 1350.00.
                estFreeLabel.Text =
                    (storage.StorageLocationTotalSpace - (Convert.ToDouble(estDownloadLabel.Text) + Convert.ToDouble(inUseLabel.Text))).ToString("#0.00");
                downloadedLabel.Text = downloadedLabel.Text = storage.TortavoBytes.ToString("#0.00");
                // When all storage figures are 0, the in-use text is "0.00", and the bar code,
                // which divides by the total, is skipped.
                if(inUseLabel.Text != "0.00") {
                    freeSpaceLabel.Text = storage.StorageLocationAvailableSpace.ToString("#0.00");
                    // Bar widths scale MB to barPanel's width and are rounded by Convert.ToInt16.
                    // 1200 / 1900 × 218 ≈ 137.7 gives 138, and the free bar starts at 700 / 1900 ×
                    // 218 ≈ 80.
                    freeBarPanel.Width = Convert.ToInt16(storage.StorageLocationAvailableSpace / storage.StorageLocationTotalSpace * barPanel.Width);
                    var freeLeft = (int)Convert.ToInt16((storage.StorageLocationTotalSpace - storage.StorageLocationAvailableSpace) / storage.StorageLocationTotalSpace * barPanel.Width);
                    freeBarPanel.Left = freeLeft;
                    // 400 / 1900 × 218 ≈ 45.9 gives an in-use bar 46 pixels wide, starting from
                    // the left edge.
                    inUseBarPanel.Width =
                        Convert.ToInt16(Convert.ToDouble(inUseLabel.Text) / storage.StorageLocationTotalSpace * barPanel.Width);
                    // The downloaded bar starts where the in-use bar ends and is given the full
                    // track width.
                    downloadedBarPanel.Bounds = new Rectangle(inUseBarPanel.Right, downloadedBarPanel.Bounds.Top, barPanel.Width, downloadedBarPanel.Height);
                    // The planned-download bar also starts after the in-use bar: 150 / 1900 × 218
                    // ≈ 17.2 gives 17 pixels.
                    var downloadWidth = (int)Convert.ToInt16(
                        Convert.ToDouble(estDownloadLabel.Text) / storage.StorageLocationTotalSpace * barPanel.Width);

                    downloadBarPanel.Bounds = new Rectangle(
                        inUseBarPanel.Left + inUseBarPanel.Width,
                        downloadBarPanel.Bounds.Y,
                        downloadWidth,
                        downloadBarPanel.Bounds.Height);
                    if(SpaceChanged != null) {
                        SpaceChanged(new object(), new EventArgs());
                    }
                }
                UpdateButtons();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + progress + ex.Message);
            }
        }
        /// <summary>
        /// Writes the state's integer value to the action attribute of playlistDocument's first
        /// child, creating the attribute if it is absent. It then copies the state to the selected
        /// entry's Flags. LoadPlaylistFile reads this attribute back, so once the document is saved
        /// the state survives a reload.
        /// </summary>
        private void SetPlaylistState(ItemState state) {
            var step = "setl";
            try {
                var namedItem = playlistDocument.FirstChild.Attributes.GetNamedItem(
                    "action");

                if(namedItem != null) {
                    namedItem.InnerText = Convert.ToString(
                        (int)state);
                }

                else {
                    var attribute = playlistDocument.CreateAttribute(
                        "action");

                    attribute.InnerText = Convert.ToString(
                        (int)state);
                    playlistDocument.FirstChild.Attributes.Append(
                        attribute);
                }
                playlistView.SelectedItem.Flags = state;

                playlistView.RefreshItems();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }
        /// <summary>
        /// Sets the state, writes playlistDocument to the given path and raises Saved. A failing
        /// write is logged, and Saved is not raised.
        /// </summary>
        private void SavePlaylist(string path,ItemState state) {
            var step = "savedoc";
            try {
                SetPlaylistState(state);
                playlistDocument.Save(
                    path);
                if(Saved != null) {
                    Saved(
                        new object(),
                        new EventArgs());
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }
        /// <summary>
        /// Shorthand used after edits to the shown playlist.
        /// </summary>
        private void SaveModified(string path) {
            SavePlaylist(path, ItemState.Modified);
        }
        /// <summary>
        /// Opens the library browser modally, creating it and subscribing its events only once. Its
        /// events are handled by LibraryItemSelected, LibraryItemsAdded and LibraryCommand. The
        /// toolbar is invalidated after the dialog closes.
        /// </summary>
        public void ShowLibraryBrowser() {
            var step = "showadd";
            try {
                Cursor.Current = Cursors.WaitCursor;

                if(libraryBrowser == null) {
                    libraryBrowser = new LibraryForm(storage);
                    libraryBrowser.CheckedNodesSubmitted += LibraryItemSelected;
                    libraryBrowser.SelectionConfirmed += LibraryItemsAdded;
                    libraryBrowser.PlaylistRequested += LibraryCommand;
                }
                libraryBrowser.BringToFront();
                libraryBrowser.ShowDialog();
                toolBar.Invalidate();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        /// <summary>
        /// Adds one song chosen in the library to the shown playlist; the sender is the song's
        /// TreeNode. Nothing is added when the selected playlist is marked Delete. The XML node is
        /// appended and saved, a row is added, and both sizes are added to the entry and to the
        /// running total. The limit check waits for LibraryItemsAdded.
        /// </summary>
        private void LibraryItemSelected(object sender,EventArgs e) {
            var step = "OnSel";
            try {
                var treeNode = (TreeNode)sender;
                if(treeNode != null && playlistView.SelectedItem.Flags != ItemState.Delete) {
                    var xmlNode = AddMediaNode(treeNode);

                    double original, encoded;

                    AddMediaRow(xmlNode, out original, out encoded);
                    playlistView.SelectedItem.Length += original;
                    playlistView.SelectedItem.SizeMb += encoded;
                    estDownloadLabel.Text = Convert.ToString(Convert.ToDouble(estDownloadLabel.Text) + encoded);
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        /// <summary>
        /// Runs once the library selection is confirmed. At or over the limit, the entries are
        /// re-marked.
        /// </summary>
        private void LibraryItemsAdded(object sender,EventArgs e) {
            if(Convert.ToDouble(estDownloadLabel.Text) >= maxCopyMb) {
                MarkOversizedItems();
            }
        }
        /// <summary>
        /// Builds a media element from a library song node, appends it to mediaContainer and saves.
        /// The node's Tag splits on '@' into id, duration, bitrate and track: "42@240@128@3" gives
        /// id "42", size "240@128" and track "3". Artist and album come from the tree path. On
        /// failure, the element built so far, or null, is returned without being appended or saved.
        /// </summary>
        private XmlNode AddMediaNode(TreeNode node) {
            var step = "activem";
            XmlElement xmlElement = null;
            try {
                string artist, album;

                GetArtistAndAlbum(node, out artist, out album);

                var tag = (node.Tag).ToString();

                var fields = tag.Split('@');
                xmlElement = playlistDocument.CreateElement(mediaElement);
                xmlElement.SetAttribute(attrName, node.Text);
                xmlElement.SetAttribute(
                    attrId,
                    fields[0]);

                xmlElement.SetAttribute(attrSize, fields[1] + "@" + fields[2]);
                xmlElement.SetAttribute(
                    attrTrack,
                    fields[3]);

                xmlElement.SetAttribute(
                    attrArtist,
                    artist);

                xmlElement.SetAttribute(attrAlbum, album);
                mediaContainer.AppendChild(xmlElement);
                SaveModified(playlistView.SelectedItem.InputPath);
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
            return xmlElement;
        }

        /// <summary>
        /// On OK, the config is reloaded so the new bitrate is used, and RecalculateSizes re-totals
        /// the playlists.
        /// </summary>
        private void EncodingOptionsClick(object sender,EventArgs e) {
            var step = "menuen";
            try {
                var optionsForm = new EncodingOptionsForm(storage);
                optionsForm.ShowDialog();

                if(optionsForm.DialogResult == DialogResult.OK) {
                    LoadStorageInfo();
                    RecalculateSizes();
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        /// <summary>
        /// Reloads the config object and shows its total space formatted with "N".
        /// </summary>
        public void LoadStorageInfo() {
            storage = new PelreVia.AppConfig();
            totalMbLabel.Text = storage.StorageLocationTotalSpace.ToString(
                "N");
        }

        /// <summary>
        /// Re-totals the active list and re-marks playlists against the limit. The selection first
        /// steps through each entry. Then, for each non-deleted entry in order, its SizeMb is added
        /// to a total kept as "N" text. An entry whose running total reaches maxCopyMb is saved as
        /// Error with a warning. An Error entry whose Tag ends in "!" but is under the limit is
        /// saved as Modified. With a 10 MB limit and sizes 4 and 7, the totals are 4 and then 11,
        /// so only the second entry is flagged.
        /// </summary>
        private void RecalculateSizes() {
            var step = "szcounte";
            try {
                var selected = playlistView.SelectedIndex == -1 ? 0 : playlistView.SelectedIndex;
                // -1 is set first so that selecting index 0 is a change even when it was already
                // selected.
                playlistView.SelectedIndex = -1;
                for(var i = 0; i < playlistView.Items.Count; i++) {
                    playlistView.SelectedIndex = i;
                }

                if(playlistView != null) {
                    var orderedPaths = playlistView.Items;
                    estDownloadLabel.Text = "0";
                    for(var j = 0; j < orderedPaths.Count; j++) {
                        var entry = (PlaylistEntry)orderedPaths[j];
                        if(entry.Flags != ItemState.Delete) {
                            // Each addition is rounded through "N" text, so rounding applies at
                            // every step.
                            estDownloadLabel.Text
                                    =
                                    (Convert.ToDouble(estDownloadLabel.Text) + entry.SizeMb).ToString("N");
                            if(Convert.ToDouble(estDownloadLabel.Text) >= maxCopyMb) {
                                playlistView.SelectedIndex = j;
                                if(!isRegistered) {
                                    playlistView.SelectedItem.InfoText = "UnRegistered Max Copy: " + maxCopyMb + " Megs!";
                                    playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\nUnRegistered Max Copy: " + maxCopyMb + " Megs!";
                                }

                                else {
                                    playlistView.SelectedItem.InfoText = "Error: May not fit!";
                                    playlistView.SelectedItem.Tag = playlistView.SelectedItem.Tag + "\r\n Error: May not fit!";
                                }

                                SavePlaylist(
                                    entry.InputPath,
                                    ItemState.Error);
                            }

                            else if(entry.Tag.EndsWith("!") && entry.Flags == ItemState.Error) {
                                // Both size warnings appended above end in "!", so this picks out
                                // entries flagged for size.
                                playlistView.SelectedIndex = j;
                                SavePlaylist(entry.InputPath, ItemState.Modified);
                            }
                        }
                    }
                }

                // With an empty list, nothing is re-selected; otherwise the earlier selection, or
                // 0, is restored.
                if(playlistView.Items.Count > 0) {
                    playlistView.SelectedIndex = selected;
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        private void MediaSelectionChanged(object sender,EventArgs e) {
            UpdateButtons();
        }
        /// <summary>
        /// Keeps the estimate and bar in step with estDownloadLabel. Estimated free is total minus
        /// in-use minus planned: 1900 − 400 − 150 = 1350.00. The download bar is then resized,
        /// starting after the in-use bar. This is skipped while the total space is 0, and
        /// unparsable label text is logged.
        /// </summary>
        private void DownloadSizeChanged(object sender,EventArgs e) {
            var step = "textdelta";
            try {
                if(storage.StorageLocationTotalSpace != 0.0) {
                    estFreeLabel.Text =
                        (Convert.ToDouble(totalMbLabel.Text) - Convert.ToDouble(inUseLabel.Text) - Convert.ToDouble(estDownloadLabel.Text)).ToString("#0.00");
                    var downloadWidth = (int)Convert.ToInt16(
                        Convert.ToDouble(estDownloadLabel.Text) / storage.StorageLocationTotalSpace * barPanel.Width);

                    downloadBarPanel.Bounds = new Rectangle(
                        inUseBarPanel.Left + inUseBarPanel.Width,
                        downloadBarPanel.Bounds.Y,
                        downloadWidth,
                        downloadBarPanel.Bounds.Height);

                    if(SpaceChanged != null) {
                        SpaceChanged(
                            new object(),
                            new EventArgs());
                    }
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }

        private void CloseStorageClick(object sender,EventArgs e) {
            storagePanel.Visible = false;
        }

        /// <summary>
        /// Shows the registration dialog. On success, the key is saved in the config and the form
        /// closes, which ends Application.Run. The message asks for a restart because isRegistered
        /// and maxCopyMb are set only in Initialize.
        /// </summary>
        private void RegistrationClick(object sender,EventArgs e) {
            var step = "30 ";
            try {
                var registrationForm = new RegistrationForm(
                    productKey);

                registrationForm.ShowDialog();
                if(registrationForm.DialogResult != DialogResult.Cancel) {
                    if(registrationForm.IsRegistered) {
                        registrationKey = registrationForm.Key;
                        storage.regCode = registrationForm.Key;
                        storage.save();
                        MessageBox.Show(
                            "Thank you for registering. The Tortavo Togo will automatically shutdown, please restart to use the registered features.");

                        Close();
                    }

                    else {
                        registrationState = registrationPrefix + "a";
                    }
                }
            }

            catch(Exception ex) {
                Logger.WriteLog(
                    step + ex.Message);
            }
        }
        /// <summary>
        /// Handles a text command from the library browser, passed as sender. "0" clears the shown
        /// playlist, and "1|name" adds or replaces a playlist of that name, for example "1|Road
        /// Trip". Other codes are ignored.
        /// </summary>
        private void LibraryCommand(object sender,EventArgs e) {
            var command = (string)sender;
            var parts = command.Split(
                '|');
            if(parts != null) {
                if(parts[0] == "0") {
                    ClearPlaylist();
                    return;
                }

                if(parts[0] == "1") {
                    AddPlaylistByName(parts[1].ToString());
                }
            }
        }
        /// <summary>
        /// Empties the shown playlist: its size leaves the running total, its SizeMb becomes 0, its
        /// media nodes and rows are removed, and it is saved as Modified. The limit is then handled
        /// as in DeleteItem, with a full recalculation when the total drops from over the limit to
        /// under it.
        /// </summary>
        private void ClearPlaylist() {
            var step = "clea ";
            double previousTotal = 0;
            try {
                previousTotal = Convert.ToDouble(estDownloadLabel.Text);
                estDownloadLabel.Text = (Convert.ToDouble(estDownloadLabel.Text) - playlistView.SelectedItem.SizeMb).ToString("#0.00");
                playlistView.SelectedItem.SizeMb = 0.0;
                mediaContainer.RemoveAll();
                mediaListView.Items.Clear();

                SaveModified(playlistView.SelectedItem.InputPath);
                if(Convert.ToDouble(estDownloadLabel.Text) > maxCopyMb) {
                    MarkOversizedItems();
                }

                if(previousTotal > maxCopyMb && Convert.ToDouble(estDownloadLabel.Text) < maxCopyMb) {
                    RecalculateSizes();
                }

                UpdateButtons();
            }

            catch(Exception ex) {
                Logger.WriteLog(step + ex.Message);
            }
        }

        private void ClearAllClick(object sender,EventArgs e) {
            ClearPlaylist();
        }

        /// <summary>
        /// The About dialog receives the stored registration code and the product key bytes.
        /// </summary>
        private void AboutClick(object sender,EventArgs e) {
            var aboutForm = new AboutForm(storage.regCode,productKey);
            aboutForm.ShowDialog();
        }
    }
}
