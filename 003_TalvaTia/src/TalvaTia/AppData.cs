using System;
using System.Data;
using System.IO;
using System.Xml;
using DraroZa;

namespace TalvaTia
{
    /// <summary>
    /// Settings kept in Tortavo.xml, loaded when the object is constructed.
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// The 4462 default stays only if loadData never reaches the Port read. A missing Port
        /// value falls back to "", not 4462.
        /// </summary>
        private string _port = "4462";
        private string _serverName;
        private string _path;
        private string _regCode;
        private bool _loop;
        private bool _shuffle;
        private bool _marquee = true;
        private bool _connect = false;

        public bool connect
        {
            get { return _connect; }
            set { _connect = value; }
        }


        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool shuffle
        {
            get { return _shuffle; }
            set { _shuffle = value; }
        }

        public bool marquee
        {
            get { return _marquee; }
            set { _marquee = value; }
        }

        public string serverName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        public string port
        {
            get { return _port; }
            set { _port = value; }
        }
			
        public string path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string regCode
        {
            get { return _regCode; }
            set { _regCode = value; }
        }

        // Constructor
        public AppData()
        {
            loadData();
        }
        public bool loadData()
        {
            FileStream myStream = null;
            XmlTextReader objReader = null;
            DataSet MyDataSet = null;

            try 
				{
                // Create and fill a DataSet.
                myStream = new FileStream(Logger.filePath(@"\Tortavo.xml"), System.IO.FileMode.OpenOrCreate);
                MyDataSet = new DataSet("Config");
                objReader = new XmlTextReader(myStream);
                // External resources such as DTDs are not resolved while reading.
                objReader.XmlResolver = null;
                MyDataSet.ReadXml(objReader);
				
                // Each field is read on its own, so a missing or malformed value falls back to its
                // own default without affecting the others. Strings fall back to "", flags to
                // false, Marquee to true.
                try {serverName = (string) MyDataSet.Tables["Tortavo"].Rows[0]["ServerName"];}
                catch (Exception ) {serverName = "";}
                try {port = (string) MyDataSet.Tables["Tortavo"].Rows[0]["Port"];}
                catch (Exception ) {port = "";}
                try {regCode = (string) MyDataSet.Tables["Tortavo"].Rows[0]["RegCode"];}
                catch (Exception ) {regCode = "";}
                // Flags are stored as text. Convert.ToBoolean accepts "True" and "False" in any
                // case, and anything else gives the default.
                try {shuffle = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Shuffle"]);}
                catch (Exception ) {shuffle = false;}
                try {loop = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Loop"]);}
                catch (Exception ) {loop = false;}
                try {marquee = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Marquee"]);}
                catch (Exception ) {marquee = true;}
                try {connect = System.Convert.ToBoolean((string) MyDataSet.Tables["Tortavo"].Rows[0]["Connect"]);}
                catch (Exception ) {connect = false;}
            } 
            catch (System.IO.FileNotFoundException) 
				{
					return false;
            } catch (Exception exp) {
                Logger.Log("fix me " + exp.Message);
            }
            finally 
				{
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
            // Also returns true when reading failed with an exception other than
            // FileNotFoundException, after logging it.
            return true;
        }

        /// <summary>
        /// Rewrites the whole file as one row of table "Tortavo" in DataSet "Config", in UTF-16.
        /// Column names must match those loadData reads.
        /// </summary>
        public void save()
        {
            FileStream myStream = null;
            XmlTextWriter objWriter = null;
            try 
				{
                // Create and fill a DataSet.
                myStream = new FileStream(Logger.filePath(@"\Tortavo.xml"), System.IO.FileMode.Create);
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
								
                DataRow MyDataRow = MyDataTable.NewRow();
                MyDataRow["ServerName"] = serverName;
                MyDataRow["Port"] = port;
                MyDataRow["RegCode"] = regCode;
                // Booleans go into string columns as "True" or "False", which loadData converts
                // back.
                MyDataRow["Shuffle"] = shuffle;
                MyDataRow["Loop"] = loop;
                MyDataRow["Marquee"] = marquee;
                MyDataRow["Connect"] = connect;
                MyDataTable.Rows.Add(MyDataRow);

                // The inline schema lets ReadXml rebuild the columns as strings, so the (string)
                // casts in loadData hold.
                MyDataSet.WriteXml(objWriter, XmlWriteMode.WriteSchema);
            } 
            catch (Exception exp) 
				{
                Logger.Log("fix me " + exp.Message);
            }
            finally 
				{
                if (objWriter != null)
                    objWriter.Close();
                if (myStream != null)
                    myStream.Close();
            }
        }
    }
}
