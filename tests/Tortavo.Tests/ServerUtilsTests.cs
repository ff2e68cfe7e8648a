extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using Xunit;
using ServerData = server::SyvoZo.ServerData;

namespace Tortavo.Tests
{
	/// <summary>SyvoZo's own utilities as the running server uses them: the remote link, the file service, one instance.</summary>
	[Collection("remote")]
	public class ServerLinkTests
	{
		readonly ServerProcess server;
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public ServerLinkTests(RemoteFixture fixture) { server = fixture.Server; }

		/// <summary>
		/// Reports each received message to the callback; the client still has to be connected.
		/// </summary>
		static LanleVo.Sockets.SocketManager Client(Action<string> received)
		{
			LanleVo.Sockets.SocketManager client = new LanleVo.Sockets.SocketManager();
			client.MessageReceived += (sender, e) => received(e.SocketMsg);
			return client;
		}

		[Fact]
		public void AMessageEachWayArrivesWholeAndReportsTheVersion()
		{
			string version = AssemblyName.GetAssemblyName(Path.Combine(Bin, "SyvoZo.exe")).Version.ToString();
			string reply = null;
			LanleVo.Sockets.SocketManager client = Client(m => reply = m);
			client.Connect(1, "localhost", server.Port.ToString());
			client.SendText("Version");
			// The reply is set on the client's own thread, so the test spins for it, up to ten
			// seconds.
			Assert.True(SpinWait.SpinUntil(() => reply != null, 10000));
			Assert.Equal("Version@" + version, reply);
			client.Disconnect();
			// A disconnect asked for is no dropped line (error 10004), which the remote would reconnect.
			System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();
			// Attached only after the first disconnect, so only the errors from the ten cycles
			// below are collected.
			client.SocketError += (sender, e) => { lock (errors) errors.Add(e.SocketMsg); };
			for (int i = 0; i < 10; i++)
			{
				client.Connect(1, "localhost", server.Port.ToString());
				// A short pause, so each connection is up before it is closed.
				Thread.Sleep(20);
				client.Disconnect();
			}
			// Leaves time for any late error event before the list is checked.
			Thread.Sleep(500);
			lock (errors)
				Assert.DoesNotContain("10004", errors);

			// The same request split across two writes.
			using (TcpClient raw = new TcpClient("localhost", server.Port))
			{
				NetworkStream stream = raw.GetStream();
				// "Vers" and "ion\r" are sent with a pause between them, so they can arrive as
				// separate reads. The server must join them up to the carriage return.
				stream.Write(Encoding.UTF8.GetBytes("Vers"), 0, 4);
				stream.Flush();
				Thread.Sleep(300);
				stream.Write(Encoding.UTF8.GetBytes("ion\r"), 0, 4);
				// With a timeout, a missing reply ends the read with an IOException instead of
				// hanging the test.
				raw.ReceiveTimeout = 10000;
				StringBuilder answer = new StringBuilder();
				int b;
				// A carriage return ends each message; -1 means the server closed the connection.
				while ((b = stream.ReadByte()) != -1 && b != '\r')
					answer.Append((char)b);
				Assert.Equal("Version@" + version, answer.ToString());
			}
		}

		[Fact]
		public void ASocketConnectedWithoutWaitingSends()
		{
			TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			object socket = Activator.CreateInstance(typeof(LanleVo.Sockets.SocketManager).Assembly.GetType("LanleVo.Sockets.WSocket"),
				AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// Connect returns without waiting, so the test spins on Soc.Connected before it sends.
			Reflect.Call(socket, "Connect", listener.LocalEndpoint);
			using (TcpClient peer = listener.AcceptTcpClient())
			{
				Assert.True(SpinWait.SpinUntil(() => Reflect.Get<Socket>(socket, "Soc").Connected, 10000));
				Assert.True((bool)Reflect.Call(socket, "SendData", "Version"));
				peer.ReceiveTimeout = 10000;
				// Eight bytes: "Version" (7) plus the '\r' that ends a message. Read may return
				// fewer bytes, hence the loop.
				byte[] sent = new byte[8];
				for (int read = 0; read < sent.Length; )
					read += peer.GetStream().Read(sent, read, sent.Length - read);
				Assert.Equal("Version\r", Encoding.UTF8.GetString(sent));
			}
			listener.Stop();
		}

		[Fact]
		public void TheFileServiceSendsALibraryFileByteForByte()
		{
			byte[] data = new byte[70000];
			// The fixed seed gives the same 70000 bytes on every run.
			new Random(7).NextBytes(data);
			File.WriteAllBytes(server.PathOf("xml/blob.bin"), data);
			Directory.CreateDirectory(Path.Combine(Bin, "xml"));
			// Removing the local copy first, so a file left over from an earlier run cannot pass
			// the comparison.
			File.Delete(Path.Combine(Bin, "xml", "blob.bin"));
			bool complete = false;
			LanleVo.Sockets.SocketManager client = Client(m => { });
			client.FileComplete += (sender, e) => complete = true;
			int socket = client.Connect(2, "localhost", server.Port.ToString());
			client.SendText("sendfileheader@\\xml\\blob.bin", socket);
			Assert.True(SpinWait.SpinUntil(() => complete, 20000));
			Thread.Sleep(200);
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(Bin, "xml", "blob.bin")));
		}

