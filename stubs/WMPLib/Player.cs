// Stand-in for Windows Media Player hosted through WrapWMP.dll, a host program these machines
// lack. No audio is played. The media library and the saved playlists are read from an XML
// catalogue: the file named by the environment variable WMP_CATALOGUE, else catalogue.xml
// beside the exe (none: an empty library). Its form:
//   <catalogue>
//     <media url="/music/a.mp3" duration="215">
//       <attr name="Title" value="Song"/> <attr name="Author" value="Artist"/> ...
//     </media>
//     <playlist name="Road trip"> <item url="/music/a.mp3"/> </playlist>
//   </catalogue>
// The transport is a state machine over the current playlist, driven by a one-second clock
// while playing; it raises the player's events to the advised sink on the UI thread. Playlist
// changes are kept for the run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using WMPLib;

namespace WRAPWMPLib
{
	public class WMPWrapperClass : IWMPWrapper, IWMPPlayerServices
	{
		private readonly Player _player = new Player();
		private Label _screen;

		public string applicationName { get; set; }
		public IWMPPlayer4 player { get { return _player; } }
		public IWMPPlayerServices playerServices { get { return this; } }

		/// <summary>Shows the player's screen inside the host window.</summary>
		public void Initialize(uint hwnd)
		{
			Control host = Control.FromHandle(new IntPtr((int)hwnd));
			_screen = new Label();
			_screen.Dock = DockStyle.Fill;
			_screen.TextAlign = ContentAlignment.MiddleCenter;
			_screen.ForeColor = Color.White;
			_screen.BackColor = Color.Black;
			if (host != null)
				host.Controls.Add(_screen);
			_player.Attach(_screen);
		}

		public void setTaskPane(string bstrTaskPane) { _player.TaskPane = bstrTaskPane; }
		public void OnResize() { if (_screen != null) _screen.Invalidate(); }
		public void OnDestroy() { _player.Detach(); }
	}

	internal class Media : IWMPMedia
	{
		internal readonly List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
		private readonly string _url;
		private readonly double _duration;

		internal Media(string url, double duration)
		{
			_url = url;
			_duration = duration;
		}

		public string name
		{
			get
			{
				string title = getItemInfo("Title");
				return title.Length > 0 ? title : Path.GetFileNameWithoutExtension(_url.Replace('\\', '/'));
			}
			set { Set("Title", value); }
		}

		public string sourceURL { get { return _url; } }
		public double duration { get { return _duration; } }
		public int attributeCount { get { return Attributes.Count; } }
		public string getAttributeName(int lIndex) { return Attributes[lIndex].Key; }

		public string getItemInfo(string bstrItemName)
		{
			if (bstrItemName == "SourceURL") return _url;
			if (bstrItemName == "Duration") return _duration.ToString();
			foreach (KeyValuePair<string, string> pair in Attributes)
				if (string.Equals(pair.Key, bstrItemName, StringComparison.OrdinalIgnoreCase))
					return pair.Value;
			return "";
		}

		public bool get_isIdentical(IWMPMedia pIWMPMedia)
		{
			return pIWMPMedia != null && string.Equals(_url, pIWMPMedia.sourceURL, StringComparison.OrdinalIgnoreCase);
		}

		internal void Set(string key, string value)
		{
			for (int i = 0; i < Attributes.Count; i++)
				if (Attributes[i].Key == key)
				{
					Attributes[i] = new KeyValuePair<string, string>(key, value);
					return;
				}
			Attributes.Add(new KeyValuePair<string, string>(key, value));
		}
	}

	internal class Playlist : IWMPPlaylist
	{
		internal readonly List<IWMPMedia> Items = new List<IWMPMedia>();
		private readonly Player _owner;
		private string _name;
		internal string Type = "";

		internal Playlist(Player owner, string name)
		{
			_owner = owner;
			_name = name;
		}

		public string name { get { return _name; } set { _name = value; Changed(WMPPlaylistChangeEventType.wmplcNameChange); } }
		public int count { get { return Items.Count; } }
		public IWMPMedia get_item(int lIndex) { return Items[lIndex]; }
		public string getItemInfo(string bstrName) { return bstrName == "PlaylistType" ? Type : ""; }

