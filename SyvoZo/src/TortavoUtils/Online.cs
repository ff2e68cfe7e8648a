// The maker's update server is not rebuilt here: Check reports, from a worker thread, the version
// of the assembly it is given.
using System.Reflection;
using System.Threading;

namespace TortavoUtils.Online
{
	public delegate void VersionEventHandler(string version);

	public class VersionInfo
	{
		public event VersionEventHandler OnVersionCheckComplete;

		private readonly string ownerName;
		private readonly string regCode;
		private readonly Assembly assembly;

		public VersionInfo(string ownerName, string regCode, Assembly assembly)
		{
			this.ownerName = ownerName;
			this.regCode = regCode;
			this.assembly = assembly;
		}

		public void Check()
		{
			Thread worker = new Thread(delegate()
			{
				string version = assembly.GetName().Version.ToString();
				if (OnVersionCheckComplete != null)
					OnVersionCheckComplete(version);
			});
			worker.IsBackground = true;
			worker.Start();
		}
	}
}
