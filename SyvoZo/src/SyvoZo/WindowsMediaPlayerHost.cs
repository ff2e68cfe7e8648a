/*
 * Declares two internal callback delegate types and the AUTOLOAD enumeration, valued one to five.
 */
namespace SyvoZo
{
    internal delegate void connectDelegate(bool isConnect, string errorDescription);
    internal delegate void progressDelegate(int myval);


	#region enum
	

	public enum AUTOLOAD
	{
		ARTISTALBUM = 1,
		ALBUM = 2,
		GENRE = 3,
        VIDEO = 4,
        RADIO = 5
	}	

	#endregion enum
   
}
