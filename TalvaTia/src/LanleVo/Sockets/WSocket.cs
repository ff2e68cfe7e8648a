using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using DraroZa;
namespace LanleVo.Sockets
{
	/// <summary>
	/// Wraps one Socket with async connect, send and receive, and reports every outcome through
	/// events. Received UTF-8 text collects in response until a file header switches the socket to
	/// writing raw bytes to a file.
	/// </summary>
	class WSocket
	{
	
		/// <summary>
		/// Carries the socket and read buffer through BeginReceive. The callback reuses the same
		/// state for the next read, so one buffer serves the whole connection.
		/// </summary>
		public class StateObject 
		{
		
			public Socket workSocket = null;

			public const int BufferSize = 4096;
	
			public byte[] buffer  = new byte[4096];
		}

		public event ConnectEventHandler OnConnected;
		public event DisconnectEventHandler OnDisconnected;
		public event SendEventHandler OnSend;
		public event ReceiveEventHandler OnReceive;
		public event CloseEventHandler OnCloseConnection;

		public event SockErrEventHandler OnSocketError;
		public event FileReceivedEventHandler OnFileComplete;
		public event FileReceiveEventHandler OnFileReceivePercentComplete;

		public System.Net.Sockets.Socket Soc;

		private EndPoint remoteEP;
		private int _SockRefNo; //websocket reference socket, to identify as Command, Image, Audio socket
		private int _ConnectType=0;
		private AddressFamily addressFamily;
		private SocketType socketType;
		private ProtocolType protocolType;
		private SocketEventArgs socketEventArgs = new SocketEventArgs("");
		private StringBuilder response= new StringBuilder();
		private object syncLock = new object();	
		private Decoder decoder = Encoding.UTF8.GetDecoder();
		private string _IP;
		private bool bRecvFile = false;
		// Set by the first CloseSocket. A receive that its own close interrupts then neither
		// closes the socket again nor reports a dropped connection.
		private volatile bool closed = false;
		private string filename;
		private FileStream myFile;
		private int intFilelength  = 0;
		private int percentValue;
		private int prev_percentValue;
		
		public WSocket (AddressFamily addressFamily,  SocketType socketType, ProtocolType protocolType)
		{
			Soc = new Socket (addressFamily, socketType, protocolType);
			this.addressFamily = addressFamily;
			this.socketType = socketType;
			this.protocolType = protocolType;
			this.bRecvFile = false;
		}
		public int SockRefNo 
		{
			get {return this._SockRefNo;}
			set {this._SockRefNo = value;}
		}
		public int ConnectType 
		{
			get {return this._ConnectType;}
			set {this._ConnectType = value;}
		}

		public string IP
		{
			get {return this._IP;}
			set {this._IP = value;}
		}
		/// <summary>
		/// Copying and clearing happen under one lock, so text that the receive callback appends in
		/// between is neither lost nor returned twice.
		/// </summary>
		public char[] GetResponse ()
		{
			char[] arrChar = null;	
			
			lock (syncLock)
			{
				arrChar= this.response.ToString().ToCharArray();
				this.response.Remove(0, this.response.Length);
			}

			return arrChar;
		}
		/// <summary>
		/// The getter returns the live builder, not a copy. The lock covers only reading or
		/// swapping the reference.
		/// </summary>
		public StringBuilder Response
		{
			get
			{
				StringBuilder resultCopy = null;
				lock (syncLock)
				{
					resultCopy = response;
				}
				return resultCopy;
			}
			set
			{
				lock ( syncLock )
				{
					response = value;
				}
			}
		}

		public void Connect ( EndPoint remoteEP )
		{
			this.remoteEP = remoteEP;
			// The local address recorded here is what SendData later compares against before every
			// send.
			this.IP = getLocalIP();
			AsyncCallback callback = new AsyncCallback(ConnectCallBack);
			Soc.BeginConnect(remoteEP, callback, Soc);
		}
		private void ConnectCallBack ( IAsyncResult ar )
		{
			try
			{
				Socket socket =  (Socket) ar.AsyncState;
				socket.EndConnect( ar );
				if ( socket.Connected == true )
				{
					socketEventArgs.SocketRef=this.SockRefNo;
					socketEventArgs.ConnectType = this.ConnectType;
					if (OnConnected != null)
						OnConnected( this, socketEventArgs );	
				}
				else
				{
					if ( OnDisconnected != null )
						OnDisconnected( this, socketEventArgs );
				}
			}
			catch (Exception ex )
			{
				// Any connect failure is reported and then closes the socket, which also raises
				// OnCloseConnection.
				RaiseSockErrEvent("Connect : "+ ex.Message.ToString());
				this.CloseSocket();
				return;
			}
		}
		public void ConnectSync ( EndPoint remoteEP )
		{
			try
			{
				this.remoteEP = remoteEP;
				this.IP = getLocalIP();
				// SocketRef and ConnectType are set before connecting so that OnConnected handlers
				// see them.
				socketEventArgs.SocketRef=this.SockRefNo;
				socketEventArgs.ConnectType = this.ConnectType;
				Soc.Connect( remoteEP );
				if ( Soc.Connected == true ) {
					if (OnConnected != null)
							OnConnected( this, socketEventArgs );		
				}
				else
				{
					if ( OnDisconnected != null )
						OnDisconnected( this, socketEventArgs );	
				}
			}
			catch (Exception ex )
			{
				RaiseSockErrEvent("Connect : "+ ex.Message.ToString() + " "+this.remoteEP.ToString());
				this.CloseSocket();
			}
		}

