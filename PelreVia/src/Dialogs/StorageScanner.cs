using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Dialogs
{
	/// <summary>
	/// Reads total and free space of the card holding RootPath and sums the file sizes in its two
	/// music folders.
	/// </summary>
	public class StorageScanner
	{
        public string RootPath = "\\Storage card2\\Tortavo Music";
        public string MusicPath = "\\Storage card2\\Tortavo Music\\Music";

        [DllImport("coredll")]
        public static extern bool GetDiskFreeSpaceEx(string lpszPath, ref long lpFreeBytesAvailableToCaller, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

        /// <summary>
        /// Returns null when the space query fails or throws; if a later step throws, the error is
        /// logged and a partly filled result is returned.
        /// </summary>
        public StorageInfo GetStorageInfo()
        {
            string str1 = "ss ";
            long lpFreeBytesAvailableToCaller = 0;
            long lpTotalNumberOfBytes = 0;
            long lpTotalNumberOfFreeBytes = 0;
            bool flag = false;
            StorageInfo drive = new StorageInfo();
            try
            {
                flag = StorageScanner.GetDiskFreeSpaceEx(this.RootPath, ref lpFreeBytesAvailableToCaller, ref lpTotalNumberOfBytes, ref lpTotalNumberOfFreeBytes);
            }
            catch (Exception)
            {
                flag = false;
            }
            try
            {
                if (flag)
                {
                    drive.TotalBytes = Convert.ToInt64(lpTotalNumberOfBytes);
                    drive.FreeBytes = Convert.ToInt64(lpTotalNumberOfFreeBytes);
                    DirectoryInfo directoryInfo = new DirectoryInfo(this.RootPath);
                    // Only files directly inside each folder are counted; subfolders are not
                    // walked.
                    FileSystemInfo[] files = directoryInfo.GetFiles("*.*");
                    double num = 0.0;
                    foreach (FileInfo fileInfo in files)
                        num += (double)fileInfo.Length;
                    directoryInfo = new DirectoryInfo(this.MusicPath);
                    FileSystemInfo[] fileSystemInfos = directoryInfo.GetFiles("*.*");
                    foreach (FileInfo fileInfo in fileSystemInfos)
                        num += (double)fileInfo.Length;
                    drive.UsedBytes = num;
                }
                else
                    drive = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(str1 + ex.Message);
            }
            return drive;
        }
	}
}
