/*
 * Runs a TCP server for remotes. A background accept thread starts one reader thread per
 * connection, and each reader turns the byte stream into messages. The first message decides what
 * a connection is: a file request, or a control client that joins the shared clients list.
 * SendText and CloseConnection act only on that list. All status and message callbacks go through
 * Raise, which posts them to the owner's UI thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LanleVo.Sockets;
using TortavoUtils.Log;

namespace TortavoUtils.Sockets
{
	/// <summary>The connection settings the manager reads.</summary>
	public interface IConnect
	{
		int Port { get; }
		string IPAddress { get; }
		/// <summary>
		/// When true, IPAddress must parse as a literal address; otherwise the server binds to
		/// every interface.
		/// </summary>
		bool ManualIP { get; }
	}

	/// <summary>
	/// The server side of the remote link. It listens for remotes; each connection's UTF-8 text is
	/// split on \r into messages for messageReceived. A connection whose first message is
	/// sendfileheader@name is a file download: the server answers incomingheader@length@name,
	/// waits for sendfile and sends the file's bytes. The three callbacks run on the owner's UI
	/// thread.
	/// </summary>
	public class SocketManager
	{
		// Toolbar image indexes of the connect button.
		private const string ImageStopped = "3";
		private const string ImageListening = "4";
		private const string ImageConnected = "5";

		private readonly Control owner;
		private readonly Delegate statusMsg;
		private readonly Delegate connectImage;
		private readonly Delegate messageReceived;
		private readonly IConnect config;
		/// <summary>
		/// Reader threads add and remove entries while UI calls iterate, hence the synchronized
		/// wrapper.
		/// </summary>
		private readonly ArrayList clients = ArrayList.Synchronized(new ArrayList());
		/// <summary>
		/// Null while not listening; Receive reads it to pick the image after a disconnect.
		/// </summary>
		private TcpListener listener;

		public SocketManager(Control owner, Delegate statusMsg, Delegate connectImage, Delegate messageReceived, IConnect config)
		{
			this.owner = owner;
			this.statusMsg = statusMsg;
			this.connectImage = connectImage;
			this.messageReceived = messageReceived;
			this.config = config;
		}

		/// <summary>
		/// It stops the current listener first, so calling it again with true rebinds instead of
		/// opening a second listener.
		/// </summary>
		public void connect(bool listen)
		{
			StopListening();
			if (!listen)
			{
				CloseConnection();
				Raise(statusMsg, "Stopped listening");
				Raise(connectImage, ImageStopped);
				return;
			}
			try
			{
				IPAddress address = config.ManualIP ? System.Net.IPAddress.Parse(config.IPAddress) : System.Net.IPAddress.Any;
				listener = new TcpListener(address, config.Port);
				listener.Start();
				Thread accept = new Thread(Accept);
				accept.IsBackground = true;
				// The listener goes in as thread state, so Stop on it makes AcceptSocket throw and
				// ends this thread.
				accept.Start(listener);
				Raise(statusMsg, "Listening on " + listener.LocalEndpoint);
				Raise(connectImage, ImageListening);
			}
			catch (Exception ex)
			{
				listener = null;
				Logger.Log("connect " + ex.Message);
				Raise(statusMsg, "Cannot listen on port " + config.Port + ": " + ex.Message);
				Raise(connectImage, ImageStopped);
			}
		}

		public void CloseConnection()
		{
			// ToArray takes a snapshot, because Close removes entries during the loop.
			foreach (Socket client in clients.ToArray())
				Close(client);
		}

		public void SendText(string msg)
		{
			byte[] data = Encoding.UTF8.GetBytes(msg + "\r");
			foreach (Socket client in clients.ToArray())
			{
				try
				{
					// The lock keeps concurrent SendText calls from interleaving bytes on one
					// socket.
					lock (client)
						client.Send(data);
				}
				catch (Exception ex)
				{
					Logger.Log("SendText " + ex.Message);
					// The dropped client's reader then fails, but it raises no disconnect because
					// the client is no longer listed.
					Close(client);
				}
			}
		}

		private void StopListening()
		{
			if (listener != null)
				listener.Stop();
			listener = null;
		}

		private void Accept(object state)
		{
			TcpListener server = (TcpListener)state;
			try
			{
				while (true)
				{
					// Each connection gets its own reader thread, so one slow remote does not
					// block accepting.
					Socket client = server.AcceptSocket();
					Thread reader = new Thread(Receive);
					reader.IsBackground = true;
					reader.Start(client);
				}
			}
			catch (Exception)
			{
				// The listener was stopped.
			}
		}

		private void Receive(object state)
		{
			Socket client = (Socket)state;
			string remote = client.RemoteEndPoint.ToString();
			// A Decoder keeps a multi-byte character that is split across two reads intact.
			Decoder decoder = Encoding.UTF8.GetDecoder();
			StringBuilder line = new StringBuilder();
			byte[] buffer = new byte[4096];
			char[] chars = new char[4097];
			bool first = true;
			string pendingFile = null;
			try
			{
				int read;
				while ((read = client.Receive(buffer)) > 0)
				{
					int count = decoder.GetChars(buffer, 0, read, chars, 0);
					for (int i = 0; i < count; i++)
					{
						if (chars[i] != '\r')
						{
							if (chars[i] != '\0')
								line.Append(chars[i]);
							continue;
						}
						string msg = line.ToString();
						line.Length = 0;
						// Only the first message can start a download.
						if (first && msg.StartsWith("sendfileheader@"))
							pendingFile = SendFileHeader(client, msg.Substring("sendfileheader@".Length));
						else if (pendingFile != null && msg == "sendfile")
						{
							SendFile(client, pendingFile);
							pendingFile = null;
						}
						else if (pendingFile == null)
						{
							// A remote that connects but sends nothing is never listed or
							// announced.
							if (first)
							{
								clients.Add(client);
								Raise(statusMsg, "Connected to " + remote);
								Raise(connectImage, ImageConnected);
							}
							Raise(messageReceived, msg);
						}
						first = false;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log("Receive " + remote + " " + ex.Message);
			}
			// Read before Close removes it.
			bool control = clients.Contains(client);
			Close(client);
			if (control)
			{
				Raise(statusMsg, "Disconnected from " + remote);
				Raise(connectImage, listener != null ? ImageListening : ImageStopped);
			}
		}

		/// <summary>Answers the header of a library file; returns its path, or null when it is missing.</summary>
		private string SendFileHeader(Socket client, string name)
		{
			string path = Logger.FilePath(name);
			if (!File.Exists(path))
			{
				Logger.Log("sendfileheader: no file " + name);
				// A missing file gets no reply; shutting the send side ends the stream.
				client.Shutdown(SocketShutdown.Send);
				return null;
			}
			long length = new FileInfo(path).Length;
			client.Send(Encoding.UTF8.GetBytes("incomingheader@" + length + "@" + name + "\r"));
			return path;
		}

		private void SendFile(Socket client, string path)
		{
			// The raw bytes have no delimiter; the shutdown that follows marks their end.
			client.Send(File.ReadAllBytes(path));
			client.Shutdown(SocketShutdown.Send);
		}

		private void Close(Socket client)
		{
			clients.Remove(client);
			try
			{
				// Shutdown can throw on an already broken socket; that is ignored so Close still
				// runs.
				client.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			client.Close();
		}

		private void Raise(Delegate callback, string msg)
		{
			if (callback == null)
				return;
			// Callbacks must take (object sender, SocketEventArgs e).
			object[] args = new object[] { this, new SocketEventArgs(msg) };
			// BeginInvoke queues the call without blocking the socket thread. An owner whose
			// handle is not yet created drops the event.
			if (owner != null && owner.IsHandleCreated)
				owner.BeginInvoke(callback, args);
			else if (owner == null)
				callback.DynamicInvoke(args);
		}
	}
}
