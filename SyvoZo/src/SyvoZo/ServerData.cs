/*
 * Holds the application settings as a single shared instance, loaded from "Tortavo.xml" when that
 * instance is created and written back to the same file by save. load parses the file, and bind
 * picks out each setting by attribute name from anywhere in the document; a setting with no
 * matching attribute keeps its field default. save builds a DataSet named Tortavo with three
 * one-row tables (date, library, server) whose columns are all XML attributes, then writes it out
 * with its schema. The attribute names that save writes must match the ones bind looks for.
 * Property setters only change fields, so nothing persists until save is called.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace SyvoZo
{
	public class ServerData : TortavoUtils.Sockets.IConnect 
	{
		/// <summary>
		/// Created by the static initializer, so the private constructor, and with it load, runs
		/// once per process; load's result is discarded, so a missing or unreadable file leaves the
		/// defaults in place without any error.
		/// </summary>
		static private ServerData _ServerData = new ServerData();

		string _Version;

		bool _alphabetical;
		bool _caseSensative;
		string _date;

		private string _OwnerName = "";
		private string _RegCode = "";
		private bool _Debugger = false;
		private bool _ManualIP = false;


		/// <summary>
		/// Used when the file has no port attribute.
		/// </summary>
		private int _port = 4462;
		private string _ipaddress = "";

		private bool _ArtistAlbum = true;
		private bool _Album = false;
		private bool _Genre = false;
		private bool _Radio = false;
		private bool _Video = false;
		private bool _AutoLoad = false;

		/// <summary>
		/// Read back with Convert.ToInt16, so a stored value must fit in a short; a larger one
		/// throws inside bind and makes load return false.
		/// </summary>
		private int _DefaultLibrary = 1;

		private bool _Minimized = false;
		private bool _MinimizedToTray = true;
		private bool _AutoStartUp = false;	//onload parameter used to autostart tortavo

		/// <summary>
		/// Private, so Current is the only way to reach the settings.
		/// </summary>
		private ServerData()
		{
			load();	
		}
		static public ServerData Current
		{
			get{return _ServerData;}
		}
		public string OwnerName
		{
			get{return _OwnerName;}
			set{_OwnerName = value;}
		}
		public string RegCode
		{
			get{return _RegCode;}
			set{_RegCode = value;}
		}
		public string Version
		{
			get{return _Version ;}
			set{_Version = value;}
		}
		public bool Debugger
		{
			get{return _Debugger;}
			set{_Debugger = value;}
		}

		public bool ManualIP
		{
			get{return _ManualIP;}
			set{_ManualIP = value;}
		}

		public bool alphabetical
		{
			get{return _alphabetical;}
			set{_alphabetical = value;}
		}
			
		public bool caseSensative
		{
			get{return _caseSensative;}
			set{_caseSensative = value;}
		}
		 
		/// <summary>
		/// Holds the create_date text read from the file; save does not write this value but stamps
		/// the current time instead.
		/// </summary>
		public string date
		{
			get{
				return _date;
			}
			set{_date = value;}
		}

		public bool ArtistAlbum
		{
			get{return _ArtistAlbum;}
			set{
				_ArtistAlbum = value;
			}
		}
		
		public bool Album
		{
			get{return _Album;}
			set{
				_Album = value;
			}
		}
		
		public bool Genre
		{
			get{return _Genre;}
			set{_Genre = value;}
		}
		
		public bool Radio{ 
			get{return _Radio;}
			set{_Radio = value;}
		}		

		public bool Video{
			get{return _Video;}
			set{_Video = value;}
		}

		public bool AutoLoad
		{
			get{return _AutoLoad;}
			set
			{
				bool org = _AutoLoad;
				_AutoLoad = value;
			}

		}

		public int DefaultLibrary
		{
			get{return _DefaultLibrary;}
			set{_DefaultLibrary = value;}
		}

		public bool Minimized
		{
			get{return _Minimized;}
			set{_Minimized = value;}
		}
		public bool MinimizedToTray
		{
			get{return _MinimizedToTray;}
			set{_MinimizedToTray = value;}
		}
		public bool AutoStartUp
		{
			get{return _AutoStartUp;}
			set{_AutoStartUp = value;}
		}

		/// <summary>
		/// read in the XML Serialized file
		/// </summary>
		private bool load()
		{
			FileStream fs = null;
			XmlTextReader reader = null;
			XmlDocument xmlDoc = null;

			// Opens the file with a relative path, so it is resolved against the process's current
			// working directory.
			try
			{
				fs = new FileStream("Tortavo.xml", FileMode.Open, FileAccess.Read);
				reader = new XmlTextReader(fs);
				// With no resolver, the reader does not fetch external DTDs or entities the file
				// may refer to.
				reader.XmlResolver = null;
		
				xmlDoc = new XmlDocument();
				xmlDoc.Load(reader);
				// Any exception, including a malformed value in bind, is caught below and returns
				// false; fields assigned before the failing attribute keep the values already read
				// from the file.
				this.bind(xmlDoc);
			}
			catch(System.IO.FileNotFoundException)
			{
				return false;
			}
			catch(Exception)
			{
				return false;
			}
			finally
			{	
				// Only the stream is closed; doing so releases the file handle the reader was
				// using.
				if(fs != null)
				{
					fs.Close();
					fs = null;
				}
				reader = null;
				xmlDoc = null;
			}
			return true;
		}

		/// <summary>
		/// Rewrites the whole file from the current field values; FileMode.Create truncates an
		/// existing file or creates a new one.
		/// </summary>
		public void save()
		{
			FileStream fs = null;
			XmlTextWriter writer = null;
			DataSet dsSetting = null;
			try
			{
				fs = new FileStream("Tortavo.xml", FileMode.Create);
				
				// Encoding.Unicode writes the file as UTF-16.
				writer = new XmlTextWriter(fs, System.Text.Encoding.Unicode);

				dsSetting = this.createDataSet();
				addDate(dsSetting.Tables["date"] );
				addLibraryData(dsSetting.Tables["library"] );
				addServerData(dsSetting.Tables["server"]);


				// WriteSchema puts an inline XSD before the data, so a later read restores the
				// string column types along with the data.
				dsSetting.WriteXml(writer, XmlWriteMode.WriteSchema );
			}
			catch(Exception e)
			{
				// The stream is still closed in finally before the exception reaches the caller.
				throw e;
			}
			finally
			{	
				if(fs != null)
				{
					fs.Close();
					fs = null;
				}
				writer = null;
				dsSetting = null;
			}
		}

		private void bind(XmlDocument xmlDoc)
		{
			XmlNode node = xmlDoc.SelectSingleNode("//@Debugger") ;
			if(node != null)
				_Debugger = System.Convert.ToBoolean( node.InnerText);

			node = xmlDoc.SelectSingleNode("//@ManualIP") ;
			if(node != null)
				_ManualIP = System.Convert.ToBoolean( node.InnerText);



			node = xmlDoc.SelectSingleNode("//@alphabetical") ;
			if(node != null)
				_alphabetical = System.Convert.ToBoolean( node.InnerText);

			node = xmlDoc.SelectSingleNode("//@Minimized") ;
			if(node != null)
				_Minimized = System.Convert.ToBoolean(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@MinimizedToTray") ;
			if(node != null)
				_MinimizedToTray = System.Convert.ToBoolean(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@AutoStartUp") ;
			if(node != null)
				_AutoStartUp = System.Convert.ToBoolean(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@caseSensative") ;
			if(node != null)
				_caseSensative = System.Convert.ToBoolean( node.InnerText);

			node = xmlDoc.SelectSingleNode("//@ipaddress") ;
			if(node != null)
				_ipaddress =  node.InnerText;
 
			node = xmlDoc.SelectSingleNode("//@port") ;
			if(node != null)
				_port =  System.Convert.ToInt32(node.InnerText);


			node = xmlDoc.SelectSingleNode("//@create_date") ;
			if(node != null)
				_date =  node.InnerText;

			node = xmlDoc.SelectSingleNode("//@ArtistAlbum") ;
			if(node != null)
				_ArtistAlbum =  System.Convert.ToBoolean( node.InnerText);

			// Matches only attributes named exactly Album, so ArtistAlbum="True" does not affect
			// this field.
			node = xmlDoc.SelectSingleNode("//@Album") ;
			if(node != null)
				_Album = System.Convert.ToBoolean(node.InnerText);


			node = xmlDoc.SelectSingleNode("//@Genre") ;
			if(node != null)
				_Genre = System.Convert.ToBoolean(node.InnerText);


			node = xmlDoc.SelectSingleNode("//@Video") ;
			if(node != null)
				_Video = System.Convert.ToBoolean(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@Radio") ;
			if(node != null)
				_Radio = System.Convert.ToBoolean(node.InnerText);
				
			node = xmlDoc.SelectSingleNode("//@AutoLoad") ;
			if(node != null)
				_AutoLoad = System.Convert.ToBoolean(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@DefaultLibrary") ;
			if(node != null)
				_DefaultLibrary = System.Convert.ToInt16(node.InnerText);

			node = xmlDoc.SelectSingleNode("//@RegCode") ;
			if(node != null)
				_RegCode = node.InnerText;

			node = xmlDoc.SelectSingleNode("//@OwnerName") ;
			if(node != null)
				_OwnerName = node.InnerText;
		}
		/// <summary>
		/// Every column is a string mapped to an attribute, so the row is written as one server
		/// element that carries each setting as an attribute.
		/// </summary>
		private System.Data.DataTable createServerTable()
		{
			System.Data.DataTable dt = new System.Data.DataTable("server");
			System.Data.DataColumn dc = new System.Data.DataColumn("ipaddress", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("port", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("RegCode", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);		
			dc = new System.Data.DataColumn("OwnerName", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("Minimized", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("MinimizedToTray", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("AutoStartUp", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("Debugger", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("ManualIP", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);


			return dt;
		}
		private System.Data.DataTable createLibraryTable()
		{
			System.Data.DataTable dt = new System.Data.DataTable("library");
			System.Data.DataColumn dc = new System.Data.DataColumn("alphabetical", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("caseSensative", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("ArtistAlbum", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("Album", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("Genre", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);		
			dc = new System.Data.DataColumn("Video", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("Radio", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);	
			dc = new System.Data.DataColumn("AutoLoad", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);
			dc = new System.Data.DataColumn("DefaultLibrary", typeof(string), "",MappingType.Attribute);	
			dt.Columns.Add(dc);

			return dt;
		}
		private System.Data.DataTable createDate()
		{
			System.Data.DataTable dt = new System.Data.DataTable("date");
			System.Data.DataColumn dc = new System.Data.DataColumn("create_date", typeof(string), "",MappingType.Attribute);
			dt.Columns.Add(dc);

			return dt;
		}
		/// <summary>
		/// The DataSet name becomes the root element, and the tables are written in the order
		/// added: date, library, server.
		/// </summary>
		private System.Data.DataSet createDataSet()
		{
			System.Data.DataSet ds  = new System.Data.DataSet("Tortavo");
			ds.Tables.Add(createDate() );	
			ds.Tables.Add(createLibraryTable() );
			ds.Tables.Add(createServerTable() );
			return ds;
		}
		private void addDate(System.Data.DataTable dt )
		{
			System.Data.DataRow dr	=	dt.NewRow();		
			// Formatted with the current culture and later read back as plain text, without
			// parsing.
			dr["create_date"] = System.DateTime.Now.ToString();
			dt.Rows.Add(dr);
			
		}
		private void addLibraryData(System.Data.DataTable dt )
		{
			System.Data.DataRow dr	=	dt.NewRow();
			
			// Booleans and ints stored in string columns become their text form; for example,
			// false becomes "False", which Convert.ToBoolean reads back in bind.
			dr["alphabetical"] = _alphabetical;
			dr["caseSensative"] = _caseSensative;
			dr["ArtistAlbum"] = _ArtistAlbum;
			dr["Album"] = _Album;
			dr["Genre"] = _Genre;
			dr["Video"] = _Video;
			dr["Radio"] = _Radio;
			dr["AutoLoad"] = _AutoLoad;
			dr["DefaultLibrary"] = _DefaultLibrary;

		
			dt.Rows.Add(dr);
			
		}


		private void addServerData(System.Data.DataTable dt)
		{
			System.Data.DataRow dr	=	dt.NewRow();

			// The int is stored as text, such as "4462", and bind reads it back with
			// Convert.ToInt32.
			dr["port"] = _port;
			dr["ipaddress"] = _ipaddress;
			dr["RegCode"] = _RegCode;
			dr["OwnerName"] = _OwnerName;
			dr["Minimized"] = _Minimized;
			dr["MinimizedToTray"] = _MinimizedToTray;
			dr["AutoStartUp"] = _AutoStartUp;
			dr["Debugger"] = _Debugger;
			dr["ManualIP"] = _ManualIP;
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Builds an in-memory Config document with three empty child elements; any exception is
		/// written to debug output and then rethrown.
		/// </summary>
		public void Update()
		{
			  
			try
			{
				XmlDocument doc = new XmlDocument(); 
				XmlElement root = doc.CreateElement("Config");
				doc.AppendChild(root);
				 
				XmlElement ele = doc.CreateElement("AppFolderName");
				root.AppendChild(ele);
				ele = doc.CreateElement("AppExeName");
				root.AppendChild(ele);
				ele = doc.CreateElement("AppLaunchMode");
				root.AppendChild(ele);

			}
			catch(Exception e)
			{
				Debug.WriteLine("Failed to update appstart config file, make surethat the config file is not locked");

				throw e;
			}
		}

		/// <summary>
		/// Not validated here; bind can also set it from the file's port attribute.
		/// </summary>
		public int Port
		{
			get{return _port; }
			set{ _port = value;}
		}
		public string IPAddress
		{
			get{return _ipaddress; }
			set{_ipaddress = value;}
		}
 
	}
}
