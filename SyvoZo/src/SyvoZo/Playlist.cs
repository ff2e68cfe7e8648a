/*
 * Wraps the media player's playlist collection for two purposes: building an XML listing of the
 * library's playlists, and keeping a ComboBox in step with the player's playlists. CreateLibrary
 * walks the playlists and skips those whose PlaylistType info is "Auto". It stores the rest as an
 * XML string read through PlaylistXML and reports percent progress to a background worker. The
 * lookup, create, rename and remove methods share a collection field that is fetched from the
 * player on first use. The fill methods need the constructor that takes a ComboBox. Errors are
 * logged and swallowed, so a failure shows up only as a null result or unchanged state.
 */
using System;
using System.Windows.Forms;

namespace SyvoZo
{
    public class Playlist
    {

              
        /// <summary>
        /// Replaced on every CreateLibrary call, and receives the percentages it reports.
        /// </summary>
        private TortavoUtils.BackGroundWorker.BackgroundWorker _playlistBackGroundWorker;

        /// <summary>
        /// Null until CreateLibrary gets through its scan. A later run that fails before
        /// serializing keeps the previous value.
        /// </summary>
        private string _playlistXML = null;

        private string _name = null;
        

        private WRAPWMPLib.IWMPPlayer4 player;

        /// <summary>
        /// Cached collection, filled on first use by CreateLibrary, the lookups or create, then
        /// reused.
        /// </summary>
        private WRAPWMPLib.IWMPPlaylistCollection playlists = null;
        /// <summary>
        /// Playlist last made by create and made current. Cleared by remove.
        /// </summary>
        private WRAPWMPLib.IWMPPlaylist pl_saved = null;

        /// <summary>
        /// Set only by the two-argument constructor. Both fill methods use it.
        /// </summary>
        private System.Windows.Forms.ComboBox playlistCollection;



        //constructor
		public Playlist(WRAPWMPLib.IWMPPlayer4 _aXwmp)
		{
            player = _aXwmp;            
        }

        #region createlibrary
        /// <summary>
        /// A failure on one playlist is logged and that playlist is left out. A failure outside the
        /// loop leaves _playlistXML unchanged.
        /// </summary>
        public void CreateLibrary(TortavoUtils.BackGroundWorker.BackgroundWorker playlistBackGroundWorker)
        {            
            _playlistBackGroundWorker = playlistBackGroundWorker;

            System.Xml.XmlDocument xmlDoc = null;
            System.Xml.XmlElement root = null;
            System.Xml.XmlNode parentNode = null;
            
            string name = null;

            int myval = 0;
            // Starts at -1, so the first percentage computed, 0, is always reported.
            int oldmyval = -1;

            try
            {

                xmlDoc = new System.Xml.XmlDocument();
                // Starts with an empty root, so each kept playlist becomes one <playlist
                // name="..."/> child of it.
                xmlDoc.LoadXml("<playlists/>");

                parentNode = xmlDoc.SelectSingleNode("playlists");
                                               
                playlists = player.playlistCollection;

                WRAPWMPLib.IWMPPlaylistArray arrayPl = playlists.getAll();
                int count = playlists.getAll().count;

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        name = arrayPl.item(i).name;

                        // Playlists of type "Auto" are left out of the XML but still count toward
                        // the progress percentage.
                        if (arrayPl.item(i).getItemInfo("PlaylistType")
                            != "Auto")//autoplaylist excluded
                        {
                            root = xmlDoc.CreateElement("playlist");
                            root.SetAttribute("name", name);

                            parentNode.AppendChild(root);
                        }

                        // Percent of the playlists already visited, rounded by Convert.ToInt16 to
                        // the nearest integer with ties to even. With 200 playlists, i = 1 gives
                        // 0.5, which rounds to 0 and is not reported again; i = 2 gives 1 and is
                        // reported.
                        myval = System.Convert.ToInt16(
                            (System.Convert.ToDouble(i) / 
                            System.Convert.ToDouble(count)) * 100);

                        //wait before refresh progress bar
                        if (myval > oldmyval)
                        {
                            oldmyval = myval;
                            // Reporting only when the value rises limits the worker to one report
                            // per percent step, however many playlists there are.
                            _playlistBackGroundWorker.ReportProgress(myval);
                        }



                    }
                    catch (Exception e)
                    {
                        TortavoUtils.Log.Logger.Log(name +
                            e.Source.ToString() +
                            System.Reflection.MethodBase.GetCurrentMethod().Name +
                            e.Message);
                    }

                }
                
