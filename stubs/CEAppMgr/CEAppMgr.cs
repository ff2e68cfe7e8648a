// Stand-in for CEAppMgr.exe, ActiveSync's Application Manager, which installs a device package
// onto a docked Pocket PC. There is no device here: it reads the .ini it is given and reports
// each component and its CAB files, or that it was opened with no setup file. Each report goes
// to standard output and is appended to CEAppMgr.log beside this program.
using System;
using System.Collections.Generic;
using System.IO;

namespace CEAppMgr
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Report("CEAppMgr: opened with no setup file");
				return 0;
			}
			string ini = args[0].Trim('"');
			if (!File.Exists(ini))
			{
				Report("CEAppMgr: setup file not found: " + ini);
				return 1;
			}
			Dictionary<string, Dictionary<string, string>> sections = Read(ini);
			Report("CEAppMgr: setup file " + Path.GetFullPath(ini));
			Dictionary<string, string> manager;
			string components;
			if (!sections.TryGetValue("CEAppManager", out manager) || !manager.TryGetValue("Component", out components))
			{
				Report("CEAppMgr: no [CEAppManager] Component in " + ini);
				return 1;
			}
			foreach (string component in components.Split(','))
			{
				Dictionary<string, string> section;
				string cabs = null;
				if (sections.TryGetValue(component.Trim(), out section))
					section.TryGetValue("CabFiles", out cabs);
				Report("CEAppMgr: would install " + component.Trim() + ": " + (cabs ?? "(no CAB files)"));
			}
			return 0;
		}

		static Dictionary<string, Dictionary<string, string>> Read(string path)
		{
			var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> current = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith(";"))
					continue;
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					sections[line.Substring(1, line.Length - 2).Trim()] = current;
				}
				else if (current != null && line.IndexOf('=') > 0)
				{
					int eq = line.IndexOf('=');
					current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			}
			return sections;
		}

		static void Report(string line)
		{
			Console.WriteLine(line);
			string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CEAppMgr.log");
			File.AppendAllText(log, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
		}
	}
}
