using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Tortavo.Tests
{
	/// <summary>
	/// Tortavo ToGo (Dialogs.MainForm) started on the UI thread with its settings, playlists and
	/// library views in its app folder, and a storage card in a folder of this machine.
	/// </summary>
	public sealed class ToGoFixture : IDisposable
	{
		public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		public readonly UiThread Ui = UiThread.Current;
		/// <summary>
		/// A new folder each run, so the card holds only the one song written below.
		/// </summary>
		public readonly string Card = Path.Combine(Path.GetTempPath(), "card-" + Guid.NewGuid().ToString("N"));
		public Dialogs.MainForm Form;

		public ToGoFixture()
		{
			Directory.CreateDirectory(Path.Combine(Card, "Tortavo Music", "Music"));
			// 2 × 1048576 bytes is exactly 2.00 MB, the card usage that the start-up and storage
			// panel tests expect.
			File.WriteAllBytes(Path.Combine(Card, "Tortavo Music", "Music", "song.mp3"), new byte[2 * 1048576]);
			Directory.CreateDirectory(Path.Combine(Bin, "Config"));
			File.WriteAllText(Path.Combine(Bin, "Config", "config.xml"),
				"<Config><Tortavo><StorageLocation>" + Card + "</StorageLocation><DefaultLibrary>1</DefaultLibrary><Encode>0</Encode><AutoLoad>False</AutoLoad></Tortavo></Config>");
			string inFolder = Path.Combine(Bin, "In");
			// The In folder is emptied first, so only the playlists written below exist at
			// start-up.
			if (Directory.Exists(inFolder))
				Directory.Delete(inFolder, true);
			Directory.CreateDirectory(inFolder);
			// Trip is listed second (o=1) although its file comes first; Old is marked for deletion.
			WritePlaylist("Trip", 1, 2, Media(1, "Alpha", 240, 128) + Media(2, "Bravo", 600, 128), "");
			// The reason starts with a space; the error dialog test expects the item name directly
			// before it, as "Charlie did not copy".
			WritePlaylist("Old", 0, 8, Media(3, "Charlie", 60, 128), "<e item=\"Charlie\" reason=\" did not copy\"/>");
			WritePlaylist("Fresh", 2, 2, "", "");
			WritePlaylist("Spare", 3, 2, Media(4, "Echo", 60, 128) + Media(5, "Foxtrot", 60, 128), "");
			WritePlaylist("Gone", 4, 2, Media(6, "Golf", 60, 128), "");
			File.WriteAllText(Path.Combine(Card, "Tortavo Music", "Trip.asx"),
				"<asx version=\"3.0\"><entry><ref href=\"Music\\a.wma\"/></entry><entry><ref href=\"Music\\b.wma\"/></entry></asx>");
			File.WriteAllText(Path.Combine(Bin, "playlist.xml"), "<playlists></playlists>");
			// The library views have the format SyvoZo's Library writes, one element a line.
			File.WriteAllText(Path.Combine(Bin, "music.xml"),
				"<music count=\"2\">\n<a n=\"Xavier\">\n<c n=\"First\">\n<s n=\"Alpha\" sz=\"11@240@128@1\"/>\n<s n=\"Delta\" sz=\"14@100@128@4\"/>\n</c>\n</a>\n" +
				"<a n=\"Yvonne\">\n<c n=\"Second\">\n<s n=\"Bravo\" sz=\"12@120@128@2\"/>\n</c>\n</a>\n</music>");
			File.WriteAllText(Path.Combine(Bin, "Album.xml"),
				"<music count=\"2\"><c n=\"First\" id=\"0\"><s n=\"Alpha\" id=\"11\" sz=\"11@240@128@1\"/></c>" +
				"<c n=\"Second\" id=\"1\"><s n=\"Bravo\" id=\"12\" sz=\"12@120@128@2\"/></c></music>");
			// The form is made and shown on the UI thread only after every file above is in place.
			Form = Ui.Run(() => { var form = new Dialogs.MainForm(); form.Show(); return form; });
		}

		static string Media(int id, string name, int seconds, int kbps)
		{
			return "<media id=\"" + id + "\" n=\"" + name + "\" a=\"Artist\" c=\"Album\" t=\"1\" sz=\"" + seconds + "@" + kbps + "\"/>";
		}

		static void WritePlaylist(string name, int order, int action, string media, string errors)
		{
			File.WriteAllText(Path.Combine(Bin, "In", name + ".xml"),
				"<playlist n=\"" + name + "\" o=\"" + order + "\" action=\"" + action + "\"><seq>" + media + "</seq><errors>" + errors + "</errors></playlist>");
		}

		public T Get<T>(string name) { return Reflect.Get<T>(Form, name); }

		public void Dispose()
		{
			Ui.Run(() => Form.Close());
		}
	}

	/// <summary>
	/// All tests in this collection share one fixture, so one form, card and app folder. xUnit runs
	/// them one after another, and each sees what earlier ones left, such as new playlists, Fresh's
	/// songs and the encoding.
	/// </summary>
	[CollectionDefinition("togo")]
	public class ToGoCollection : ICollectionFixture<ToGoFixture> { }

	[Collection("togo")]
	public class ToGoTests
	{
		readonly ToGoFixture togo;
		readonly UiThread ui;
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public ToGoTests(ToGoFixture fixture)
		{
			togo = fixture;
			ui = fixture.Ui;
		}

		Dialogs.PlaylistView Playlists { get { return togo.Get<Dialogs.PlaylistView>("playlistView"); } }
		ListView Songs { get { return togo.Get<ListView>("mediaListView"); } }

		void Select(string playlist)
		{
			ui.Run(() =>
			{
				Dialogs.PlaylistView view = Playlists;
				// A name not in the list gives index -1.
				view.SelectedIndex = view.Items.Cast<Dialogs.PlaylistEntry>().ToList().FindIndex(p => p.Name == playlist);
			});
		}

		/// <summary>
		/// Posted rather than run, since the menu items used with it open modal dialogs; the caller
		/// then takes the dialog with OpenForm.
		/// </summary>
		void Menu(string item) { ui.Post(() => togo.Get<MenuItem>(item).PerformClick()); }

		[Fact]
		public void StartUpReadsTheCardTheLimitAndThePlaylistsInOrder()
		{
			PelreVia.AppConfig storage = togo.Get<PelreVia.AppConfig>("storage");
			Assert.True(storage.StorageLocationTotalSpace > 0);
			Assert.Equal(2.0, storage.TortavoBytes, 1);
			// The card's file system as df measures it, beyond 2 GB too.
			Process df = Process.Start(new ProcessStartInfo("df", "-B1 --output=size " + togo.Card) { RedirectStandardOutput = true, UseShellExecute = false });
			long total = long.Parse(df.StandardOutput.ReadToEnd().Split('\n')[1].Trim());
			// The label shows megabytes in "N" format: two decimals with the current culture's
			// group separators. For example, 68,719,476,736 bytes give "65,536.00".
			Assert.Equal((total / 1048576.0).ToString("N"), ui.Run(() => togo.Get<Label>("totalMbLabel").Text));
			Assert.Equal(10.0, togo.Get<double>("maxCopyMb"));
			Assert.True(Directory.Exists(Path.Combine(Bin, "Logs")));
			// Only the five playlists the fixture wrote are checked, since other tests add
			// playlists to the same list.
			Assert.Equal(new[] { "Old", "Trip", "Fresh", "Spare", "Gone" }, ui.Run(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Select(p => p.Name).Take(5).ToArray()));
			Assert.Equal(Dialogs.ItemState.Delete, ui.Run(() => ((Dialogs.PlaylistEntry)Playlists.Items[0]).Flags));
		}

		[Fact]
		public void APlaylistShowsItsSongsWithTheirSizes()
		{
			Select("Trip");
			Assert.Equal(new[] { "Alpha", "Bravo" }, ui.Run(() => Songs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray()));
			// 240 s at 128 kbps is 3.66 MB.
			Assert.Equal("3.66 MB", ui.Run(() => Songs.Items[0].SubItems[8].Text));
		}

		[Fact]
		public void APlaylistOverTheUnregisteredLimitIsFlagged()
		{
			// Called directly so the limit check runs now; Trip's 12.82 MB is over 10 MB.
			ui.Run(() => Reflect.Call(togo.Form, "MarkOverflowItems"));
			Dialogs.PlaylistEntry trip = ui.Run(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().First(p => p.Name == "Trip"));
			Assert.Equal("UnRegistered Max Copy: 10 Megs!", trip.InfoText);
			Assert.Equal(Dialogs.ItemState.Error, trip.Flags);
		}

		[Fact]
		public void SyncErrorsAreShown()
		{
			Select("Old");
			Menu("errorInfoMenuItem");
			Dialogs.ErrorForm errors = ui.OpenForm<Dialogs.ErrorForm>();
			Assert.Contains("Charlie did not copy", ui.Run(() => string.Join(" ", errors.Controls.Cast<Control>().Select(c => c.Text))));
			ui.Run(() => errors.Close());
		}

		[Fact]
		public void MarkingForDeletionIsSavedInThePlaylistFile()
		{
			Select("Gone");
			ui.Run(() => togo.Get<MenuItem>("deleteOnSyncMenuItem").PerformClick());
			XmlDocument file = new XmlDocument();
			file.Load(Path.Combine(Bin, "In", "Gone.xml"));
			Assert.Equal(((int)Dialogs.ItemState.Delete).ToString(), file.DocumentElement.GetAttribute("action"));
			Assert.Equal(Dialogs.ItemState.Delete, ui.Run(() => Playlists.SelectedItem.Flags));
		}

		[Fact]
		public void PlayHandsThePlaylistToTheDevicePlayer()
		{
			string log = Path.Combine(Bin, "player.log");
			File.Delete(log);
			Select("Trip");
			ui.Run(() => togo.Get<MenuItem>("playMenuItem").PerformClick());
			// The log may appear some time after the click, so it is polled for up to 20 seconds.
			Assert.True(SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("2 entries"), 20000));
			Assert.Contains("would play Music\\b.wma", File.ReadAllText(log));
		}

		[Fact]
		public void MovingRemovingAndClearingSongs()
		{
			Select("Spare");
			ToolBar toolBar = togo.Get<ToolBar>("toolBar");
			ui.Run(() =>
			{
				Songs.Items[0].Selected = true;
				Songs.Items[0].Focused = true;
				Reflect.ClickToolBar(toolBar, togo.Get<ToolBarButton>("downButton"));
			});
			Assert.Equal("Foxtrot", ui.Run(() => Songs.Items[0].SubItems[2].Text));
			ui.Run(() => { Songs.Items[1].Selected = true; Reflect.ClickToolBar(toolBar, togo.Get<ToolBarButton>("upButton")); });
			Assert.Equal("Echo", ui.Run(() => Songs.Items[0].SubItems[2].Text));
			ui.Run(() => { Songs.Items[0].Selected = true; Reflect.ClickToolBar(toolBar, togo.Get<ToolBarButton>("deleteButton")); });
			Assert.Equal(1, ui.Run(() => Songs.Items.Count));
			ui.Run(() => togo.Get<MenuItem>("clearAllMenuItem").PerformClick());
			Assert.Equal(0, ui.Run(() => Songs.Items.Count));
			XmlDocument file = new XmlDocument();
			file.Load(Path.Combine(Bin, "In", "Spare.xml"));
			// FirstChild is seq; Clear all must leave it empty in the saved file.
			Assert.Equal(0, file.DocumentElement.FirstChild.ChildNodes.Count);
		}

		[Fact]
		public void CheckingAnUnopenedArtistAddsItsSongs()
		{
			Select("Fresh");
			// As in CheckInLibrary, an earlier library dialog must have left its modal loop before
			// a new one is opened.
			ui.WaitFor(() => !Application.OpenForms.OfType<Dialogs.LibraryForm>().Any(f => f.Visible));
			Thread.Sleep(300);
			Menu("addMusicMenuItem");
			Dialogs.LibraryForm library = ui.OpenForm<Dialogs.LibraryForm>();
			TreeView tree = Reflect.Get<TreeView>(library, "tvList");
			ui.Run(() => Reflect.Call(library, "mniReadMusic_Click", null, EventArgs.Empty));
			Assert.True(ui.WaitFor(() => tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Concat(new[] { n })).Any(n => n.Text == "Xavier")));
			// The alphabet button of the library's toolbar shows and hides the alphabet.
			Panel alphabet = Reflect.Get<Panel>(library, "pnlAlphaBet");
			bool shown = ui.Run(() => alphabet.Visible);
			ui.Run(() => Reflect.ClickToolBar(Reflect.Get<ToolBar>(library, "tbLibraries"), Reflect.Get<ToolBarButton>(library, "btnAlphaSwitchControl")));
			Assert.NotEqual(shown, ui.Run(() => alphabet.Visible));
			ui.Run(() =>
			{
				TreeNode[] all = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Concat(new[] { n })).ToArray();
				TreeNode xavier = all.First(n => n.Text == "Xavier");
				// Another artist is selected on purpose: the songs expected are Xavier's, Alpha
				// and Delta, so the checked node decides and the selection does not.
				tree.SelectedNode = all.First(n => n.Text == "Yvonne");
				xavier.Checked = true;
				// Setting Checked in code raises AfterCheck with TreeViewAction.Unknown, so
				// AfterCheck is raised again as a mouse check, the way a tap on the box raises it.
				Reflect.Call(tree, "OnAfterCheck", new TreeViewEventArgs(xavier, TreeViewAction.ByMouse));
				library.Close();
			});
			Assert.True(ui.WaitFor(() => Songs.Items.Cast<ListViewItem>().Any(i => i.SubItems[2].Text == "Delta")));
			Assert.Contains("Alpha", ui.Run(() => Songs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray()));
		}

		Dialogs.LibraryForm CheckInLibrary(string artist, string selected)
		{
			// A library closed by the last step has left its modal loop first.
			ui.WaitFor(() => !Application.OpenForms.OfType<Dialogs.LibraryForm>().Any(f => f.Visible));
			Thread.Sleep(300);
			Menu("addMusicMenuItem");
			Dialogs.LibraryForm library = ui.OpenForm<Dialogs.LibraryForm>();
			TreeView tree = Reflect.Get<TreeView>(library, "tvList");
			ui.Run(() => Reflect.Call(library, "mniReadMusic_Click", null, EventArgs.Empty));
			// The music view gives one root node with the two artists, Xavier and Yvonne, under
			// it.
			Assert.True(ui.WaitFor(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count == 2));
			ui.Run(() =>
			{
				// No artist: the library's root node.
				TreeNode node = artist == null ? tree.Nodes[0] : tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == artist);
				// The selected node can differ from the checked one; checking Yvonne while Xavier
				// is selected and replacing yields only Bravo.
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == selected);
				node.Checked = true;
				// As above, the check is raised again as a mouse action.
				Reflect.Call(tree, "OnAfterCheck", new TreeViewEventArgs(node, TreeViewAction.ByMouse));
			});
			return library;
		}

		[Fact]
		public void TheLibraryReplacesTheSongsOrMakesANewPlaylist()
		{
			Select("Fresh");
			Dialogs.LibraryForm library = CheckInLibrary("Yvonne", "Xavier");
			// Replace leaves only the checked songs, whatever Fresh held from earlier tests.
			ui.Run(() => Reflect.Call(library, "mnuReplace_Click", null, EventArgs.Empty));
			Assert.True(ui.WaitFor(() => Songs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).SequenceEqual(new[] { "Bravo" })));

			library = CheckInLibrary("Xavier", "Xavier");
			// Copying by name makes a new playlist named after the checked artist.
			ui.Run(() => Reflect.Call(library, "mnuCopyName_Click", null, EventArgs.Empty));
			Assert.True(ui.WaitFor(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Any(p => p.Name == "Xavier")));
			Assert.True(ui.WaitFor(() => Songs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).SequenceEqual(new[] { "Alpha", "Delta" })));
		}

		[Fact]
		public void TheLibraryReadsBackToBackItemsWarnsWithoutASelectionAndTakesItsRoot()
		{
			Select("Fresh");
			Dialogs.LibraryForm library = CheckInLibrary(null, "Xavier");
			ui.Run(() => Reflect.Call(library, "mnuReplace_Click", null, EventArgs.Empty));
			// With the root checked, every song comes in, in the view file's order.
			Assert.True(ui.WaitFor(() => Songs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).SequenceEqual(new[] { "Alpha", "Delta", "Bravo" })));

			library = CheckInLibrary("Xavier", "Xavier");
			TreeView tree = Reflect.Get<TreeView>(library, "tvList");
			ui.TakeMessageBoxes();
			// Xavier is still checked, yet with no selected node the copy gives a warning instead.
			ui.Run(() => { tree.SelectedNode = null; Reflect.Get<MenuItem>(library, "mnuCopyName").PerformClick(); });
			Assert.True(ui.WaitFor(() => ui.MessageBoxes.Any(m => m.StartsWith("You forgot to select any songs"))));
			// The album view's file has no whitespace between its albums.
			ui.Run(() => Reflect.Call(library, "mniReadAlbum_Click", null, EventArgs.Empty));
			Assert.Equal(new[] { "First", "Second" }, ui.Run(() => tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
			ui.Run(() => library.Close());
		}

		[Fact]
		public void ThePlaylistManagersOkPicksAnExistingPlaylist()
		{
			File.WriteAllText(Path.Combine(Bin, "playlist.xml"), "<playlists><playlist n=\"Saved\" action=\"0\" type=\"new\"><seq/></playlist></playlists>");
			ToolBar toolBar = togo.Get<ToolBar>("toolBar");
			// Dropping the form's stored manager makes the toolbar button build a new one, which
			// reads the playlist file just written.
			ui.Run(() => togo.Form.GetType().GetField("playlistManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(togo.Form, null));
			// Posted, as the manager opens modally.
			ui.Post(() => Reflect.ClickToolBar(toolBar, toolBar.Buttons[0]));
			Dialogs.PlaylistManagerForm manager = ui.OpenForm<Dialogs.PlaylistManagerForm>();
			ui.Run(() =>
			{
				TreeView tree = Reflect.Get<TreeView>(manager, "playlistTreeView");
				tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "Saved");
				Reflect.Click(manager.Controls.OfType<Button>().First(b => b.Text == "OK"));
			});
			Assert.True(ui.WaitFor(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Any(p => p.Name == "Saved")));
		}

		[Fact]
		public void ThePlaylistManagerCreatesAPlaylist()
		{
			ToolBar toolBar = togo.Get<ToolBar>("toolBar");
			ui.Post(() => Reflect.ClickToolBar(toolBar, toolBar.Buttons[0]));
			Dialogs.PlaylistManagerForm manager = ui.OpenForm<Dialogs.PlaylistManagerForm>();
			// The first click only fills in the default name; the second creates the playlist.
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(manager, "newButton")));
			Assert.Equal("Tortavo 0", ui.Run(() => Reflect.Get<TextBox>(manager, "nameTextBox").Text));
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(manager, "newButton")));
			Assert.True(ui.WaitFor(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Any(p => p.Name == "Tortavo 0")));
			Assert.Contains("Tortavo 0", File.ReadAllText(Path.Combine(Bin, "playlist.xml")));
		}

		void CreateInManager(string name)
		{
			ToolBar toolBar = togo.Get<ToolBar>("toolBar");
			ui.Run(() => togo.Form.GetType().GetField("playlistManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(togo.Form, null));
			ui.Post(() => Reflect.ClickToolBar(toolBar, toolBar.Buttons[0]));
			Dialogs.PlaylistManagerForm manager = ui.OpenForm<Dialogs.PlaylistManagerForm>();
			ui.Run(() =>
			{
				Reflect.Get<TextBox>(manager, "nameTextBox").Text = name;
				Reflect.Click(Reflect.Get<Button>(manager, "newButton"));
			});
		}

		bool Listed(string name) { return ui.WaitFor(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Any(p => p.Name == name)); }

		[Fact]
		public void ThePlaylistManagerStoresAnyNameInItsFileAndHandsBackOnlyWhatItStored()
		{
			string file = Path.Combine(Bin, "playlist.xml");
			try
			{
				File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<playlists></playlists>");
				// The ampersand has to be stored escaped; GetAttribute below gives it back
				// unescaped.
				CreateInManager("Rock & Roll");
				Assert.True(Listed("Rock & Roll"));
				XmlDocument saved = new XmlDocument();
				saved.Load(file);
				Assert.Equal("Rock & Roll", ((XmlElement)saved.DocumentElement.FirstChild).GetAttribute("n"));
				// Without its file the new playlist can't be saved, so it isn't handed back.
				File.Delete(file);
				CreateInManager("Lost");
				// The failure is logged in the day's file, named by its two-digit month and day.
				Assert.True(ui.WaitFor(() => File.ReadAllText(Path.Combine(Bin, "Logs", "TortavoLog" + DateTime.Now.ToString("yyyyMMdd") + "_PPC.txt")).Contains("LoadData:")));
				File.WriteAllText(file, "<playlists></playlists>");
				CreateInManager("Solo");
				Assert.True(Listed("Solo"));
				Assert.False(ui.Run(() => Playlists.Items.Cast<Dialogs.PlaylistEntry>().Any(p => p.Name == "Lost")));
			}
			finally
			{
				// Leaves an empty playlist file for the tests that follow, whether or not the
				// asserts passed.
				File.WriteAllText(file, "<playlists></playlists>");
			}
		}

		[Fact]
		public void EncodingOptionsChangeTheDownloadSizes()
		{
			Select("Trip");
			Menu("encodingMenuItem");
			Dialogs.EncodingOptionsForm encoding = ui.OpenForm<Dialogs.EncodingOptionsForm>();
			ui.Run(() =>
			{
				Reflect.Get<TrackBar>(encoding, "qualityTrackBar").Value = 3;
				Reflect.Call(encoding, "saveButton_Click", null, EventArgs.Empty);
			});
			Assert.True(ui.WaitFor(() => togo.Get<PelreVia.AppConfig>("storage").Encode == 3));
			// Selecting another playlist and then Trip again reloads Trip's songs with the new
			// sizes.
			Select("Old");
			Select("Trip");
			// 64 kbps: 240 s make 1.83 MB.
			Assert.True(ui.WaitFor(() => Songs.Items.Count > 0 && Songs.Items[0].SubItems[5].Text == "1.83 MB"));
			ui.Post(() => togo.Get<MenuItem>("encodingMenuItem").PerformClick());
			encoding = ui.OpenForm<Dialogs.EncodingOptionsForm>();
			ui.Run(() =>
			{
				Reflect.Get<RadioButton>(encoding, "noEncodeRadioButton").Checked = true;
				Reflect.Call(encoding, "saveButton_Click", null, EventArgs.Empty);
			});
			// Encoding goes back to none, so other tests see sizes at the playlists' 128 kbps.
			Assert.True(ui.WaitFor(() => togo.Get<PelreVia.AppConfig>("storage").Encode == 0));
		}

		[Fact]
		public void LibraryOptionsAreSaved()
		{
			Menu("libraryConfigureMenuItem");
			Dialogs.LibraryConfigForm options = ui.OpenForm<Dialogs.LibraryConfigForm>();
			ui.Run(() =>
			{
				Reflect.Get<CheckBox>(options, "albumSongCheckBox").Checked = true;
				Reflect.Get<RadioButton>(options, "albumSongRadioButton").Checked = true;
				Reflect.Call(options, "saveButton_Click", null, EventArgs.Empty);
			});
			// A new AppConfig reads config.xml again, so the values checked are the saved ones.
			PelreVia.AppConfig saved = new PelreVia.AppConfig();
			Assert.True(saved.Album);
			Assert.Equal(2, saved.DefaultLibrary);
		}

		[Fact]
		public void ASettingsFileWithoutAnEncodingKeepsItsLibrary()
		{
			string file = Path.Combine(Bin, "Config", "config.xml"), saved = File.ReadAllText(file);
			try
			{
				// This file has neither StorageLocation nor Encode; Encode falls back to 1.
				File.WriteAllText(file, "<Config><Tortavo><DefaultLibrary>3</DefaultLibrary></Tortavo></Config>");
				PelreVia.AppConfig settings = new PelreVia.AppConfig();
				Assert.Equal(3, settings.DefaultLibrary);
				Assert.Equal(1, settings.Encode);
			}
			finally
			{
				// Puts back the fixture's settings, which point at the card.
				File.WriteAllText(file, saved);
			}
		}

		[Fact]
		public void RegistrationAndAboutStayUnregistered()
		{
			Menu("registrationMenuItem");
			InTheHand.Windows.Forms.RegistrationForm registration = ui.OpenForm<InTheHand.Windows.Forms.RegistrationForm>();
			// Closing with OK and some key still leaves regCode empty and the main form shown.
			ui.Run(() => { registration.Key = "ANY-KEY"; registration.DialogResult = DialogResult.OK; });
			Assert.True(ui.WaitFor(() => !registration.Visible));
			Assert.True(ui.Run(() => togo.Form.Visible));
			Assert.Equal("", new PelreVia.AppConfig().regCode);
			Menu("aboutMenuItem");
			Dialogs.AboutForm about = ui.OpenForm<Dialogs.AboutForm>();
			Assert.Contains("Demo", ui.Run(() => string.Join(" ", about.Controls.Cast<Control>().Select(c => c.Text))));
			ui.Run(() => about.Close());
		}

		[Fact]
		public void TheStoragePanelShowsTheCard()
		{
			ui.Run(() => togo.Get<MenuItem>("storageMenuItem").PerformClick());
			Assert.True(ui.Run(() => togo.Get<Panel>("storagePanel").Visible));
			// The 2 MB song on the card, at 1048576 bytes per MB.
			Assert.Equal("2.00", ui.Run(() => togo.Get<Label>("downloadedLabel").Text));
			ui.Run(() => Reflect.Click(togo.Get<Button>("closeButton")));
		}
	}
}
