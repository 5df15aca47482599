// Stand-in for the PlayerPrefsX plug-in: Get/Set of int and string arrays, kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Int and string arrays kept in PlayerPrefs; a missing key gives an empty array.</summary>
public static class PlayerPrefsX {
	public static void SetIntArray(string key, int[] values) {
		PlayerPrefs.SetString(key, string.Join(",", values));
	}

	public static int[] GetIntArray(string key) {
		string s = PlayerPrefs.GetString(key);
		return s.Length == 0 ? new int[0] : System.Array.ConvertAll(s.Split(','), int.Parse);
	}

	/// <summary>Each string is stored after its length and a colon, so any text fits.</summary>
	public static void SetStringArray(string key, string[] values) {
		PlayerPrefs.SetString(key, string.Concat(System.Array.ConvertAll(values, v => v.Length + ":" + v)));
	}

	public static string[] GetStringArray(string key) {
		string s = PlayerPrefs.GetString(key);
		var list = new List<string>();
		for (int i = 0; i < s.Length;) {
			int colon = s.IndexOf(':', i);
			int length = int.Parse(s.Substring(i, colon - i));
			list.Add(s.Substring(colon + 1, length));
			i = colon + 1 + length;
		}
		return list.ToArray();
	}
}
