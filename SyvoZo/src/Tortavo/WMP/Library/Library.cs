/*
 * Builds XML indexes of the Windows Media Player media collection and writes them to disk.
 * CreateLibrary walks the collection once, reusing one Media object, and routes each item by its
 * MediaType. Audio goes into an artist/album/song tree and, if enabled, into album and genre
 * trees. Video and radio go into their own sections, and every item also gets a flat server entry
 * that maps its id to its source URL. One running counter, _ID, hands out ids across these paths,
 * and the most recently created nodes are cached so consecutive tracks of the same artist and
 * album skip the XPath search. Unless Abort was set, SaveXml then writes each tree to an
 * intermediate file, and SortMusic rewrites it sorted by name with a count attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Tortavo;
using TortavoUtils.Log;
using System.Reflection;
using TortavoUtils.BackGroundWorker;
using WRAPWMPLib;

namespace Tortavo.WMP.Library
{
	public class Library : IDisposable
	{
		public const string cEntry = "ENTRY";

		/// <summary>
		/// Names of elements and attributes in the generated XML. Many writes use the literal
		/// letters instead, such as "s", "n" and "a", so changing a constant here does not rename
		/// those.
		/// </summary>
		public const string cMedia = "media";
        public const string cArtist = "a";
		public const string cBitRate = "b";
		public const string cAlbum = "c";
		public const string cId = "id";
        public const string cGenre = "g";
		public const string cName = "n";
		public const string cPath = "p";
        /// <summary>
        /// The sz attribute holds @-joined fields rather than a size alone:
        /// id@duration@bitrate@track for songs, and just id@ for radio and video entries.
        /// </summary>
        public const string cSize = "sz";
        public const string cRadio = "r";
        public const string cSong = "s";
        public const string cVideo = "v";
        public const string cTrack = "t";

        string xCaseSensative;

		/// <summary>
		/// The constructor reads mediaCollection from this player, so a null player throws there.
		/// </summary>
		private IWMPPlayer4 _axWmp = null;
		private IWMPMediaCollection _axMediaCol;
        /// <summary>
        /// Starts true and turns false on the first Dispose, so later calls, including the
        /// finalizer's, do nothing.
        /// </summary>
        bool disposing = true;
        /// <summary>
        /// The one id counter shared by audio tracks, video genres, video items, radio items and
        /// server-only entries, so ids within a run do not repeat. Example: audio, audio, then a
        /// radio station get 0, 1 and 2.
        /// </summary>
        int _ID = 0;

        /// <summary>
        /// Count of videos placed in the video tree, written as the count attribute of video.xml.
        /// </summary>
        int _IDVideo = 0;
        /// <summary>
        /// Count of stations placed in the radio section, written as the count attribute of
        /// radio.xml.
        /// </summary>
        int _IDRadio = 0;

        /// <summary>
        /// _artistID counts artists created in the music tree. _albumID and _GenreID hand out album
        /// and genre ids, and after the run they are the count attributes of Album.xml and
        /// Genre.xml.
        /// </summary>
        int _artistID = 0;
        int _albumID = 0;
        int _GenreID = 0;

        /// <summary>
        /// Lowercased artist and album names of the album node most recently created in the music
        /// tree; together they are the key for the lastnodeArtistAlbum and lastArtist cache.
        /// </summary>
        string lastArtistID;
        string lastAlbumID;

        /// <summary>
        /// This new libBody is the Music node which holds all the Artists
        /// This Node is used to create the music.xml.
        /// The Artists make up all the top level artists in a collection.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// A flat list of s elements, each pairing an id with a source URL. It is saved without
        /// sorting.
        /// </summary>
        private XmlDocument xmlDocServer;
        private XmlNode nodeMusic;

        /// <summary>
        /// Assigned only in CreateLibrary, so AddSong and the two ServerMusic methods need
        /// CreateLibrary to have started first.
        /// </summary>
        private XmlNode nodeServerMusic;

        /// <summary>
        /// Last album node created in xmlDoc and its parent artist. These are refreshed only when
        /// nodes are created, not when an XPath search finds an existing one.
        /// </summary>
        private XmlNode lastnodeArtistAlbum;
        private XmlNode lastArtist;

        /// <summary>
        /// Album tree music/c/s, keyed on album name alone, with its last-created-album cache.
        /// </summary>
        private XmlNode lastnodeAlbum_Album;
        private string lastAlbumID_Album;
        private XmlDocument xmlDoc_Album;
        private XmlNode nodeMusic_Album;

        /// <summary>
        /// Last genre node created in the genre tree and its lowercased name.
        /// </summary>
        private XmlNode lastnodeGenre_Genre;
        private string lastGenreID_Genre;

        /// <summary>
        /// Last artist created under a genre, and the music/g/a/s document these caches point into.
        /// </summary>
        private XmlNode lastnodeGenreArtist_Genre;
        private string lastArtistID_Genre;
        private XmlDocument xmlDoc_Genre;
        private XmlNode nodeMusic_Genre;

        /// <summary>
        /// Set through Abort; checked before each item and again before each save.
        /// </summary>
        private bool _abort;

        /// <summary>
        /// Receives whole-number percent reports during CreateLibrary.
        /// </summary>
        BackgroundWorker _libraryBackGroundWorker;

        /// <summary>
        /// The value as an XPath string literal: in double quotes, in single quotes when it holds a
        /// double quote, or joined by concat() when it holds both.
        /// </summary>
        static string XPathLiteral(string value)
        {
            // No double quote: wrap in double quotes, so Rock & Roll becomes "Rock & Roll".
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // Has a double quote but no apostrophe: 12" Single becomes '12" Single'.
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // Both kinds of quote are present, so each double quote becomes its own single-quoted
            // piece. He said "hi" it's gives concat("He said ",'"',"hi",'"'," it's").
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }

        /// <summary>
        /// The value lowercased as xCaseSensative lowercases @n, A to Z only, as an XPath literal.
        /// </summary>
        static string FoldedLiteral(string value)
        {
            // A null value throws here. Each caller catches and logs the exception, so the item is
            // left out of that tree.
            char[] folded = value.ToCharArray();
            // Only ASCII A to Z are shifted, matching translate() exactly; a letter such as É
            // stays as it is on both sides of the comparison.
            for (int i = 0; i < folded.Length; i++)
                if (folded[i] >= 'A' && folded[i] <= 'Z')
                    folded[i] = (char)(folded[i] + ('a' - 'A'));
            return XPathLiteral(new string(folded));
        }

		/// <summary>
		/// Only creates the empty &lt;music/&gt; documents; nothing is read from the collection
		/// until CreateLibrary runs.
		/// </summary>
		public Library(IWMPPlayer4 aXwmp, BackgroundWorker libraryBackGroundWorker)
		{

            _libraryBackGroundWorker = libraryBackGroundWorker;
			
            // XPath predicate that lowercases the stored n attribute (A to Z only) so that it can
            // be compared with a value folded the same way. Callers append FoldedLiteral of the
            // value and then ] to close it. For example, with artist "ABBA" the predicate ends in
            // ="abba"].
            xCaseSensative = "[translate(@n,\"ABCDEFGHIJKLMNOPQRSTUVWXYZ\",\"abcdefghijklmnopqrstuvwxyz\")=";

			_axWmp = aXwmp;
			_axMediaCol = _axWmp.mediaCollection;
            xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = false;
            xmlDoc.LoadXml("<music/>");
            nodeMusic = xmlDoc.SelectSingleNode("music");


            // The album and genre trees live in their own documents, saved as Album.xml and
            // Genre.xml.
            xmlDoc_Album = new XmlDocument();
            xmlDoc_Album.PreserveWhitespace = false;
            xmlDoc_Album.LoadXml("<music/>");
            nodeMusic_Album = xmlDoc.SelectSingleNode("music");

            xmlDoc_Genre = new XmlDocument();
            xmlDoc_Genre.PreserveWhitespace = false;
            xmlDoc_Genre.LoadXml("<music/>");
            nodeMusic_Genre = xmlDoc.SelectSingleNode("music");


            // Rebuilt, together with nodeServerMusic, at the start of every CreateLibrary.
            xmlDocServer = new XmlDocument();
            xmlDocServer.PreserveWhitespace = false;
            xmlDocServer.LoadXml("<music/>");
            
            _abort = false;

            _ID = 0;
            _artistID = 0;

		}
		~Library()
		{
			Dispose();
		}
		/// <summary>
		/// Frees nothing; the only effect is to stop the finalizer from running again.
		/// </summary>
		public void Dispose() 
		{
			if (disposing)
			{
				disposing = false;
				GC.SuppressFinalize(this);
			}
		}		
		/// <summary>
		/// Setting this does not stop a build at once: CreateLibrary breaks at the next item and
		/// skips saving.
		/// </summary>
		public bool Abort
		{
			get { return _abort; }
			set { _abort = value; }
		}
        #region CreateLibraryXml
        /// <summary>
        /// /****************************************/
        /// CreateLibraryXml
        /// /****************************************/
        /// </summary>
        public bool CreateLibrary()
        {
              // Only the server document starts over on each call. The music, album and genre
              // documents, their caches and the id counters carry over, so a second call appends
              // to them.
              xmlDocServer = new XmlDocument();
              xmlDocServer.PreserveWhitespace = false;
              xmlDocServer.LoadXml("<music/>");
              nodeServerMusic = xmlDocServer.SelectSingleNode("music");

              
                EventArgs _e = new EventArgs();

                // max is read once, before the loop.
                IWMPPlaylist playlistAll = _axMediaCol.getAll();
                // A single Media object serves every item and is reset from each one in turn.
                Media aMedia = new Media();
                int _percent = 0;
                int baseProgress = -1;
                int max = playlistAll.count;
                for (int i = 0; i < max; i++)
                {



                    // Each item has its own try, so a failing item is logged and the loop goes on
                    // to the next.
                    try
                    {

                        if(this.Abort)
                            break;

                        IWMPMedia tagMedia = playlistAll.get_item(i);
                        aMedia.reset(tagMedia);
                        // An audio track takes the next _ID before AddToXml, and the album and
                        // genre trees then read the same Media object.
                        if (tagMedia.getItemInfo("MediaType") == "audio")
                        {
						    aMedia.ID = _ID++;
						    AddToXml(aMedia);

						    if (SyvoZo.ServerData.Current.Album)
						        AddToXmlAlbum(aMedia);

						    if (SyvoZo.ServerData.Current.Genre)
						        AddToXmlGenre(aMedia);
					    }

					    if (tagMedia.getItemInfo("MediaType") == "video")
					    {
						    // For video, the item's Genre is carried in the Album field, which
						    // AddVideoGenre groups on.
						    aMedia.Album = tagMedia.getItemInfo("Genre");
						    // With video off, the item still gets an id and a server entry but no
						    // node in the video tree.
						    if (SyvoZo.ServerData.Current.Video)
							    AddToXmlVideo(aMedia);
						    else
							    AddVideoServerMusic(aMedia, Convert.ToString(_ID ++));
					       }

					    // Radio follows the same split. The nested if/else is the whole body of
					    // this if, so the progress code below runs for every item, whatever its
					    // type.
					    if (tagMedia.getItemInfo("MediaType") == "radio")
						    if (SyvoZo.ServerData.Current.Radio)
							    AddToXmlRadio(aMedia);
						    else
							    AddRadioServerMusic(aMedia, Convert.ToString(_ID++));


						    // Only Update the Status if the Percent
						    // Complete has changed.

						    _percent = Convert.ToInt16(((Convert.ToDouble(i) / Convert.ToDouble(max)) * 100));


						    // The percent is i/max rounded to a whole number, and it is reported
						    // only when it rises above baseProgress. baseProgress starts at -1, so
						    // i = 0 reports 0. With max = 400, i = 3 gives 0.75, which rounds to 1
						    // and is reported; i = 4 gives 1 again and is not.
						    if (_percent > baseProgress)
						    {
						        baseProgress = _percent;
						        _libraryBackGroundWorker.ReportProgress(_percent);
						    }
                    }

                    catch (Exception x)
                    {
                        TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
                    }

                }

                // After an abort nothing is saved, so earlier files on disk stay as they were.
                // Exceptions from saving are not caught here and leave CreateLibrary.
                if (!(this.Abort))
                    SaveXml();

            
            // True only if no abort was seen by the end.
            return !this.Abort;
        }
        #endregion
        /// <summary>
        /// Stations go under a single music/r container created on first use. Each station is an r
        /// element with its title and an sz such as "57@".
        /// </summary>
        private void AddToXmlRadio(Media myTag)
        {
            try
            {

                XmlElement e;

                // CHECK IF Radio NODE EXISTS
                XmlNode radioNode = xmlDoc.SelectSingleNode("music/r");

                if (radioNode == null)
                {
                    XmlNode _libBody = xmlDoc.SelectSingleNode("music");
                    e = xmlDoc.CreateElement("r");
                    _libBody.AppendChild(e);
                    radioNode = xmlDoc.SelectSingleNode("music/r");
                }

                // The id is taken once, so the tree node and the server entry share it.
                string songID = Convert.ToString(_ID ++);
                _IDRadio++;

                e = xmlDoc.CreateElement("r");
                e.SetAttribute("n", myTag.SongTitle);
                e.SetAttribute(cSize, Convert.ToString(songID)+"@");
                radioNode.AppendChild(e);

                AddRadioServerMusic(myTag, songID);
            }
            catch(Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
            }
        }

        /// <summary>
        /// CreateLibrary also calls this directly when radio is off, so the id-to-URL entry exists
        /// either way.
        /// </summary>
        private void AddRadioServerMusic(Media myTag, string songID)
        {

            XmlElement s = xmlDocServer.CreateElement(cSong);
                   s.SetAttribute(cId, songID);
                   s.SetAttribute(cPath, myTag.sourceURL);

            nodeServerMusic.AppendChild(s);

        }

        /// <summary>
        /// Same container pattern as radio, under music/v, with the videos grouped by genre one
        /// level further down.
        /// </summary>
        private void AddToXmlVideo(Media myTag)
        {
            try
            {
                XmlElement e;


                // CHECK IF Video NODE EXISTS
                XmlNode VideoNode = xmlDoc.SelectSingleNode("music/v");

                if (VideoNode == null)
                {
                    XmlNode _libBody = xmlDoc.SelectSingleNode("music");
                    e = xmlDoc.CreateElement("v");
                    _libBody.AppendChild(e);
                    VideoNode = xmlDoc.SelectSingleNode("music/v");
                }

                AddVideoGenre(VideoNode, myTag);
            }
            catch (Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
            }
        }

        #region Has_XML_Galleries

        private void AddVideoGenre(XmlNode nodeVideo, Media myTag)
        {
            try
            {
                if (myTag.Album != null)
                {
                    if (myTag.Album.Length == 0)
                        myTag.Album = "Unknown";
                }
             
                // Unlike the other lookups, this match is case-sensitive.
                // An empty genre is grouped under "Unknown". A null genre is left unchanged.
                XmlNode VideoGenreNode = xmlDoc.SelectSingleNode("music/v/g[@n=" + XPathLiteral(myTag.Album) + "]");

                // A new video genre takes an id from _ID too, so a genre's first video uses two
                // ids: one for the g node and one for the video itself.
                if (VideoGenreNode == null)
                {
                    XmlElement e = xmlDoc.CreateElement("g");
                    e.SetAttribute("id", Convert.ToString(_ID ++));
                    e.SetAttribute("n", myTag.Album); //album
                    nodeVideo.AppendChild(e);
                    VideoGenreNode = e;
                }

                AddVideo(VideoGenreNode, myTag);

            }
            catch (Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
            }
        }

        private void AddVideoServerMusic(Media myTag, string songID)
        {
            XmlElement s = xmlDocServer.CreateElement(cSong);
            s.SetAttribute(cId, songID);
            s.SetAttribute(cPath, myTag.sourceURL);

            nodeServerMusic.AppendChild(s);

        }

        /// <summary>
        /// Each video takes the next _ID, counts toward _IDVideo, and gets a matching server entry.
        /// </summary>
        private void AddVideo(XmlNode nodeVideoGenre, Media myTag)
        {
            try
            {
                XmlElement e;
                string songID = Convert.ToString(_ID ++);
                _IDVideo = _IDVideo + 1;

                e = xmlDoc.CreateElement("v");
                e.SetAttribute("n", myTag.SongTitle);
                e.SetAttribute(cSize, Convert.ToString(songID) + "@");

                nodeVideoGenre.AppendChild(e);
                AddVideoServerMusic(myTag, songID);
            }
            catch (Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
            }
        }


        private void AddToXmlGenre(Media myTag)
        {
            XmlNode _nodeArtistGenre;
            string _myXpath = "";
            string _myXpathLast = "";
            try
            {
                // Lookup order: the cached genre/artist pair, then an XPath search for that pair,
                // then the genre alone, and finally a new genre. Only the missing levels are
                // created.
                _myXpath = "music/g" + this.xCaseSensative + FoldedLiteral(myTag.Genre) + "]" + 
                                       "/a" + this.xCaseSensative + FoldedLiteral(myTag.Artist) + "]" ;

                _myXpathLast = "music/g" + this.xCaseSensative + FoldedLiteral(myTag.Genre) + "]";

                // A cache hit needs both names, lowercased, to equal the last created pair. Trace
                // (Rock,X), (Rock,X), (Pop,Y), (Rock,X): the first creates Rock/X, the second hits
                // the cache, the third creates Pop/Y, and the fourth misses the cache but XPath
                // finds Rock/X, so the cache stays at Pop/Y.
                if(lastGenreID_Genre == myTag.Genre.ToLower() &&
                   lastArtistID_Genre == myTag.Artist.ToLower()) 
                    _nodeArtistGenre = lastnodeGenreArtist_Genre;
                else
                    _nodeArtistGenre = xmlDoc_Genre.SelectSingleNode(_myXpath);
                          
                if (_nodeArtistGenre != null)
                    AddSong_Genre(_nodeArtistGenre, myTag);
                else
                {
                    XmlNode _nodeGenre;

                    // The genre cache can match even when the pair did not, letting a new artist
                    // join the last created genre without a search.
                    if (lastGenreID_Genre == myTag.Genre.ToLower())
                        _nodeGenre = lastnodeGenre_Genre;
                    else
                        _nodeGenre = xmlDoc_Genre.SelectSingleNode(_myXpathLast);

                    if (_nodeGenre != null)
                        AddArtist_Genre(_nodeGenre, myTag);
                    else
                    {
                        XmlNode _libBody;
                        _libBody = xmlDoc_Genre.SelectSingleNode("music");
                        AddGenre_Genre(_libBody, myTag);
                    }
                }
            }
            catch (Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
                // Besides the log line, a modal message box blocks this thread until it is closed.
                // A null genre or artist ends up here.
                MessageBox.Show("Error in addToXml " + x.Message);
            }
        }

        private void AddSong_Genre(XmlNode myNode, Media myTag)
        {
            // Genre and album songs carry the id both in the id attribute and as the first field
            // of sz.
            XmlElement e = xmlDoc_Genre.CreateElement("s");
            e.SetAttribute("n", myTag.SongTitle);
            e.SetAttribute(cId, myTag.IdText);
            e.SetAttribute(cSize, myTag.IdText + "@" + myTag.Duration + "@" + myTag.BitRate + "@" + myTag.Track);
            myNode.AppendChild(e);
        }
        private void AddArtist_Genre(XmlNode myNode, Media myTag)
        {
            XmlElement e = xmlDoc_Genre.CreateElement("a");
            e.SetAttribute("n", myTag.Artist);
            myNode.AppendChild(e);

            AddSong_Genre(e, myTag);

            // The genre cache follows the artist's genre, so the artist cache never pairs with
            // another genre.
            lastnodeGenreArtist_Genre = e;
            lastArtistID_Genre = myTag.Artist.ToLower();
            lastnodeGenre_Genre = myNode;
            lastGenreID_Genre = myTag.Genre.ToLower();
        }
        private void AddGenre_Genre(XmlNode myNode, Media myTag)
        {
            // Genre ids come from _GenreID, separate from _ID, so they restart at 0 in each new
            // Library.
            XmlElement e = xmlDoc_Genre.CreateElement("g");
            e.SetAttribute("n", myTag.Genre);
            e.SetAttribute(cId, Convert.ToString(_GenreID++));
            myNode.AppendChild(e);

            AddArtist_Genre(e, myTag);

            lastnodeGenre_Genre = e;
            lastGenreID_Genre = myTag.Genre.ToLower();
        }

        private void AddToXmlAlbum(Media myTag)
        {
            XmlNode _nodeAlbum;
            string _myXpath = "";
                        
            try
            {
                // Albums are keyed on name only, so two artists' albums both named Greatest Hits
                // share one c node.
                _myXpath = "music/c" + this.xCaseSensative + FoldedLiteral(myTag.Album) + "]";
                // The cache key uses culture-aware ToLower, which folds more letters than the A to
                // Z translate in the XPath.
                if(lastAlbumID_Album == myTag.Album.ToLower()) 
                    _nodeAlbum = lastnodeAlbum_Album;
                else
                    _nodeAlbum = xmlDoc_Album.SelectSingleNode(_myXpath);
                
                          
                if (_nodeAlbum != null)
                    AddSong_Album(_nodeAlbum, myTag);

                else
                {
                    XmlNode _libBody;
                    _libBody = xmlDoc_Album.SelectSingleNode("music");
                    AddAlbum_Album(_libBody, myTag);
                }

            }
            catch (Exception x)
            {
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);
                MessageBox.Show("Error in addToXml " + x.Message);
            }
        }

        private void AddSong_Album(XmlNode myNode, Media myTag)
        {
            XmlElement e = xmlDoc_Album.CreateElement("s");
            e.SetAttribute("n", myTag.SongTitle);
            e.SetAttribute(cId, myTag.IdText);
            e.SetAttribute(cSize, myTag.IdText+"@"+myTag.Duration+ "@" + myTag.BitRate + "@" + myTag.Track);
            myNode.AppendChild(e);
        }
        private void AddAlbum_Album(XmlNode myNode, Media myTag)
        {            
            XmlElement e = xmlDoc_Album.CreateElement("c");
            e.SetAttribute("n", myTag.Album);
            // _albumID gives this album its id and ends as the number of albums written to
            // Album.xml.
            e.SetAttribute(cId, Convert.ToString(_albumID++));
            myNode.AppendChild(e);

            AddSong_Album(e, myTag);
            
            // Only a newly created album refreshes the cache; later XPath hits leave it unchanged.
            lastnodeAlbum_Album = e;
            lastAlbumID_Album = myTag.Album.ToLower();
        }


        private void AddToXml(Media myTag)
        {
            XmlNode _nodeArtistAlbum;
            string _myXpath = "";
            string _myXpathLast = "";
            try
            {
                // Same lookup order as the genre tree: the cached artist/album pair, then XPath
                // for the pair, then the artist alone, then a new artist.
                _myXpath = "music/a" + this.xCaseSensative + FoldedLiteral(myTag.Artist) + "]" 
                                     + "/c" + this.xCaseSensative + FoldedLiteral(myTag.Album) + "]" ;

                _myXpathLast = "music/a" + this.xCaseSensative + FoldedLiteral(myTag.Artist) + "]";

                if(lastArtistID == myTag.Artist.ToLower() && 
                lastAlbumID == myTag.Album.ToLower()) 
                    _nodeArtistAlbum = lastnodeArtistAlbum;
                else
                    _nodeArtistAlbum = xmlDoc.SelectSingleNode(_myXpath);
          

                if (_nodeArtistAlbum != null)
                    AddSong(_nodeArtistAlbum, myTag);

                else
                {
                    XmlNode _nodeArtist;

                    if(lastArtistID == myTag.Artist.ToLower()) 
                        _nodeArtist = lastArtist;
                    else
                        _nodeArtist = xmlDoc.SelectSingleNode(_myXpathLast);
                              
                    if (_nodeArtist != null)
                        AddAlbum(_nodeArtist, myTag);
                    else
                    {
                        XmlNode _libBody;
                        _libBody = xmlDoc.SelectSingleNode("music");
                        AddArtist(_libBody, myTag);
                     }
                        
                }

            }
            catch (Exception x)
            {
                // A null artist or album throws in FoldedLiteral or ToLower and lands here, so the
                // track gets neither a music-tree node nor a server entry.
                MessageBox.Show("Error in addToXml " + x.Message);
                TortavoUtils.Log.Logger.Log(x.Source.ToString() + MethodInfo.GetCurrentMethod().Name + x.Message);

            }
        }

        /// <summary>
        /// Writes the track twice: a display node in xmlDoc and a server entry, both carrying
        /// IdText.
        /// </summary>
        private void AddSong(XmlNode myNode, Media myTag)
        {
            XmlElement e = xmlDoc.CreateElement("s");
            e.SetAttribute("n", myTag.SongTitle);
            //<s n="Towers of London.mp3" sz="4342345@4321@256@1"/>
            e.SetAttribute(cSize, myTag.IdText + "@" + myTag.Duration + "@" + myTag.BitRate + "@" + myTag.Track);
            myNode.AppendChild(e);

            // server music format <s id='xx' p='path'>
            XmlElement s = xmlDocServer.CreateElement(cSong);
                   s.SetAttribute(cId, myTag.IdText);
                   s.SetAttribute(cPath, myTag.sourceURL);

            nodeServerMusic.AppendChild(s);
        }
        private void AddAlbum(XmlNode myNode, Media myTag)
        {            
            // Album nodes in the music tree carry only a name, no id.
            XmlElement e = xmlDoc.CreateElement("c");
            e.SetAttribute("n", myTag.Album);
            myNode.AppendChild(e);
            AddSong(e, myTag);
            // The artist cache follows the album's artist, so the album cache never pairs with
            // another artist.
            lastnodeArtistAlbum = e;
            lastArtist = myNode;
            lastArtistID = myTag.Artist.ToLower();

            lastAlbumID = myTag.Album.ToLower();
        }

        private void AddArtist(XmlNode myNode, Media myTag)
        {
            // Counts artists for music.xml's count attribute.
            _artistID++;

            XmlElement e = xmlDoc.CreateElement("a");
            e.SetAttribute("n", myTag.Artist);
            myNode.AppendChild(e);
            AddAlbum(e, myTag);
            lastArtist = e;

            lastArtistID = myTag.Artist.ToLower();
        }
        #endregion

        /// <summary>
        /// root must name the document element; otherwise SelectSingleNode returns null and Append
        /// throws.
        /// </summary>
        private void AddCounter(XmlDocument aDoc, string root, string counter)
        {
            XmlAttribute attribute = aDoc.CreateAttribute("count");
            attribute.Value = counter;
            XmlNode n = aDoc.SelectSingleNode(root);
            n.Attributes.Append(attribute);
        }

        /// <summary>
        /// Selected nodes keep their subtrees but lose their ancestors, so for video.xml the
        /// //v/g/v selection yields the videos without their genre groups. Only the selected level
        /// is sorted; children stay in insertion order.
        /// </summary>
        private void SortMusic(string filename, string filename_SaveAS, string root, string myXpath, string sortby, string counter)
        {
            XmlDocument xDoc = null;
            XmlDocument xSortedMusicDoc = null;
            XmlNode newRoot = null;
            XmlDocumentFragment elemFrag = null;

            try
            {
                
                xDoc = new XmlDocument();
                // With no resolver, no external resource named in the file is fetched.
                xDoc.XmlResolver = null;
                xDoc.Load(Logger.FilePath(filename));

                XPathNavigator nav = xDoc.CreateNavigator();
                XPathExpression expr = nav.Compile(myXpath);
                // Sorts ascending by the text of the sortby expression, here always @n.
                expr.AddSort(sortby, XmlSortOrder.Ascending, XmlCaseOrder.None, "", XmlDataType.Text);
                XPathNodeIterator iterator = nav.Select(expr);
                XmlNode node;

                // Start new music document
                xSortedMusicDoc = new XmlDocument();
                xSortedMusicDoc.LoadXml("<" + root + "/>");
                newRoot = xSortedMusicDoc.SelectSingleNode(root);

                AddCounter(xSortedMusicDoc, root, counter);

                while (iterator.MoveNext())
                {
                    // Each node is copied by reparsing its OuterXml inside the new document,
                    // because a node cannot be appended to a different document directly.
                    node = ((IHasXmlNode)iterator.Current).GetNode();
                    elemFrag = xSortedMusicDoc.CreateDocumentFragment();
                    elemFrag.InnerXml = node.OuterXml;
                    newRoot.AppendChild(elemFrag);
                }
            }
            catch (Exception x)
            {
                throw (x);
            }
            finally
            {
                if (xDoc != null)
                    xDoc = null;

                if (xSortedMusicDoc != null)
                {
                    // Saving happens in finally. If copying fails partway, the nodes copied so far
                    // are still written and the exception then reaches the caller. If loading
                    // fails, nothing is written.
                    xSortedMusicDoc.Save(Logger.FilePath(filename_SaveAS));
                    xSortedMusicDoc = null;
                }

            }
        }

        /// <summary>
        /// Save music.xml
        /// </summary>
        private void SaveXml()
        {
            try
            {
                if (!(this.Abort))
                {
                    // music2.xml is the whole unsorted tree. music.xml, radio.xml and video.xml
                    // are each cut from it, so it must be saved first.
                    xmlDoc.Save(Logger.FilePath("\\xml\\music2.xml"));
                    // //a selects artist elements, each with its albums and songs, sorted by
                    // artist name.
                    SortMusic("\\xml\\music2.xml", "\\xml\\music.xml", "music", "//a", "@n", Convert.ToString(_artistID));


                    if (SyvoZo.ServerData.Current.Radio)
                        //Save radio.xml
                        SortMusic("\\xml\\music2.xml", "\\xml\\radio.xml", "radio", "//r/r", "@n", Convert.ToString(_IDRadio));

                    if (SyvoZo.ServerData.Current.Video)
                        //Save video.xml
                        SortMusic("\\xml\\music2.xml", "\\xml\\video.xml", "video", "//v/g/v", "@n", Convert.ToString(_IDVideo));

                    
                    // Save serverMusic
                    xmlDocServer.Save(Logger.FilePath("\\xml\\servermusic.xml"));

                    EventArgs _e = new EventArgs();


                    // The album and genre files are written only when their settings are on at
                    // save time.
                    if (SyvoZo.ServerData.Current.Album)
                        SaveXmlAlbum();

                    if (SyvoZo.ServerData.Current.Genre)
                        SaveXmlGenre();
                }

            }

            catch (Exception x)
            {
                throw (x);
            }
        }

        private void SaveXmlAlbum()
        {
            try
            {
                if (!(this.Abort))
                {
                    // Same two steps: the unsorted Album2.xml, then Album.xml sorted by album
                    // name.
                    xmlDoc_Album.Save(Logger.FilePath("\\xml\\Album2.xml"));
                    SortMusic("\\xml\\Album2.xml", "\\xml\\Album.xml", "music", "//c", "@n", Convert.ToString(_albumID));
                }

            }

            catch (Exception x)
            {
                throw (x);
            }
        }

        private void SaveXmlGenre()
        {
            try
            {
                if (!(_abort))
                {
                    xmlDoc_Genre.Save(Logger.FilePath("\\xml\\Genre2.xml"));
                    // Genre.xml holds the genres sorted by name, each with its artists and songs
                    // in insertion order.
                    SortMusic("\\xml\\Genre2.xml", "\\xml\\Genre.xml", "music", "//g", "@n", Convert.ToString(_GenreID));
                }
            }

            catch (Exception x)
            {
                throw (x);
            }
        }
	}



}
