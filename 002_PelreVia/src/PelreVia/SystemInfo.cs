using System;
using System.Runtime.InteropServices;
using System.IO;

namespace PelreVia
{
    /// <summary>
    /// int holds byte counts only up to about 2 GB.
    /// </summary>
    public class STORAGE_STATUS
    {
        public int TotalBytes;
        public int AvailBytes;
        public double TortavoTotalBytes;
    }

    public class StatusInfo
    {
        /// <summary>
        /// The native counts are 64-bit values but are passed as ref int here.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetDiskFreeSpaceEx")]
        extern public static bool GetDiskFreeSpaceEx(string lpszPath, ref int lpFreeBytesAvailableToCaller, ref int lpTotalNumberOfBytes, ref int lpTotalNumberOfFreeBytes);

        public String ToGo = @"\Storage card2\Tortavo Music";
        public String ToGoMusic = @"\Storage card2\Tortavo Music\Music";

        public StatusInfo()
        {

        }

        public STORAGE_STATUS getStatusInfo()
        {
            int FreeBytesCaller = 0;
            int TotalBytes = 0;
            int FreeBytes = 0;
            bool boolean = false;
            STORAGE_STATUS store_status = new STORAGE_STATUS();

            try
            {
                // A failed call returns null from this method, and callers must check for it.
                boolean = GetDiskFreeSpaceEx(ToGo, ref FreeBytesCaller, ref TotalBytes, ref FreeBytes);
            }
            catch (Exception)
            {
                boolean = false;
            }

            // GetFiles is not recursive. Only files directly in the two folders are counted; other
            // subfolders are skipped.
            if (boolean)
            {
                store_status.TotalBytes = Convert.ToInt32(TotalBytes);
                store_status.AvailBytes = Convert.ToInt32(FreeBytes);

                // If a folder is missing, DirectoryInfo.GetFiles throws. That exception is not
                // caught here and reaches the caller.
                DirectoryInfo d1 = new DirectoryInfo(ToGo);
                FileSystemInfo[] fsis1 = d1.GetFiles("*.*");
                double size = 0;


                FileInfo fi1;
                foreach (FileInfo fsi in fsis1)
                {
                    fi1 = (FileInfo)fsi;
                    size = size + fi1.Length;

                }



                d1 = new DirectoryInfo(ToGoMusic);
                fsis1 = d1.GetFiles("*.*");


                FileInfo fi2;
                foreach (FileInfo fsi in fsis1)
                {
                    fi2 = (FileInfo)fsi;
                    size = size + fi2.Length;

                }



                store_status.TortavoTotalBytes = size;

            }
            else
                store_status = null;

            return store_status;
        }
    }
}
