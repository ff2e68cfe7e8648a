/*
 * Starts an executable through the core system library's CreateProcess, passing no security
 * attributes, environment, working directory or startup info. Launch hands a sequential
 * ProcessInfo block to the native call. It closes the two returned handles only when the call
 * reports success, then passes back the raw result.
 */
using System;
using System.Runtime.InteropServices;

namespace Dialogs
{
	public class ProcessLauncher
	{
        [DllImport("Coredll.dll")]
        private static extern IntPtr CreateProcess(string imageName, string cmdLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, int boolInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, IntPtr lpszCurrentDir, IntPtr si, ProcessLauncher.ProcessInfo pi);
        [DllImport("Coredll.dll")]
        private static extern int CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns whatever CreateProcess yields; the process and thread handles of the info block
        /// are closed, since nothing here waits on them.
        /// </summary>
        public static IntPtr Launch(string Commandline, string Arguments)
        {
            ProcessLauncher.ProcessInfo pi = new ProcessLauncher.ProcessInfo();
            // A zero result means the process could not be started; any other value means it
            // started.
            IntPtr started = ProcessLauncher.CreateProcess(Commandline, Arguments, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pi);
            if (started != IntPtr.Zero)
            {
                CloseHandle(pi.ProcessHandle);
                CloseHandle(pi.ThreadHandle);
            }
            return started;
        }

		/// <summary>
		/// Sequential layout keeps the fields in native order: two handles, then the process and
		/// thread ids. Being a class, the block is passed to the native call as a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class ProcessInfo
		{
			public IntPtr ProcessHandle;
			public IntPtr ThreadHandle;
			public int ProcessId;
			public int ThreadId;
		}
	}
}
