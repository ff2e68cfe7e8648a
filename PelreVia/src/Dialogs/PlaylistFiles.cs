using System.IO;

namespace Dialogs
{
	/// <summary>
	/// Removes the stored files of a playlist entry.
	/// </summary>
	public class PlaylistFiles
	{
        private string storagePath = null;
		private string asxPath = null;
		public PlaylistFiles(string ASXPath,string StoragePath)
		{
			asxPath=ASXPath;
			storagePath=StoragePath;
		}

		public void DeleteFiles(string VideoFileName)
		{
            // Description files live under the application's In folder as Name.xml. Files that are
            // absent are skipped without error.
            string strMetaSaveName = Logger.ResolveAppPath("\\In\\" + VideoFileName + ".xml");
		    if(File.Exists(strMetaSaveName)==true)
		        File.Delete(strMetaSaveName);

            // storagePath is joined without a separator, so it must end in a backslash.
            strMetaSaveName = storagePath + VideoFileName + ".asx";
            if(File.Exists(strMetaSaveName)==true)
		        File.Delete(strMetaSaveName);
		}
	}//PlaylistFiles
}//namespace Dialogs