		public void appendItem(IWMPMedia pIWMPMedia)
		{
			Items.Add(pIWMPMedia);
			Changed(WMPPlaylistChangeEventType.wmplcAppend);
		}

		public void removeItem(IWMPMedia pIWMPMedia)
		{
			Items.Remove(pIWMPMedia);
			Changed(WMPPlaylistChangeEventType.wmplcDelete);
		}

		public void moveItem(int lIndexOld, int lIndexNew)
		{
			IWMPMedia item = Items[lIndexOld];
			Items.RemoveAt(lIndexOld);
			Items.Insert(lIndexNew, item);
			Changed(WMPPlaylistChangeEventType.wmplcMove);
		}

		public void clear()
		{
			Items.Clear();
			Changed(WMPPlaylistChangeEventType.wmplcClear);
		}

		private void Changed(WMPPlaylistChangeEventType change)
		{
			if (_owner != null && _owner.IsCurrent(this))
				_owner.Raise(sink => sink.CurrentPlaylistChange(change));
		}
	}

	internal class PlaylistArray : IWMPPlaylistArray
	{
		private readonly List<IWMPPlaylist> _items;
		internal PlaylistArray(List<IWMPPlaylist> items) { _items = items; }
		public int count { get { return _items.Count; } }
		public IWMPPlaylist item(int lIndex) { return _items[lIndex]; }
	}

	internal class ErrorItem : IWMPErrorItem
	{
		internal ErrorItem(string description) { errorDescription = description; }
		public string errorDescription { get; private set; }
	}

