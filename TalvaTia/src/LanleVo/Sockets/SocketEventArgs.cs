/*
 * Holds a socket event's message, supplied at construction, along with an optional connection
 * type, socket reference, file name and message type that the caller sets afterwards. No value is
 * checked or interpreted here.
 */
using System;
namespace LanleVo.Sockets
{
	/// <summary>
	/// Todo la informacion relacionada con los eventos del socket
	/// </summary>
	public class SocketEventArgs : EventArgs
	{
		private string _SocketMsg;
		private int _ConnectType;
		private int _SocketRef;
		private string _fileName;
		private string _MessageType;

		/// <summary>
		/// Only the message is set here; the other properties stay zero or null until assigned.
		/// </summary>
		public SocketEventArgs(string msg)
		{
			_SocketMsg = msg;
		}

		public string SocketMsg
		{
			get { return _SocketMsg;}
			set { _SocketMsg=value;}
		}

		public string FileName
		{
			get { return _fileName;}
			set { _fileName=value;}
		}

		public int ConnectType
		{
			get { return _ConnectType;}
			set { _ConnectType=value;}
		}

		public int SocketRef
		{
			get { return _SocketRef;}
			set { _SocketRef=value;}
		}

		public string MessageType
		{
			get { return _MessageType;}
			set { _MessageType=value;}
		}
	}
}
