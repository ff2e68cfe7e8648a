using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Tortavo.Tests
{
	/// <summary>A running SyvoZo with the remote connected to it, shared by the remote's jobs.</summary>
	public sealed class RemoteFixture : IDisposable
	{
		public readonly ServerProcess Server;
		public readonly RemoteSession Remote;
		public readonly bool SyncedOnConnect;

		public RemoteFixture()
		{
			Server = new ServerProcess();
			Remote = new RemoteSession(Server);
			Remote.Connect();
			// Read once here, right after connecting, because each test clears the messages and
			// would miss the sync that follows the connection.
			SyncedOnConnect = Remote.WaitForMessage("syncPlaylist@") != null;
		}

		public void Dispose()
		{
			Remote.Dispose();
			Server.Dispose();
		}
	}

	[CollectionDefinition("remote")]
	public class RemoteCollection : ICollectionFixture<RemoteFixture> { }

	[Collection("remote")]
	public class RemoteTests
	{
		readonly RemoteSession remote;
		readonly ServerProcess server;
		readonly RemoteFixture fixture;
		/// <summary>
		/// The remote's working folder; downloaded library files land under its xml folder.
		/// </summary>
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public RemoteTests(RemoteFixture fixture)
		{
			this.fixture = fixture;
			remote = fixture.Remote;
			server = fixture.Server;
		}

		void Click(string control) { remote.Ui.Run(() => Reflect.Click(remote.Control<Control>(control))); }

		/// <summary>
		/// Posted rather than run, so the test thread is not held while the menu's handler works;
		/// results are awaited through the remote's messages instead.
		/// </summary>
		void Menu(string item) { remote.Ui.Post(() => remote.Control<MenuItem>(item).PerformClick()); }

		[Fact]
		public void ConnectingKeepsTheServerAndSyncsTheNowPlayingList()
		{
			Assert.True(fixture.SyncedOnConnect);
			Assert.Contains("localhost", Tortavo.AppConfig.Current.ServerName);
			Assert.Equal(server.Port.ToString(), Tortavo.AppConfig.Current.Port);
		}

		[Fact]
		public void CreatingTheLibraryOnThePcDownloadsItsFiles()
		{
			Tortavo.AppConfig.Current.Album = true;
			Tortavo.AppConfig.Current.Genre = true;
			Tortavo.AppConfig.Current.Video = true;
			remote.ClearMessages();
			Menu("menuItemLibrary");
			Assert.NotNull(remote.WaitForMessage("librarycomplete", 120000));
			foreach (string name in new[] { "music.xml", "Album.xml", "Genre.xml", "video.xml" })
			{
				string local = Path.Combine(Bin, "xml", name);
				// The message can come before a copy is fully on disk, so this waits for the
				// server file's length before the bytes are compared.
				Assert.True(remote.Ui.WaitFor(() => File.Exists(local) && new FileInfo(local).Length == new FileInfo(server.PathOf("xml/" + name)).Length), name);
				Assert.Equal(File.ReadAllBytes(server.PathOf("xml/" + name)), File.ReadAllBytes(local));
			}
			XmlDocument music = new XmlDocument();
			music.Load(Path.Combine(Bin, "xml", "music.xml"));
			// An album that follows another artist's album of the same name stays with its own artist.
			Assert.Equal("Charlie", music.SelectSingleNode("/music/a[@n='Xavier']/c[@n='Third']/s").Attributes["n"].Value);
			Assert.Equal("Delta", music.SelectSingleNode("/music/a[@n='Yvonne']/c[@n='Third']/s").Attributes["n"].Value);
			// Tags with quotes or accented capitals file each item once, under one artist and album.
			Assert.Equal(new[] { "Golf", "India" }, music.SelectSingleNode("/music/a[@n='Émile']").SelectNodes("c[@n='Été']/s/@n").Cast<XmlNode>().Select(n => n.Value));
			XmlDocument albums = new XmlDocument();
			albums.Load(Path.Combine(Bin, "xml", "Album.xml"));
			Assert.Equal(1, albums.SelectNodes("/music/c[@n='Été']").Count);
			XmlDocument videos = new XmlDocument();
			videos.Load(Path.Combine(Bin, "xml", "video.xml"));
			Assert.NotNull(videos.SelectSingleNode("/video/v[@n='Juliet']"));
			XmlDocument genres = new XmlDocument();
			genres.Load(Path.Combine(Bin, "xml", "Genre.xml"));
			Assert.NotNull(genres.SelectSingleNode("/music/g[@n='The \"Best\"']/a[@n='Kilo']/s[@n='Echo']"));
			// Every song is filed under its own genre and artist, whatever the catalogue's order.
			XmlNode[] fillers = genres.SelectNodes("/music/g/a/s[starts-with(@n,'Filler ')]").Cast<XmlNode>().ToArray();
			// All 3000 filler songs must be present, each filed once.
			Assert.Equal(3000, fillers.Length);
			Assert.All(fillers, s =>
			{
				// Substring(7) skips "Filler " to get the song's index. For "Filler 9": artist
				// "Zed 4" (9 / 2 = 4, 4 % 50 = 4), genre "Blues" (9 is odd).
				int i = int.Parse(s.Attributes["n"].Value.Substring(7));
				Assert.Equal("Zed " + (i / 2 % 50), s.ParentNode.Attributes["n"].Value);
				Assert.Equal(i % 2 == 0 ? "Jazz" : "Blues", s.ParentNode.ParentNode.Attributes["n"].Value);
			});
			XmlDocument playlists = new XmlDocument();
			playlists.Load(Path.Combine(Bin, "xml", "playlist.xml"));
			Assert.NotNull(playlists.SelectSingleNode("/playlists/playlist[@name='Road trip']"));
		}

		[Fact]
		public void PlayPauseAndStopDriveTheServer()
		{
			remote.SelectRoadTrip();
			// Index 1 of "Road trip" is Bravo, the song the play message names.
			remote.Ui.Run(() => remote.Control<ListBox>("listBox1").SelectedIndex = 1);
			Click("pictureBoxPlay");
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsPlaying@200@Bravo - Yvonne - Second"));
			Assert.True(remote.Ui.WaitFor(() => remote.Control<Control>("textBoxSong").Text == "Bravo - Yvonne - Second"));
			remote.ClearMessages();
			Click("pictureBoxPause");
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsPaused"));
			remote.ClearMessages();
			Click("pictureBoxStop");
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsStopped"));
		}

		[Fact]
		public void NextAndPreviousMoveThroughThePlaylist()
		{
			remote.SelectRoadTrip();
			remote.Send("playNow@0");
			Assert.NotNull(remote.WaitForMessage("currentMedia1@0"));
			remote.ClearMessages();
			Click("pictureBoxNext");
			Assert.NotNull(remote.WaitForMessage("currentMedia1@1"));
			remote.ClearMessages();
			Click("pictureBoxPrev");
			Assert.NotNull(remote.WaitForMessage("currentMedia1@0"));
			Assert.True(remote.Ui.WaitFor(() => remote.Control<ListBox>("listBox1").SelectedIndex == 0));
		}

		[Fact]
		public void AnEndedTrackIsToldToTheRemote()
		{
			remote.SelectRoadTrip();
			remote.ClearMessages();
			remote.Send("playNow@0");
			// Alpha lasts three seconds.
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsMediaEnded", 10000));
			// When Alpha ends, the player moves on to the next index.
			Assert.NotNull(remote.WaitForMessage("currentMedia1@1"));
		}

		[Fact]
		public void MuteTogglesOnTheServerAndComesBack()
		{
			remote.ClearMessages();
			Click("pictureBoxMute");
			string first = remote.WaitForMessage("mute@");
			remote.ClearMessages();
			Click("pictureBoxMute");
			string second = remote.WaitForMessage("mute@");
			// Each click flips the state, so the two replies differ; the second brings back the
			// state held before the first.
			Assert.NotEqual(first, second);
		}

		[Fact]
		public void TheUnregisteredRemoteIsNaggedEverySecondTrackAndResumes()
		{
			remote.SelectRoadTrip();
			// Called before any track starts, so the nag shown on a second track ends up in
			// Ui.MessageBoxes.
			remote.Ui.TakeMessageBoxes();
			// Three starts of the same track, so at least one second track is reached whatever the
			// count was before.
			for (int i = 0; i < 3; i++)
			{
				remote.ClearMessages();
				remote.Send("playNow@1");
				Assert.NotNull(remote.WaitForMessage("currentMedia1@1"));
			}
			Assert.True(remote.Ui.WaitFor(() => remote.Ui.MessageBoxes.Any(t => t.StartsWith("This product is not registered"))));
			// Playback carries on after the nag.
			Assert.NotNull(remote.WaitForMessage("playstate@wmppsPlaying"));
		}
	}
}
