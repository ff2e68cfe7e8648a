using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Tortavo.Tests
{
	/// <summary>
	/// One UI thread with a message loop for the forms under test. Message boxes are closed as a
	/// person would close them, and their texts are kept.
	/// </summary>
	public sealed class UiThread
	{
		public static readonly UiThread Current = new UiThread();
		public readonly List<string> MessageBoxes = new List<string>();
		private Control invoker;

		private UiThread()
		{
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread thread = new Thread(() =>
			{
				invoker = new Control();
				invoker.CreateControl();
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
				closer.Tick += delegate { CloseMessageBoxes(); };
				closer.Start();
				ready.Set();
				Application.Run();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
		}

		public T Run<T>(Func<T> call) { return (T)invoker.Invoke(call); }
		public void Run(Action call) { invoker.Invoke(call); }
		/// <summary>Starts a call that may open a modal dialog, without waiting for it.</summary>
		public void Post(Action call) { invoker.BeginInvoke(call); }

		public bool WaitFor(Func<bool> condition, int milliseconds = 20000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				if (Run(condition))
					return true;
				Thread.Sleep(50);
			}
			return false;
		}

		public T OpenForm<T>() where T : Form
		{
			T found = null;
			WaitFor(() => (found = Application.OpenForms.OfType<T>().LastOrDefault()) != null);
			return found;
		}

		public string[] TakeMessageBoxes()
		{
			lock (MessageBoxes)
			{
				string[] texts = MessageBoxes.ToArray();
				MessageBoxes.Clear();
				return texts;
			}
		}

		private void CloseMessageBoxes()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				if (form.GetType().Name == "MessageBoxForm")
				{
					lock (MessageBoxes)
						MessageBoxes.Add((string)Reflect.Get(form, "msgbox_text"));
					form.Close();
				}
		}
	}

	/// <summary>Reaches the controls and handlers of a form, as a person clicking would.</summary>
	public static class Reflect
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static object Get(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Any);
				if (field != null)
					return field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static T Get<T>(object target, string name) { return (T)Get(target, name); }

		public static object Call(object target, string name, params object[] args)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethods(Any).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
				if (method != null)
					return method.Invoke(target, args);
			}
			throw new MissingMethodException(target.GetType().Name, name);
		}

		/// <summary>A mouse click on a control (picture boxes, buttons, labels).</summary>
		public static void Click(Control control) { Call(control, "OnClick", EventArgs.Empty); }

		/// <summary>Whether the screen shows the picture's own image at its centre, as a person sees it.</summary>
		public static bool ShowsItsImage(PictureBox picture)
		{
			Point centre = new Point(picture.Width / 2, picture.Height / 2);
			Color expected = ((Bitmap)picture.Image).GetPixel(centre.X, centre.Y), shown;
			using (Bitmap shot = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(shot))
					graphics.CopyFromScreen(picture.PointToScreen(centre), Point.Empty, new Size(1, 1));
				shown = shot.GetPixel(0, 0);
			}
			return Math.Abs(shown.R - expected.R) + Math.Abs(shown.G - expected.G) + Math.Abs(shown.B - expected.B) < 48;
		}

		/// <summary>A click on a toolbar button, which must be what lies at the button's place in its form.</summary>
		public static void ClickToolBar(ToolBar toolBar, ToolBarButton button)
		{
			Rectangle place = button.Rectangle;
			Point centre = new Point(toolBar.Left + place.X + place.Width / 2, toolBar.Top + place.Y + place.Height / 2);
			Xunit.Assert.Same(toolBar, toolBar.Parent.GetChildAtPoint(centre));
			Call(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(button));
		}
	}

	public static class Net
	{
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public static bool Listening(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The media catalogue of the player stand-in: three named songs, a saved playlist, and
	/// filler songs so that building the library takes long enough to abort.
	/// </summary>
	public static class Catalogue
	{
		public static string Write(string folder, int filler)
		{
			StringBuilder xml = new StringBuilder("<catalogue>");
			Song(xml, folder + "/a.mp3", 3, "Alpha", "Xavier", "First", "Rock", "1", "la la");
			Song(xml, folder + "/b.mp3", 200, "Bravo", "Yvonne", "Second", "Pop", "2", null);
			Song(xml, folder + "/c.mp3", 150, "Charlie", "Xavier", "Third", "Rock", "3", null);
			Song(xml, folder + "/d.mp3", 120, "Delta", "Yvonne", "Third", "Pop", "4", null);
			// Each filler artist has a song in Jazz, then one in Blues: not in genre order.
			for (int i = 0; i < filler; i++)
				Song(xml, folder + "/f" + i + ".mp3", 100, "Filler " + i, "Zed " + (i / 2 % 50), "Z" + (i % 7), i % 2 == 0 ? "Jazz" : "Blues", "1", null);
			// A genre in quotes, an accented capital with its songs apart, and a video whose genre has
			// an apostrophe.
			Song(xml, folder + "/e.mp3", 100, "Echo", "Kilo", "K", "The &quot;Best&quot;", "2", null);
			Song(xml, folder + "/g.mp3", 100, "Golf", "Émile", "Été", "Pop", "1", null);
			Song(xml, folder + "/h.mp3", 100, "Hotel", "Lima", "L", "Pop", "1", null);
			Song(xml, folder + "/i.mp3", 100, "India", "Émile", "Été", "Pop", "2", null);
			xml.Append("<media url=\"" + folder + "/j.wmv\" duration=\"60\"><attr name=\"Title\" value=\"Juliet\"/><attr name=\"Genre\" value=\"Rock'n'Roll\"/>" +
				"<attr name=\"MediaType\" value=\"video\"/></media>");
			xml.Append("<playlist name=\"Road trip\"><item url=\"" + folder + "/a.mp3\"/><item url=\"" + folder + "/b.mp3\"/></playlist>");
			xml.Append("</catalogue>");
			string path = Path.Combine(folder, "catalogue.xml");
			File.WriteAllText(path, xml.ToString());
			return path;
		}

		static void Song(StringBuilder xml, string url, int duration, string title, string author, string album, string genre, string track, string lyrics)
		{
			xml.AppendFormat("<media url=\"{0}\" duration=\"{1}\"><attr name=\"Title\" value=\"{2}\"/><attr name=\"Author\" value=\"{3}\"/>" +
				"<attr name=\"Album\" value=\"{4}\"/><attr name=\"Genre\" value=\"{5}\"/><attr name=\"MediaType\" value=\"audio\"/>" +
				"<attr name=\"BitRate\" value=\"128000\"/>{7}<attr name=\"WM/TrackNumber\" value=\"{6}\"/></media>",
				url, duration, title, author, album, genre, track, lyrics == null ? "" : "<attr name=\"WM/Lyrics\" value=\"" + lyrics + "\"/>");
		}
	}

	/// <summary>
	/// SyvoZo started the README's way, from its own copy in a folder of its own, on a free port,
	/// with the catalogue above.
	/// </summary>
	public sealed class ServerProcess : IDisposable
	{
		public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		public readonly string Folder;
		public readonly int Port;
		private readonly Process process;

		public ServerProcess(int filler = 3000)
		{
			Folder = Path.Combine(Path.GetTempPath(), "syvozo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Folder, "xml"));
			foreach (string name in new[] { "SyvoZo.exe", "SyvoZo.exe.config", "WrapWMP.dll", "InTheHand.dll", "libkernel32.so", "librapi.so" })
				File.Copy(Path.Combine(Bin, name), Path.Combine(Folder, name));
			File.WriteAllText(Path.Combine(Folder, "xml", "servermusic.xml"), "<music/>");
			Port = Net.FreePort();
			File.WriteAllText(Path.Combine(Folder, "Tortavo.xml"), "<Tortavo><server port=\"" + Port + "\"/></Tortavo>");
			ProcessStartInfo start = new ProcessStartInfo("mono", "SyvoZo.exe");
			start.WorkingDirectory = Folder;
			start.UseShellExecute = false;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			start.EnvironmentVariables["WMP_CATALOGUE"] = Catalogue.Write(Folder, filler);
			start.EnvironmentVariables["TMPDIR"] = Folder;
			process = Process.Start(start);
			Stopwatch watch = Stopwatch.StartNew();
			while (!Net.Listening(Port) && watch.ElapsedMilliseconds < 30000)
				Thread.Sleep(200);
		}

		public string PathOf(string name) { return Path.Combine(Folder, name); }

		public bool HasExited { get { return process.HasExited; } }

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
		}
	}
}

namespace Tortavo.Tests
{
	/// <summary>
	/// The remote (TalvaTia.FormMain) started on the UI thread and connected to a running SyvoZo
	/// through its own connect panel. Every message it receives is kept.
	/// </summary>
	public sealed class RemoteSession : IDisposable
	{
		public readonly UiThread Ui = UiThread.Current;
		public readonly ServerProcess Server;
		public readonly TalvaTia.FormMain Form;
		private readonly List<string> received = new List<string>();

		public RemoteSession(ServerProcess server)
		{
			Server = server;
			Form = Ui.Run(() => { TalvaTia.FormMain form = new TalvaTia.FormMain(); form.Show(); return form; });
			Ui.WaitFor(() => Reflect.Get<string>(Form, "where_was_i").Contains("Init 12"));
			Ui.Run(() =>
			{
				LanleVo.Sockets.SocketManager manager = Reflect.Get<LanleVo.Sockets.SocketManager>(Form, "socketManager");
				manager.MessageReceived += (sender, e) => { lock (received) received.Add(e.SocketMsg); };
			});
		}

		public void Connect()
		{
			Ui.Run(() =>
			{
				ComboBox servers = Reflect.Get<ComboBox>(Form, "comboBoxIP");
				// On a first start "<new server>" is already selected: pick another entry first.
				servers.SelectedIndex = servers.Items.IndexOf("<remove server>");
				servers.SelectedIndex = servers.Items.IndexOf("<new server>");
				Reflect.Get<TextBox>(Form, "txtIP").Text = "localhost";
				Reflect.Get<TextBox>(Form, "txtPort").Text = Server.Port.ToString();
				Reflect.Click(Reflect.Get<Control>(Form, "p_Connect"));
			});
		}

		/// <summary>Waits for a received message that starts with prefix and returns it.</summary>
		public string WaitForMessage(string prefix, int milliseconds = 20000)
		{
			string found = null;
			Ui.WaitFor(() =>
			{
				lock (received)
					found = received.FirstOrDefault(m => m.StartsWith(prefix));
				return found != null;
			}, milliseconds);
			return found;
		}

		public void ClearMessages() { lock (received) received.Clear(); }

		/// <summary>Selects a saved playlist on the server, refreshes, and says whether the remote lists its two songs.</summary>
		public bool SelectRoadTrip()
		{
			Send("pl_select@Road trip");
			ClearMessages();
			Ui.Run(() => Control<MenuItem>("menuItemRefresh").PerformClick());
			// The refresh ends its answer so; an answer to the selection before it comes first.
			Xunit.Assert.NotNull(WaitForMessage("sendPlaylist-syncPlaylist"));
			return Ui.WaitFor(() => Control<ListBox>("listBox1").Items.Count == 2);
		}

		public string[] Messages { get { lock (received) return received.ToArray(); } }

		public bool Send(string text) { return Ui.Run(() => (bool)Reflect.Call(Form, "SendText", text)); }

		public T Control<T>(string name) { return Reflect.Get<T>(Form, name); }

		public void Dispose()
		{
			Ui.Run(() =>
			{
				Reflect.Get<LanleVo.Sockets.SocketManager>(Form, "socketManager").Disconnect();
				Form.Dispose();
			});
		}
	}
}
