/*
 * Keeps the application's settings in memory and persists them to Config\config.xml beside the
 * executing assembly. The constructor calls loadData, which reads the XML into a DataSet and
 * copies row 0 of the Tortavo table into the properties, giving each key its own fallback. save
 * rebuilds that one-row table from the current properties and overwrites the file. AutoLoad and
 * DefaultLibrary raise change events when their value changes, and BitRate is computed from
 * Encode.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Data;
using InTheHand.WindowsCE;

namespace PelreVia
{
    /// <summary>
    /// ALBUM and GENRE follow the explicit 1, so they are 2 and 3.
    /// </summary>
    public enum AUTOLOAD
    {
        ARTISTALBUM = 1,
        ALBUM, GENRE
    };

    public delegate void AutoLoadChangedDelegate(object sender, EventArgs e);
    public delegate void DefaultLibraryChangedDelegate(object sender, EventArgs e);

    /// <summary>
    /// Settings are read from \Config\config.xml under the application folder when the object is
    /// built, and written back only when save is called. Each value is kept in one row of a table
    /// named "Tortavo".
    /// </summary>
    public class AppConfig
    {
        #region Private Variables

        /// <summary>
        /// These initial values remain when config.xml is absent, because loadData then returns
        /// before setting anything. They differ from loadData's per-key fallbacks, which apply when
        /// the file exists but a key is missing or unreadable. For example, DefaultLibrary starts
        /// at 1 here but falls back to 2 there, and Encode starts at 2 but falls back to 1.
        /// </summary>
        private bool _ArtistAlbum = true;
        private bool _Album = false;
        private bool _Genre = false;
        private bool _AutoLoad = false;
        private int _DefaultLibrary = 1;
        private int _Encode = 2;
        private Int16 _TwoPass = 0;
        private string _StorageLocation = @"\";
        private string _ownerName = "";
        private string _regCode = "";
        /// <summary>
        /// These three sizes are only stored and persisted; nothing in this class computes them.
        /// </summary>
        private double _StorageLocationTotalSpace = 0;
        private double _StorageLocationAvailableSpace = 0;
        private double _TortavoBytes = 0;



        #endregion

        #region Public Properties

        public bool ArtistAlbum
        {
            get
            {
                return _ArtistAlbum;
            }

            set
            {
                this._ArtistAlbum = value;
            }
        }

        public bool Album
        {
            get
            {
                return _Album;
            }

            set
            {
                this._Album = value;
            }
        }

        public bool Genre
        {
            get
            {
                return _Genre;
            }

            set
            {
                this._Genre = value;
            }
        }

        public bool AutoLoad
        {
            get
            {
                return _AutoLoad;
            }

            set
            {
                // The old value is captured so the event fires only on a real change. The event
                // fires after the field is updated, so a handler that reads AutoLoad sees the new
                // value. The sender is a fresh object, not this instance.
                bool originalValue = _AutoLoad;
                this._AutoLoad = value;

                if (AutoLoadChanged != null)
                {
                    if (originalValue != value)
                    {
                        AutoLoadChanged(new object(), new EventArgs());
                    }
                }
            }
        }

        public int DefaultLibrary
        {
            get
            {
                return _DefaultLibrary;
            }

            set
            {
                // Unlike AutoLoad, the event here fires before the assignment, so a handler that
                // reads DefaultLibrary still sees the previous value.
                if (DefaultLibraryChanged != null)
                {
                    if (_DefaultLibrary != value)
                    {
                        DefaultLibraryChanged(new object(), new EventArgs());
                    }
                }

                this._DefaultLibrary = value;
            }
        }

        public int Encode
        {
            get
            {
                return _Encode;
            }

            set
            {
                this._Encode = value;
            }
        }

        public Int16 TwoPass
        {
            get
            {
                return _TwoPass;
            }

            set
            {
                this._TwoPass = value;
            }
        }

        public int BitRate
        {
            get
            {
                // Encode 1 to 5 map to 32000 through 128000, so the initial Encode of 2 gives
                // 48000 and Encode 4 gives 96000. Any other value, including 0 or 6, yields 0.
                if (_Encode == 1)
                    return 32000;
                else if (_Encode == 2)
                    return 48000;
                else if (_Encode == 3)
                    return 64000;
                else if (_Encode == 4)
                    return 96000;
                else if (_Encode == 5)
                    return 128000;
                else
                    return 0;
            }
        }

        public String StorageLocation
        {
            get
            {
                return _StorageLocation;
            }

            set
            {
                this._StorageLocation = value;
            }
        }

        public String ownerName
        {
            get { return _ownerName; }
            set
            {
                _ownerName = value;

                // Whatever value is passed in, the stored name ends up as the trimmed Name of a
                // new Owner. So reading back ownerName returns that name, not the assigned string.
                Owner owner = new Owner();

                _ownerName = owner.Name.Trim();


            }

        }

        public String regCode
        {
            get
            {
                return _regCode;
            }

            set
            {
                this._regCode = value;
            }
        }

        public double StorageLocationTotalSpace
        {
            get
            {
                return _StorageLocationTotalSpace;
            }

            set
            {
                this._StorageLocationTotalSpace = value;
            }
        }

        public double StorageLocationAvailableSpace
        {
            get
            {
                return _StorageLocationAvailableSpace;
            }

            set
            {
                this._StorageLocationAvailableSpace = value;
            }
        }

        public double TortavoBytes
        {
            get
            {
                return _TortavoBytes;
            }

            set
            {
                this._TortavoBytes = value;
            }
        }


        #endregion

        public event AutoLoadChangedDelegate AutoLoadChanged;

        public event AutoLoadChangedDelegate DefaultLibraryChanged;

        public AppConfig()
        {
            // No handler can be subscribed while the constructor runs, so this first load raises
            // no change events. A later loadData call can raise AutoLoadChanged and
            // DefaultLibraryChanged through the setters.
            this.loadData();
        }

        public bool loadData()
        {

            FileStream fs = null;
            XmlTextReader r = null;
            DataSet dsConfig = null;

            try
            {
                // FileMode.Open throws FileNotFoundException when the file is absent, which is the
                // one path that returns false.
                fs = new FileStream(ErrorLogger.Utility.ErrorLog.filePath(@"\Config\config.xml"), FileMode.Open);
                dsConfig = new DataSet("Config");
                r = new XmlTextReader(fs);
                // save writes no schema, so ReadXml infers the columns as text; each key below is
                // then parsed with Convert, so "True" becomes true.
                dsConfig.ReadXml(r);

                try
                {
                    // Each key sits in its own try, so a missing table, row or column, or an
                    // unparsable value, resets only that setting. If the Tortavo table is missing
                    // entirely, every key takes its fallback.
                    ArtistAlbum = Convert.ToBoolean(dsConfig.Tables["Tortavo"].Rows[0]["ArtistAlbum"]);
                }
                catch (Exception)
                {
                    ArtistAlbum = true;
                }

                try
                {
                    Album = Convert.ToBoolean(dsConfig.Tables["Tortavo"].Rows[0]["Album"]);
                }
                catch (Exception)
                {
                    Album = false;
                }

                try
                {
                    Genre = Convert.ToBoolean(dsConfig.Tables["Tortavo"].Rows[0]["Genre"]);
                }
                catch (Exception)
                {
                    Genre = false;
                }
                try
                {
                    // The direct cast throws for a non-string value such as DBNull, which sends
                    // the key to its fallback.
                    StorageLocation = (string)dsConfig.Tables["Tortavo"].Rows[0]["StorageLocation"];
                }
                catch (Exception)
                {
                    StorageLocation = @"Storage Card2";
                }

                try
                {
                    AutoLoad = Convert.ToBoolean(dsConfig.Tables["Tortavo"].Rows[0]["AutoLoad"]);
                }
                catch (Exception)
                {
                    AutoLoad = false;
                }


                try
                {
                    // Reading through ToInt16 means a stored value outside -32768 to 32767 throws
                    // OverflowException and falls back to 2.
                    DefaultLibrary = Convert.ToInt16(dsConfig.Tables["Tortavo"].Rows[0]["DefaultLibrary"]);
                }
                catch (Exception)
                {
                    DefaultLibrary = 2;
                }

                try
                {
                    Encode = Convert.ToInt16(dsConfig.Tables["Tortavo"].Rows[0]["Encode"]);
                }
                catch (Exception)
                {
                    Encode = 1;
                }

                try
                {
                    TwoPass = Convert.ToInt16(dsConfig.Tables["Tortavo"].Rows[0]["TwoPass"]);
                }
                catch (Exception)
                {
                    TwoPass = 0;
                }

                try
                {
                    StorageLocationTotalSpace = Convert.ToDouble(dsConfig.Tables["Tortavo"].Rows[0]["StorageLocationTotalSpace"]);
                }
                catch (Exception)
                {
                    StorageLocationTotalSpace = 0;
                }

                try
                {
                    StorageLocationAvailableSpace = Convert.ToDouble(dsConfig.Tables["Tortavo"].Rows[0]["StorageLocationAvailableSpace"]);
                }
                catch (Exception)
                {
                    StorageLocationAvailableSpace = 0;
                }

                try
                {
                    TortavoBytes = Convert.ToDouble(dsConfig.Tables["Tortavo"].Rows[0]["TortavoBytes"]);
                }
                catch (Exception)
                {
                    TortavoBytes = 0;
                }

                try
                {
                    regCode = (string)dsConfig.Tables["Tortavo"].Rows[0]["regCode"];
                }
                catch (Exception)
                {
                    regCode = "";
                }

                try
                {
                    // Both branches go through the ownerName setter, so the value read from the
                    // file does not survive. If Owner throws, the catch calls the setter again and
                    // that exception reaches the outer handler.
                    this.ownerName = (string)dsConfig.Tables["Tortavo"].Rows[0]["ownerName"];
                }
                catch (Exception)
                {
                    this.ownerName = "";
                }


            }
            catch (FileNotFoundException)
            {
                // Only a missing file gives false. Any other failure is logged and the method
                // still returns true, keeping whatever keys were set before the failure.
                return false;
            }
            catch (Exception ex)
            {
                ErrorLogger.Utility.ErrorLog.Log("fix me " + ex.Message);
            }
            finally
            {
                // The stream is closed before the reader that wraps it; both are null-checked
                // because either constructor may not have run.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                if (r != null)
                {
                    r.Close();
                    r = null;
                }

                dsConfig = null;

            }

            return true;
        }

        /// <summary>
        /// Writes every property, including the three size values, as one row, replacing any
        /// earlier file contents. Failures are logged, not thrown.
        /// </summary>
        public void save()
        {
            FileStream fs = null;
            XmlTextWriter w = null;

            try
            {
                // FileMode.Create truncates an existing file, so the previous contents are gone
                // once this line runs.
                fs = new FileStream(ErrorLogger.Utility.ErrorLog.filePath(@"\Config\config.xml"), FileMode.Create);
                // The file is written as UTF-16, which ReadXml detects when loading.
                w = new XmlTextWriter(fs, System.Text.Encoding.Unicode);

                DataSet dsConfig = new DataSet("Config");
                DataTable dtConfig = new DataTable("Tortavo");

                dsConfig.Tables.Add(dtConfig);

                // Every column is typed string, so the bool, int and double values assigned below
                // are stored as text, and loadData parses them back with Convert.
                // MappingType.Element makes each value a child element of the row element.
                DataColumn ArtistAlbumColumn = new DataColumn("ArtistAlbum", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(ArtistAlbumColumn);

                DataColumn AlbumColumn = new DataColumn("Album", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(AlbumColumn);

                DataColumn GenreColumn = new DataColumn("Genre", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(GenreColumn);

                DataColumn StorageLocationColumn = new DataColumn("StorageLocation", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(StorageLocationColumn);

                DataColumn DefaultLibraryColumn = new DataColumn("DefaultLibrary", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(DefaultLibraryColumn);

                DataColumn AutoLoadColumn = new DataColumn("AutoLoad", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(AutoLoadColumn);

                DataColumn EncodeColumn = new DataColumn("Encode", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(EncodeColumn);


                DataColumn TwoPassColumn = new DataColumn("TwoPass", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(TwoPassColumn);


                DataColumn StorageLocationTotalSpaceColumn = new DataColumn("StorageLocationTotalSpace", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(StorageLocationTotalSpaceColumn);


                DataColumn StorageLocationAvailableSpaceColumn = new DataColumn("StorageLocationAvailableSpace", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(StorageLocationAvailableSpaceColumn);


                DataColumn TortavoBytesColumn = new DataColumn("TortavoBytes", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(TortavoBytesColumn);


                DataColumn ownerNameColumn = new DataColumn("ownerName", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(ownerNameColumn);

                DataColumn regCodeColumn = new DataColumn("regCode", typeof(string), "", MappingType.Element);
                dtConfig.Columns.Add(regCodeColumn);


                // The XML elements follow the order in which the columns were added above, not the
                // order of these assignments.
                DataRow drConfig = dtConfig.NewRow();
                drConfig["ArtistAlbum"] = ArtistAlbum;
                drConfig["Album"] = Album;
                drConfig["Genre"] = Genre;
                drConfig["DefaultLibrary"] = DefaultLibrary;
                drConfig["AutoLoad"] = AutoLoad;
                drConfig["StorageLocation"] = StorageLocation;
                drConfig["Encode"] = Encode;
                drConfig["TwoPass"] = TwoPass;
                // This saves the Owner-derived name held by ownerName.
                drConfig["ownerName"] = ownerName;
                drConfig["regCode"] = regCode;
                drConfig["StorageLocationTotalSpace"] = StorageLocationTotalSpace;
                drConfig["StorageLocationAvailableSpace"] = StorageLocationAvailableSpace;
                drConfig["TortavoBytes"] = TortavoBytes;

                dtConfig.Rows.Add(drConfig);
                // IgnoreSchema writes data only, which is why loadData must rely on schema
                // inference.
                dsConfig.WriteXml(w, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception ex)
            {
                ErrorLogger.Utility.ErrorLog.Log("fix me " + ex.Message);
            }
            finally
            {
                // The writer is closed before the underlying stream it writes to.
                if (w != null)
                    w.Close();
                if (fs != null)
                    fs.Close();
            }
        }

    }
}
