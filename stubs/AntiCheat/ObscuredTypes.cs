// Stand-in for the Anti-Cheat Toolkit's obscured types and prefs (no encryption).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt {
		int value;
		public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
		public static implicit operator int(ObscuredInt o) { return o.value; }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredFloat {
		float value;
		public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
		public static implicit operator float(ObscuredFloat o) { return o.value; }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredBool {
		bool value;
		public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
		public static implicit operator bool(ObscuredBool o) { return o.value; }
		public override string ToString() { return value.ToString(); }
	}

	/// <summary>
	/// Each call passes straight to PlayerPrefs under the same key, so values stay readable through
	/// plain PlayerPrefs, unlike the toolkit's encrypted storage.
	/// </summary>
	public static class ObscuredPrefs {
		public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }
		public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
		public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) == 1; }
		public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
		public static long GetLong(string key, long defaultValue = 0) { return HasKey(key) ? long.Parse(GetString(key)) : defaultValue; }
		public static void SetLong(string key, long value) { SetString(key, value.ToString()); }
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	}
}
