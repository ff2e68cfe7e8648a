/*
 * Holds the remote's settings as a single shared instance. Its private constructor calls loadData,
 * which copies one row of the "Tortavo" table in an XML file into the properties. Each field falls
 * back to its own default when its column is missing or cannot be parsed. Callers change
 * properties and then call Save, which writes every stored property back as text with an inline
 * schema, under the same column names loadData looks up.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using DraroZa;
using InTheHand.WindowsCE;

namespace Tortavo
{
    /// <summary>
    /// The remote's settings, kept in Tortavo.xml and loaded once, when Current is first used.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// The static initializer runs once, so the file is read on the first use of the type, not
        /// on every access to Current.
        /// </summary>
        private static readonly AppConfig _current = new AppConfig();

        public static AppConfig Current
        {
            get { return _current; }
        }

        /// <summary>
        /// This default only applies while the file is absent. If the file exists but has no Port
        /// column, loadData sets Port to "" instead.
        /// </summary>
        private string _port = "4462";
        private string _serverName = "";
        /// <summary>
        /// Kept only in memory: neither loadData nor Save reads or writes this value.
        /// </summary>
        private string _path;
        private string _regCode = "";
        private bool _loop;
        private bool _shuffle;
        private bool _marquee = true;
        private bool _connect = false;
        private bool _debugger = false;
        private bool _artistAlbum = true;
        private bool _album = false;
        private bool _genre = false;
        private bool _video = false;
        private bool _radio = false;
        private bool _autoLoad = false;
        /// <summary>
        /// This is the same value loadData falls back to when DefaultLibrary is missing or not a
        /// number.
        /// </summary>
        private int _defaultLibrary = (int)AUTOLOAD.ARTISTALBUM;

        public bool Connect
        {
            get { return _connect; }
            set { _connect = value; }
        }


        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool Shuffle
        {
            get { return _shuffle; }
            set { _shuffle = value; }
        }

        public bool Marquee
        {
            get { return _marquee; }
            set { _marquee = value; }
        }

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }
			
        public string path
        {
            get { return _path; }
            set { _path = value; }
        }

        public bool Debugger
        {
            get { return _debugger; }
            set { _debugger = value; }
        }

        /// <summary>The device owner's name.</summary>
        public string OwnerName
        {
            // Owner is created and read on every get, so the result is never cached; surrounding
            // whitespace is trimmed.
            get { return new Owner().Name.Trim(); }
        }

        public bool ArtistAlbum
        {
            get { return _artistAlbum; }
            set { _artistAlbum = value; }
        }

        public bool Album
        {
            get { return _album; }
            set { _album = value; }
        }

        public bool Genre
        {
            get { return _genre; }
            set { _genre = value; }
        }

        public bool Video
        {
            get { return _video; }
            set { _video = value; }
        }

        public bool Radio
        {
            get { return _radio; }
            set { _radio = value; }
        }

        public bool AutoLoad
        {
            get { return _autoLoad; }
            set { _autoLoad = value; }
        }

        /// <summary>The library view shown first, one of AUTOLOAD.</summary>
        public int DefaultLibrary
        {
            get { return _defaultLibrary; }
            set { _defaultLibrary = value; }
        }

        public string RegCode
        {
            get { return _regCode; }
            set { _regCode = value; }
        }

        private AppConfig()
        {
            // loadData catches its own exceptions, so a missing or broken file still leaves a
            // usable instance with field defaults.
            loadData();
        }
        /// <summary>
        /// Returns false only when the file is missing, and then every property keeps its current
        /// value. Any other failure is logged and still returns true. Properties assigned before
        /// the failure keep their new values, and the rest keep their old ones.
        /// </summary>
        public bool loadData()
        {
            FileStream myStream = null;
            XmlTextReader objReader = null;
            DataSet MyDataSet = null;

            try 
				{
                // Create and fill a DataSet.
                myStream = new FileStream(Logger.filePath(@"\Tortavo.xml"), System.IO.FileMode.Open);
                MyDataSet = new DataSet("Config");
                objReader = new XmlTextReader(myStream);
                // With no resolver, parsing does not fetch external DTDs or entities that the file
                // refers to.
                objReader.XmlResolver = null;
                // Only the first row of table "Tortavo" is used afterwards; any extra rows are
                // ignored.
                MyDataSet.ReadXml(objReader);
				
                // Each field has its own try, so a missing column or a DBNull, which fails the
                // string cast, resets only that field.
                try {ServerName = (string) MyDataSet.Tables["Tortavo"].Rows[0]["ServerName"];}
                catch (Exception ) {ServerName = "";}
                try {Port = (string) MyDataSet.Tables["Tortavo"].Rows[0]["Port"];}
                catch (Exception ) {Port = "";}
                try {RegCode = (string) MyDataSet.Tables["Tortavo"].Rows[0]["RegCode"];}
                catch (Exception ) {RegCode = "";}
                // Convert.ToBoolean accepts "True" or "false" in any letter case. Any other text,
                // such as "yes", throws, and the fallback false is used.
                try {Shuffle = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Shuffle"]);}
                catch (Exception ) {Shuffle = false;}
                try {Loop = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Loop"]);}
                catch (Exception ) {Loop = false;}
                try {Marquee = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Marquee"]);}
                catch (Exception ) {Marquee = true;}
                try {Connect = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Connect"]);}
                catch (Exception ) {Connect = false;}
                // From here on the same per-field fallback is done by ReadFlag, with the second
                // argument as the default.
                Debugger = ReadFlag(MyDataSet, "Debugger", false);
                ArtistAlbum = ReadFlag(MyDataSet, "ArtistAlbum", true);
                Album = ReadFlag(MyDataSet, "Album", false);
                Genre = ReadFlag(MyDataSet, "Genre", false);
                Video = ReadFlag(MyDataSet, "Video", false);
                Radio = ReadFlag(MyDataSet, "Radio", false);
                AutoLoad = ReadFlag(MyDataSet, "AutoLoad", false);
                // For example, "2" gives 2, while "abc" throws FormatException and falls back to
                // ARTISTALBUM.
                try {DefaultLibrary = System.Convert.ToInt32((string) MyDataSet.Tables["Tortavo"].Rows[0]["DefaultLibrary"]);}
                catch (Exception ) {DefaultLibrary = (int)AUTOLOAD.ARTISTALBUM;}
            } 
            catch (System.IO.FileNotFoundException) 
				{
					return false;
            } catch (Exception exp) {
                Logger.Log("fix me " + exp.Message);
            }
            finally 
				{
                // This also runs after the return in the FileNotFoundException branch. There
                // myStream is still null, because the FileStream constructor threw.
                if (myStream != null)
			    {
				    myStream.Close();
					myStream = null;
				}
				if (objReader != null)
				{
	                objReader.Close();
					objReader = null;
				}
                MyDataSet = null;
            }
            return true;
        }

        /// <summary>A flag stored as text; a missing or malformed value gives the default.</summary>
        private static bool ReadFlag(DataSet set, string name, bool fallback)
        {
            // A table with no rows makes Rows[0] throw, and a missing table makes Rows[0] throw on
            // null; both cases return the fallback.
            try {return System.Convert.ToBoolean((string) set.Tables["Tortavo"].Rows[0][name]);}
            catch (Exception ) {return fallback;}
        }

        /// <summary>
        /// Rewrites the whole file as one row of table "Tortavo" in DataSet "Config", in UTF-16.
        /// Column names must match those loadData reads.
        /// </summary>
        public void Save()
        {
            // The file is opened with FileMode.Create, which empties any existing file before the
            // new content is written.
            FileStream myStream = null;
            XmlTextWriter objWriter = null;
            try 
				{
                // Create and fill a DataSet.
                myStream = new FileStream(Logger.filePath(@"\Tortavo.xml"), System.IO.FileMode.Create);
                // Encoding.Unicode writes UTF-16, and ReadXml detects this when loading.
                objWriter = new XmlTextWriter(myStream,
                    System.Text.Encoding.Unicode);

                DataSet MyDataSet = new DataSet("Config");
				
                DataTable MyDataTable = new DataTable("Tortavo");
                MyDataSet.Tables.Add(MyDataTable);

                DataColumn MyDataColumn = new DataColumn("ServerName",
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);

                MyDataColumn = new DataColumn("Port", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);
				
                MyDataColumn = new DataColumn("RegCode", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);
				
                MyDataColumn = new DataColumn("Loop", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);

                MyDataColumn = new DataColumn("Shuffle", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);
				
                MyDataColumn = new DataColumn("Marquee", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);
				
                MyDataColumn = new DataColumn("Connect", 
					typeof(System.String), "", System.Data.MappingType.Element);
                MyDataTable.Columns.Add(MyDataColumn);

                // Column order only sets the element order in the file, because loadData finds
                // values by name.
                foreach (string name in new string[] { "Debugger", "ArtistAlbum", "Album", "Genre", "Video", "Radio", "AutoLoad", "DefaultLibrary" })
                    MyDataTable.Columns.Add(new DataColumn(name, typeof(System.String), "", System.Data.MappingType.Element));
								
                DataRow MyDataRow = MyDataTable.NewRow();
                MyDataRow["ServerName"] = ServerName;
                MyDataRow["Port"] = Port;
                MyDataRow["RegCode"] = RegCode;
                // A bool stored in a string column is kept as its text form, "True" or "False",
                // which Convert.ToBoolean reads back.
                MyDataRow["Shuffle"] = Shuffle;
                MyDataRow["Loop"] = Loop;
                MyDataRow["Marquee"] = Marquee;
                MyDataRow["Connect"] = Connect;
                MyDataRow["Debugger"] = Debugger;
                MyDataRow["ArtistAlbum"] = ArtistAlbum;
                MyDataRow["Album"] = Album;
                MyDataRow["Genre"] = Genre;
                MyDataRow["Video"] = Video;
                MyDataRow["Radio"] = Radio;
                MyDataRow["AutoLoad"] = AutoLoad;
                // The int is stored as text, for example 3 becomes "3", which loadData turns back
                // with Convert.ToInt32.
                MyDataRow["DefaultLibrary"] = DefaultLibrary;
                MyDataTable.Rows.Add(MyDataRow);

                // WriteSchema puts an XSD before the data, so the next ReadXml creates every
                // column as a string and the casts in loadData succeed.
                MyDataSet.WriteXml(objWriter, XmlWriteMode.WriteSchema);
            } 
            catch (Exception exp) 
				{
                Logger.Log("fix me " + exp.Message);
            }
            finally 
				{
                // Closing the XmlTextWriter also closes its stream, so the later Close on myStream
                // does nothing more.
                if (objWriter != null)
                    objWriter.Close();
                if (myStream != null)
                    myStream.Close();
            }
        }
    }
}
