namespace Dialogs
{
	/// <summary>
	/// Holds a drive's total and free byte counts and a summed used-byte figure.
	/// </summary>
	public class StorageInfo
	{
		public long TotalBytes;
		public long FreeBytes;
		public double UsedBytes;

		public StorageInfo()
		{
		}
	}
}
