// Stand-in for the Pocket PC's media player (player.exe / wmplayer.exe), a host program these
// machines lack. No audio is played: it reads the .asx playlist it is given and reports each
// entry it would play, on standard output and in player.log beside this program.
using System;
using System.IO;
using System.Xml;

namespace DevicePlayer
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0 || args[0].Trim('"').Length == 0)
				return Report("player: opened with no playlist", 0);
			string asx = args[0].Trim('"');
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(asx);
			}
			catch (Exception ex)
			{
				return Report("player: cannot read " + asx + ": " + ex.Message, 1);
			}
			Report("player: playlist " + asx, 0);
			int count = 0;
			foreach (XmlNode entry in doc.DocumentElement.ChildNodes)
			{
				if (!entry.Name.Equals("entry", StringComparison.OrdinalIgnoreCase))
					continue;
				foreach (XmlNode child in entry.ChildNodes)
				{
					if (child.Name.Equals("ref", StringComparison.OrdinalIgnoreCase) && child.Attributes != null)
					{
						foreach (XmlAttribute attribute in child.Attributes)
							if (attribute.Name.Equals("href", StringComparison.OrdinalIgnoreCase))
							{
								Report("player: would play " + attribute.Value, 0);
								count++;
							}
					}
				}
			}
			return Report("player: " + count + " entries", 0);
		}

		static int Report(string line, int code)
		{
			Console.WriteLine(line);
			File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "player.log"), line + Environment.NewLine);
			return code;
		}
	}
}
