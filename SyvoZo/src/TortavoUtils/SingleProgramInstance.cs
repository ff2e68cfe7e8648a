using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TortavoUtils.SpecialServices
{
	/// <summary>
	/// One running program of a name per user. The first instance listens on a loopback port and
	/// writes it to a file in the temp folder; a later start finds it there, and RaiseOtherProcess
	/// asks the first to show its main window.
	/// </summary>
	public class SingleProgramInstance : IDisposable
	{
		private readonly string portFile;
		private TcpListener listener;
		private readonly int otherPort;

		public SingleProgramInstance(string name)
		{
			portFile = Path.Combine(Path.GetTempPath(), name + "." + Environment.UserName + ".instance");
			otherPort = OtherInstancePort();
			if (otherPort > 0)
				return;
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			File.WriteAllText(portFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
			Thread thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
		}

		public bool IsSingleInstance
		{
			get { return listener != null; }
		}

		/// <summary>The port of a running first instance, or 0 when none answers.</summary>
		private int OtherInstancePort()
		{
			int port;
			try
			{
				if (!int.TryParse(File.ReadAllText(portFile).Trim(), out port))
					return 0;
				using (TcpClient probe = new TcpClient())
				{
					probe.Connect(IPAddress.Loopback, port);
					probe.GetStream().Write(new byte[] { (byte)'?' }, 0, 1);
				}
				return port;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public void RaiseOtherProcess()
		{
			if (otherPort == 0)
				return;
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, otherPort);
					byte[] show = Encoding.ASCII.GetBytes("show");
					client.GetStream().Write(show, 0, show.Length);
				}
			}
			catch (Exception)
			{
				// The first instance has just ended.
			}
		}

		private void Listen()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					{
						byte[] buffer = new byte[4];
						int read = client.GetStream().Read(buffer, 0, 4);
						if (Encoding.ASCII.GetString(buffer, 0, read) == "show")
							ShowMainForm();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private static void ShowMainForm()
		{
			if (Application.OpenForms.Count == 0)
				return;
			Form main = Application.OpenForms[0];
			main.BeginInvoke(new MethodInvoker(delegate
			{
				main.Show();
				if (main.WindowState == FormWindowState.Minimized)
					main.WindowState = FormWindowState.Normal;
				main.Activate();
			}));
		}

		public void Dispose()
		{
			if (listener == null)
				return;
			listener.Stop();
			listener = null;
			try { File.Delete(portFile); }
			catch (Exception) { }
		}
	}
}