                // Serialized form, e.g. <playlists><playlist name="Rock" /></playlists>; with no
                // kept playlists it is just the empty root.
                _playlistXML = xmlDoc.InnerXml;
                
            }
            catch (Exception e1)
            {
                TortavoUtils.Log.Logger.Log(e1.Message + "::" + e1.Source.ToString());
            }
            finally
			{
                if (xmlDoc != null)
                    xmlDoc = null;
                
                if (root != null)
                    root = null;
                
                if (parentNode != null)
                    parentNode = null;

                
                
			}
        }
        #endregion createlibrary

        public string PlaylistXML
        {
            get
            {
                // Null before the first successful CreateLibrary.
                return _playlistXML;
            }     
        }

		#region playlist
        //return medialibrary playlist
        public WRAPWMPLib.IWMPPlaylist getPlaylistByName(string name)
        {
            // Does not change the player's current playlist. Unlike returnPlaylistByName, it falls
            // back to the current playlist when nothing matches.
            return getPlaylistByName(name, false);
        }	

        /// <summary>
        /// Looks up by name first, then falls back to a linear scan with exact name comparison.
        /// With select true and a match, the found playlist becomes current. Without a match the
        /// player's current playlist is returned.
        /// </summary>
        public WRAPWMPLib.IWMPPlaylist getPlaylistByName(string name, bool select)
        {
            WRAPWMPLib.IWMPPlaylistArray parr = null;
            WRAPWMPLib.IWMPPlaylist pl = null;
            
            try
            {
                if (playlists == null)//new medialibrary to test
                    playlists = player.playlistCollection;
                
                parr = playlists.getByName(name);

                if (parr.count == 0)
                {
                    parr = playlists.getAll();
                    for (int i = 0; i < playlists.getAll().count; i++)
                    {
                        if (name == parr.item(i).name)
                        {
                            pl = parr.item(i);
                            break;
                        }
                    }

                }
                else
                    pl = parr.item(0);

                // The fallback to the current playlist applies whatever select is, so the return
                // value alone does not show whether a match was found.
                if (pl != null && select == true)
                    player.currentPlaylist = pl;
                else if (pl == null)
                    pl = player.currentPlaylist;


            }
            catch (Exception e)
            {
                TortavoUtils.Log.Logger.Log(e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message);
            }
            // Null only when an exception happened before a match or the fallback was assigned.
            return pl;
        }


        //return medialibrary playlist
        public WRAPWMPLib.IWMPPlaylist returnPlaylistByName(string name)
        {
            // Same lookup as getPlaylistByName, but it never selects and has no fallback. It
            // returns null when neither getByName nor the scan finds the name, or when the lookup
            // throws.
            WRAPWMPLib.IWMPPlaylistArray parr = null;
            WRAPWMPLib.IWMPPlaylist pl = null;
            try
            {
                if (playlists == null)//new medialibrary to test
                    playlists = player.playlistCollection;
                
                parr = playlists.getByName(name);

                if (parr.count == 0)
                {
                    parr = playlists.getAll();
                    for (int i = 0; i < playlists.getAll().count; i++)
                    {
                        // Exact comparison with ==, which is ordinal and case-sensitive. The first
                        // match wins.
                        if (name == parr.item(i).name)
                        {
                            pl = parr.item(i);
                            break;
                        }
                    }

                }
                else
                    pl = parr.item(0);

            }
            catch (Exception e)
            {
                TortavoUtils.Log.Logger.Log(e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message);
            }
            return pl;
        }
	
        /// <summary>
        /// Always creates a new playlist named name through the collection, records the name, and
        /// makes the new playlist the player's current one.
        /// </summary>
        public WRAPWMPLib.IWMPPlaylist create(string name)
        {	
		    WRAPWMPLib.IWMPPlaylist pl = null;	

		    try
		    {

                // Stored before creation, so the name is kept even if newPlaylist throws.
                this.name = name;
                if (playlists == null)
                    playlists = player.playlistCollection;

			    if (pl == null)
				    pl_saved = playlists.newPlaylist(name);		
			    else
				    pl_saved = pl;
                
		    }
		    catch (Exception e)
		    {				
			    TortavoUtils.Log.Logger.Log("createplaylist" + name + e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message); 
		    }

			
            // Runs outside the try, so an exception here reaches the caller. If creation failed,
            // pl_saved still holds its earlier value, which is what is made current and returned.
            player.currentPlaylist = pl_saved;

            return pl_saved;
        }

        /// <summary>
        /// The stored name is updated once the playlist is renamed.
        /// </summary>
        public void rename(string oldname, string newname)
        {
		    WRAPWMPLib.IWMPPlaylist pl = null;

		    try
		    {			
                //fix bug of IWPP
                pl = returnPlaylistByName(oldname);


			    // When oldname is not found, pl is null and this line throws. The exception is
			    // logged and name keeps its old value.
			    pl.name = newname;		    
                name = newname;

                pl = null;
		    }
		    catch (Exception e)
		    {				
			    TortavoUtils.Log.Logger.Log(e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message); 
		    }		
        }

        public void remove(string name)
        {
		    WRAPWMPLib.IWMPPlaylist pl = null;
            // Set before the try, so it changes even when the removal fails or the playlist does
            // not exist.
            this.name = name;
		    try
		    {			

                pl = returnPlaylistByName(name);
                // A name with no matching playlist is skipped without error.
                if (pl!=null)
                    playlists.remove(pl);
			    //clear old instances
                pl = null;
                // Cleared no matter which playlist was removed.
                pl_saved = null;
                
                
		    }
		    catch (Exception e)
		    {				
			    TortavoUtils.Log.Logger.Log(e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message); 
		    }		
        }

        /// <summary>
        /// Name of the playlist last created, renamed or removed by this instance. It can also be
        /// set directly.
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }


        #endregion playlist
        #region client
        //constructor 2
        public Playlist(WRAPWMPLib.IWMPPlayer4 _aXwmp, ComboBox _playlistCollection)
		{			
            // Use this constructor before calling fillCollection or fillCollection2, since both
            // read and change the ComboBox.
            player = _aXwmp;
            this.playlistCollection = _playlistCollection;
		}

        public void fillCollection()
        {
            WRAPWMPLib.IWMPPlaylistCollection playlists = null;
            WRAPWMPLib.IWMPPlaylistArray arrayPl = null;
            WRAPWMPLib.IWMPPlaylist pl = null;
            // Starts empty, so a log line written before any name is read has no name prefix.
            string name = "";

            bool found = false;

            // Cleared before the try, so a failure later leaves the box empty or partly filled.
            playlistCollection.Items.Clear();

            try
            {
                playlists = player.playlistCollection;
                arrayPl = playlists.getAll();
                int count = playlists.getAll().count;

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        pl = arrayPl.item(i);
                        name = pl.name;
                        

                        if (arrayPl.item(i).getItemInfo("PlaylistType") != "Auto")
                        {
                            // Non-"Auto" playlists are added in collection order.
                            playlistCollection.Items.Add(name);

                            //restore last position
                            if (name.Equals(player.currentPlaylist.name))
                            {
                                // Selects the entry just added. If several playlists share the
                                // current name, the last of them ends up selected.
                                playlistCollection.SelectedIndex = playlistCollection.Items.Count - 1;
                                found = true;
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        TortavoUtils.Log.Logger.Log(name + e1.Source.ToString() +
                            System.Reflection.MethodBase.GetCurrentMethod().Name +
                            e1.Message);
                    }
                }

                if (!found)
                //new playlist created on server side or if current is empty
                {
                    // Reached when the current playlist is of type "Auto" or absent from the
                    // collection. Its name is added and selected, so the box shows the current
                    // playlist unless a player call throws.
                    playlistCollection.Items.Add(player.currentPlaylist.name);
                    playlistCollection.SelectedIndex = playlistCollection.Items.Count - 1;
                }

            }
            catch (Exception e)
            {
                TortavoUtils.Log.Logger.Log("fill" + e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message);
            }
            finally
            {
                if (playlists != null)
                    playlists = null;

                if (arrayPl != null)
                    arrayPl = null;

                if (pl != null)
                    pl = null;

            }
        }


        //select the corresponding playlist
        public void fillCollection2()
        {
            // Reselects the current playlist in a box that is already filled. Items are neither
            // cleared nor added, except by the fallback below.
            WRAPWMPLib.IWMPPlaylistCollection playlists = null;
            WRAPWMPLib.IWMPPlaylistArray arrayPl = null;
            WRAPWMPLib.IWMPPlaylist pl = null;
            string name = "";

            bool found = false;

            try
            {                
                playlists = player.playlistCollection;
                arrayPl = playlists.getAll();
                int count = playlists.getAll().count;

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        pl = arrayPl.item(i);
                        name = pl.name;


                        if (arrayPl.item(i).getItemInfo("PlaylistType") != "Auto")
                            //restore last position
                            if (name.Equals(player.currentPlaylist.name))
                            {
                                // IndexOf returns -1 when the name is not in Items. That clears
                                // the selection, while found is still set to true.
                                playlistCollection.SelectedIndex = playlistCollection.Items.IndexOf(name);
                                found = true;
                            }

                    }
                    catch (Exception e1)
                    {
                        TortavoUtils.Log.Logger.Log(name + e1.Source.ToString() +
                            System.Reflection.MethodBase.GetCurrentMethod().Name +
                            e1.Message);
                    }
                }

                if (!found)
                //new playlist created on server side or if current is empty
                {
                    // Same fallback as fillCollection. Items is not cleared here, so repeated
                    // calls without a match add the current name again.
                    playlistCollection.Items.Add(player.currentPlaylist.name);
                    playlistCollection.SelectedIndex = playlistCollection.Items.Count - 1;
                }

            }
            catch (Exception e)
            {
                TortavoUtils.Log.Logger.Log("fill" + e.Source.ToString() +
                    System.Reflection.MethodBase.GetCurrentMethod().Name +
                    e.Message);
            }
            finally
            {
                if (playlists != null)
                    playlists = null;

                if (arrayPl != null)
                    arrayPl = null;

                if (pl != null)
                    pl = null;

            }
           
        }
        #endregion client
    }
}
