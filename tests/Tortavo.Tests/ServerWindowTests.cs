extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ServerData = server::SyvoZo.ServerData;
using ServerForm = server::SyvoZo.FormMain;

namespace Tortavo.Tests
{
	/// <summary>
	/// SyvoZo's main window in this process, its settings in a folder of their own, and the
	/// remote's client (LanleVo) connected to it.
	/// </summary>
	public sealed class ServerWindowFixture : IDisposable
	{
		public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		public readonly UiThread Ui = UiThread.Current;
		public readonly ServerForm Form;
		public readonly string Folder;
		public readonly int Port;
		public readonly LanleVo.Sockets.SocketManager Client = new LanleVo.Sockets.SocketManager();
		private readonly System.Collections.Generic.List<string> received = new System.Collections.Generic.List<string>();

		public ServerWindowFixture()
		{
			// A folder unique to this run, so settings written by the tests never touch another
			// run's files.
			Folder = Path.Combine(Path.GetTempPath(), "syvozo-window-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Port = Net.FreePort();
			// A settings file holding only the port, so the window listens on a free port.
			File.WriteAllText(Path.Combine(Folder, "Tortavo.xml"), "<Tortavo><server port=\"" + Port + "\"/></Tortavo>");
			// The server reads and writes Tortavo.xml in the current directory, which the dialog
			// tests check in Folder.
			Directory.SetCurrentDirectory(Folder);
			// The player's catalogue comes from the file that WMP_CATALOGUE names.
			Environment.SetEnvironmentVariable("WMP_CATALOGUE", Catalogue.Write(Folder, 0));
			Directory.CreateDirectory(Path.Combine(Bin, "xml"));
			// An existing library with songs 1 to 3, so the window does not take the first-start
			// path that opens the options first.
			File.WriteAllText(Path.Combine(Bin, "xml", "servermusic.xml"),
				"<music><s id=\"1\" p=\"" + Folder + "/a.mp3\"/><s id=\"2\" p=\"" + Folder + "/b.mp3\"/><s id=\"3\" p=\"" + Folder + "/c.mp3\"/></music>");
			Form = Ui.Run(() => { ServerForm form = new ServerForm(); form.Show(); return form; });
			// Connecting before the listener is up would fail, so this waits for it.
			Ui.WaitFor(() => Net.Listening(Port));
			Client.MessageReceived += (sender, e) => { lock (received) received.Add(e.SocketMsg); };
			Client.Connect(1, "localhost", Port.ToString());
			// A Version round trip confirms the link before any test runs.
			Send("Version");
			WaitFor("Version@");
		}

		public void Send(string text) { Client.SendText(text); }

		public string WaitFor(string prefix)
		{
			string found = null;
			// Messages are not removed here; the same one is found again until Clear. After a
			// timeout, null is returned.
			Ui.WaitFor(() => { lock (received) return (found = received.FirstOrDefault(m => m.StartsWith(prefix))) != null; });
			return found;
		}

		public void Clear() { lock (received) received.Clear(); }

		public T Get<T>(string name) { return Reflect.Get<T>(Form, name); }

		public void Dispose()
		{
			Client.Disconnect();
			Ui.Run(() => Form.Close());
		}
	}

	[CollectionDefinition("server window")]
	public class ServerWindowCollection : ICollectionFixture<ServerWindowFixture> { }

	[Collection("server window")]
	public class ServerWindowTests
	{
		readonly ServerWindowFixture server;
		readonly UiThread ui;

		public ServerWindowTests(ServerWindowFixture fixture)
		{
			server = fixture;
			ui = fixture.Ui;
		}

		WRAPWMPLib.IWMPPlayer4 Player { get { return ((WRAPWMPLib.IWMPWrapper)Reflect.Get(server.Form, "wrapper")).player; } }

		ListBox NowPlaying { get { return server.Get<ListBox>("CurrentPlayList"); } }

