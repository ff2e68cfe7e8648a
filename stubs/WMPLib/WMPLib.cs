// Stand-in for the Windows Media Player event interface (WMPLib): the events SyvoZo's
// PlayerEvents implements that the player stand-in raises, and the types PlayerEvents names.
namespace WMPLib
{
	public enum WMPPlaylistChangeEventType
	{
		wmplcUnknown = 0, wmplcClear = 1, wmplcInfoChange = 2, wmplcMove = 3, wmplcDelete = 4,
		wmplcInsert = 5, wmplcAppend = 6, wmplcPrivate = 7, wmplcNameChange = 8, wmplcMorph = 9,
		wmplcSort = 10, wmplcLast = 11
	}

	public enum WMPDeviceStatus { wmpdsUnknown = 0, wmpdsPartnershipExists = 1, wmpdsPartnershipDeclined = 2, wmpdsPartnershipAnother = 3, wmpdsManualDevice = 4, wmpdsNewDevice = 5, wmpdsLast = 6 }

	public enum WMPSyncState { wmpssUnknown = 0, wmpssSynchronizing = 1, wmpssStopped = 2, wmpssEstimating = 3, wmpssLast = 4 }

	/// <summary>A portable device the player syncs with; there is none here.</summary>
	public interface IWMPSyncDevice
	{
		string friendlyName { get; }
	}

	/// <summary>The player's event sink, as advised through the connection point.</summary>
	public interface _WMPOCXEvents
	{
		void OpenStateChange(int NewState);
		void PlayStateChange(int NewState);
		void PositionChange(double oldPosition, double newPosition);
		void CurrentPlaylistChange(WMPPlaylistChangeEventType change);
		void PlaylistCollectionPlaylistAdded(string bstrPlaylistName);
		void PlaylistCollectionPlaylistRemoved(string bstrPlaylistName);
	}
}