		[Fact]
		public void ASecondStartLeavesTheFirstRunning()
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "SyvoZo.exe");
			start.WorkingDirectory = server.Folder;
			start.UseShellExecute = false;
			// MONO_IOMAP=all lets Mono map backslashes and mismatched case in paths.
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			start.EnvironmentVariables["TMPDIR"] = server.Folder;
			using (Process second = Process.Start(start))
				Assert.True(second.WaitForExit(30000));
			Assert.False(server.HasExited);
			Assert.True(Net.Listening(server.Port));
		}
	}

	public class LibraryAbortTests
	{
		[Fact]
		public void AbortStopsTheLibraryBuildBeforeItSaves()
		{
			// A large library, so that the build is still running when the abort arrives.
			using (ServerProcess server = new ServerProcess(30000))
			{
				System.Collections.Generic.List<string> received = new System.Collections.Generic.List<string>();
				LanleVo.Sockets.SocketManager client = new LanleVo.Sockets.SocketManager();
				client.MessageReceived += (sender, e) => { lock (received) received.Add(e.SocketMsg); };
				client.Connect(1, "localhost", server.Port.ToString());
				client.SendText("createlibrary@False@False@False@False");
				// The abort is sent only after the first progress report, so it arrives while the
				// build runs.
				Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Exists(m => m.StartsWith("percent@")); }, 60000));
				client.SendText("abort");
				// Five seconds for a build that ignored the abort to finish and report or save.
				Thread.Sleep(5000);
				lock (received)
					Assert.DoesNotContain(received, m => m.StartsWith("librarycomplete"));
				Assert.False(File.Exists(server.PathOf("xml/music.xml")));
				client.Disconnect();
			}
		}
	}

	[Collection("server window")]
	public class ServerDialogTests
	{
		readonly ServerWindowFixture server;
		readonly UiThread ui;
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		public ServerDialogTests(ServerWindowFixture fixture)
		{
			server = fixture;
			ui = fixture.Ui;
		}

		string SettingsFile { get { return Path.Combine(server.Folder, "Tortavo.xml"); } }

		[Fact]
		public void OptionsSaveAChangedPortAndAskForANewConnection()
		{
			// Read before the dialog opens, so the second dialog can set the port back.
			int port = ServerData.Current.Port;
			server::SyvoZo.FormConfig options = ui.Run(() => { var form = new server::SyvoZo.FormConfig(false); form.Show(); return form; });
			ui.Run(() =>
			{
				Reflect.Get<TextBox>(options, "textPort").Text = (port + 1).ToString();
				Reflect.Get<CheckBox>(options, "checkGenre").Checked = true;
				Reflect.Click(Reflect.Get<Button>(options, "buttonOK"));
			});
			Assert.True(options.restartConnection);
			Assert.Equal(port + 1, ServerData.Current.Port);
			Assert.True(ServerData.Current.Genre);
			// The settings file is read as UTF-16 (Encoding.Unicode).
			Assert.Contains("port=\"" + (port + 1) + "\"", File.ReadAllText(SettingsFile, Encoding.Unicode));

			// Setting the port back asks again; a bad port saves nothing; a library choice alone
			// saves without a new connection.
			options = ui.Run(() => { var form = new server::SyvoZo.FormConfig(false); form.Show(); return form; });
			ui.Run(() =>
			{
				Reflect.Get<TextBox>(options, "textPort").Text = port.ToString();
				Reflect.Get<CheckBox>(options, "checkGenre").Checked = false;
				Reflect.Click(Reflect.Get<Button>(options, "buttonOK"));
			});
			Assert.True(options.restartConnection);
			ui.Run(() =>
			{
				// A port that is not a number brings up the warning and leaves
				// ServerData.Current.Port as it was.
				Reflect.Get<TextBox>(options, "textPort").Text = "none";
				Reflect.Click(Reflect.Get<Button>(options, "buttonOK"));
			});
			Assert.True(ui.WaitFor(() => { lock (ui.MessageBoxes) return ui.MessageBoxes.Exists(t => t.StartsWith("The port must be")); }));
			Assert.Equal(port, ServerData.Current.Port);
			options = ui.Run(() => { var form = new server::SyvoZo.FormConfig(false); form.Show(); return form; });
			ui.Run(() => { Reflect.Get<CheckBox>(options, "checkVideo").Checked = true; Reflect.Click(Reflect.Get<Button>(options, "buttonOK")); });
			Assert.False(options.restartConnection);
			Assert.True(ServerData.Current.Video);
			ui.Run(() => options.Close());
		}

		[Fact]
		public void TheFirstRunSavesTheSettingsAsTheyStand()
		{
			File.Delete(SettingsFile);
			server::SyvoZo.FormConfig options = ui.Run(() => { var form = new server::SyvoZo.FormConfig(true); form.Show(); return form; });
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(options, "buttonOK")));
			Assert.True(File.Exists(SettingsFile));
			Assert.False(options.restartConnection);
			ui.Run(() => options.Close());
		}

		/// <summary>The docked device's registry keys, one a line; null: no device docked.</summary>
		static void Dock(string keys)
		{
			// Setting the variable to null removes it, which stands for no device docked.
			string path = null;
			if (keys != null)
			{
				// A fresh file name each time, so a later call never reads keys written for an
				// earlier one.
				path = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N") + ".reg");
				File.WriteAllText(path, keys);
			}
			Environment.SetEnvironmentVariable("TORTAVO_DEVICE_REGISTRY", path);
		}

		server::SyvoZo.FormCheckReg OpenInstaller()
		{
			return ui.Run(() => { var form = new server::SyvoZo.FormCheckReg(); form.Show(); return form; });
		}

		[Fact]
		public void InstallingTheRemoteHandsItsSetupToTheManager()
		{
			// The App Paths entry points the installer at the CEAppMgr.exe in Bin, which logs what
			// it would install.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe"))
				key.SetValue("", Path.Combine(Bin, "CEAppMgr.exe"));
			string log = Path.Combine(Bin, "CEAppMgr.log");
			File.Delete(log);
			Dock("SOFTWARE\\Microsoft\\.NETCompactFramework\n");
			server::SyvoZo.FormCheckReg installer = OpenInstaller();
			Assert.True(ui.WaitFor(() => Reflect.Get<Label>(installer, "labelStatus").Text == "Connected"));
			Assert.StartsWith(".NET Compact Framework was detected", ui.Run(() => Reflect.Get<Label>(installer, "lblInstalled").Text));
			ui.Run(() => Reflect.Click(Reflect.Get<Button>(installer, "buttonInstallRemote")));
			Assert.True(SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("would install"), 20000));
			Assert.Contains("Tortavo Remote/Setup.ini", File.ReadAllText(log).Replace('\\', '/'));
			ui.Run(() => installer.Close());

			Dock("SOFTWARE\\Other\n");
			installer = OpenInstaller();
			Assert.True(ui.WaitFor(() => Reflect.Get<Label>(installer, "labelStatus").Text == "Connected"));
			Assert.StartsWith(".Net Compact Framework was not found", ui.Run(() => Reflect.Get<Label>(installer, "lblInstalled").Text));
			ui.Run(() => installer.Close());

			// Closed while its progress bar still runs, the form leaves no thread reporting to it.
			Exception unhandled = null;
			UnhandledExceptionEventHandler watch = (sender, e) => unhandled = (Exception)e.ExceptionObject;
			AppDomain.CurrentDomain.UnhandledException += watch;
			Dock(null);
			installer = OpenInstaller();
			Assert.True(ui.WaitFor(() => Reflect.Get<Label>(installer, "labelStatus").Text == "Unable to initialize connection to device"));
			ui.Run(() => installer.Close());
			// Gives the progress thread time to run out after the close; anything it throws
			// reaches UnhandledException.
			Thread.Sleep(4500);
			AppDomain.CurrentDomain.UnhandledException -= watch;
			Assert.Null(unhandled);
		}
	}
}