		void Toolbar(int index)
		{
			ToolBar toolBar = server.Get<ToolBar>("toolBar1");
			// Posted, so a button that opens a dialog does not hold the test thread; the dialog is
			// then found with OpenForm.
			ui.Post(() => Reflect.ClickToolBar(toolBar, toolBar.Buttons[index]));
		}

		/// <summary>A fresh playlist on the server holding the three catalogue songs, added as the remote adds them.</summary>
		void NewPlaylistOfThree(string name)
		{
			server.Clear();
			server.Send("pl_add@" + name);
			Assert.True(ui.WaitFor(() => server.Get<TextBox>("txtCurrentPlaylist").Text == name));
			for (int id = 1; id <= 3; id++)
				server.Send("add@" + id);
			// Both the player's playlist and the now playing box must hold the three songs, since
			// they are updated separately.
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.count == 3 && NowPlaying.Items.Count == 3));
		}

		[Fact]
		public void AddingSongsFillsThePlayerAndTellsTheRemote()
		{
			NewPlaylistOfThree("Added");
			Assert.NotNull(server.WaitFor("add@Charlie"));
			Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, NowPlaying.Items.Cast<string>());
		}

		[Fact]
		public void UpDownRemoveAndClearEditBothLists()
		{
			NewPlaylistOfThree("Edited");
			// Alpha moves from 0 to 1: Bravo, Alpha, Charlie.
			server.Send("down@0");
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.get_item(1).name == "Alpha" && (string)NowPlaying.Items[1] == "Alpha"));
			// Charlie moves from 2 to 1: Bravo, Charlie, Alpha.
			server.Send("up@2");
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.get_item(1).name == "Charlie" && (string)NowPlaying.Items[1] == "Charlie"));
			server.Send("remove@0");
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.count == 2 && NowPlaying.Items.Count == 2));
			server.Send("removeall@0");
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.count == 0 && NowPlaying.Items.Count == 0));
		}

		[Fact]
		public void PlaylistsAreAddedRenamedAndDeleted()
		{
			server.Send("pl_add@Mine");
			// getByName returns a collection: 1 means exactly one playlist of that name, and 0
			// means none.
			Assert.True(ui.WaitFor(() => Player.playlistCollection.getByName("Mine").count == 1));
			server.Send("pl_rename@Mine@Ours");
			Assert.True(ui.WaitFor(() => Player.playlistCollection.getByName("Ours").count == 1));
			server.Send("pl_delete@Ours");
			Assert.True(ui.WaitFor(() => Player.playlistCollection.getByName("Ours").count == 0));
		}

		[Fact]
		public void SelectingAPlaylistSyncsItToTheRemote()
		{
			server.Clear();
			server.Send("pl_select@Road trip");
			Assert.NotNull(server.WaitFor("syncPlaylist@Road trip"));
			Assert.NotNull(server.WaitFor("add@Bravo"));
			Assert.True(ui.WaitFor(() => NowPlaying.Items.Count == 2));
			// Looked up without selecting it, a playlist is found by its name; the box of playlists
			// marks the current one, wherever it stands.
			server.Send("pl_add@Later");
			Assert.True(ui.WaitFor(() => Player.playlistCollection.getByName("Later").count == 1));
			server.Send("pl_select@Road trip");
			Assert.True(ui.WaitFor(() => Player.currentPlaylist.name == "Road trip"));
			Assert.Equal("Later", ui.Run(() => Reflect.Get<server::SyvoZo.Playlist>(server.Form, "playlist").getPlaylistByName("Later").name));
			// A new Playlist over a fresh box, so the marking is checked apart from the window's
			// own box.
			ComboBox box = new ComboBox();
			server::SyvoZo.Playlist playlists = new server::SyvoZo.Playlist(Player, box);
			ui.Run(() => { playlists.fillCollection(); playlists.fillCollection2(); });
			Assert.Equal("Road trip", ui.Run(() => (string)box.SelectedItem));
		}

		[Fact]
		public void VolumeSeekShuffleLoopAndFullScreenReachThePlayer()
		{
			NewPlaylistOfThree("Settings");
			server.Send("volume@77");
			server.Send("shuffle@True");
			server.Send("loop@True");
			server.Send("fullscreen");
			// The commands are handled asynchronously, so all four results are awaited together.
			Assert.True(ui.WaitFor(() => Player.settings.volume == 77 && Player.settings.getMode("shuffle") && Player.settings.getMode("loop") && Player.fullScreen));
			server.Send("shuffle@False");
			server.Send("loop@False");
			// The second fullscreen toggles it off again.
			server.Send("fullscreen");
			server.Send("playNow@1");
			Assert.NotNull(server.WaitFor("playstate@wmppsPlaying@200@Bravo"));
			server.Clear();
			server.Send("currentPosition@42");
			// The position, 42, comes after the title in the play state.
			Assert.NotNull(server.WaitFor("playstate@wmppsPlaying@200@Bravo - Yvonne - Second@42@"));
			Assert.False(Player.settings.getMode("shuffle") || Player.fullScreen);
			server.Send("stop");
		}

		[Fact]
		public void TrackInfoSendsTheTagsAndTheAlbumArt()
		{
			NewPlaylistOfThree("Info");
			server.Clear();
			server.Send("sendInfoPos@0");
			string info = server.WaitFor("MyformInfoextendedInfo@");
			Assert.Contains("Author^Xavier^", info);
			Assert.Contains("WM/Lyrics^la la^", info);
			string image = server.WaitFor("MyformInfoImage@");
			// The part after the prefix is the image in base64.
			Assert.NotEmpty(Convert.FromBase64String(image.Substring("MyformInfoImage@".Length)));
		}

		[Fact]
		public void RegistrationDataIsKeptButTheServerStaysUnregistered()
		{
			server.Send("UnLoop@SOME-CODE@Someone");
			Assert.True(ui.WaitFor(() => ServerData.Current.RegCode == "SOME-CODE" && ServerData.Current.OwnerName == "Someone"));
			Assert.Contains("SOME-CODE", File.ReadAllText(Path.Combine(server.Folder, "Tortavo.xml"), System.Text.Encoding.Unicode));
			ui.Post(() => server.Get<MenuItem>("menuItemAbout").PerformClick());
			Form about = ui.OpenForm<server::SyvoZo.FormAbout>();
			Assert.Equal("Demo Version", ui.Run(() => Reflect.Get<Label>(about, "labelReg").Text));
			ui.Run(() => about.Close());
		}

		[Fact]
		public void ClickingASongInTheNowPlayingListTellsTheRemote()
		{
			NewPlaylistOfThree("Clicked");
			server.Clear();
			ui.Run(() => NowPlaying.SelectedIndex = 2);
			Assert.NotNull(server.WaitFor("currentMedia1@2@"));
		}

		[Fact]
		public void TheToolbarStopsAndRestartsListening()
		{
			ToolBar toolBar = server.Get<ToolBar>("toolBar1");
			// Pushed is set before the click, since the handler acts on the button's new state.
			ui.Run(() => { toolBar.Buttons[0].Pushed = false; Reflect.ClickToolBar(toolBar, toolBar.Buttons[0]); });
			Assert.True(ui.WaitFor(() => !Net.Listening(server.Port)));
			Assert.True(ui.WaitFor(() => server.Get<StatusBarPanel>("statusBarPanel3").Text == "Stopped listening"));
			ui.Run(() => { toolBar.Buttons[0].Pushed = true; Reflect.ClickToolBar(toolBar, toolBar.Buttons[0]); });
			Assert.True(ui.WaitFor(() => Net.Listening(server.Port)));
			// The client notices the dropped connection before it connects again.
			System.Threading.Thread.Sleep(2000);
			server.Client.Connect(1, "localhost", server.Port.ToString());
		}

		[Fact]
		public void TheMediaLibraryButtonOpensTheFullPlayer()
		{
			Toolbar(5);
			Form full = null;
			Assert.True(ui.WaitFor(() => (full = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text.StartsWith("Media Player"))) != null));
			Assert.Equal(9, ui.Run(() => full.Controls.OfType<ListBox>().Single().Items.Count));
			ui.Run(() => full.Close());
		}

		[Fact]
		public void TheSplashHidesByItsLink()
		{
			server::SyvoZo.SplashForm splash = ui.Run(() => { var form = new server::SyvoZo.SplashForm(new System.Drawing.Bitmap(112, 80)); form.Show(); return form; });
			ui.Run(() =>
			{
				LinkLabel link = splash.Controls.OfType<LinkLabel>().Single();
				// The link must be the control on top at that point, so a click there reaches it.
				Assert.Same(link, splash.GetChildAtPoint(new System.Drawing.Point(link.Left + 5, link.Top + 5)));
				Reflect.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
			});
			Assert.False(ui.Run(() => splash.Visible));
			ui.Run(() => splash.Close());
		}

		[Fact]
		public void HelpHandsTheGuideToTheSystemsOpener()
		{
			string opener = Path.Combine(server.Folder, "opener");
			Directory.CreateDirectory(opener);
			string log = Path.Combine(opener, "opened.log");
			File.WriteAllText(Path.Combine(opener, "xdg-open"), "#!/bin/sh\necho \"$@\" >> '" + log + "'\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(opener, "xdg-open")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", opener + ":" + path);
			try
			{
				ui.Run(() => server.Get<MenuItem>("menuItemContents").PerformClick());
				Assert.True(ui.WaitFor(() => File.Exists(log)));
				Assert.Equal("http://www.vendor.example/RemoteUserGuide.aspx", File.ReadAllText(log).Trim());
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		[Fact]
		public void TheTrayMenuHidesAndShowsTheWindow()
		{
			MenuItem restore = server.Get<MenuItem>("menuItemRestore");
			ui.Run(() => restore.PerformClick());
			Assert.False(ui.Run(() => server.Form.Visible));
			// While the window is hidden, the item reads "Show".
			Assert.Equal("Show", ui.Run(() => restore.Text));
			ui.Run(() => restore.PerformClick());
			Assert.True(ui.Run(() => server.Form.Visible));
		}

		[Fact]
		public void TheOptionsButtonOpensTheOptions()
		{
			Toolbar(4);
			Form options = ui.OpenForm<server::SyvoZo.FormConfig>();
			Assert.Equal(server.Port.ToString(), ui.Run(() => Reflect.Get<TextBox>(options, "textPort").Text));
			ui.Run(() => options.Close());

			// A first start (no library yet) opens the options before the window; a port changed
			// later in that session moves the listener too.
			string library = Path.Combine(ServerWindowFixture.Bin, "xml", "servermusic.xml");
			string kept = File.ReadAllText(library);
			File.Delete(library);
			ServerForm firstRun = null;
			Action<int> choosePort = port =>
			{
				Form dialog = ui.OpenForm<server::SyvoZo.FormConfig>();
				ui.Run(() => { Reflect.Get<TextBox>(dialog, "textPort").Text = port.ToString(); Reflect.Click(Reflect.Get<Button>(dialog, "buttonOK")); });
				Assert.True(ui.WaitFor(() => Net.Listening(port)));
			};
			try
			{
				// Posted, as the first start waits on the options dialog that choosePort fills in.
				ui.Post(() => { firstRun = new ServerForm(); firstRun.Show(); });
				choosePort(Net.FreePort());
				ui.Post(() => Reflect.Get<MenuItem>(firstRun, "menuItemOptions").PerformClick());
				choosePort(Net.FreePort());
			}
			finally
			{
				File.WriteAllText(library, kept);
				// The fixture's port is saved back, so Tortavo.xml again matches the listener the
				// other tests use.
				ui.Run(() => { firstRun.Close(); ServerData.Current.Port = server.Port; ServerData.Current.save(); });
			}
		}
	}
}
