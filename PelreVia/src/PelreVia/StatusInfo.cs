/*
 * Reports disk capacity for the card folder held in ToGo, along with how many bytes the files in
 * ToGo and its Music subfolder take. getStatusInfo asks GetDiskFreeSpaceEx in coredll for the
 * total and free bytes, then sums the file lengths. It packs all three into a STORAGE_STATUS, or
 * returns null when the disk query fails.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace PelreVia
{
    public class STORAGE_STATUS
    {
        public long TotalBytes;
        public long AvailBytes;
        public double TortavoTotalBytes;
    }

    public class StatusInfo
    {
        /// <summary>
        /// The call returns false on failure; the surrounding catch also covers failures to load or
        /// marshal the call.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetDiskFreeSpaceEx")]
        extern public static bool GetDiskFreeSpaceEx(string lpszPath, ref long lpFreeBytesAvailableToCaller, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

        public String ToGo = @"\Storage card2\Tortavo Music";
        public String ToGoMusic = @"\Storage card2\Tortavo Music\Music";

        public StatusInfo()
        {

        }

        public STORAGE_STATUS getStatusInfo()
        {
            long FreeBytesCaller = 0;
            long TotalBytes = 0;
            long FreeBytes = 0;
            bool succeeded = false;
            STORAGE_STATUS store_status = new STORAGE_STATUS();

            try
            {
                succeeded = GetDiskFreeSpaceEx(ToGo, ref FreeBytesCaller, ref TotalBytes, ref FreeBytes);
            }
            catch (Exception)
            {
                succeeded = false;
            }

            if (succeeded)
            {
                store_status.TotalBytes = TotalBytes;
                // AvailBytes gets the total free bytes, not the free bytes available to the
                // caller.
                store_status.AvailBytes = FreeBytes;

                DirectoryInfo folder = new DirectoryInfo(ToGo);
                // Only files directly inside each folder count, and errors from listing either
                // folder are not caught, so they reach the caller. For example, 3000 bytes in ToGo
                // plus 5000 in ToGoMusic gives 8000.
                FileInfo[] files = folder.GetFiles("*.*");
                double size = 0;


                foreach (FileInfo file in files)
                {
                    size = size + file.Length;

                }



                folder = new DirectoryInfo(ToGoMusic);
                files = folder.GetFiles("*.*");


                foreach (FileInfo file in files)
                {
                    size = size + file.Length;

                }



                store_status.TortavoTotalBytes = size;

            }
            else
                store_status = null;

            return store_status;
        }
    }
}
