using System;
using System.Runtime.InteropServices;

namespace TortavoUtils
{
	public class Const
	{
		/// <summary>Trims the process's working set; -1, -1 asks the system to swap out what it can.</summary>
		[DllImport("kernel32.dll")]
		public static extern bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);
	}
}
