using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

namespace Tortavo.WMP.Library
{
	/// <summary>
	/// Track details read from a media player item, with readable defaults for empty fields and
	/// display forms.
	/// </summary>
	public class Media
	{
        private System.Text.RegularExpressions.Regex _Regex = new Regex("[^a-zA-Z_0-9 ]");


        private string _FileNameString;

        public Media(){}

        public Media(WRAPWMPLib.IWMPMedia media)
        {
            load(media);
        }

        /// <summary>
        /// Values go through the property setters, so quotes in artist and album are escaped and
        /// the bit rate is scaled to thousands here. The duration is the player's numeric duration
        /// turned into text.
        /// </summary>
        private void load(WRAPWMPLib.IWMPMedia media)
        {
            sourceURL  = media.sourceURL;
            SongTitle  = media.name;
            Artist     = media.getItemInfo("Author");
            Album      = media.getItemInfo("Album");
            Genre      = media.getItemInfo("Genre");
            Size       = media.getItemInfo("Size");
            Type       = media.getItemInfo("FileType");
            BitRate    = media.getItemInfo("BitRate");
            Duration   = media.duration.ToString();
            Track      = media.getItemInfo("WM/TrackNumber");
        }

        /// <summary>
        /// Fields are cleared before loading so that nothing from the previous track survives.
        /// Parent and FileNameString keep their values.
        /// </summary>
        public void reset(WRAPWMPLib.IWMPMedia media)
        {
            _Album    = "";
            _Artist   = "";
            _BitRate  = "";
            _Duration = "";
            _Genre    = "";
            _ID       = 0;
            _size     = "";
            _SongTitle = "";
            _sourceURL = "";
            _Type      = "";
            // Track defaults to "0", not empty, both here and at construction.
            _track     = "0";
            load(media);
        }


        private string _sourceURL = "";
        private string _Genre = "";
        private string _SongTitle = "";
        private string _Artist = "";
        private string _size = "";
        private string _Duration = "";
        private string _Type = "";
        private string _Parent = "";
        private string _BitRate = "";
        private string _Album = "";
        private int _ID = 0;
        private string _track = "0";

		///<summary>
		/// Gets or sets the SourceURL
		///</summary>
		public string sourceURL { get { return _sourceURL; } set { _sourceURL = value; } }



		///<summary>
		/// Gets or sets the Genre
		///</summary>
		public string Genre { get { return _Genre; } set { _Genre = value; } }



		///<summary>
		/// Gets or sets the SongTitle
		///</summary>
		public string SongTitle { get { return _SongTitle; } set { _SongTitle = value; } }



		///<summary>
		/// Gets or sets the Artist
		///</summary>
		public string Artist { get { if (_Artist == "") return "Unknown"; else return _Artist; }
                               // Reading returns "Unknown" for an empty artist, while ArtistXml
                               // reads the raw field. A null value throws on Replace.
                               set { _Artist = value.Replace("\"", "&quot;"); } }



		///<summary>
		/// Gets or sets the Size
		///</summary>
		public string Size { get { return _size; } set{ _size = value; } }



        /// <summary>
        /// Size holds bytes and shows in mebibytes, e.g. "5242880" gives "5.00 MB". Non-numeric
        /// text throws.
        /// </summary>
        public string Size_display
        {
            get{
                if (_size == "") return "";
                else return ((Convert.ToDouble(_size)/1048576.0)).ToString("N") + " MB";
            }
        }


		///<summary>
		/// Gets or sets the Duration
		///</summary>
		public string Duration { get { return _Duration; } set { _Duration = value; } }



		///<summary>
		/// Gets or sets the Type
		///</summary>
		public string Type { get { return _Type; } set { _Type = value; } }



		///<summary>
		/// Gets or sets the Parent
		///</summary>
		public string Parent { get { return _Parent; } set { _Parent = value; } }



		///<summary>
		/// Gets or sets the BitRate
		///</summary>
		public string BitRate { get { return _BitRate; } set { if (value == "") _BitRate = value;
                                            else _BitRate = (Convert.ToDouble(value)/1000.0).ToString(); } }



        /// <summary>
        /// BitRate holds the scaled figure, e.g. "128000" is stored as "128".
        /// </summary>
        public double dBitRate
        {
            get
            {
                // -1 stands for no bit rate, so callers can sort or compare without parsing text.
                if (_BitRate == "") return -1;
                else return Convert.ToDouble(_BitRate); 
            }
        }
		///<summary>
		/// Gets the Artist
		///</summary>
		public string ArtistXml { get {return  _Artist.Replace("&apos;", @"'");}
                                }


		///<summary>
		/// Gets or sets the Album
		///</summary>
        public string Album
        {
            get
            {
                // Empty album reads as "Unknown". Writing a null throws on Replace.
                if (_Album.Length == 0) return "Unknown";
                else return _Album;
            }
            set { _Album = value.Replace("\"", "&quot;"); }
        }



		///<summary>
		/// Gets or sets the ID
		///</summary>
		public int ID { get { return _ID; } set { _ID = value; } }



		///<summary>
		/// Gets or sets the Track
		///</summary>
		public string Track { get { return _track; } set { _track = value; } }



		///<summary>
		/// Gets the ID string
		///</summary>
		public string IdText { get { return _ID.ToString(); } }

		///<summary>
		/// Gets or sets the file name string
		///</summary>
        public String FileNameString { get { return _FileNameString; } set { _FileNameString = value; } }
    }
}