		public bool SendData ( string data )
		{
			try
			{
				//check first if the ip assigned to the pocketpc matches the returned ip from the wire-less network
				//Will fail on some ppcs if on wired network.
				IPHostEntry hst = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
				if (hst.AddressList.Length>0)
				{
					// If the host's first address no longer matches the one recorded at connect,
					// the send is refused and the socket stays open.
					if (hst.AddressList[0].ToString() != this.IP)
					{
						//update and exit from remote, let the user reestablish a connection with the with the right ip;
						this.RaiseSockErrEvent("The wireless connection is returning an invalid address ("+hst.AddressList[0].ToString()+"), reconnect your wireless Pocket PC and try again.");
						return false;
					}
				}
				hst =null;

				// Every message ends in "\r". CheckCommand strips it from the received file name.
				byte[] byteData = System.Text.Encoding.UTF8.GetBytes( data + "\r");
				
				Soc.BeginSend( byteData, 0, byteData.Length, 0,new AsyncCallback(SendDataCallback), Soc );
			}
			catch ( Exception ex ) 
			{
				RaiseSockErrEvent("Send1 : "+ ex.Message.ToString());
				this.CloseSocket();
				return false;
			}
			// True only means the send was started. Completion or failure arrives later through
			// OnSend or OnSocketError.
			return true;

		}

		private void SendDataCallback ( IAsyncResult ar )
		{
			try
			{
				Socket socket = (Socket) ar.AsyncState;
				int bytesSent = socket.EndSend(ar);
				if (OnSend !=null)
					OnSend( this, socketEventArgs );	   
			}
			catch ( Exception ex )
			{
				RaiseSockErrEvent("Send2: "+ ex.Message.ToString());
				this.CloseSocket();
			}
		}

		public void ReceiveData()
		{
			try
			{
				StateObject state = new StateObject();
				socketEventArgs.SocketRef=this.SockRefNo;
				state.workSocket = this.Soc;
				Soc.BeginReceive( state.buffer, 0, StateObject.BufferSize, 0,
				    new AsyncCallback( ReceiveDataCallback ), state );
			}
			catch ( Exception ex ) 
			{
				RaiseSockErrEvent("Receive : "+ ex.Message.ToString());
				this.CloseSocket();
				return;
			}
		}
	
		private void ReceiveDataCallback ( IAsyncResult ar )
		{

			try
			{
				StateObject state = (StateObject) ar.AsyncState;
				Socket socket = state.workSocket;
				int receivedBytes = socket.EndReceive(ar);
				// A read of zero bytes means the peer closed the connection.
				if ( receivedBytes > 0 ) 
				{
					if (bRecvFile)
						ReceiveFile(state.buffer, receivedBytes);
					else
					{
						// The decoder keeps a character split between two reads until its last bytes come.
						char[] received = new char[decoder.GetCharCount(state.buffer, 0, receivedBytes)];
						decoder.GetChars(state.buffer, 0, receivedBytes, received, 0);
						lock (syncLock)
							response.Append (received);
						// CheckCommand returns true when the text was a file header, and then
						// OnReceive is not raised for it.
						if ( !CheckCommand() && OnReceive	!=null ) 
							OnReceive( this, socketEventArgs );
					}
					// The next read starts only after this one is handled, so callbacks for this
					// socket never overlap.
					socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
					    new AsyncCallback( ReceiveDataCallback ), state );
				}
				else
					//The connection was gracefully closed
				{
					CloseSocket();
					return;
				}
			}
			catch (ObjectDisposedException ex)
			{
				DraroZa.Logger.Log("RecevieCallback object Disposed"+ex.Message);
			}
			catch ( NullReferenceException ex )
			{
				DraroZa.Logger.Log("ReceiveCallBack Nullreference"+ex.Message);
				this.CloseSocket();
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				//occurs when connection is forcibly closed by the wall, thanks to cisco.
				DraroZa.Logger.Log("SocketException "+ex.Message);
				if (closed)
					return;
				// 10054 is the Winsock code for a connection reset by the peer.
				if (ex.ErrorCode == 10054)
					RaiseSockErrEvent("The Server connection failed, restart the connection to continue.");
				else
					RaiseSockErrEvent(ex.ErrorCode.ToString());
				
				
				this.CloseSocket();
			}
			catch ( Exception e )
			{
				DraroZa.Logger.Log("recivecallback exception"+e.Message);
				this.CloseSocket();
				RaiseSockErrEvent("Receive : "+ e.Message.ToString());
				return;
			}
		}

