// Stand-in for the PreviewLabs save store (PreviewLabs.SaveManager): keys and values kept in
// memory, written to a file on Flush and read back from it at the next start. FilePath is the
// setting that the host and the tests point at their own file; setting it reads that file.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PreviewLabs
{
	public static class SaveManager
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string filePath;

		public static string FilePath
		{
			get { return filePath; }
			set
			{
				filePath = value;
				values.Clear();
				if (!File.Exists(filePath)) return;
				foreach (string line in File.ReadAllLines(filePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static bool GetBool(string key) { string v; return values.TryGetValue(key, out v) && bool.Parse(v); }
		public static void SetBool(string key, bool value) { values[key] = value.ToString(); }

		public static int GetInt(string key) { string v; return values.TryGetValue(key, out v) ? int.Parse(v) : 0; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }

		public static void DeleteAll() { values.Clear(); }

		public static void Flush()
		{
			if (filePath != null) File.WriteAllLines(filePath, values.Select(v => v.Key + "\t" + v.Value));
		}
	}
}