	internal class Player : IWMPPlayer4, IWMPControls, IWMPSettings, IWMPError, IWMPPlaylistCollection,
		IWMPMediaCollection, IWMPPlayerApplication, UCOMIConnectionPointContainer, UCOMIConnectionPoint
	{
		private readonly List<Media> _library = new List<Media>();
		private readonly List<IWMPPlaylist> _playlists = new List<IWMPPlaylist>();
		private readonly List<IWMPErrorItem> _errors = new List<IWMPErrorItem>();
		private readonly Dictionary<int, _WMPOCXEvents> _sinks = new Dictionary<int, _WMPOCXEvents>();
		private readonly Dictionary<string, bool> _modes = new Dictionary<string, bool>();
		private readonly Random _random = new Random();
		private int _nextCookie = 1;
		private IWMPPlaylist _current;
		private IWMPMedia _media;
		private WMPPlayState _state = WMPPlayState.wmppsUndefined;
		private double _position;
		private Label _screen;
		private Timer _clock;
		internal string TaskPane = "";

		public bool fullScreen { get; set; }
		public string uiMode { get; set; }
		public bool mute { get; set; }
		public int volume { get; set; }

		internal Player()
		{
			volume = 50;
			uiMode = "full";
			_current = new Playlist(this, "");
			Load(Environment.GetEnvironmentVariable("WMP_CATALOGUE") ??
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml"));
		}

		private void Load(string path)
		{
			if (!File.Exists(path))
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlElement element in doc.DocumentElement.SelectNodes("media"))
			{
				double duration;
				double.TryParse(element.GetAttribute("duration"), System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out duration);
				Media media = new Media(element.GetAttribute("url"), duration);
				foreach (XmlElement attr in element.SelectNodes("attr"))
					media.Set(attr.GetAttribute("name"), attr.GetAttribute("value"));
				_library.Add(media);
			}
			foreach (XmlElement element in doc.DocumentElement.SelectNodes("playlist"))
			{
				Playlist playlist = new Playlist(this, element.GetAttribute("name"));
				playlist.Type = element.GetAttribute("type");
				foreach (XmlElement item in element.SelectNodes("item"))
					playlist.Items.Add(newMedia(item.GetAttribute("url")));
				_playlists.Add(playlist);
			}
		}

		internal void Attach(Label screen)
		{
			_screen = screen;
			_clock = new Timer();
			_clock.Interval = 1000;
			_clock.Tick += delegate { Tick(); };
			Show();
		}

		internal void Detach()
		{
			if (_clock != null)
				_clock.Dispose();
			_clock = null;
			_sinks.Clear();
		}

		internal bool IsCurrent(IWMPPlaylist playlist) { return ReferenceEquals(playlist, _current); }

		internal void Raise(Action<_WMPOCXEvents> call)
		{
			if (_screen != null && _screen.IsHandleCreated && _screen.InvokeRequired)
			{
				_screen.Invoke(new MethodInvoker(delegate { Raise(call); }));
				return;
			}
			foreach (_WMPOCXEvents sink in new List<_WMPOCXEvents>(_sinks.Values))
				call(sink);
		}

		private void Show()
		{
			if (_screen != null)
				_screen.Text = _media == null ? "" : _state.ToString().Substring(5) + ": " + _media.name;
		}

		private void SetState(WMPPlayState state)
		{
			_state = state;
			if (_clock != null)
				_clock.Enabled = state == WMPPlayState.wmppsPlaying;
			Show();
			Raise(sink => sink.PlayStateChange((int)state));
		}

		private void Tick()
		{
			if (_state != WMPPlayState.wmppsPlaying || _media == null)
				return;
			_position += 1;
			if (_position < _media.duration)
				return;
			SetState(WMPPlayState.wmppsMediaEnded);
			int next = NextIndex(1);
			if (next < 0)
			{
				_position = 0;
				SetState(WMPPlayState.wmppsStopped);
			}
			else
				Start(_current.get_item(next));
		}

		private int IndexOfMedia()
		{
			for (int i = 0; i < _current.count; i++)
				if (ReferenceEquals(_current.get_item(i), _media))
					return i;
			for (int i = 0; i < _current.count; i++)
				if (_current.get_item(i).get_isIdentical(_media))
					return i;
			return -1;
		}

		/// <summary>The index that next or previous moves to; -1 past either end without loop.</summary>
		private int NextIndex(int step)
		{
			int count = _current.count;
			if (count == 0)
				return -1;
			if (getMode("shuffle"))
				return _random.Next(count);
			int next = IndexOfMedia() + step;
			if (next >= 0 && next < count)
				return next;
			return getMode("loop") ? (next + count) % count : -1;
		}

		private void Start(IWMPMedia media)
		{
			_media = media;
			_position = 0;
			SetState(WMPPlayState.wmppsTransitioning);
			SetState(WMPPlayState.wmppsPlaying);
		}

		// IWMPPlayer4
		public IWMPControls controls { get { return this; } }
		public IWMPSettings settings { get { return this; } }
		public IWMPError error { get { return this; } }
		public IWMPPlaylistCollection playlistCollection { get { return this; } }
		public IWMPMediaCollection mediaCollection { get { return this; } }
		public IWMPPlayerApplication playerApplication { get { return this; } }
		public WMPPlayState playState { get { return _state; } }

		public IWMPMedia currentMedia
		{
			get { return _media; }
			set { playItem(value); }
		}

		public IWMPPlaylist currentPlaylist
		{
			get { return _current; }
			set
			{
				_current = value ?? new Playlist(this, "");
				_media = _current.count > 0 ? _current.get_item(0) : null;
				_position = 0;
				SetState(WMPPlayState.wmppsStopped);
				Raise(sink => sink.CurrentPlaylistChange(WMPPlaylistChangeEventType.wmplcMorph));
				Raise(sink => sink.OpenStateChange(13));
			}
		}

		/// <summary>Plays the media at the URL: the current playlist's item when it holds one,
		/// else a new playlist of that media alone.</summary>
		public string URL
		{
			get { return _media == null ? "" : _media.sourceURL; }
			set
			{
				IWMPMedia media = newMedia(value);
				for (int i = 0; i < _current.count; i++)
					if (_current.get_item(i).get_isIdentical(media))
					{
						Start(_current.get_item(i));
						return;
					}
				Playlist single = new Playlist(this, media.name);
				single.Items.Add(media);
				currentPlaylist = single;
				Start(media);
			}
		}

		public IWMPMedia newMedia(string bstrURL)
		{
			foreach (Media media in _library)
				if (string.Equals(media.sourceURL, bstrURL, StringComparison.OrdinalIgnoreCase))
					return media;
			return new Media(bstrURL, 0);
		}

		// IWMPControls
		public void play()
		{
			if (_media == null && _current.count > 0)
				_media = _current.get_item(0);
			if (_media == null)
			{
				_errors.Add(new ErrorItem("Nothing to play: the current playlist is empty."));
				return;
			}
			if (_state == WMPPlayState.wmppsPaused)
				SetState(WMPPlayState.wmppsPlaying);
			else if (_state != WMPPlayState.wmppsPlaying)
				Start(_media);
		}

		public void pause()
		{
			if (_state == WMPPlayState.wmppsPlaying)
				SetState(WMPPlayState.wmppsPaused);
		}

		public void stop()
		{
			_position = 0;
			if (_state != WMPPlayState.wmppsStopped)
				SetState(WMPPlayState.wmppsStopped);
		}

		public void next() { Move(1); }
		public void previous() { Move(-1); }

		private void Move(int step)
		{
			int index = NextIndex(step);
			if (index >= 0)
				Start(_current.get_item(index));
		}

		public void playItem(IWMPMedia pIWMPMedia)
		{
			if (pIWMPMedia == null)
			{
				_errors.Add(new ErrorItem("playItem: no media."));
				return;
			}
			Start(pIWMPMedia);
		}

		public double currentPosition
		{
			get { return _position; }
			set
			{
				double old = _position;
				_position = Math.Max(0, value);
				Raise(sink => sink.PositionChange(old, _position));
			}
		}

		// IWMPSettings
		public void setMode(string bstrMode, bool varfMode) { _modes[bstrMode.ToLowerInvariant()] = varfMode; }

		public bool getMode(string bstrMode)
		{
			bool value;
			return _modes.TryGetValue(bstrMode.ToLowerInvariant(), out value) && value;
		}

		// IWMPError
		public int errorCount { get { return _errors.Count; } }
		public IWMPErrorItem get_item(int dwIndex) { return _errors[dwIndex]; }

		// IWMPPlaylistCollection
		public IWMPPlaylistArray getAll() { return new PlaylistArray(new List<IWMPPlaylist>(_playlists)); }

		public IWMPPlaylistArray getByName(string bstrName)
		{
			return new PlaylistArray(_playlists.FindAll(p => p.name == bstrName));
		}

		public IWMPPlaylist newPlaylist(string bstrName)
		{
			Playlist playlist = new Playlist(this, bstrName);
			_playlists.Add(playlist);
			Raise(sink => sink.PlaylistCollectionPlaylistAdded(bstrName));
			return playlist;
		}

		public void remove(IWMPPlaylist pItem)
		{
			if (_playlists.Remove(pItem))
				Raise(sink => sink.PlaylistCollectionPlaylistRemoved(pItem.name));
		}

		// IWMPMediaCollection
		IWMPPlaylist IWMPMediaCollection.getAll()
		{
			Playlist all = new Playlist(null, "All Media");
			all.Items.AddRange(_library.ConvertAll(m => (IWMPMedia)m));
			return all;
		}

		// IWMPPlayerApplication: the full player shows the media library in a window of its own.
		public void switchToPlayerApplication()
		{
			Form full = new Form();
			full.Text = "Media Player - " + TaskPane;
			ListBox list = new ListBox();
			list.Dock = DockStyle.Fill;
			foreach (Media media in _library)
				list.Items.Add(media.name + " - " + media.getItemInfo("Author") + " - " + media.getItemInfo("Album"));
			full.Controls.Add(list);
			full.Show();
		}

		// Connection point for _WMPOCXEvents
		public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

		public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
		{
			// An unknown interface throws ArgumentException in this stub; a COM connection point
			// container returns CONNECT_E_NOCONNECTION instead, which interop raises as a
			// COMException.
			if (riid != typeof(_WMPOCXEvents).GUID)
				throw new ArgumentException("No connection point for " + riid);
			ppCP = this;
		}

		public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_WMPOCXEvents).GUID; }
		public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) { ppCPC = this; }

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = _nextCookie++;
			_sinks[pdwCookie] = (_WMPOCXEvents)pUnkSink;
		}

		public void Unadvise(int dwCookie) { _sinks.Remove(dwCookie); }
		/// <summary>
		/// Throws in this stub, as EnumConnectionPoints above does; a COM connection point returns
		/// an enumerator of its connections.
		/// </summary>
		public void EnumConnections(out UCOMIEnumConnections ppEnum) { throw new NotImplementedException(); }
	}
}
