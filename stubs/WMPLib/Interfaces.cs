// Stand-in for the WrapWMP.dll COM wrapper around Windows Media Player (WRAPWMPLib): the player
// object model SyvoZo calls. The implementation is in Player.cs.
namespace WRAPWMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0, wmppsStopped = 1, wmppsPaused = 2, wmppsPlaying = 3, wmppsScanForward = 4,
		wmppsScanReverse = 5, wmppsBuffering = 6, wmppsWaiting = 7, wmppsMediaEnded = 8,
		wmppsTransitioning = 9, wmppsReady = 10, wmppsReconnecting = 11, wmppsLast = 12
	}

	public interface IWMPWrapper
	{
		string applicationName { get; set; }
		void Initialize(uint hwnd);
		IWMPPlayer4 player { get; }
		IWMPPlayerServices playerServices { get; }
		void OnResize();
		void OnDestroy();
	}

	public interface IWMPPlayerServices { void setTaskPane(string bstrTaskPane); }

	public interface IWMPPlayerApplication { void switchToPlayerApplication(); }

	/// <summary>
	/// Declares only the members in use here; Windows Media Player's IWMPPlayer4 has more, such as
	/// close and versionInfo.
	/// </summary>
	public interface IWMPPlayer4
	{
		IWMPControls controls { get; }
		IWMPSettings settings { get; }
		WMPPlayState playState { get; }
		bool fullScreen { get; set; }
		string uiMode { get; set; }
		string URL { get; set; }
		IWMPMedia newMedia(string bstrURL);
		IWMPMedia currentMedia { get; set; }
		IWMPPlaylist currentPlaylist { get; set; }
		IWMPError error { get; }
		IWMPPlaylistCollection playlistCollection { get; }
		IWMPMediaCollection mediaCollection { get; }
		IWMPPlayerApplication playerApplication { get; }
	}

	public interface IWMPControls
	{
		void play();
		void pause();
		void stop();
		void next();
		void previous();
		void playItem(IWMPMedia pIWMPMedia);
		double currentPosition { get; set; }
	}

	public interface IWMPSettings
	{
		bool mute { get; set; }
		int volume { get; set; }
		void setMode(string bstrMode, bool varfMode);
		bool getMode(string bstrMode);
	}

	public interface IWMPErrorItem { string errorDescription { get; } }

	public interface IWMPError
	{
		int errorCount { get; }
		IWMPErrorItem get_item(int dwIndex);
	}

	public interface IWMPMedia
	{
		string name { get; set; }
		string sourceURL { get; }
		double duration { get; }
		string getItemInfo(string bstrItemName);
		int attributeCount { get; }
		string getAttributeName(int lIndex);
		bool get_isIdentical(IWMPMedia pIWMPMedia);
	}

	public interface IWMPPlaylist
	{
		string name { get; set; }
		int count { get; }
		IWMPMedia get_item(int lIndex);
		void appendItem(IWMPMedia pIWMPMedia);
		void removeItem(IWMPMedia pIWMPMedia);
		void moveItem(int lIndexOld, int lIndexNew);
		void clear();
		string getItemInfo(string bstrName);
	}

	public interface IWMPPlaylistArray
	{
		int count { get; }
		IWMPPlaylist item(int lIndex);
	}

	public interface IWMPPlaylistCollection
	{
		IWMPPlaylistArray getAll();
		IWMPPlaylistArray getByName(string bstrName);
		IWMPPlaylist newPlaylist(string bstrName);
		void remove(IWMPPlaylist pItem);
	}

	public interface IWMPMediaCollection { IWMPPlaylist getAll(); }
}
