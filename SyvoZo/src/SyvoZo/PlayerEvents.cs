/*
 * Receives the Windows Media Player control's events by implementing the WMPLib._WMPOCXEvents
 * interface, which needs a method for every event even where nothing is done. Most handlers only
 * write the event name, sometimes with its arguments, to the console. Some also call the FormMain
 * given to the constructor: play state, open state, current playlist, position and reconnect
 * events, and playlist additions and removals. Additions and removals both go to the form's
 * PlaylistCollectionChange. The form must be supplied before the player raises events, because
 * these handlers use it without checking for null.
 */
using System;

namespace SyvoZo
{
    public class PlayerEvents : WMPLib._WMPOCXEvents
    {
        /// <summary>
        /// Form that receives the forwarded events. It is set once by the constructor and used by
        /// the forwarding handlers without a null check.
        /// </summary>
        private FormMain parent = null;
        public PlayerEvents(FormMain parent) {this.parent = parent;}

        //WMPLib
		public void PlayerDockedStateChange()//ok
		{            
			Console.WriteLine("PlayerDockedStateChange");
		}
        
		#region unimplemented
		/// <summary>
		/// Handlers in the regions below only log to the console, except those marked here that
		/// also call the form.
		/// </summary>
		public void KeyDown(short nKeyCode, short nShiftState)
		{
			Console.WriteLine("KeyDown");
		}

		public void StatusChange()
		{
			Console.WriteLine("StatusChange");
		}

		public void CdromMediaChange(int CdromNum)
		{
			Console.WriteLine("CdromMediaChange");
		}

		public void SwitchedToControl()
		{
			Console.WriteLine("SwitchedToControl");
		}

		public void PlaylistCollectionPlaylistRemoved(string bstrPlaylistName)
		{			
			Console.WriteLine("PlaylistCollectionPlaylistRemoved");
            
            // A removal reaches the form as a general collection change, through the same form
            // method that additions use.
            parent.PlaylistCollectionChange();

		}

		public void MediaCollectionAttributeStringChanged(string bstrAttribName, string bstrOldAttribVal, string bstrNewAttribVal)
		{
			Console.WriteLine("MediaCollectionAttributeStringChanged");
		}

        /// <summary>
        /// The player's own collection-change event is only logged. The form learns of collection
        /// changes only through the playlist added and removed handlers.
        /// </summary>
        public void PlaylistCollectionChange()//ok
		{			
			Console.WriteLine("PlaylistCollectionChange");
		}

		public void MouseDown(short nButton, short nShiftState, int fX, int fY)
		{
			Console.WriteLine("MouseDown");
		}

		public void MarkerHit(int MarkerNum)
		{
			Console.WriteLine("MarkerHit");
		}

		public void Disconnect(int Result)
		{
			Console.WriteLine("Disconnect");
		}

        public void PlayStateChange(int NewState)//ok
		{
            // Passes the raw integer state on unchanged, and the form interprets its values. The
            // form is called before the console line is written.
            parent.PlayStateChange(NewState);
			Console.WriteLine("PlayStateChange");
            
		}
        #endregion unimplemented

        /// <summary>
        /// Writes nothing at all, unlike the handlers around it.
        /// </summary>
        public void MouseMove(short nButton, short nShiftState, int fX, int fY)
		{
		}

		#region unimplemented

        public void ModeChange(string ModeName, bool NewValue)
		{
			Console.WriteLine("ModeChange");
		}

		public void Buffering(bool Start)
		{
			Console.WriteLine("Buffering");
		}

		public void AudioLanguageChange(int LangID)
		{
			Console.WriteLine("AudioLanguageChange");
		}

		public void EndOfStream(int Result)
		{
			Console.WriteLine("EndOfStream");
            
		}

		public void KeyUp(short nKeyCode, short nShiftState)
		{
			Console.WriteLine("KeyUp");
		}

		public void CurrentPlaylistItemAvailable(string bstrItemName)
		{
			Console.WriteLine("CurrentPlaylistItemAvailable");
		}

		public void MouseUp(short nButton, short nShiftState, int fX, int fY)
		{
			Console.WriteLine("MouseUp");
		}

		public void CurrentItemChange(object pdispMedia)
		{
			Console.WriteLine("CurrentItemChange" + pdispMedia);
		}

		public void MediaCollectionAttributeStringRemoved(string bstrAttribName, string bstrAttribVal)
		{
			Console.WriteLine("MediaCollectionAttributeStringRemoved");
		}

		public void Click(short nButton, short nShiftState, int fX, int fY)
		{
			Console.WriteLine("Click");
		}

		public void OpenStateChange(int NewState)//ok
		{
            // Forwards the raw open-state value. The log line appends the number directly after
            // the event name.
            parent.OpenStateChange(NewState);            
			Console.WriteLine("OpenStateChange" + NewState);
		}

