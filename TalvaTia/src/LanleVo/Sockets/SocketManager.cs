using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanleVo.Sockets
{
	#region SocketManager Class
	/// <summary>
	/// Unsecure Socket Manager for .Net Compact Framework
	/// using CE Socket API for .NET
	/// </summary>
	public class SocketManager
	{
		#region Events
		/// <summary>
		/// Event handler for connection to client
		/// </summary>
		public event ConnectEventHandler Connected;

		/// <summary>
		/// Event handler for client disconnected
		/// </summary>
		public event DisconnectEventHandler Disconnected;

		/// <summary>
		/// Event handler for message received
		/// </summary>
		public event MessageEventHandler MessageReceived;

		/// <summary>
		/// Event handler for any socket error
		/// </summary>
		public event SockErrEventHandler SocketError;

		/// <summary>
		/// Event handler when file transfer
		/// </summary>
		public event FileReceivedEventHandler FilePercentComplete;

		/// <summary>
		/// Event handler when file transfer completed
		/// </summary>
		public event FileReceiveEventHandler FileComplete;

		#endregion

		#region Contants
		/// <summary>
		/// Reseve socket number
		/// </summary>
		private const int MAX_SOCKET = 10;
		#endregion

		#region Variable
		/// <summary>
		/// Object to be sent when rasing an error which doesn't have a 
		/// corresponding client
		/// </summary>
		private Object nullSender = new Object();

		/// <summary>
		/// List of clients connected to server
		/// </summary>
		private WSocket[] SocClient;

		/// <summary>
		/// Message received from other computer string builder
		/// </summary>
		private System.Text.StringBuilder sFileMessage = new StringBuilder();

		/// <summary>
		/// Holds the text of each socket's current incoming line until '\r' arrives. It persists
		/// across OnReceive calls, so a line split over two reads is joined. Each slot has its own
		/// builder.
		/// </summary>
		private System.Text.StringBuilder[] myBuilder = new StringBuilder[MAX_SOCKET];

		public static ManualResetEvent allDone = new ManualResetEvent(false);

		/// <summary>
		/// Holds the SockRefNo of each socket that raised OnConnected, stored as boxed ints.
		/// SendText and Disconnect only reach the slots listed here, and OnCloseConnection removes
		/// entries from it.
		/// </summary>
		private ArrayList connections = new ArrayList();
		private Object syncLock = new Object();
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public SocketManager() { SocClient = new WSocket[MAX_SOCKET]; }
		#endregion

		#region Protected Functions
		/// <summary>
		/// Raise socket error event
		/// </summary>
		/// <param name="errMsg">error message</param>
		private void RaiseSockErrEvent(string errMsg)
		{
			// Errors that don't come from a client socket are raised with nullSender as the
			// sender, so handlers can tell them apart from per-socket errors.
			SocketEventArgs e = new SocketEventArgs(errMsg);
			if (SocketError != null)
				SocketError(this.nullSender, e);
		}
		#endregion

		#region Server Methods
		#region Connection
		/// <summary>
		/// Connect to a remote host
		/// </summary>
		/// <param name="connectType">The Connection Type 0: binary, 1: text </param>
		/// <param name="sIP">The host name or IP address</param>
		/// <param name="sPort">The port number</param>
		public int Connect(int connectType, string sIP, string sPort)
		{
			// Prefix added to log lines to tell which method wrote them.
			string strMethodNo = "18 ";

			IPEndPoint pe = null;
			IPAddress inIP = null;
			int myPort;

			// sIP is first tried as a literal address. If that fails for any reason, it is
			// resolved through DNS and only the first address is used.
			try
			{
				myPort = Convert.ToInt32(sPort);
				inIP = IPAddress.Parse(sIP);
				pe = new IPEndPoint(inIP, myPort);
			}
			catch
			{
				try
				{
					myPort = Convert.ToInt32(sPort);
					inIP = Dns.GetHostByName(sIP).AddressList[0];
					pe = new IPEndPoint(inIP, myPort);
				}
				catch (Exception exp)
				{
					DraroZa.Logger.Log(strMethodNo + exp.Message);
					RaiseSockErrEvent(exp.Message);
					return -1;
				}
			}
			// Returns -1 when the address cannot be resolved or no slot is free. Otherwise it
			// returns the slot index, even when connecting failed and the error was raised.
			int p = GetAvailableSocket();
			try
			{

				SocClient[p].SockRefNo = p;
				SocClient[p].ConnectType = connectType;
				if (!SocClient[p].Soc.Connected)
					SocClient[p].ConnectSync(pe);
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strMethodNo + exp.Message);
				RaiseSockErrEvent(exp.Message);
				p = -1;
			}
			return p;
		}


		/// <summary>
		/// Close all connected sockets
		/// </summary>

		public void Disconnect()
		{
			string strMethodNo = "2a";
			int p = -1;


			// Closed slots are set to null so GetAvailableSocket builds a new socket there. The
			// connections list itself is not cleared here.
			for (int i = 0; i < connections.Count; i++)
			{
				try
				{

					if (connections[i] is Int32)
						p = (int) connections[i];

					if (SocClient[p] != null)
					{
						SocClient[p].CloseSocket();
						SocClient[p] = null;
					}
				}
				catch (Exception exp)
				{
					DraroZa.Logger.Log(strMethodNo + exp.Message);
					RaiseSockErrEvent(exp.Message);
				}
			}
		}

		#endregion

		#region Message Transmition
		/// <summary>
		/// Sends message to all the connected clients
		/// </summary>
		/// <param name="msg">string to be sent to clients</param>
		public bool SendText(string msg)
		{
			string strMethodNo = "19 ";
			int p = -1;
			bool bRetVal = false;
			
			// The result is that of the last send attempted. It is false when no connection has
			// ConnectType 1 (text).
			for (int i = 0; i < connections.Count; i++)
			{
				try
				{

					if (connections[i] is Int32)
						p = (int) connections[i];
					if ((SocClient[p] != null) && SocClient[p].Soc.Connected && SocClient[p].ConnectType == 1)
						bRetVal = SocClient[p].SendData(msg);
				}
				catch (Exception exp)
				{
					DraroZa.Logger.Log(strMethodNo + exp.Message);
					RaiseSockErrEvent(exp.Message);
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// This overload sends to one slot whatever its ConnectType.
		/// </summary>
		public bool SendText(string msg, int nSoc)
		{
			string strMethodNo = "20";
			try
			{
				if ((SocClient[nSoc] != null) && SocClient[nSoc].Soc.Connected) 
					return SocClient[nSoc].SendData(msg);
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strMethodNo + exp.Message);
				RaiseSockErrEvent(exp.Message);
			}
			return false;
			
		}
		#endregion

		#endregion

		#region Socket Methods
		/// <summary>
		/// Builds a new TCP socket for the slot and wires its events. RemoveSocEvent must detach
		/// this same set.
		/// </summary>
		private void InitSocket(ref WSocket Soc, int nSocRef)
		{
			string strMethodNo = "21 ";
			try
			{
				Soc = new WSocket(AddressFamily.InterNetwork,
							SocketType.Stream,
							ProtocolType.Tcp);
				Soc.SockRefNo = nSocRef;
				Soc.OnConnected += new ConnectEventHandler(OnConnected);
				Soc.OnDisconnected += new DisconnectEventHandler(OnDisconnected);
				Soc.OnReceive += new ReceiveEventHandler(OnReceive);
				Soc.OnCloseConnection += new CloseEventHandler(OnCloseConnection);
				Soc.OnSocketError += new SockErrEventHandler(OnSocketError);
				Soc.OnFileReceivePercentComplete += new FileReceiveEventHandler(OnFileReceivePercentComplete);
				Soc.OnFileComplete += new FileReceivedEventHandler(OnFileComplete);
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strMethodNo + exp.Message);
			}
		}


		private void RemoveSocEvent(ref WSocket Soc)
		{
			string strMethodNo = "22";
			try
			{
				// Removal with a new delegate works because delegates compare equal when their
				// target and method match.
				Soc.OnConnected -= new ConnectEventHandler(OnConnected);
				Soc.OnDisconnected -= new DisconnectEventHandler(OnDisconnected);
				Soc.OnReceive -= new ReceiveEventHandler(OnReceive);
				Soc.OnCloseConnection -= new CloseEventHandler(OnCloseConnection);
				Soc.OnSocketError -= new SockErrEventHandler(OnSocketError);
				Soc.OnFileReceivePercentComplete -= new FileReceiveEventHandler(OnFileReceivePercentComplete);
				Soc.OnFileComplete -= new FileReceivedEventHandler(OnFileComplete);
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strMethodNo + exp.Message);
			}
		}


		/// <summary>
		/// Picks the first slot that is empty or not connected, and always builds a new socket
		/// there. If all ten are connected, i ends as MAX_SOCKET and nothing is built.
		/// </summary>
		private int GetAvailableSocket()
		{
			int i = -1;
			for( i=0;i < MAX_SOCKET;i++)
			{ 
				try
				{

					if (SocClient[i] == null)
					{
						break;
					}					
					else if (!SocClient[i].Soc.Connected)
					{
						break;
					}
				}
				catch(Exception exp)
				{
					DraroZa.Logger.Log("GetAvailbleSocket"+ exp.Message);
				}
			}
			if ((i > -1) && (i < MAX_SOCKET))
				this.InitSocket(ref SocClient[i], i);

			return i;
		}

		/// <summary>
		/// Reports the first local address through the SocketError event. Any error gives false.
		/// </summary>
		private bool GetLocalIP()
		{
			bool bRetVal = false;
			try
			{
			IPHostEntry ipHostInfo = Dns.GetHostByName(Dns.GetHostName());
			if (ipHostInfo.AddressList.Length > 0)
			{
				RaiseSockErrEvent("IP: " + ipHostInfo.AddressList[0].ToString());
				bRetVal = true;
			}
			}
			catch (Exception )
			{
			}
			return bRetVal;
		}

		/// <summary>
		/// Each log line is sent as "log@&lt;line&gt;\r" to every text connection. The file is
		/// deleted once at least one line was read, whatever the send results. A missing file is
		/// ignored.
		/// </summary>
		private void SendErrorLog()
		{
			bool bSendted = false;
				
			try
			{
				StreamReader objStreamReader = new StreamReader(DraroZa.Logger.filePath(@"\TortavoLog.log"));

				while(objStreamReader.Peek() >= 0)
				{
					bSendted = true;
					SendText("log@" + objStreamReader.ReadLine() + "\r");
				}
				objStreamReader.Close();
				if (bSendted)
					File.Delete(DraroZa.Logger.filePath(@"\TortavoLog.log"));
			}
			catch (System.IO.FileNotFoundException)
			{
			}
			catch (System.Exception exception)
			{
				DraroZa.Logger.Log("sendmess" + exception.Message);
				RaiseSockErrEvent(exception.Message);
			}
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Receiving starts before the slot is registered. For text connections the error log is
		/// flushed before Connected is raised, so log lines go out ahead of anything subscribers
		/// send.
		/// </summary>
		private void OnConnected(object sender, SocketEventArgs e)
		{
			SocClient[e.SocketRef].ReceiveData();
			string strmethodNo = "OnConnected ";
			DraroZa.Logger.Log("OnConnected SocketRef:" + e.SocketRef); 
			try
			{
				connections.Add(e.SocketRef);
				if (e.ConnectType == 1)
				{
					this.SendErrorLog();
					if (this.Connected != null)
						this.Connected(sender, e);
				}
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strmethodNo + exp.Message);
			}
		}

		/// <summary>
		/// Only detaches the events. The slot stays in connections and SocClient.
		/// </summary>
		private void OnDisconnected(object sender, SocketEventArgs e)
		{
			DraroZa.Logger.Log("OnDisconnected SocketRef:" + e.SocketRef);
			RemoveSocEvent(ref SocClient[e.SocketRef]);
			if (Disconnected != null)
				Disconnected(sender, e);
		}

		/// <summary>
		/// Splits the stream on '\r' and raises one MessageReceived per line, without the '\r'. NUL
		/// characters are dropped. Example: chunks "pla" then "y\rvol" raise "play" and keep "vol"
		/// for the next chunk.
		/// </summary>
		private void OnReceive(object sender, SocketEventArgs e)
		{
			char[] cMessage = null;
			cMessage = SocClient[e.SocketRef].GetResponse();
			if (myBuilder[e.SocketRef] == null)
				myBuilder[e.SocketRef] = new System.Text.StringBuilder();

			for (int i = 0; i < cMessage.Length; i++) 
			{
				string charBuffer = new String(cMessage, i, 1);

				if (cMessage[i] == '\r') // carriage (return);
				{
					SocketEventArgs se = new SocketEventArgs( myBuilder[e.SocketRef].ToString());
					if (MessageReceived != null) MessageReceived(sender, se );
					myBuilder[e.SocketRef] = new System.Text.StringBuilder();
				}
				else if (cMessage[i] != 0)
					myBuilder[e.SocketRef].Append(charBuffer);
			}
		}

		private void OnCloseConnection(object sender, SocketEventArgs e)
		{
			string strMethodNo = " 24";
			int p = 0;
			try
			{
				DraroZa.Logger.Log("OnCloseConnection SocketRef:" + e.SocketRef);
				RemoveSocEvent(ref SocClient[e.SocketRef]);

				for (int i = 0; i < connections.Count; i++)
				{
					try
					{

						if (connections[i] is Int32)
							p = (int) connections[i];
						if (p == e.SocketRef)
						{
							// Only the first matching entry is removed.
							connections.RemoveAt(i);
							break;
						}
					}
					catch (Exception exp)
					{
						DraroZa.Logger.Log(strMethodNo + exp.Message);
						RaiseSockErrEvent(exp.Message);
					}
				}

				if (Disconnected != null) Disconnected(sender, e);
			}
			catch (Exception exp)
			{
				DraroZa.Logger.Log(strMethodNo + exp.Message);
			}
		}

		private void OnSocketError(object sender, SocketEventArgs e)
		{
			// Forwards with the socket's own sender, unlike RaiseSockErrEvent.
			if (SocketError != null) SocketError(sender, e);
		}

		private void OnFileReceivePercentComplete(object sender, SocketEventArgs e)
		{
			if (FilePercentComplete != null)
				FilePercentComplete(sender, e);

		}
		private void OnFileComplete(object sender, SocketEventArgs e)
		{
			if (FileComplete != null) FileComplete(sender, e);
		}
		#endregion
	}
	#endregion
}
