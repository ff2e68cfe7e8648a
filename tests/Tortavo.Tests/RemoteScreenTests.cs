using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Tortavo.Tests
{
	/// <summary>The remote's screens and dialogs, against the running SyvoZo.</summary>
	[Collection("remote")]
	public class RemoteScreenTests
	{
		readonly RemoteSession remote;
		readonly UiThread ui;
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public RemoteScreenTests(RemoteFixture fixture)
		{
			remote = fixture.Remote;
			ui = remote.Ui;
		}

		T Control<T>(string name) { return remote.Control<T>(name); }

		void OpenMenu(string item) { ui.Post(() => Control<MenuItem>(item).PerformClick()); }

		ListBox NowPlaying { get { return Control<ListBox>("listBox1"); } }

		void EnsureLibrary()
		{
			// A library build can take up to two minutes, so it is skipped when both the server's
			// and the remote's music.xml already exist.
			if (File.Exists(remote.Server.PathOf("xml/music.xml")) && File.Exists(Path.Combine(Bin, "xml", "music.xml")))
				return;
			remote.ClearMessages();
			OpenMenu("menuItemLibrary");
			Assert.NotNull(remote.WaitForMessage("librarycomplete", 120000));
			Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(Bin, "xml", "playlist.xml")) && File.Exists(Path.Combine(Bin, "xml", "music.xml")), 20000));
			// The files can appear before they are fully written.
			Thread.Sleep(500);
		}

		[Fact]
		public void CheckingAnUnopenedArtistAppendsItsSongs()
		{
			EnsureLibrary();
			remote.Send("pl_add@Browsed");
			// The new playlist must be current on the server before songs are added to it.
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Browsed"));
			remote.ClearMessages();
			// An earlier library form must be gone, or OpenForm could return it.
			ui.WaitFor(() => !Application.OpenForms.OfType<TalvaTia.FormLibrary>().Any(f => f.Visible));
			Thread.Sleep(300);
			OpenMenu("menuItemAddMusic");
			TalvaTia.FormLibrary library = ui.OpenForm<TalvaTia.FormLibrary>();
			TreeView tree = Reflect.Get<TreeView>(library, "treeMusic");
			ui.Run(() => Control(library, "p_Load"));
			// The view's root holds the artists, each with its albums and songs still unbuilt.
			Assert.True(ui.WaitFor(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Cast<TreeNode>().Any(n => n.Text == "Xavier")));
			ui.Run(() =>
			{
				TreeNode xavier = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Xavier");
				// Another artist is selected than the one checked, so the append has to follow the
				// checks and not the selection.
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Yvonne");
				xavier.Checked = true;
				// Setting Checked from code raises AfterCheck with TreeViewAction.Unknown; calling
				// OnAfterCheck with ByMouse makes it look like a person's click.
				Reflect.Call(tree, "OnAfterCheck", new TreeViewEventArgs(xavier, TreeViewAction.ByMouse));
				Reflect.Get<MenuItem>(library, "menuItemAppend").PerformClick();
			});
			Assert.NotNull(remote.WaitForMessage("add@Alpha"));
			Assert.NotNull(remote.WaitForMessage("add@Charlie"));
			// Only Xavier's songs are sent, none of the selected Yvonne's.
			Assert.DoesNotContain(remote.Messages, m => m.StartsWith("add@") && !m.StartsWith("add@Alpha") && !m.StartsWith("add@Charlie"));
		}

		/// <summary>Opens the library on its default view and checks an artist as a person would.</summary>
		TalvaTia.FormLibrary CheckInLibrary(string artist, string selected)
		{
			// A library closed by the last step has left its modal loop first.
			ui.WaitFor(() => !Application.OpenForms.OfType<TalvaTia.FormLibrary>().Any(f => f.Visible));
			Thread.Sleep(300);
			OpenMenu("menuItemAddMusic");
			TalvaTia.FormLibrary library = ui.OpenForm<TalvaTia.FormLibrary>();
			TreeView tree = Reflect.Get<TreeView>(library, "treeMusic");
			ui.Run(() => Control(library, "p_Load"));
			Assert.True(ui.WaitFor(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count > 0));
			ui.Run(() =>
			{
				TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == artist);
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == selected);
				node.Checked = true;
				Reflect.Call(tree, "OnAfterCheck", new TreeViewEventArgs(node, TreeViewAction.ByMouse));
			});
			return library;
		}

		[Fact]
		public void TheLibraryReplacesThePlaylistOrMakesANewOne()
		{
			EnsureLibrary();
			remote.Send("pl_add@Replaced");
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Replaced"));
			remote.Send("add@1");
			// The playlist holds one song first, so the replace is seen to drop it: the result is
			// exactly Alpha, Charlie.
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Count == 1));
			TalvaTia.FormLibrary library = CheckInLibrary("Xavier", "Yvonne");
			remote.ClearMessages();
			ui.Run(() => Reflect.Get<MenuItem>(library, "menuItemReplace").PerformClick());
			Assert.NotNull(remote.WaitForMessage("add@Charlie"));
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Cast<string>().SequenceEqual(new[] { "Alpha", "Charlie" })));

			library = CheckInLibrary("Yvonne", "Yvonne");
			remote.ClearMessages();
			// The new playlist takes the name of the checked artist.
			ui.Run(() => Reflect.Get<MenuItem>(library, "menuItemMakeNewRoot1").PerformClick());
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Yvonne"));
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Cast<string>().SequenceEqual(new[] { "Bravo", "Delta" })));
		}

		[Fact]
		public void TheLibraryJumpsByLetterInTheVideoViewReadsBackToBackItemsAndTakesItsRoot()
		{
			EnsureLibrary();
			XmlDocument music = new XmlDocument();
			music.Load(Path.Combine(Bin, "xml", "music.xml"));
			// The album file reuses the library's own song elements.
			Func<string, string> song = title => music.SelectSingleNode("//s[@n='" + title + "']").OuterXml;
			string albums = Path.Combine(Bin, "xml", "Album.xml"), videos = Path.Combine(Bin, "xml", "video.xml");
			// Albums back to back; videos under A and X.
			File.WriteAllText(albums, "<music count=\"3\"><c n=\"Cherry\">" + song("Alpha") + "</c><c n=\"Coconut\">" + song("Bravo") +
				"</c><c n=\"Damson\">" + song("Charlie") + "</c></music>");
			File.WriteAllText(videos, "<video count=\"2\"><v n=\"Apple\" sz=\"900@\"/><v n=\"Xylophone\" sz=\"901@\"/></video>");
			try
			{
				remote.Send("pl_add@Everything");
				Assert.NotNull(remote.WaitForMessage("syncPlaylist@Everything"));
				ui.WaitFor(() => !Application.OpenForms.OfType<TalvaTia.FormLibrary>().Any(f => f.Visible));
				Thread.Sleep(300);
				OpenMenu("menuItemAddMusic");
				TalvaTia.FormLibrary library = ui.OpenForm<TalvaTia.FormLibrary>();
				TreeView tree = Reflect.Get<TreeView>(library, "treeMusic");
				ui.Run(() => Reflect.Call(library, "menuItemVideo_Click", null, EventArgs.Empty));
				// From the first node, the X jump lands on the first video under X.
				ui.Run(() => { tree.SelectedNode = tree.Nodes[0].Nodes[0]; Control(library, "p_xyz"); });
				Assert.Equal("Xylophone", ui.Run(() => tree.SelectedNode.Text));
				// Older message boxes are cleared so the check below sees only this warning.
				ui.TakeMessageBoxes();
				// No selection and nothing checked must give the warning instead of a new
				// playlist.
				ui.Run(() => { tree.SelectedNode = null; Reflect.Get<MenuItem>(library, "menuItemMakeNewRoot1").PerformClick(); });
				Assert.True(ui.WaitFor(() => ui.MessageBoxes.Any(m => m.StartsWith("You forgot to select any songs"))));
				ui.Run(() => Reflect.Call(library, "menuItemAlbumSong_Click", null, EventArgs.Empty));
				Assert.Equal(new[] { "Cherry", "Coconut", "Damson" }, ui.Run(() => tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
				ui.Run(() =>
				{
					tree.SelectedNode = tree.Nodes[0].Nodes[2];
					// Checking the root checks all three albums; the selected Damson alone would
					// give just Charlie.
					tree.Nodes[0].Checked = true;
					Reflect.Call(tree, "OnAfterCheck", new TreeViewEventArgs(tree.Nodes[0], TreeViewAction.ByMouse));
					Reflect.Get<MenuItem>(library, "menuItemReplace").PerformClick();
				});
				Assert.True(ui.WaitFor(() => NowPlaying.Items.Cast<string>().SequenceEqual(new[] { "Alpha", "Bravo", "Charlie" })));
			}
			finally
			{
				// Removed even on failure, so no other test sees these views.
				File.Delete(albums);
				File.Delete(videos);
			}
		}

		[Fact]
		public void ConnectOnStartupConnectsTheNextStartByItself()
		{
			CheckBox onStartup = Control<CheckBox>("checkBoxConnect");
			// Turned on here, and off by the one click at the end, so the option ends off whatever
			// its start.
			if (!ui.Run(() => onStartup.Checked))
				ui.Run(() => Reflect.Click(onStartup));
			Assert.True(Tortavo.AppConfig.Current.Connect);
			// A second session stands in for the next start; it must sync without being asked to
			// connect.
			using (RemoteSession second = new RemoteSession(remote.Server))
			{
				second.Send("syncplaylist@");
				Assert.NotNull(second.WaitForMessage("syncPlaylist@"));
			}
			ui.Run(() => Reflect.Click(onStartup));
			Assert.False(Tortavo.AppConfig.Current.Connect);
		}

		[Fact]
		public void AServerIsRemovedFromTheList()
		{
			ComboBox servers = Control<ComboBox>("comboBoxIP");
			// Saved with the extra server, so the removal has to rewrite the file.
			ui.Run(() => { servers.Items.Insert(0, "otherhost"); Reflect.Call(remote.Form, "saveAppData"); });
			ui.Run(() =>
			{
				// The removal entry is chosen first, then the server, as a person would.
				servers.SelectedIndex = servers.Items.IndexOf("<remove server>");
				servers.SelectedIndex = servers.Items.IndexOf("otherhost");
				Reflect.Click(Control<Button>("buttonRemove"));
			});
			Assert.DoesNotContain("otherhost", ui.Run(() => servers.Items.Cast<object>().Select(o => o.ToString()).ToArray()));
			Assert.Equal("localhost", ui.Run(() => servers.Text));
			// The next start lists the servers as they are now.
			Assert.DoesNotContain("otherhost", File.ReadAllText(Path.Combine(Bin, "Tortavo.xml"), System.Text.Encoding.Unicode));
		}

		/// <summary>
		/// Clicks the control held in the named field of the form.
		/// </summary>
		static void Control(Form form, string pictureBox) { Reflect.Click(Reflect.Get<Control>(form, pictureBox)); }

		[Fact]
		public void ThePlaylistManagerCreatesRenamesDeletesAndSelects()
		{
			EnsureLibrary();
			OpenMenu("menuItemManagePL");
			TalvaTia.FormPlaylist manager = ui.OpenForm<TalvaTia.FormPlaylist>();
			TreeView tree = Reflect.Get<TreeView>(manager, "playlistTreeView");
			Assert.True(ui.WaitFor(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text == "Road trip")));
			remote.ClearMessages();
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(manager, "newButton")));
			// The first click only proposes the name; the second creates the playlist.
			Assert.Equal("Tortavo 0", ui.Run(() => Reflect.Get<TextBox>(manager, "nameTextBox").Text));
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(manager, "newButton")));
			// The server makes it the current playlist, and the library opens to fill it.
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Tortavo 0"));
			TalvaTia.FormLibrary library = ui.OpenForm<TalvaTia.FormLibrary>();
			ui.Run(() => Reflect.ClickToolBar(Reflect.Get<ToolBar>(library, "toolBar1"), Reflect.Get<ToolBarButton>(library, "toolBarButtonNowPlaying")));
			Assert.Equal("NowPlaying", library.DialogResultToolbar);

			OpenMenu("menuItemManagePL");
			manager = ui.OpenForm<TalvaTia.FormPlaylist>();
			tree = Reflect.Get<TreeView>(manager, "playlistTreeView");
			Assert.True(ui.WaitFor(() => tree.Nodes.Cast<TreeNode>().Any(n => n.Text == "Tortavo 0")));
			remote.ClearMessages();
			ui.Run(() =>
			{
				tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "Road trip");
				Reflect.Click(Reflect.Get<Button>(manager, "okButton"));
			});
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Road trip"));
			Assert.True(ui.WaitFor(() => Control<Control>("lbPlaylist").Text == "Road trip"));
		}

		[Fact]
		public void TheManagersRenameAndDeleteReachTheServer()
		{
			remote.Send("pl_add@Old name");
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Old name"));
			string file = Path.Combine(Bin, "xml", "playlist.xml");
			Directory.CreateDirectory(Path.Combine(Bin, "xml"));
			// Kept to write back at the end; when there was none, the test's file stays.
			string kept = File.Exists(file) ? File.ReadAllText(file) : null;
			File.WriteAllText(file, "<playlists><playlist name=\"Old name\"/></playlists>");
			TalvaTia.FormPlaylist manager = null;
			TreeView tree = null;
			string sent = null;
			// Each open reads the list again, as the remote's menu does.
			Action open = () => ui.Run(() =>
			{
				if (manager != null)
					manager.Close();
				manager = new TalvaTia.FormPlaylist("");
				// The message is captured here and not sent to the server.
				manager.OnSendText += (sender, e) => sent = ((TalvaTia.FormPlaylist)sender).msg;
				manager.Show();
				tree = Reflect.Get<TreeView>(manager, "playlistTreeView");
			});
			open();
			ui.Run(() =>
			{
				tree.SelectedNode = tree.Nodes[0];
				Reflect.Get<TextBox>(manager, "nameTextBox").Text = "New name";
				Reflect.Click(Reflect.Get<Button>(manager, "renameButton"));
			});
			Assert.Equal("pl_rename@Old name@New name", sent);
			open();
			// Reopening reads playlist.xml, so the new name shows that the rename was written
			// there.
			Assert.Equal(new[] { "New name" }, ui.Run(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
			ui.Run(() => { tree.SelectedNode = tree.Nodes[0]; Reflect.Click(Reflect.Get<Button>(manager, "deleteButton")); });
			Assert.Equal("pl_delete@New name", sent);
			open();
			Assert.Equal(0, ui.Run(() => tree.Nodes.Count));
			ui.Run(() => manager.Close());
			if (kept != null)
				File.WriteAllText(file, kept);
		}

		[Fact]
		public void LibraryOptionsAreSaved()
		{
			Tortavo.FormLibraryConfig options = ui.Run(() => { var form = new Tortavo.FormLibraryConfig(); form.Show(); return form; });
			ui.Run(() =>
			{
				CheckBox[] views = Reflect.Get<CheckBox[]>(options, "viewCheckBoxes");
				RadioButton[] defaults = Reflect.Get<RadioButton[]>(options, "defaultRadioButtons");
				foreach (CheckBox view in views)
					view.Checked = false;
				// Every view is unchecked, yet Video ends on: choosing it as default turns its
				// view on. Its index 3 is saved as DefaultLibrary 4 (AUTOLOAD.VIDEO).
				defaults[3].Checked = true;
				Reflect.Click(defaults[3]);
				Reflect.Get<CheckBox>(options, "autoLoadCheckBox").Checked = true;
				Reflect.Click(Reflect.Get<Button>(options, "saveButton"));
			});
			Assert.True(Tortavo.AppConfig.Current.Video);
			Assert.False(Tortavo.AppConfig.Current.ArtistAlbum);
			Assert.Equal((int)Tortavo.AUTOLOAD.VIDEO, Tortavo.AppConfig.Current.DefaultLibrary);
			Assert.True(Tortavo.AppConfig.Current.AutoLoad);
			Assert.Contains("<DefaultLibrary>4</DefaultLibrary>", File.ReadAllText(Path.Combine(Bin, "Tortavo.xml"), System.Text.Encoding.Unicode));
			// Puts back the options the other tests expect.
			Tortavo.AppConfig.Current.ArtistAlbum = true;
			Tortavo.AppConfig.Current.Video = false;
			Tortavo.AppConfig.Current.AutoLoad = false;
			Tortavo.AppConfig.Current.DefaultLibrary = 1;
			Tortavo.AppConfig.Current.Save();
		}

		[Fact]
		public void RegistrationAndAboutStayUnregistered()
		{
			string before = Tortavo.AppConfig.Current.RegCode;
			OpenMenu("menuItemReg");
			InTheHand.Windows.Forms.RegistrationForm registration = ui.OpenForm<InTheHand.Windows.Forms.RegistrationForm>();
			// Any key is taken by the dialog; the stored code must not change.
			ui.Run(() => { registration.Key = "ANY-KEY-1234"; registration.DialogResult = DialogResult.OK; });
			Assert.True(ui.WaitFor(() => !registration.Visible));
			Assert.Equal(before, Tortavo.AppConfig.Current.RegCode);
			Assert.DoesNotContain(ui.TakeMessageBoxes(), t => t.StartsWith("Thank you"));

			OpenMenu("menuItemAbout");
			TalvaTia.FormAbout about = ui.OpenForm<TalvaTia.FormAbout>();
			Assert.Equal("Demo Version", ui.Run(() => Reflect.Get<Label>(about, "labelReg").Text));
			bool debugger = Tortavo.AppConfig.Current.Debugger;
			ui.Run(() => Reflect.Click(Reflect.Get<CheckBox>(about, "checkBox1")));
			Assert.Equal(!debugger, Tortavo.AppConfig.Current.Debugger);
			// The second click puts the Debugger setting back.
			ui.Run(() => { Reflect.Click(Reflect.Get<CheckBox>(about, "checkBox1")); about.Close(); });
		}

		[Fact]
		public void MarqueeOnAndOffSetTheirState()
		{
			MenuItem on = Control<MenuItem>("menuItemMarqueeOn"), off = Control<MenuItem>("menuItemMarqueeOff");
			// Two clicks on Off leave it off: the two items act as a pair, not as a toggle.
			ui.Run(() => { off.PerformClick(); off.PerformClick(); });
			Assert.False(ui.Run(() => on.Checked));
			Assert.True(ui.Run(() => off.Checked));
			Assert.False(Tortavo.AppConfig.Current.Marquee);
			ui.Run(() => { on.PerformClick(); on.PerformClick(); });
			Assert.True(ui.Run(() => on.Checked && !off.Checked));
			Assert.True(Tortavo.AppConfig.Current.Marquee);
		}

		[Fact]
		public void ShuffleAndLoopToggleAndAreKept()
		{
			MenuItem shuffle = Control<MenuItem>("menuItemShuffle"), loop = Control<MenuItem>("menuItemLoop");
			bool wasShuffle = ui.Run(() => shuffle.Checked), wasLoop = ui.Run(() => loop.Checked);
			ui.Run(() => { shuffle.PerformClick(); loop.PerformClick(); });
			Assert.Equal(!wasShuffle, ui.Run(() => shuffle.Checked));
			Assert.Equal(!wasLoop, ui.Run(() => loop.Checked));
			Assert.Equal(!wasShuffle, Tortavo.AppConfig.Current.Shuffle);
			// The second pair of clicks restores both settings.
			ui.Run(() => { shuffle.PerformClick(); loop.PerformClick(); });
			Assert.Equal(wasShuffle, ui.Run(() => shuffle.Checked));
		}

		[Fact]
		public void TrackInfoShowsTheTagsLyricsAndArt()
		{
			Assert.True(remote.SelectRoadTrip());
			ui.Run(() => NowPlaying.SelectedIndex = 0);
			remote.ClearMessages();
			remote.Send("sendInfoPos@0");
			TalvaTia.FormInfo info = ui.OpenForm<TalvaTia.FormInfo>();
			Assert.True(ui.WaitFor(() => info.Visible && info.p_AlbumArt.Image != null));
			Assert.True(ui.WaitFor(() => Reflect.ShowsItsImage(info.p_AlbumArt)));
			Assert.Equal("la la", ui.Run(() => info.textBoxLyrics.Text));
			Assert.Equal("Xavier", ui.Run(() => info.labelArtist.Text));
			// The tag after the lyrics is listed too.
			Assert.Contains("WM/TrackNumber", ui.Run(() => info.listBoxInfo.Items.Cast<object>().Select(o => o.ToString()).ToArray()));
			ui.Run(() => info.Close());
		}

		[Fact]
		public void PlayingShowsAlbumArtInfoAndLyricsOnTheMainScreen()
		{
			Assert.True(remote.SelectRoadTrip());
			remote.ClearMessages();
			remote.Send("playNow@0");
			Assert.NotNull(remote.WaitForMessage("extendedInfo@"));
			// The art only counts as shown once its panel and tab are in front.
			ui.Run(() => { Control<Panel>("panelPlaylist").BringToFront(); Control<TabControl>("tabControl1").SelectedTab = Control<TabPage>("TabAlbum"); remote.Form.BringToFront(); });
			PictureBox art = Control<PictureBox>("p_AlbumArt");
			Assert.True(ui.WaitFor(() => art.Image != null && Reflect.ShowsItsImage(art)));
			Assert.True(ui.WaitFor(() => Control<TextBox>("textBoxLyrics").Text == "la la"));
			Assert.Contains("WM/TrackNumber", ui.Run(() => Control<ListBox>("listBoxInfo").Items.Cast<object>().Select(o => o.ToString()).ToArray()));
		}

		[Fact]
		public void TheSliderSeeksAndShowsTheElapsedTime()
		{
			Assert.True(remote.SelectRoadTrip());
			remote.ClearMessages();
			remote.Send("playNow@1");
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsPlaying@200@Bravo"));
			TalvaTia.Slider slider = Control<TalvaTia.Slider>("mySlider");
			PictureBox grabber = Reflect.Get<PictureBox>(slider, "_Grabber");
			remote.ClearMessages();
			ui.Run(() =>
			{
				Reflect.Call(slider, "_Grabber_MouseDown", grabber, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				// Drags the grabber 60 px to the right through its own mouse handlers.
				Reflect.Call(slider, "_Grabber_MouseMove", grabber, new MouseEventArgs(MouseButtons.Left, 0, 60, 0, 0));
				Reflect.Call(slider, "_Grabber_MouseUp", grabber, new MouseEventArgs(MouseButtons.Left, 1, 60, 0, 0));
			});
			string state = remote.WaitForMessage("playstate@wmppsPlaying@200@Bravo");
			Assert.NotNull(state);
			// Field 4 of the play state message is the position, in seconds.
			Assert.True(double.Parse(state.Split('@')[4]) > 10);
			Assert.True(ui.WaitFor(() => Control<Control>("lbTime").Text != "mm:ss"));
			// Stopped so later tests do not start with a song playing.
			remote.Send("stop");
		}

		[Fact]
		public void UpDownRemoveAndClearKeepBothListsInStep()
		{
			EnsureLibrary();
			remote.Send("pl_add@Edit");
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Edit"));
			remote.ClearMessages();
			foreach (int id in new[] { 0, 1, 2 })
				remote.Send("add@" + id);
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Count == 3));
			string[] order = ui.Run(() => NowPlaying.Items.Cast<string>().ToArray());
			ToolBar toolBar = Control<ToolBar>("toolBar1");
			Action<string> click = button => Reflect.ClickToolBar(toolBar, Control<ToolBarButton>(button));
			// From [a, b, c] with a selected: Down gives [b, a, c], Up [a, b, c], Down [b, a, c].
			ui.Run(() => { click("toolBarButtonPlaylist"); NowPlaying.SelectedIndex = 0; click("toolBarButtonDown"); click("toolBarButtonUp"); click("toolBarButtonDown"); });
			string[] moved = ui.Run(() => NowPlaying.Items.Cast<string>().ToArray());
			Assert.Equal(new[] { order[1], order[0], order[2] }, moved);
			// With Loop on, Next still wraps from the last song, but Down is off there.
			MenuItem loop = Control<MenuItem>("menuItemLoop");
			ui.Run(() => { if (!loop.Checked) loop.PerformClick(); NowPlaying.SelectedIndex = 2; });
			// On the last song Next stays on with Loop, while Down is off.
			Assert.True(ui.Run(() => Reflect.Get<bool>(remote.Form, "bNext") && !Control<ToolBarButton>("toolBarButtonDown").Enabled));
			// Loop is turned off again before the list is changed.
			ui.Run(() => loop.PerformClick());
			// Removing index 2 drops order[2] and leaves [order[1], order[0]].
			ui.Run(() => { NowPlaying.SelectedIndex = 2; click("toolBarButtonRemove"); });
			// Refresh brings the server's list, which must match the remote's.
			remote.ClearMessages();
			ui.Run(() => Control<MenuItem>("menuItemRefresh").PerformClick());
			Assert.NotNull(remote.WaitForMessage("add@" + order[0]));
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Cast<string>().SequenceEqual(new[] { order[1], order[0] })));
			ui.Run(() => Reflect.Call(remote.Form, "newMe"));
			remote.ClearMessages();
			ui.Run(() => Control<MenuItem>("menuItemRefresh").PerformClick());
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@Edit"));
			// A count of zero cannot be waited for, so late adds are given time to arrive first.
			Thread.Sleep(500);
			Assert.Equal(0, ui.Run(() => NowPlaying.Items.Count));
		}

		[Fact]
		public void ReconnectingUploadsTheErrorLog()
		{
			ui.Run(() => Reflect.Click(Control<Control>("p_Disconnect")));
			// The client notices the closed connection before it connects again.
			Thread.Sleep(2000);
			// The appended line has to turn up in the server's log after the reconnect.
			File.AppendAllText(Path.Combine(Bin, "TortavoLog.log"), "remote error line for upload\r\n");
			remote.ClearMessages();
			ui.Run(() => Reflect.Click(Control<Control>("p_Connect")));
			Assert.NotNull(remote.WaitForMessage("syncPlaylist@"));
			Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(remote.Server.PathOf("TortavoServer.log")).Contains("remote error line for upload"), 10000));
		}
	}
}