		public void MediaCollectionChange()
		{
			Console.WriteLine("MediaCollectionChange");
		}

		public void ScriptCommand(string scType, string Param)
		{
			Console.WriteLine("ScriptCommand" + scType + " " + Param);
		}

		public void CurrentMediaItemAvailable(string bstrItemName)
		{
			Console.WriteLine("CurrentMediaItemAvailable" + bstrItemName);
		}

		public void Warning(int WarningType, int Param, string Description)
		{
			Console.WriteLine("Warning" + WarningType + " " + Param + " " + Description);
		}

        public void PlaylistChange(object Playlist, 
            WMPLib.WMPPlaylistChangeEventType change)//ok
		{         
			Console.WriteLine("PlaylistChange" + Playlist + change);
		}

		public void DurationUnitChange(int NewDurationUnit)
		{
			Console.WriteLine("DurationUnitChange" + NewDurationUnit);
		}

		public void NewStream()
		{
			Console.WriteLine("NewStream");
		}

		public void MediaCollectionAttributeStringAdded(string bstrAttribName, string bstrAttribVal)
		{
			Console.WriteLine("MediaCollectionAttributeStringAdded");
		}

		public void KeyPress(short nKeyAscii)
		{
			Console.WriteLine("KeyPress" + nKeyAscii);
		}

		public void OpenPlaylistSwitch(object pItem)
		{
			Console.WriteLine("OpenPlaylistSwitch" + pItem);
		}

		public void DomainChange(string strDomain)
		{
			Console.WriteLine("DomainChange");
		}

        public void CurrentPlaylistChange(WMPLib.WMPPlaylistChangeEventType change)//ok
		{            
            // Passes the WMPPlaylistChangeEventType value through unchanged, so the form decides
            // how to handle each kind of change.
            parent.CurrentPlaylistChange(change);
			Console.WriteLine("CurrentPlaylistChange" + change);
		}

		public void Error()
		{
			Console.WriteLine("Error");
		}
        #endregion unimplemented

        public void PlaylistCollectionPlaylistAdded(string bstrPlaylistName)
		{
			Console.WriteLine("PlaylistCollectionPlaylistAdded");
            // Called after logging, and reaches the same form method as a removal.
            parent.PlaylistCollectionChange();
		}
        
        public void PositionChange(double oldPosition, double newPosition)//ok
		{
			Console.WriteLine("PositionChange");
            // Only the new position is passed to the form, and the old one is dropped.
            parent.PositionChange(newPosition);			
		}

		#region unimplemented
		public void DoubleClick(short nButton, short nShiftState, int fX, int fY)
		{
			Console.WriteLine("DoubleClick");
		}

		public void MediaError(object pMediaObject)
		{
			Console.WriteLine("MediaError" + pMediaObject);
		}

		public void PlaylistCollectionPlaylistSetAsDeleted(string bstrPlaylistName, bool varfIsDeleted)
		{
			Console.WriteLine("PlaylistCollectionPlaylistSetAsDeleted" + bstrPlaylistName + varfIsDeleted);
		}

		public void PlayerReconnect()
		{
            // Forwarded to the form without arguments, before the console line.
            parent.PlayerReconnect();
			Console.WriteLine("PlayerReconnect");
		}

        public void MediaChange(object Item)//ok
		{
			Console.WriteLine("MediaChange" + Item);
		}

		public void SwitchedToPlayerApplication()
		{
			Console.WriteLine("SwitchedToPlayerApplication");
		}

        #endregion unimplemented        
        
        

        //WMPLib_sync
        #region WMPLib_sync        
        public void CreatePartnershipComplete(WMPLib.IWMPSyncDevice x, int y)//ok
		{			
			// Handlers for sync devices ignore their device and status arguments and only write a
			// console line.
			Console.WriteLine("CreatePartnershipComplete");
		}

		public void DeviceConnect(WMPLib.IWMPSyncDevice x)
		{			
			Console.WriteLine("DeviceConnect");
		}

		public void DeviceDisconnect(WMPLib.IWMPSyncDevice x)
		{
			Console.WriteLine("DeviceDisconnect");
		}
         
		public void DeviceStatusChange(WMPLib.IWMPSyncDevice x,
            WMPLib.WMPDeviceStatus y)//ok
		{            
			Console.WriteLine("DeviceDisconnect");
		}



		public void DeviceSyncError(WMPLib.IWMPSyncDevice x, object y)
		{
			Console.WriteLine("DeviceDisconnect");
		}

		public void DeviceSyncStateChange(WMPLib.IWMPSyncDevice x,
            WMPLib.WMPSyncState y)//ok
		{
			Console.WriteLine("DeviceDisconnect");
		}
        #endregion WMPLib_sync
        	
	}
}