		/// <summary>
		/// Expects the whole buffered text to be "incomingheader@&lt;length&gt;@&lt;name&gt;".
		/// Split always yields at least one element, so s[0] exists even for empty text. A bad
		/// length or a missing name throws, and the catch closes the socket and returns false.
		/// </summary>
		private bool CheckCommand ()
		{
			try
			{
				string msg = this.response.ToString();
				string filter = "incomingheader";
				
				string[] s = msg.Split("@".ToCharArray());

				if (s[0] == filter)//receive for file
				{
					int intFileLength = Convert.ToInt32(s[1]);
					// The header is cleared before file mode starts, so it never reaches OnReceive
					// or GetResponse.
					this.response.Remove(0,msg.Length);
					IncomingFile(s[2].Replace("\r",""),intFileLength);
					return true;
				}
			}
			catch (Exception ex )
			{
				DraroZa.Logger.Log("CheckCommand "+ex.Message);
				this.CloseSocket();
				RaiseSockErrEvent("Receive : "+ ex.Message.ToString());
			}
			return false;
		}

		/// <summary>
		/// File mode is set and the file opened before "sendfile" asks for the data, so the first
		/// bytes already go to the file. A rejected name throws back into CheckCommand, which
		/// closes the socket.
		/// </summary>
		private void IncomingFile(string filename, int len)
		{
			if (!StaysInAppFolder(filename))
				throw new IOException("Invalid file name: " + filename);
			this.bRecvFile = true;
			this.intFilelength = len;
			this.filename =filename;
			myFile = new FileStream(DraroZa.Logger.filePath(this.filename),
				FileMode.Create, FileAccess.Write, FileShare.None);
			SendData("sendfile");
		}

		/// <summary>
		/// Rejects a name if any segment between \ or / is two or more dots after trimming. For
		/// example, "x/../y" fails, while "./y" and "a.b" pass.
		/// </summary>
		private static bool StaysInAppFolder(string name)
		{
			string[] parts = name.Split(new char[] { '\\', '/' });
			foreach (string part in parts)
			{
				string p = part.Trim();
				if (p.Length > 1 && p.Trim('.').Length == 0)
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Runs only once per instance because closed is never reset. The file is closed first.
		/// OnCloseConnection is raised even if shutting down or closing the socket threw.
		/// </summary>
		public void CloseSocket()
		{
			if (closed)
				return;
			closed = true;
			try
			{
				if (this.bRecvFile)
				{
					this.myFile.Close();
					this.myFile=null;
					this.bRecvFile=false;
				}
				if (Soc != null && Soc.Connected == true)
					Soc.Shutdown(SocketShutdown.Both);
				if (Soc != null)
					Soc.Close();
			}
			catch (ObjectDisposedException ex)
			{
				this.RaiseSockErrEvent("Close dispose: "+ex.Message);
				DraroZa.Logger.Log("closeSocket objectdisposedException"+ex.Message);
			}
			catch (Exception e)
			{
				DraroZa.Logger.Log("closesocket exception"+e.Message);
			}

			socketEventArgs.ConnectType =ConnectType;
			if ( OnCloseConnection != null )
				OnCloseConnection ( this, socketEventArgs );	
		}

		private void RaiseSockErrEvent ( string errMsg )
		{
			socketEventArgs.SocketMsg=errMsg;	
			socketEventArgs.SocketRef = this.SockRefNo;
			if ( OnSocketError != null )
				OnSocketError ( this, socketEventArgs );
		}
		/// <summary>
		/// pos is the number of bytes this read delivered, not a file position.
		/// </summary>
		public void ReceiveFile ( byte[] myBytes,int pos )
		{
			try
			{
				this.myFile.Write(myBytes,0,pos);
				// For example, an announced 10000 bytes with 2500 written gives 25. The next
				// percent event then waits until the value reaches 30.
				percentValue = Convert.ToInt16(Convert.ToDouble(this.myFile.Length) / Convert.ToDouble(this.intFilelength)* 100);
				if (percentValue>= this.prev_percentValue) //newer event handler, notify every 5%
				{
					prev_percentValue = percentValue + 5;
					socketEventArgs.SocketMsg=percentValue.ToString();
					socketEventArgs.FileName = this.filename;
					if ( OnFileReceivePercentComplete != null )
						OnFileReceivePercentComplete ( this, socketEventArgs );
				}
				if (this.myFile.Length >= this.intFilelength )
				{
					if ( OnFileComplete != null )
						OnFileComplete ( this, socketEventArgs );//ready to trigger the event.
					// Reaching the announced length ends the whole connection. CloseSocket also
					// closes the file because bRecvFile is still true.
					this.CloseSocket();
					return;
				}
			}
			catch(Exception ae)
			{
				this.RaiseSockErrEvent("Close dispose: "+ae.Message);
			}
			finally
			{
			}
		}
		/// <summary>
		/// Returns the host's first address, or an empty string if the lookup fails or finds none.
		/// </summary>
		private string getLocalIP()
		{
			string sLocalIP="";
			try
			{
				IPHostEntry hst = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());
				if (hst.AddressList.Length>0)
					sLocalIP = hst.AddressList[0].ToString();
				hst = null;
			}
			catch (Exception e)
			{
				sLocalIP = "";
			}
			return sLocalIP;
		}
	}
}
