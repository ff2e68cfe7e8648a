/*
 * Shows a media library as a checkable tree and passes the songs the user checks to listeners of
 * this form's events. A library is one of three XML files, chosen by the configured default or by
 * menu. openAndPopulateTree streams only the top-level entries into the tree and keeps each
 * entry's inner XML in its Tag; the entry is built into real nodes the first time it is selected
 * or checked. During a load, SetIndex records for each letter the position of the first top-level
 * entry that starts with it, and the alphabet buttons jump to those positions through
 * alphabetIndex. The playlist menu items raise PlaylistRequested and then close the form; its
 * Closed handler submits each checked node that carries a song path and then raises
 * SelectionConfirmed.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Resources;

namespace Dialogs
{
    public class LibraryForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the controls, loads the icons, takes the configuration and wires the handlers.
        /// The read menu items are enabled here according to which library files exist when the
        /// form is constructed.
        /// </summary>
        public LibraryForm(PelreVia.AppConfig _appconfig)
        {//constructor begin

            InitializeComponent();
            // LoadBitmaps adds icons to image lists that InitializeComponent creates, so it must
            // run second. It also sets libraryFolder, which the FileExists calls below use.
            LoadBitmaps();

            // appconfig must be set before DefaultLibrary is read below.
            appconfig = _appconfig;

            tbLibraries.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(tb_ButtonClick);
            this.Load += new System.EventHandler(formRead_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(formRead_Layout);

            mniShowAlpha.Click += new System.EventHandler(mniAddAlphabet_Click);
            mniHideALpha.Click += new System.EventHandler(mniRemoveAlphabet_Click);

            //added for a,b,c,d... page moves in library tree
            musicIndex = new int[27];
            // Each array has 27 slots. Slot 0 stands for the top of the list, and slots 1 to 26
            // stand for a to z; each holds the child index of the first root entry starting with
            // that letter. A value of 0 also marks a slot not yet filled.
            musicIndex.SetValue(0, 0);
            this.videoIndex = new int[27];
            this.videoIndex.SetValue(0, 0);
            radioIndex = new int[27];
            radioIndex.SetValue(0, 0);

            // Each button is named for the letters its image shows and it reaches. For example, p_cde
            // calls the 3..5 handler, whose slots are c, d and e.
            p_ab.Click += new System.EventHandler(recordLocate_Click_ab);
            p_cde.Click += new System.EventHandler(recordLocate_Click_cde);
            p_fgh.Click += new System.EventHandler(recordLocate_Click_fgh);
            p_ijk.Click += new System.EventHandler(recordLocate_Click_ijk);
            p_lmn.Click += new System.EventHandler(recordLocate_Click_lmn);
            p_opq.Click += new System.EventHandler(recordLocate_Click_opq);
            p_rst.Click += new System.EventHandler(recordLocate_Click_rst);
            p_uvw.Click += new System.EventHandler(recordLocate_Click_uvw);
            p_xyz.Click += new System.EventHandler(recordLocate_Click_xyz);

            mniLibraryConfigure.Click += new System.EventHandler(mniMyLibraryConfig_Click);
            mniMyLibraryConfig.Click += new System.EventHandler(mniMyLibraryConfig_Click);
            mniLoadDefault.Click += new System.EventHandler(mniLoadDefault_Click);
            pcbLoadOption.Click += new System.EventHandler(mniLoadDefault_Click);
            mniReadMusic.Click += new System.EventHandler(mniReadMusic_Click);
            mniReadAlbum.Click += new System.EventHandler(mniReadAlbum_Click);
            mniReadGenre.Click += new System.EventHandler(mniReadGenre_Click);

            // libraryFolder is empty at this point, so the names reach FileExists as "\Album.xml"
            // and the like.
            this.mniReadAlbum.Enabled = FileExists(this.libraryFolder + "\\Album.xml");
            this.mniReadGenre.Enabled = FileExists(this.libraryFolder + "\\Genre.xml");
            this.mniReadMusic.Enabled = FileExists(this.libraryFolder + "\\music.xml");

            if (this.appconfig.DefaultLibrary == 1)
            {
                // Convert.ToInt16 turns the existence test into 0 or 1, which picks one of the two
                // images added to lvcMediaTypes in InitializeComponent. A DefaultLibrary outside 1
                // to 3 leaves the designer image in place.
                this.pcbLoadOption.Image = this.lvcMediaTypes.Images[System.Convert.ToInt16(FileExists(this.libraryFolder + "\\music.xml"))];
            }
            if (this.appconfig.DefaultLibrary == 2)
            {
                this.pcbLoadOption.Image = this.lvcMediaTypes.Images[System.Convert.ToInt16(FileExists(this.libraryFolder + "\\Album.xml"))];
            }
            if (this.appconfig.DefaultLibrary == 3)
            {
                this.pcbLoadOption.Image = this.lvcMediaTypes.Images[System.Convert.ToInt16(FileExists(this.libraryFolder + "\\Genre.xml"))];
            }

            this.tvList.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(checkOnPlayList);
            // Checked songs are submitted on Closed, so every path that calls Close ends in
            // SaveTreeContents.
            this.Closed += new System.EventHandler(SaveTreeContents);
            mnuMakeNew.Click += new System.EventHandler(mnuMakeNew_Click);
            mnuCopyName.Click += new System.EventHandler(mnuCopyName_Click);
            mnuReplace.Click += new System.EventHandler(mnuReplace_Click);
            mnuAppend.Click += new System.EventHandler(mnuAppend_Click);
            this.tvList.ContextMenu = cmpMedia;
        }
        //constructor end

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icons are added in a fixed order because they are used by index. In imageList2, 0 is
        /// the library button and 1 the alphabet button. The tree's lvcLibraryButtons uses 0 for
        /// the Artist/Album/Song library, 1 for the Album/Song library and for nodes added on
        /// expansion, and 2 for the Genre library and for song leaves.
        /// </summary>
        void LoadBitmaps()
        {
            // An empty folder makes every library path start with a backslash, such as
            // "\music.xml", before it goes through Logger.ResolveAppPath.
            this.libraryFolder = "";
            // tb_ButtonClick pops up the library menu at this point on the form.
            this.cmpxlocationOnScreen = 174;
            this.cmpylocationOnScreen = 184;

            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            this.imageList2.Images.Add(new Icon(thisAssembly.GetManifestResourceStream("PelreVia.Images.sort.ico"), 16, 16));
            this.imageList2.Images.Add(new Icon(thisAssembly.GetManifestResourceStream("PelreVia.Images.alpha.ico"), 16, 16));
            this.lvcLibraryButtons.Images.Add(new Icon(thisAssembly.GetManifestResourceStream("PelreVia.Images.artist.ico"), 16, 16));
            this.lvcLibraryButtons.Images.Add(new Icon(thisAssembly.GetManifestResourceStream("PelreVia.Images.cd.ico"), 16, 16));
            this.lvcLibraryButtons.Images.Add(new Icon(thisAssembly.GetManifestResourceStream("PelreVia.Images.song.ico"), 16, 16));
        }

        /// <summary>
        /// Lays out a 240 by 270 main panel. It holds the 20-pixel alphabet bar at the top, the
        /// tree below it and the loading panel over the tree. A toolbar at the bottom has two
        /// drop-down buttons, one for the library menu and one for the alphabet menu. The nine
        /// alphabet buttons sit side by side from x 0 to 226, each 22 or 26 pixels wide.
        /// </summary>
        void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LibraryForm));
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlLoad = new System.Windows.Forms.Panel();
            this.pcbLoadOption = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pnlAlphaBet = new System.Windows.Forms.Panel();
            this.p_xyz = new System.Windows.Forms.PictureBox();
            this.p_uvw = new System.Windows.Forms.PictureBox();
            this.p_rst = new System.Windows.Forms.PictureBox();
            this.p_opq = new System.Windows.Forms.PictureBox();
            this.p_lmn = new System.Windows.Forms.PictureBox();
            this.p_ijk = new System.Windows.Forms.PictureBox();
            this.p_fgh = new System.Windows.Forms.PictureBox();
            this.p_cde = new System.Windows.Forms.PictureBox();
            this.p_ab = new System.Windows.Forms.PictureBox();
            this.tvList = new System.Windows.Forms.TreeView();
            this.cmpMedia = new System.Windows.Forms.ContextMenu();
            this.mnuAppend = new System.Windows.Forms.MenuItem();
            this.mnuReplace = new System.Windows.Forms.MenuItem();
            this.mnuCopyName = new System.Windows.Forms.MenuItem();
            this.mnuMakeNew = new System.Windows.Forms.MenuItem();
            this.lvcLibraryButtons = new System.Windows.Forms.ImageList();
            this.tbLibraries = new System.Windows.Forms.ToolBar();
            this.btnLibraryConfig = new System.Windows.Forms.ToolBarButton();
            this.cmpLibrary = new System.Windows.Forms.ContextMenu();
            this.mniMyLibraryConfig = new System.Windows.Forms.MenuItem();
            this.mniResetMyLibrary = new System.Windows.Forms.MenuItem();
            this.mniReadGenre = new System.Windows.Forms.MenuItem();
            this.mniReadAlbum = new System.Windows.Forms.MenuItem();
            this.mniReadMusic = new System.Windows.Forms.MenuItem();
            this.btnAlphaSwitchControl = new System.Windows.Forms.ToolBarButton();
            this.cmpAlphaSwitchControl = new System.Windows.Forms.ContextMenu();
            this.mniHideALpha = new System.Windows.Forms.MenuItem();
            this.mniShowAlpha = new System.Windows.Forms.MenuItem();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.mmMain = new System.Windows.Forms.MainMenu();
            this.mniLibrary = new System.Windows.Forms.MenuItem();
            this.mniLibraryConfigure = new System.Windows.Forms.MenuItem();
            this.mniLoadDefault = new System.Windows.Forms.MenuItem();
            this.lvcMediaTypes = new System.Windows.Forms.ImageList();
            this.pnlMain.BackColor = System.Drawing.Color.DimGray;
            this.pnlMain.Controls.Add(this.pnlLoad);
            this.pnlMain.Controls.Add(this.pnlAlphaBet);
            this.pnlMain.Controls.Add(this.tvList);
            this.pnlMain.Size = new System.Drawing.Size(240, 270);
            this.pnlLoad.Controls.Add(this.pcbLoadOption);
            this.pnlLoad.Controls.Add(this.lblMessage);
            this.pnlLoad.Controls.Add(this.pictureBox1);
            this.pnlLoad.Location = new System.Drawing.Point(19, 164);
            this.pnlLoad.Size = new System.Drawing.Size(202, 84);
            this.pcbLoadOption.Image = (System.Drawing.Image)(resources.GetObject("p_Load.Image"));
            this.pcbLoadOption.Location = new System.Drawing.Point(142, 36);
            this.pcbLoadOption.Size = new System.Drawing.Size(51, 33);
            this.lblMessage.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblMessage.Location = new System.Drawing.Point(16, 40);
            this.lblMessage.Size = new System.Drawing.Size(114, 20);
            this.pictureBox1.Image = (System.Drawing.Image)(resources.GetObject("pictureBox1.Image"));
            this.pictureBox1.Location = new System.Drawing.Point(0, 2);
            this.pictureBox1.Size = new System.Drawing.Size(202, 80);
            this.pnlAlphaBet.BackColor = System.Drawing.Color.Green;
            this.pnlAlphaBet.Controls.Add(this.p_xyz);
            this.pnlAlphaBet.Controls.Add(this.p_uvw);
            this.pnlAlphaBet.Controls.Add(this.p_rst);
            this.pnlAlphaBet.Controls.Add(this.p_opq);
            this.pnlAlphaBet.Controls.Add(this.p_lmn);
            this.pnlAlphaBet.Controls.Add(this.p_ijk);
            this.pnlAlphaBet.Controls.Add(this.p_fgh);
            this.pnlAlphaBet.Controls.Add(this.p_cde);
            this.pnlAlphaBet.Controls.Add(this.p_ab);
            this.pnlAlphaBet.Location = new System.Drawing.Point(1, 0);
            this.pnlAlphaBet.Size = new System.Drawing.Size(240, 20);
            this.p_xyz.Image = (System.Drawing.Image)(resources.GetObject("p_xyz.Image"));
            this.p_xyz.Location = new System.Drawing.Point(200, 0);
            this.p_xyz.Size = new System.Drawing.Size(26, 20);
            this.p_uvw.Image = (System.Drawing.Image)(resources.GetObject("p_uvw.Image"));
            this.p_uvw.Location = new System.Drawing.Point(174, 0);
            this.p_uvw.Size = new System.Drawing.Size(26, 20);
            this.p_rst.Image = (System.Drawing.Image)(resources.GetObject("p_rst.Image"));
            this.p_rst.Location = new System.Drawing.Point(152, 0);
            this.p_rst.Size = new System.Drawing.Size(22, 20);
            this.p_opq.Image = (System.Drawing.Image)(resources.GetObject("p_opq.Image"));
            this.p_opq.Location = new System.Drawing.Point(126, 0);
            this.p_opq.Size = new System.Drawing.Size(26, 20);
            this.p_lmn.Image = (System.Drawing.Image)(resources.GetObject("p_lmn.Image"));
            this.p_lmn.Location = new System.Drawing.Point(100, 0);
            this.p_lmn.Size = new System.Drawing.Size(26, 20);
            this.p_ijk.Image = (System.Drawing.Image)(resources.GetObject("p_ijk.Image"));
            this.p_ijk.Location = new System.Drawing.Point(78, 0);
            this.p_ijk.Size = new System.Drawing.Size(22, 20);
            this.p_fgh.Image = (System.Drawing.Image)(resources.GetObject("p_fgh.Image"));
            this.p_fgh.Location = new System.Drawing.Point(52, 0);
            this.p_fgh.Size = new System.Drawing.Size(26, 20);
            this.p_cde.Image = (System.Drawing.Image)(resources.GetObject("p_cde.Image"));
            this.p_cde.Location = new System.Drawing.Point(26, 0);
            this.p_cde.Size = new System.Drawing.Size(26, 20);
            this.p_ab.Image = (System.Drawing.Image)(resources.GetObject("p_ab.Image"));
            this.p_ab.Size = new System.Drawing.Size(26, 20);
            this.tvList.CheckBoxes = true;
            this.tvList.ContextMenu = this.cmpMedia;
            this.tvList.ImageList = this.lvcLibraryButtons;
            this.tvList.Location = new System.Drawing.Point(0, 20);
            this.tvList.Size = new System.Drawing.Size(240, 250);
            this.cmpMedia.MenuItems.Add(this.mnuAppend);
            this.cmpMedia.MenuItems.Add(this.mnuReplace);
            this.cmpMedia.MenuItems.Add(this.mnuCopyName);
            this.cmpMedia.MenuItems.Add(this.mnuMakeNew);
            this.mnuAppend.Text = "Append To current Playlist";
            this.mnuReplace.Text = "Replace current Playlist ";
            this.mnuCopyName.Text = "Make new: current Name";
            this.mnuMakeNew.Text = "Make new playlist...";
            this.lvcLibraryButtons.ImageSize = new System.Drawing.Size(16, 16);
            this.tbLibraries.Buttons.Add(this.btnLibraryConfig);
            this.tbLibraries.Buttons.Add(this.btnAlphaSwitchControl);
            this.tbLibraries.ImageList = this.imageList2;
            this.btnLibraryConfig.DropDownMenu = this.cmpLibrary;
            this.btnLibraryConfig.ImageIndex = 0;
            this.btnLibraryConfig.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.cmpLibrary.MenuItems.Add(this.mniMyLibraryConfig);
            this.cmpLibrary.MenuItems.Add(this.mniResetMyLibrary);
            this.cmpLibrary.MenuItems.Add(this.mniReadGenre);
            this.cmpLibrary.MenuItems.Add(this.mniReadAlbum);
            this.cmpLibrary.MenuItems.Add(this.mniReadMusic);
            this.mniMyLibraryConfig.Text = "Configure Library Options";
            this.mniResetMyLibrary.Text = "";
            this.mniReadGenre.Text = "Genre/Artist/Song";
            this.mniReadAlbum.Text = "Album/Song";
            this.mniReadMusic.Text = "Artist/Album/Song";
            this.btnAlphaSwitchControl.DropDownMenu = this.cmpAlphaSwitchControl;
            this.btnAlphaSwitchControl.ImageIndex = 1;
            this.btnAlphaSwitchControl.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.cmpAlphaSwitchControl.MenuItems.Add(this.mniHideALpha);
            this.cmpAlphaSwitchControl.MenuItems.Add(this.mniShowAlpha);
            this.mniHideALpha.Text = "Hide Alphabet";
            this.mniShowAlpha.Text = "Show Alphabet";
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            this.mmMain.MenuItems.Add(this.mniLibrary);
            this.mniLibrary.MenuItems.Add(this.mniLibraryConfigure);
            this.mniLibrary.MenuItems.Add(this.mniLoadDefault);
            this.mniLibrary.Text = "Library";
            this.mniLibraryConfigure.Text = "Library Configure...";
            this.mniLoadDefault.Text = "Load Default Library";
            this.lvcMediaTypes.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
            this.lvcMediaTypes.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));
            this.lvcMediaTypes.ImageSize = new System.Drawing.Size(51, 33);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.tbLibraries);
            this.Menu = this.mmMain;
            this.Text = "Tortavo ToGo";
            this.tbLibraries.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height + this.tbLibraries.Height);
        }

        void tb_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {//click menu for library
            // Buttons are told apart by their position in tbLibraries.Buttons, which follows the
            // order they were added in InitializeComponent.
            switch (this.tbLibraries.Buttons.IndexOf(e.Button))
            {
                case 0:
                    // Button 0 pops up the library menu; button 1 flips the alphabet bar, using
                    // the bar's current visibility as its only state.
                    this.cmpLibrary.Show(this, new Point(this.cmpxlocationOnScreen, this.cmpylocationOnScreen));
                    break;
                case 1:
                    ShowAlphabet(!(this.pnlAlphaBet.Visible));
                    break;
            }
        }

        /// <summary>
        /// Resolves the name through Logger.ResolveAppPath first, so callers pass the same relative
        /// names the loaders use.
        /// </summary>
        bool FileExists(string filename)
        {
            // Declare FileInfo object.
            FileInfo fi;

            // Instanciate new FileInfo object.
            fi = new FileInfo(Logger.ResolveAppPath(filename));

            // Returns true if the file exists.
            return fi.Exists;

        }

        /// <summary>
        /// Builds an entry's children the first time it is selected. A Tag starting with "&lt;"
        /// still holds the &lt;albums&gt; XML that a loader stored, so it is parsed. Each child
        /// element becomes a node named by its n attribute, with image 1, and LoadSubTreeNodes
        /// fills in that node's subtree.
        /// </summary>
        void LoadTreeData_AfterSelect(object sender, TreeViewEventArgs e)
        {//afterselect
         // Check for sub tree nodes and expand them.

            String errStr = "5";
            XmlDocument xdoc;
            xdoc = new XmlDocument();

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                TreeNode selectedNode = this.tvList.SelectedNode;
                // Runs on every selection, so the copy-name menu item shows the node selected
                // last.
                RemoveQuotesandTagCharacters(selectedNode.Text);
                // The empty-string test keeps Substring from failing on a Tag cleared by an
                // earlier selection. A song leaf's Tag is its path, so a selected leaf only
                // expands.
                if (selectedNode.Tag != null && selectedNode.Tag.ToString() != "" && selectedNode.Tag.ToString().Substring(0, 1) == "<")
                {
                    tvList.BeginUpdate();
                    TreeNode newNode = new TreeNode();
                    xdoc.LoadXml(Convert.ToString(selectedNode.Tag));

                    // The Tag is cleared before the children are added. A second selection, or a
                    // check through checkOnPlayList, then sees the node as built and does not add
                    // the children twice.
                    selectedNode.Tag = "";
                    XmlNodeList ChildNodes = xdoc.DocumentElement.ChildNodes;
                    for (int x = 0; x <= ChildNodes.Count - 1; x++)
                    {
                        // Child x of the XML becomes node x, so Nodes[x] on the next line is the
                        // node just added. This holds only because the node had no children
                        // before.
                        selectedNode.Nodes.Add(new TreeNode(xdoc.DocumentElement.ChildNodes[x].Attributes.GetNamedItem(this.nameAttribute).InnerText));
                        newNode = selectedNode.Nodes[x];
                        newNode.SelectedImageIndex = 1;
                        newNode.ImageIndex = 1;
                        LoadSubTreeNodes(ChildNodes.Item(x), newNode);
                    }

                    selectedNode.Expand();
                    tvList.EndUpdate();
                }
                else
                {
                    selectedNode.Expand();
                }
            }
            catch (Exception ex)
            {
                tvList.EndUpdate();
                MessageBox.Show("LoadDataExpand: " + ex.Message);
                Logger.WriteLog(errStr + ex.Message);
            }
            finally
            {
                xdoc = null;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces each non-word character followed by a space with one space. For example, "Hits,
        /// Vol. 1" becomes "Hits Vol 1", and a double space becomes one. The only effect is the new
        /// text of mnuCopyName.
        /// </summary>
        private void RemoveQuotesandTagCharacters(string s)
        {//puts the selected name, cleaned up, into the "make new" menu item

            mnuCopyName.Text = "Make new playlist: " + whitespaceRegex.Replace(s, " ");

        }

        /// <summary>
        /// Does the same expansion as LoadTreeData_AfterSelect, but for a node handed in by
        /// checkExchange, which calls it only when the Tag starts with "&lt;". A Tag of 10
        /// characters or fewer is treated as already built, and the node only expands.
        /// </summary>
        void tvList_AfterCheck(TreeNode e)
        {
         // Check for sub tree nodes and expand them.

            string errStr = "5";
            XmlDocument xdoc;
            xdoc = new XmlDocument();

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (e.Tag != null && e.Tag.ToString().Length > 10)
                {

                    tvList.BeginUpdate();

                    TreeNode newNode = new TreeNode();
                    xdoc.LoadXml(Convert.ToString(e.Tag));

                    // Setting the Tag to null stops checkExchange and LoadTreeData_AfterSelect
                    // from adding the same children again.
                    e.Tag = null;
                    XmlNodeList ChildNodes = xdoc.DocumentElement.ChildNodes;
                    for (int x = 0; x <= ChildNodes.Count - 1; x++)
                    {
                        e.Nodes.Add(new TreeNode(xdoc.DocumentElement.ChildNodes[x].Attributes.GetNamedItem(this.nameAttribute).InnerText));
                        newNode = e.Nodes[x];
                        newNode.SelectedImageIndex = 1;
                        newNode.ImageIndex = 1;
                        LoadSubTreeNodes(ChildNodes.Item(x), newNode);
                    }

                    e.Expand();
                    tvList.EndUpdate();
                }
                else
                {
                    e.Expand();
                }
            }
            catch (Exception ex)
            {
                tvList.EndUpdate();
                MessageBox.Show("LoadDataExpand: " + ex.Message);
                Logger.WriteLog(errStr + ex.Message);
            }
            finally
            {
                xdoc = null;
                Cursor.Current = Cursors.Default;
            }
        }

        void mniLoadDefault_Click(object sender, System.EventArgs e)
        {//load the library of the configured mode
            LoadLibraryByMode();
            // The loading panel shows again only when nothing was loaded, for example when
            // DefaultLibrary is not 1, 2 or 3.
            this.pnlLoad.Visible = this.tvList.Nodes.Count == 0;
        }

        void reloadDefault_Click(object sender, System.EventArgs e)
        {
            LoadLibraryByMode();
            this.pnlLoad.Visible = this.tvList.Nodes.Count == 0;
        }

        /// <summary>
        /// Maps DefaultLibrary 1, 2 and 3 to music.xml, Album.xml and Genre.xml, each with its
        /// matching root label. Any other value loads nothing and leaves the tree as it was.
        /// </summary>
        private void LoadLibraryByMode()
        {
            if (appconfig.DefaultLibrary == 1)
            {
                openAndPopulateTree(this.libraryFolder + "\\music.xml", "Artist/Album/Song");
            }
            if (appconfig.DefaultLibrary == 2)
            {
                openAndPopulateTree(this.libraryFolder + "\\Album.xml", "Album/Song");
            }
            if (appconfig.DefaultLibrary == 3)
            {
                openAndPopulateTree(this.libraryFolder + "\\Genre.xml", "Genre/Artist/Song");
            }
        }

        private void checkOnChildNodes(TreeNode inTreeNode)
        {
            // Walk the tree and get its children.

            if (inTreeNode.GetNodeCount(false) >= 1)
            {
                // Get each node and nodechildren recursively.
                for (int x = 0; x < inTreeNode.GetNodeCount(false); x++)
                {
                    checkOnChildNodes(inTreeNode.Nodes[x]);
                }
            }
            else
            {
                MessageBox.Show("need code fix");
            }
            return;
        }

        //used to load the xml files into subtree nodes

        void LoadSubTreeNodes(XmlNode inXmlNode, TreeNode inTreeNode)
        {
            XmlNode xNode;
            XmlNodeList nodeList;
            int i;
            TreeNode newNode;

            // Loads the XmlNode to the TreeView.
            if (inXmlNode.HasChildNodes)
            {
                nodeList = inXmlNode.ChildNodes;
                for (i = 0; i < nodeList.Count; i++)
                {
                    xNode = inXmlNode.ChildNodes[i];
                    newNode = new TreeNode(xNode.Attributes.GetNamedItem(this.nameAttribute).InnerText);
                    inTreeNode.Nodes.Add(newNode);
                    LoadSubTreeNodes(xNode, newNode);

                }

            }
            else

                // the tag holds the song information,
                // used to add a new song to a playlist
            {
                // A missing sz leaves an empty Tag, which saveTreeUnCheck treats as nothing to
                // submit.
                XmlNode songsPath = inXmlNode.Attributes.GetNamedItem(this.tagAttribute);
                string stringPath = "";
                if (songsPath != null)
                {
                    stringPath = songsPath.InnerText;
                }
                else
                {
                    stringPath = "";
                }

                inTreeNode.Tag = stringPath;
                // The text is set again from n; for a leaf reached through the recursion it is the
                // same text the caller already used.
                inTreeNode.Text = inXmlNode.Attributes.GetNamedItem(this.nameAttribute).InnerText;
                inTreeNode.SelectedImageIndex = 2;
                inTreeNode.ImageIndex = 2;
            }
        }

        /// <summary>
        /// Streams the library file with XmlTextReader and creates only the root and its depth-1
        /// entries, so load time grows with the number of entries rather than with the number of
        /// songs. Each entry's children wait in its Tag until LoadTreeData_AfterSelect or
        /// checkExchange builds them. The previous tree is cleared and the letter index is reset
        /// through SetProgressVisible. The label passed as libraryIndex becomes the root text,
        /// which alphabetIndex later switches on.
        /// </summary>
        private void openAndPopulateTree(string sourceFile, string libraryIndex)
        {
            // This function loads the Music files to the treeview control.
            // create an XmlTextReader
            XmlTextReader reader = null;
            //the following are to help us see how long it takes
            int startTime = Environment.TickCount;
            int endTime;

            string errStr = "1";

            try
            {
                // The handler is detached while the tree is cleared and rebuilt, so selection
                // changes during the load do not start an expansion. Removing it first also leaves
                // it attached exactly once after the += below, however many loads run. The
                // FileNotFoundException path does not add it back, so selection expands nothing
                // until a later load gets through.
                this.tvList.AfterSelect -= new System.Windows.Forms.TreeViewEventHandler(LoadTreeData_AfterSelect);
                SetProgressVisible("beginloadData");
                // Create new instance of XmlTextReader and load file.
                reader = new XmlTextReader(Logger.ResolveAppPath(sourceFile));
                // Any label other than the first two, including Genre/Artist/Song, gets image 2.
                int newImageIndex = 0;
                if (libraryIndex == "Artist/Album/Song")
                {
                    newImageIndex = 0;
                }
                else if (libraryIndex == "Album/Song")
                {
                    newImageIndex = 1;
                }
                else
                {
                    newImageIndex = 2;
                }

                this.tvList.BeginUpdate();
                this.tvList.Nodes.Clear();

                TreeNode libraryParentNode = new TreeNode(libraryIndex);
                libraryParentNode.ImageIndex = newImageIndex;
                libraryParentNode.SelectedImageIndex = newImageIndex;
                this.tvList.Nodes.Add(libraryParentNode);
                // The root is node 0. alphabetIndex reaches entries through Nodes[0].Nodes, using
                // the indices that SetIndex records.
                TreeNode newNode = this.tvList.Nodes[0];

                //threshold for counting
                int TreeNodeIndex = 0;
                // thresholdCount starts below any percentage, so the first entry always updates
                // the label.
                thresholdCount = -1;
                ProgressThreshold = 0;

                //for the progress bar.

                double total = 0;
                // After ReadInnerXml the reader already stands on the node that follows the entry,
                // so onNextNode skips the Read that would step past it. With two adjacent entries,
                // that extra Read would move from the second entry's start tag into its children,
                // and the second entry would be lost.
                bool onNextNode = false;

                while ((onNextNode && !reader.EOF) || reader.Read())
                {
                    onNextNode = false;
                    //this is just for our information now used to display a progress bar.
                    if (reader.Depth == 0 && reader.HasAttributes)
                    {
                        total = System.Convert.ToDouble(reader["count"]);
                    }

                    // Elements at depth 1 without attributes, and end tags or whitespace at that
                    // depth, are not entries and are skipped.
                    if (reader.Depth == 1 && reader.HasAttributes)
                    {
                        // The entry's name is its first attribute, whatever that attribute is
                        // called, while expansion looks up children by the n attribute.
                        string test = reader[0].ToString();
                        newNode.Nodes.Add(new TreeNode(test));
                        // Always records into the music index, whichever library is loaded, with
                        // the entry's child position as the value.
                        SetIndex(test, "Music", TreeNodeIndex);
                        // ReadInnerXml consumes the element's whole content, so this loop never
                        // sees depth 2 or below, and leaves the reader on the node after it. That
                        // content is kept in the Tag under a single <albums> root so LoadXml can
                        // parse it on first selection.
                        newNode.Nodes[TreeNodeIndex].Tag = "<albums>" + reader.ReadInnerXml() + "</albums>";
                        onNextNode = true;
                        newNode.Nodes[TreeNodeIndex].ImageIndex = newImageIndex;
                        newNode.Nodes[TreeNodeIndex].SelectedImageIndex = newImageIndex;
                        TreeNodeIndex++;

                        if (total != 0)
                        {
                            // For example, with count 200, the percentage after 10 entries is 5.
                            // The label then shows 5 % and the next update waits for 10, so the
                            // panel is redrawn about every 5 percent. Convert.ToInt16 rounds the
                            // double. A count far below the real number of entries can push the
                            // percentage past the Int16 range, and the exception then goes to the
                            // general catch.
                            ProgressThreshold = System.Convert.ToInt16(((System.Convert.ToDouble(TreeNodeIndex) / total) * 100));

                            if (ProgressThreshold >= thresholdCount)
                            {
                                thresholdCount = ProgressThreshold + 5;
                                lblMessage.Text = "Loading Music: " + ProgressThreshold.ToString() + " %";
                                pnlLoad.Refresh();
                                lblMessage.Refresh();
                            }
                        }
                    }
                }

                this.tvList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(LoadTreeData_AfterSelect);
                SetProgressVisible("endloadData");

            }
            catch (System.IO.FileNotFoundException)
            {
                MessageBox.Show("Music library not found, re-create library and try again");
                Logger.WriteLog("Database not found, re-create database and try again");
                SetProgressVisible("failloadData");
            }
            catch (Exception errextra)
            {
                // The nodes read so far stay, and expand as after a full load.
                this.tvList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(LoadTreeData_AfterSelect);
                SetProgressVisible("endloadData");
                Logger.WriteLog(errStr + errextra.Message);
                MessageBox.Show("LoadData:" + errextra.Message);
            }
            finally
            {
                tvList.EndUpdate();
                // The reader is closed and the tree repainted whether or not the read finished.
                reader.Close();
                reader = null;
            }
            endTime = Environment.TickCount;
        }

        /// <summary>
        /// Builds the same root and depth-1 entries as openAndPopulateTree, but from an XmlDocument
        /// loaded whole into memory. Entries are named by their n attribute, and each entry's
        /// InnerXml is stored in its Tag under an &lt;albums&gt; root.
        /// </summary>
        private void loadDataArtistAlbumSong(string sourceFile, string libraryIndex)
        {
            // This function loads the music library file to a Treeview control.

            XmlTextReader reader = null;
            int startTime = Environment.TickCount;
            int endTime;
            string errStr = "1";

            try
            {
                this.tvList.AfterSelect -= new System.Windows.Forms.TreeViewEventHandler(LoadTreeData_AfterSelect);
                SetProgressVisible("beginloadData");
                // Create new instance of XmlTextReader and load file.
                XmlDocument midOutPutDoc = new XmlDocument();
                midOutPutDoc.Load(Logger.ResolveAppPath(sourceFile));

                reader = new XmlTextReader(Logger.ResolveAppPath(sourceFile));
                int newImageIndex = 0;
                if (libraryIndex == "Artist/Album/Song")
                {
                    newImageIndex = 0;
                }
                else if (libraryIndex == "Album/Song")
                {
                    newImageIndex = 1;
                }
                else
                {
                    newImageIndex = 2;
                }

                this.tvList.BeginUpdate();
                this.tvList.Nodes.Clear();

                TreeNode libraryParentNode = new TreeNode(libraryIndex);
                libraryParentNode.ImageIndex = newImageIndex;
                libraryParentNode.SelectedImageIndex = newImageIndex;
                this.tvList.Nodes.Add(libraryParentNode);
                TreeNode newNode = this.tvList.Nodes[0];

                //threshold for counting
                thresholdCount = -1;
                ProgressThreshold = 0;

                //for the progress bar.
                double total = 310;
                // The divisor is fixed rather than read from the file. Entry index 31 shows 10 %,
                // index 310 shows 100 %, and later indices show more.
                XmlNodeList artistChildNodes = midOutPutDoc.DocumentElement.ChildNodes;
                for (int x = 0; x <= artistChildNodes.Count - 1; x++)
                {


                    string artistName = midOutPutDoc.DocumentElement.ChildNodes[x].Attributes.GetNamedItem(this.nameAttribute).InnerText;
                    newNode.Nodes.Add(artistName);
                    SetIndex(artistName, "Music", x);
                    newNode.Nodes[x].Tag =  "<albums>" + artistChildNodes[x].InnerXml + "</albums>";
                    newNode.Nodes[x].ImageIndex = newImageIndex;
                    newNode.Nodes[x].SelectedImageIndex = newImageIndex;

                    if (total != 0)
                    {
                        ProgressThreshold = System.Convert.ToInt16(((System.Convert.ToDouble(x) / total) * 100));

                        if (ProgressThreshold >= thresholdCount)
                        {
                            thresholdCount = ProgressThreshold + 5;
                            lblMessage.Text = "Loading Music: " + ProgressThreshold.ToString() + " %";
                            pnlLoad.Refresh();
                            lblMessage.Refresh();
                        }
                    }
                }

                this.tvList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(LoadTreeData_AfterSelect);
                SetProgressVisible("endloadData");

            }
            catch (System.IO.FileNotFoundException)
            {
                MessageBox.Show("Music library not found, re-create library and try again");
                Logger.WriteLog("Database not found, re-create database and try again");
                SetProgressVisible("failloadData");
            }
            catch (Exception errextra)
            {
                Logger.WriteLog(errStr + errextra.Message);
                MessageBox.Show("LoadData:" + errextra.Message);
            }
            finally
            {
                tvList.EndUpdate();
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
            }
            endTime = Environment.TickCount;
        }

        /// <summary>
        /// Sets the loading panel for the three load states, then decides whether the load picture
        /// and the Load Default menu item can be used. Both are enabled only after endloadData or
        /// an unknown mode, and only when the default library's file exists. During a load and
        /// after a failed one, both stay disabled.
        /// </summary>
        private void SetProgressVisible(string Mode)
        {
            bool addArchive = true;
            switch (Mode)
            {
                case "beginloadData":
                    this.Refresh();
                    this.pnlLoad.BringToFront();
                    this.pnlLoad.Visible = true;
                    lblMessage.Text = "Loading Music: 0 %";
                    addArchive = false;
                    this.pnlLoad.Refresh();
                    // The index is rebuilt for each load because SetArchiveIndex only fills empty
                    // slots, so positions from the previous library would otherwise stay. Only the
                    // music index is reset, since the loaders fill only that one.
                    this.musicIndex = new int[27];
                    this.musicIndex.SetValue(0, 0);
                    break;
                case "failloadData":
                    lblMessage.Text = "Library not found!";
                    addArchive = false;
                    break;
                case "endloadData":
                    this.pnlLoad.BringToFront();
                    lblMessage.Text = "Music: Completed";
                    // The panel hides when a load ends. mniLoadDefault_Click and
                    // reloadDefault_Click show it again when the tree is empty.
                    this.pnlLoad.Hide();
                    break;
            }

            //see if archive is found, so access can be denied
            // The check uses the default library's file.
            FileInfo fi = new FileInfo(Logger.ResolveAppPath(this.libraryFolder + (appconfig.DefaultLibrary == 2 ? "\\Album.xml" : appconfig.DefaultLibrary == 3 ? "\\Genre.xml" : "\\music.xml")));
            // The file checked is the default library's, chosen by DefaultLibrary 2 or 3, with
            // music.xml for any other value. It does not depend on which file was just loaded.
            if (fi.Exists && addArchive == true)
            {
                this.pcbLoadOption.Enabled = true;
                this.mniLoadDefault.Enabled = true;
            }
            else
            {
                this.pcbLoadOption.Enabled = false;
                this.mniLoadDefault.Enabled = false;
            }
        }

        void mniReadMusic_Click(object sender, System.EventArgs e)
        {//load default file
            // These three handlers load a chosen file whatever DefaultLibrary says. Their menu
            // items were enabled in the constructor only if the file existed then.
            openAndPopulateTree(libraryFolder + "\\music.xml", "Artist/Album/Song");
        }

        void mniReadAlbum_Click(object sender, System.EventArgs e)
        {//load default file
            openAndPopulateTree(libraryFolder + "\\Album.xml", "Album/Song");
        }

        void mniReadGenre_Click(object sender, System.EventArgs e)
        {//load default file
            openAndPopulateTree(libraryFolder + "\\Genre.xml", "Genre/Artist/Song");
        }

        void mniMyLibraryConfig_Click(object sender, System.EventArgs e)
        {//goto xml file management form
            LibraryConfigForm controlref = new LibraryConfigForm(appconfig);
            // ShowDialog blocks until the configuration form closes.
            controlref.ShowDialog();
        }
        
        void mniAddAlphabet_Click(object sender, System.EventArgs e)
        {
            ShowAlphabet(true);
        }

        void mniRemoveAlphabet_Click(object sender, System.EventArgs e)
        {
            ShowAlphabet(false);
        }

        /// <summary>
        /// When the bar shows, the tree starts 20 pixels down at 240 by 250. When the bar is
        /// hidden, the tree fills the whole 240 by 270 panel.
        /// </summary>
        private void ShowAlphabet(bool turnON)
        {
            pnlMain.BringToFront();
            pnlAlphaBet.Visible = turnON;
            if (pnlAlphaBet.Visible)
            {
                tvList.Bounds = new Rectangle(0, 20, 240, 250);
            }
            else
            {
                tvList.Bounds = new Rectangle(0, 0, 240, 270);
            }

        }

        /// <summary>
        /// Selects the first root entry found in slots first to last of the letter index for the
        /// library of the selected node. a_zCount remembers the slot used last, so pressing the
        /// same button again starts one slot later and then wraps. With c to e (3, 5), the first
        /// press searches 3 to 5, the next 4 to 5, the next only 5, and the fourth starts again at
        /// 3.
        /// </summary>
        private void alphabetIndex(int first, int last)
        {
            try
            {
                //used these three integers, for treeview arrays
                int alpha = 0;  //for music
                int beta = 1;   //for video
                int gamma = 2;  //for radio
                int xint = 0;   //for a counter

                // For a and b (0, 2), a first press with a_zCount at 0 already moves to slot 1, so
                // a and then b are searched, and the third press reaches slot 0, the first entry
                // of the list. Coming from another button, the first press selects slot 0.
                if (a_zCount >= first && a_zCount < last)
                {
                    a_zCount++;
                    first = a_zCount;
                }
                else
                {
                    a_zCount = first;
                }

                if (tvList.Nodes.Count > 0)
                {
                    if (tvList.SelectedNode != null)
                    {
                        // The first five characters of the full path come from the root text. A
                        // selection anywhere in a tree built from the three library labels matches
                        // Artis, Album or Genre and uses the music index. A root text shorter than
                        // five characters throws and ends in the catch.
                        switch (tvList.SelectedNode.FullPath.Substring(0, 5))
                        {
                            case "Artis":
                            case "Album":
                            case "Genre":
                                if (first == 0)
                                {
                                    // Slot 0 holds 0, the first entry under the root.
                                    tvList.SelectedNode = tvList.Nodes[alpha].Nodes[this.musicIndex[first]];
                                }
                                else
                                {
                                    for (xint = first; xint <= last; xint++)
                                    {
                                        // A value of 0 counts as an empty slot. The loop takes the
                                        // first filled slot from first to last and selects nothing
                                        // when none is filled.
                                        if (!this.musicIndex[xint].Equals(0))
                                        {
                                            tvList.SelectedNode = tvList.Nodes[alpha].Nodes[this.musicIndex[xint]];
                                            return;
                                        }
                                    }
                                }
                                break;

                            case "Music":
                                if (first == 0)
                                {
                                    tvList.SelectedNode = tvList.Nodes[alpha].Nodes[this.musicIndex[first]];
                                }
                                else
                                {
                                    for (xint = first; xint <= last; xint++)
                                    {
                                        if (!this.musicIndex[xint].Equals(0))
                                        {
                                            tvList.SelectedNode = tvList.Nodes[alpha].Nodes[this.musicIndex[xint]];
                                            return;
                                        }
                                    }
                                }
                                break;

                            case "Video":
                                if (first == 0)
                                {
                                    tvList.SelectedNode = tvList.Nodes[beta].Nodes[this.videoIndex[first]];
                                }
                                else
                                {
                                    for (xint = first; xint <= last; xint++)
                                    {
                                        if (!this.videoIndex[xint].Equals(0))
                                        {
                                            tvList.SelectedNode = tvList.Nodes[beta].Nodes[this.videoIndex[xint]];
                                            return;
                                        }
                                    }
                                }
                                break;

                            case "Radio":
                                if (first == 0)
                                {
                                    tvList.SelectedNode = tvList.Nodes[gamma].Nodes[this.radioIndex[first]];
                                }
                                else
                                {
                                    for (xint = first; xint <= last; xint++)
                                    {
                                        if (!this.radioIndex[xint].Equals(0))
                                        {
                                            tvList.SelectedNode = tvList.Nodes[gamma].Nodes[this.radioIndex[xint]];
                                            break;
                                        }
                                    }

                                }
                                break;

                            default:
                                break;

                        }
                        //end inner most switch

                    }
                    else
                    {
                        MessageBox.Show("Select any item from the tree first, then you can utilize the alpha key buttons.");
                    }
                    //end check null inner most
                }
                //end count

            }
            //end main try
            catch (Exception ex)
            {
                // Bad indices and other failures are only logged, and the selection stays as it
                // was.
                Logger.WriteLog("alpa" + ex.Message);
            }
        }

        /// <summary>
        /// The nine buttons cover these slot ranges: 0 to 2 for the top of the list plus a and b,
        /// then three letters per button, up to 24 to 26 for x, y and z.
        /// </summary>
        void recordLocate_Click_ab(object sender, System.EventArgs e)
        {
            alphabetIndex(0, 2);
        }

        void recordLocate_Click_cde(object sender, System.EventArgs e)
        {
            alphabetIndex(3, 5);
        }

        void recordLocate_Click_fgh(object sender, System.EventArgs e)
        {
            alphabetIndex(6, 8);
        }

        void recordLocate_Click_ijk(object sender, System.EventArgs e)
        {
            alphabetIndex(9, 11);
        }

        void recordLocate_Click_lmn(object sender, System.EventArgs e)
        {
            alphabetIndex(12, 14);
        }

        void recordLocate_Click_opq(object sender, System.EventArgs e)
        {
            alphabetIndex(15, 17);
        }

        void recordLocate_Click_rst(object sender, System.EventArgs e)
        {
            alphabetIndex(18, 20);
        }

        void recordLocate_Click_uvw(object sender, System.EventArgs e)
        {
            alphabetIndex(21, 23);
        }

        void recordLocate_Click_xyz(object sender, System.EventArgs e)
        {
            alphabetIndex(24, 26);
        }

        /// <summary>
        /// Stores child index i in slot num of the chosen array only while the slot is still 0, so
        /// the first entry seen for a letter wins over later ones. A mode other than Music, Video
        /// or Radio is ignored.
        /// </summary>
        private void SetArchiveIndex(int num, string mode, int i)
        {
            switch (mode)
            {
                case "Music":
                    if (musicIndex.GetValue(num).Equals(0))
                    {
                        musicIndex.SetValue(i, num);
                    }
                    break;
                case "Video":
                    if (videoIndex.GetValue(num).Equals(0))
                    {
                        videoIndex.SetValue(i, num);
                    }
                    break;
                case "Radio":
                    if (radioIndex.GetValue(num).Equals(0))
                    {
                        radioIndex.SetValue(i, num);
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Turns an entry name's first character into its slot, which is the letter's position in
        /// the shared table plus one. For example, "Beatles" gives b, position 1, slot 2. A name
        /// starting with anything outside a to z after lower-casing, such as a digit, gets no slot
        /// and is reached only through slot 0. An empty name is skipped.
        /// </summary>
        private void SetIndex(string fcar, string mode, int i)
        {
            //the letter table is shared, build it once

            if (SharedCache.Entries == null)
            {
                // The table is stored in SharedCache.Entries, so the first call that finds it null
                // builds it and every later call reuses it.
                System.Collections.Hashtable theHashTable = new System.Collections.Hashtable(52, 0.5f);
                theHashTable.Add("a", 0);
                theHashTable.Add("b", 1);
                theHashTable.Add("c", 2);
                theHashTable.Add("d", 3);
                theHashTable.Add("e", 4);
                theHashTable.Add("f", 5);
                theHashTable.Add("g", 6);
                theHashTable.Add("h", 7);
                theHashTable.Add("i", 8);
                theHashTable.Add("j", 9);
                theHashTable.Add("k", 10);
                theHashTable.Add("l", 11);
                theHashTable.Add("m", 12);
                theHashTable.Add("n", 13);
                theHashTable.Add("o", 14);
                theHashTable.Add("p", 15);
                theHashTable.Add("q", 16);
                theHashTable.Add("r", 17);
                theHashTable.Add("s", 18);
                theHashTable.Add("t", 19);
                theHashTable.Add("u", 20);
                theHashTable.Add("v", 21);
                theHashTable.Add("w", 22);
                theHashTable.Add("x", 23);
                theHashTable.Add("y", 24);
                theHashTable.Add("z", 25);
                SharedCache.Entries = theHashTable;
            }

            if (fcar != "")
            {
                string firstChar = fcar.Substring(0, 1).ToLower();
                object letterPosition = SharedCache.Entries[firstChar];
                if (letterPosition != null)
                {
                    // Each case passes its position plus one. Case 0, for a, goes to slot 1
                    // because slot 0 is kept for the top of the list.
                    switch ((int)letterPosition)
                    {
                        case 0: //a,b,c
                            SetArchiveIndex(1, mode, i);
                            break;
                        case 1:
                            SetArchiveIndex(2, mode, i);
                            break;
                        case 2:
                            SetArchiveIndex(3, mode, i);
                            break;
                        case 3://d,e,f
                            SetArchiveIndex(4, mode, i);
                            break;
                        case 4:
                            SetArchiveIndex(5, mode, i);
                            break;
                        case 5:
                            SetArchiveIndex(6, mode, i);
                            break;
                        case 6://g, h, i
                            SetArchiveIndex(7, mode, i);
                            break;
                        case 7:
                            SetArchiveIndex(8, mode, i);
                            break;
                        case 8:
                            SetArchiveIndex(9, mode, i);
                            break;
                        case 9://j, k, l
                            SetArchiveIndex(10, mode, i);
                            break;
                        case 10:
                            SetArchiveIndex(11, mode, i);
                            break;
                        case 11:
                            SetArchiveIndex(12, mode, i);
                            break;
                        case 12://m, n, o
                            SetArchiveIndex(13, mode, i);
                            break;
                        case 13:
                            SetArchiveIndex(14, mode, i);
                            break;
                        case 14:
                            SetArchiveIndex(15, mode, i);
                            break;
                        case 15://p, q, r
                            SetArchiveIndex(16, mode, i);
                            break;
                        case 16:
                            SetArchiveIndex(17, mode, i);
                            break;
                        case 17:
                            SetArchiveIndex(18, mode, i);
                            break;
                        case 18://s, t, u
                            SetArchiveIndex(19, mode, i);
                            break;
                        case 19:
                            SetArchiveIndex(20, mode, i);
                            break;
                        case 20:
                            SetArchiveIndex(21, mode, i);
                            break;
                        case 21: //v, w, x
                            SetArchiveIndex(22, mode, i);
                            break;
                        case 22:
                            SetArchiveIndex(23, mode, i);
                            break;
                        case 23:
                            SetArchiveIndex(24, mode, i);
                            break;
                        case 24: //y, z
                            SetArchiveIndex(25, mode, i);
                            break;
                        case 25:
                            SetArchiveIndex(26, mode, i);
                            break;
                        default: break;

                    }
                }

            }

            return;
        }

        // On the device the toolbar sits in the command bar below the client area: here it docks
        // at the bottom, stays in front and the window grows by its height.
        void formRead_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
            this.tbLibraries.BringToFront();
        }

        /// <summary>
        /// Loads the default library when AutoLoad is on and nothing is loaded yet, then clears
        /// every check, but only when a node is selected.
        /// </summary>
        void formRead_Load(object sender, System.EventArgs e)
        {
            if (appconfig.AutoLoad == true && this.tvList.Nodes.Count == 0)
            {
                LoadLibraryByMode();
            }

            if (this.tvList.SelectedNode != null)
            {
                // Uncheck All TreeView nodes
                foreach (TreeNode tn in this.tvList.Nodes)
                {
                    tn.Checked = false;
                    uncheckchildren(tn);
                }
            }

            Cursor.Current = Cursors.Default;
        }

        private void checkOnPlayList(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {//a check made by the user is passed on to all children of the node
            // Setting Checked from code raises AfterCheck with action Unknown. The nested sets in
            // checkExchange and the unchecking on load therefore don't come back through here, and
            // checkExchange does its own recursion. A node not yet expanded is selected first,
            // which builds its children, so the check reaches its songs.
            if (e.Action != System.Windows.Forms.TreeViewAction.Unknown)
            {
                // Selecting the node runs LoadTreeData_AfterSelect, which builds the children and
                // empties the Tag, so the count below already includes them.
                if (e.Node.Tag != null && e.Node.Tag.ToString().StartsWith("<"))
                    this.tvList.SelectedNode = e.Node;
                if (e.Node.Nodes.Count > 0)
                    checkExchange(e.Node, e.Node.Checked);
            }
        }

        /// <summary>
        /// Gives every descendant of e the same checked state, each parent before its children. It
        /// is entered only from checkOnPlayList and from itself.
        /// </summary>
        private void checkExchange(TreeNode e, bool check)
        {
            foreach (TreeNode tn in e.Nodes)
            {
                // A node not yet expanded builds its children from its Tag first, so a check of
                // the library root reaches every song.
                if (tn.Tag != null && tn.Tag.ToString().StartsWith("<"))
                    tvList_AfterCheck(tn);
                //check to see if a Treenode has children
                tn.Checked = check;
                if (tn.Nodes.Count > 0)
                {
                    // If yes, then run the operation for that record.
                    // Calling myself allows us to recurse eventhough
                    // we only know about one level at a time.
                    checkExchange(tn, check);
                }
            }
        }

        /// <summary>
        /// Collects the checked top-level nodes that have a Tag into one list and walks each
        /// top-level node through saveTreeUnCheck, which submits checked descendants one at a time.
        /// It then raises CheckedNodesSubmitted once more with the list. The loaders in this form
        /// give the root no Tag, and Convert.ToString turns that null into an empty string, so the
        /// list stays empty for their trees. Nothing happens while no node is selected, and
        /// exceptions are swallowed.
        /// </summary>
        void buildPlaylist(object sender, EventArgs e)
        {
            ArrayList nodesArray = new ArrayList();
            try
            {
                if (this.tvList.SelectedNode != null)
                {
                    foreach (TreeNode tn in this.tvList.Nodes)
                    {
                        if (tn.Checked && Convert.ToString(tn.Tag) != "")
                        {
                            nodesArray.Add(tn);
                        }
                        saveTreeUnCheck(tn);
                    }

                    if (CheckedNodesSubmitted != null)
                        CheckedNodesSubmitted(nodesArray, e);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raised by Closed, so it runs after every path that closes the form, including the
        /// playlist menu handlers, which have already raised PlaylistRequested by then. Each
        /// checked node with a non-empty Tag is submitted through its own CheckedNodesSubmitted.
        /// SelectionConfirmed follows when at least one node was submitted.
        /// </summary>
        void SaveTreeContents(object sender, EventArgs e)
        {//hands every checked node on when the form closes

            // Reset here and set by saveTreeUnCheck when it submits, so afterwards it tells
            // whether this close submitted anything.
            hasChecked = false;
            try
            {
                // With no selected node nothing is submitted, even if nodes are checked.
                if (this.tvList.SelectedNode != null)
                {
                    foreach (TreeNode tn in this.tvList.Nodes)
                    {
                        if (tn.Checked && Convert.ToString(tn.Tag) != "")
                        {
                            hasChecked = true;
                            if (CheckedNodesSubmitted != null)
                            {
                                CheckedNodesSubmitted(tn, e);
                            }
                        }
                        saveTreeUnCheck(tn);
                    }
                    if (hasChecked && SelectionConfirmed != null)
                        SelectionConfirmed(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets hasChecked when any node below tn is checked, at any depth, and returns the flag.
        /// Unlike the top-level test in isChecked, it ignores the Tag. The flag is never cleared
        /// here, so the caller resets it first, as isChecked does.
        /// </summary>
        private bool readChecked(TreeNode tn)
        {
            //this routine will check all nodes, and if something
            //is checked will be the equiviliant to turn global on
            try
            {
                if (this.tvList.SelectedNode != null)
                {
                    foreach (TreeNode a in tn.Nodes)
                    {
                        if (a.Checked)
                        {
                            hasChecked = true;
                            break;
                        }
                        if (hasChecked == false)
                        {
                            readChecked(a); //recursive call
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return this.hasChecked;
        }

        /// <summary>
        /// Returns true when a top-level node is checked and has a Tag, or when any node below a
        /// top-level node is checked. It returns false whenever no node is selected, so a true
        /// result also means SelectedNode is set.
        /// </summary>
        private bool isChecked()
        {//returns true if checked
            hasChecked = false; //to make sure there was a true check
                                //we dont immediatly return false
                                //because this would leave a true
                                //unchecked by the loops
            try
            {
                if (this.tvList.SelectedNode != null)
                {
                    foreach (TreeNode tn in this.tvList.Nodes)
                    {
                        //is top node checked, or has a checked child node
                        if ((tn.Checked && Convert.ToString(tn.Tag) != ""))
                        {
                            hasChecked = true;
                            break;
                        }
                        else if (this.readChecked(tn))
                        {
                            hasChecked = true;
                            break;
                        }
                    }

                }
            }
            catch (Exception)
            {
                
            }
            return this.hasChecked;
        }

        /// <summary>
        /// The walk is depth-first, each parent before its children. It submits each checked node
        /// whose Tag is not empty. Checks are left as they are.
        /// </summary>
        private void saveTreeUnCheck(TreeNode tn)
        {//hands the checked child nodes on
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                foreach (TreeNode a in tn.Nodes)
                {
                    // A leaf's Tag is its sz value, and a branch built by expansion has an empty
                    // or null Tag, so only the leaves of built branches are submitted.
                    if (a.Checked && (a.Tag != null) && ((object)a.Tag).ToString() != "")
                    {
                        hasChecked = true;
                        if (CheckedNodesSubmitted != null)
                            CheckedNodesSubmitted(a, new EventArgs());
                    }
                    // Unchecked nodes are still searched, since a song can be checked under an
                    // unchecked album.
                    saveTreeUnCheck(a);
                }
                Cursor.Current = Cursors.Default;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recurses to every depth. An exception stops the walk without any message.
        /// </summary>
        private void uncheckchildren(TreeNode inTreeNode)
        {//removes the checks from all children of the node
            try
            {
                foreach (TreeNode tchild in inTreeNode.Nodes)
                {
                    tchild.Checked = false;
                    uncheckchildren(tchild);
                }
            }
            catch (Exception)
            {
            }
            return;
        }

        void newPlayListName(object sender, System.EventArgs e)
        {
            this.Close();        
        }

        /// <summary>
        /// Needs a checked node, then asks PlaylistManagerForm for a target playlist. Only when a
        /// node was picked there does it raise PlaylistRequested with "1|" and the picked name and
        /// then close, so SaveTreeContents submits the songs after the request. With nothing
        /// picked, this form stays open.
        /// </summary>
        void mnuMakeNew_Click(object sender, System.EventArgs e)
        {
            //asks for the playlist that receives the checked songs
            string bufferMessage = "";
            if (isChecked())
            {
                PlaylistManagerForm createNewTortavoPlayListPopUp = new PlaylistManagerForm(true);
                createNewTortavoPlayListPopUp.BringToFront();
                createNewTortavoPlayListPopUp.ShowDialog();

                if (createNewTortavoPlayListPopUp.SelectedNode != null)
                {
                    bufferMessage = "1" + "|" + createNewTortavoPlayListPopUp.SelectedNode.Text;
                    if (PlaylistRequested != null)
                        PlaylistRequested(bufferMessage, new EventArgs());
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
            }

        }

        void mnuCopyName_Click(object sender, System.EventArgs e)
        {
            //a new playlist named after the selected node
            string bufferMessage = "";
            if (isChecked())
            {
                // isChecked returned true, so SelectedNode is not null here. The request is "1|"
                // plus the cleaned name, for example "1|Hits Vol 1".
                bufferMessage = "1" + "|" + whitespaceRegex.Replace(tvList.SelectedNode.Text, " ");
                if (PlaylistRequested != null)
                    PlaylistRequested(bufferMessage, new EventArgs());
                this.Close();
            }
            else
            {
                MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
            }
        }

        void mnuReplace_Click(object sender, System.EventArgs e)
        {
            // The request is "0|" with no name; the close that follows submits the checked songs.
            string bufferMessage = "0|";
            if (isChecked())
            {
                if (PlaylistRequested != null)
                    PlaylistRequested(bufferMessage, new EventArgs());
                this.Close();
            }
            else
            {
                MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
            }

        }

        void mnuAppend_Click(object sender, System.EventArgs e)
        {
            // Raises no PlaylistRequested. Closing alone submits the checked songs and raises
            // SelectionConfirmed.
            if (isChecked())
            {
                this.Close();
            }
            else
            {
                MessageBox.Show("You forgot to select any songs, to select a song click the checkbox on the left hand side, and try again.");
            }
        }

        ContextMenu cmpLibrary;
        MenuItem mniMyLibraryConfig;
        MenuItem mniResetMyLibrary;
        MenuItem mniReadGenre;
        MenuItem mniReadAlbum;
        MenuItem mniReadMusic;

        ContextMenu cmpAlphaSwitchControl;
        MenuItem mniHideALpha;
        MenuItem mniShowAlpha;

        Panel pnlMain;
        Panel pnlLoad;
        Panel pnlAlphaBet;
        PictureBox pcbLoadOption;
        Label lblMessage;
        PictureBox pictureBox1;
        PictureBox p_xyz;
        PictureBox p_uvw;
        PictureBox p_rst;
        PictureBox p_opq;
        PictureBox p_lmn;
        PictureBox p_ijk;
        PictureBox p_fgh;
        PictureBox p_cde;
        PictureBox p_ab;
        ToolBar tbLibraries;
        ToolBarButton btnLibraryConfig;
        ToolBarButton btnAlphaSwitchControl;
        ContextMenu cmpMedia;
        MenuItem mnuAppend;
        MenuItem mnuReplace;
        MenuItem mnuCopyName;
        MenuItem mnuMakeNew;
        ImageList imageList2;
        /// <summary>
        /// saveTreeUnCheck and SaveTreeContents raise this once per checked node with a non-empty
        /// Tag, with the node as sender. buildPlaylist raises it with a list.
        /// </summary>
        public event ItemEventHandler CheckedNodesSubmitted;
        /// <summary>
        /// Raised after a close has submitted at least one node.
        /// </summary>
        public event ItemEventHandler SelectionConfirmed;
        /// <summary>
        /// Its first argument is "0|", or "1|" followed by a playlist name.
        /// </summary>
        public event RefreshHandler PlaylistRequested;
        /// <summary>
        /// Folder prefix for the three library file names; LoadBitmaps sets it to empty.
        /// </summary>
        string libraryFolder;
        /// <summary>
        /// Position on the form where tb_ButtonClick shows the library menu; LoadBitmaps assigns it
        /// again.
        /// </summary>
        int cmpxlocationOnScreen = 174;
        int cmpylocationOnScreen = 184;
        Regex whitespaceRegex = new Regex(@"\W[ ]");
        /// <summary>
        /// isChecked, readChecked, saveTreeUnCheck and SaveTreeContents all use this flag.
        /// isChecked and SaveTreeContents reset it before they walk the tree.
        /// </summary>
        private bool hasChecked = false;
        TreeView tvList;
        MainMenu mmMain;
        MenuItem mniLibrary;
        MenuItem mniLibraryConfigure;
        MenuItem mniLoadDefault;
        ImageList lvcLibraryButtons;
        ImageList lvcMediaTypes;
        int[] musicIndex;
        int[] videoIndex;
        int[] radioIndex;
        /// <summary>
        /// Slot alphabetIndex used last, shared by all nine buttons.
        /// </summary>
        int a_zCount = 0;
        /// <summary>
        /// The percentage the loading label next updates at, and the last rounded percentage
        /// computed.
        /// </summary>
        private int thresholdCount = -1;
        private int ProgressThreshold = 0;
        /// <summary>
        /// XML attribute names: n gives a node's text, and sz gives a song leaf's Tag.
        /// </summary>
        private string nameAttribute = "n";
        private string idAttribute = "id";
        private string tagAttribute = "sz";
        private PelreVia.AppConfig appconfig;
    }
}
