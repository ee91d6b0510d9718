// Stand-in for PreviewLabs.PlayerPrefs (plugin replacement): key-value store kept in memory, written to a text file by Flush.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	// The file holds one key a line: escaped key, a tab, escaped value. Values are kept as
	// invariant text, so a key read with another type than it was written with gives the default
	// when it does not parse.
	public class PlayerPrefs
	{
		static string filePath;
		static Dictionary<string, string> values;

		protected PlayerPrefs() { }

		// Defaults to $GAME_PREFS_PATH, else PlayerPrefs.txt in the current directory. Setting it
		// drops what is loaded, so the next access loads the new file.
		public static string FilePath
		{
			get
			{
				if (filePath == null) filePath = Environment.GetEnvironmentVariable("GAME_PREFS_PATH") ?? "PlayerPrefs.txt";
				return filePath;
			}
			set
			{
				filePath = value;
				values = null;
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}

		static void Load()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				int tab = line.IndexOf('\t');
				if (tab >= 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		public static void Flush()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		// Removes the file only; what is in memory stays and a later Flush writes it again.
		public static void DeleteFile()
		{
			if (File.Exists(FilePath)) File.Delete(FilePath);
		}

		// Backslash, control characters, surrogates and U+FEFF are escaped (\\, \uXXXX), so any string
		// survives a line-based UTF-8 file.
		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if (c == '\\') sb.Append("\\\\");
				else if (c < ' ' || c == '\x7f' || c == '\uFEFF' || char.IsSurrogate(c)) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			return sb.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\') sb.Append(c);
				else if (s[++i] != 'u') sb.Append(s[i]);
				else
				{
					sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber));
					i += 4;
				}
			}
			return sb.ToString();
		}

		static string Raw(string key)
		{
			string s;
			return Values.TryGetValue(key, out s) ? s : null;
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
		}

		static CultureInfo Inv { get { return CultureInfo.InvariantCulture; } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return int.TryParse(Raw(key), NumberStyles.Integer, Inv, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString(Inv)); }

		public static long GetLong(string key) { return GetLong(key, 0L); }
		public static long GetLong(string key, long defaultValue)
		{
			long v;
			return long.TryParse(Raw(key), NumberStyles.Integer, Inv, out v) ? v : defaultValue;
		}
		public static void SetLong(string key, long value) { Set(key, value.ToString(Inv)); }

		public static ulong GetULong(string key) { return GetULong(key, 0UL); }
		public static ulong GetULong(string key, ulong defaultValue)
		{
			ulong v;
			return ulong.TryParse(Raw(key), NumberStyles.Integer, Inv, out v) ? v : defaultValue;
		}
		public static void SetULong(string key, ulong value) { Set(key, value.ToString(Inv)); }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			float v;
			return float.TryParse(Raw(key), NumberStyles.Float, Inv, out v) ? v : defaultValue;
		}
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", Inv)); }

		public static bool GetBool(string key) { return GetBool(key, false); }
		public static bool GetBool(string key, bool defaultValue)
		{
			bool v;
			return bool.TryParse(Raw(key), out v) ? v : defaultValue;
		}
		public static void SetBool(string key, bool value) { Set(key, value ? "True" : "False"); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Raw(key) ?? defaultValue;
		}
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
	}
}
