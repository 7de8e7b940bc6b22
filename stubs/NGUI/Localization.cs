// Stand-in for NGUI's Localization: reads the "Localization" CSV (KEY,lang1,lang2...) and looks keys up.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDict;
	static string[] mLanguages;
	static int mIndex;

	static void Load()
	{
		if (mDict != null) return;
		mDict = new Dictionary<string, string[]>();
		List<List<string>> rows = ReadCSV(Resources.Load<TextAsset>("Localization").text.TrimStart('\uFEFF'));
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int i = 1; i < rows.Count; i++)
		{
			List<string> r = rows[i];
			if (r[0].Length == 0) continue;
			string[] v = new string[r.Count - 1];
			for (int j = 1; j < r.Count; j++) v[j - 1] = r[j].Replace("\\n", "\n");
			mDict[r[0]] = v;
		}
		mIndex = System.Math.Max(0, System.Array.IndexOf(mLanguages, PlayerPrefs.GetString("Language")));
	}

	// Fields may be quoted; inside quotes, commas and line breaks are kept and "" is one quote.
	static List<List<string>> ReadCSV(string s)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder f = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (quoted)
			{
				if (c != '"') f.Append(c);
				else if (i + 1 < s.Length && s[i + 1] == '"') { f.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(f.ToString());
				f.Length = 0;
				if (c == '\n') { rows.Add(row); row = new List<string>(); }
			}
			else if (c != '\r') f.Append(c);
		}
		row.Add(f.ToString());
		rows.Add(row);
		return rows;
	}

	public static string[] knownLanguages
	{
		get { Load(); return mLanguages; }
	}

	// Stored in PlayerPrefs "Language"; the first language is the default.
	public static string language
	{
		get { Load(); return mLanguages[mIndex]; }
		set
		{
			Load();
			int i = System.Array.IndexOf(mLanguages, value);
			if (i < 0) return;
			mIndex = i;
			PlayerPrefs.SetString("Language", value);
		}
	}

	// A missing key comes back as the key itself.
	public static string Get(string key)
	{
		Load();
		string[] v;
		return mDict.TryGetValue(key, out v) && mIndex < v.Length ? v[mIndex] : key;
	}

	public static string Format(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}
}
