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
                store_status.TotalBytes = Convert.ToInt64(TotalBytes);
                store_status.AvailBytes = Convert.ToInt64(FreeBytes);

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
