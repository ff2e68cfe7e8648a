/*
 * Reports storage figures for a fixed card folder. Total and free space come from
 * GetDiskFreeSpaceEx on the root path. The used figure is summed only from files directly in the
 * root and in its music subfolder. If the native query fails or throws, the result is null; an
 * exception during the file scan is logged and the partly filled result is still returned.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Dialogs
{
	public class StorageScanner
	{
        /// <summary>
        /// These are absolute device paths; they are public, so a caller can point the scan
        /// elsewhere before calling GetStorageInfo.
        /// </summary>
        public string RootPath = "\\Storage card2\\Tortavo Music";
        public string MusicPath = "\\Storage card2\\Tortavo Music\\Music";

        [DllImport("coredll")]
        public static extern bool GetDiskFreeSpaceEx(string lpszPath, ref long lpFreeBytesAvailableToCaller, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

        public StorageInfo GetStorageInfo()
        {
            // Prefix that tags this method's log entries.
            string step = "ss ";
            long lpFreeBytesAvailableToCaller = 0;
            long lpTotalNumberOfBytes = 0;
            long lpTotalNumberOfFreeBytes = 0;
            bool succeeded = false;
            StorageInfo drive = new StorageInfo();
            try
            {
                succeeded = StorageScanner.GetDiskFreeSpaceEx(this.RootPath, ref lpFreeBytesAvailableToCaller, ref lpTotalNumberOfBytes, ref lpTotalNumberOfFreeBytes);
            }
            catch (Exception)
            {
                succeeded = false;
            }
            try
            {
                if (succeeded)
                {
                    drive.TotalBytes = lpTotalNumberOfBytes;
                    // The total free bytes are stored, not the caller-available count, which can
                    // be smaller.
                    drive.FreeBytes = lpTotalNumberOfFreeBytes;
                    DirectoryInfo directoryInfo = new DirectoryInfo(this.RootPath);
                    // GetFiles lists files in this folder only, not in subfolders, so each entry
                    // can be cast to FileInfo.
                    FileSystemInfo[] files = directoryInfo.GetFiles("*.*");
                    double usedBytes = 0.0;
                    foreach (FileInfo fileInfo in files)
                        usedBytes += fileInfo.Length;
                    directoryInfo = new DirectoryInfo(this.MusicPath);
                    FileSystemInfo[] fileSystemInfos = directoryInfo.GetFiles("*.*");
                    foreach (FileInfo fileInfo in fileSystemInfos)
                        usedBytes += fileInfo.Length;
                    // For example, root files of 1,000 and 2,000 bytes plus one music file of
                    // 5,000 bytes give 8,000. If the scan throws before this line, UsedBytes stays
                    // 0.
                    drive.UsedBytes = usedBytes;
                }
                else
                    drive = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(step + ex.Message);
            }
            return drive;
        }
	}
}
