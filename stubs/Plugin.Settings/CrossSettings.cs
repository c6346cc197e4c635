// Stand-in for Plugin.Settings.CrossSettings (Xam.Plugins.Settings, not served here): the members
// the app calls, keeping the values in a JSON file. The file is $BOARDGAMES_SETTINGS, else
// settings.json in the user's application data folder, so runs and tests can keep apart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static Settings current;
		static string currentPath;

		// Read again when $BOARDGAMES_SETTINGS names another file (tests use a fresh file each).
		public static Settings Current
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("BOARDGAMES_SETTINGS") ??
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BoardGames", "settings.json");
				if (current == null || currentPath != path)
					current = new Settings(currentPath = path);
				return current;
			}
		}
	}

	public class Settings
	{
		readonly string path;
		readonly Dictionary<string, string> values;

		public Settings(string path)
		{
			this.path = path;
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		public string GetValueOrDefault(string key, string defaultValue)
		{
			lock (values)
				return values.TryGetValue(key, out var value) ? value : defaultValue;
		}

		public int GetValueOrDefault(string key, int defaultValue) =>
			int.TryParse(GetValueOrDefault(key, (string)null), out var value) ? value : defaultValue;

		public bool AddOrUpdateValue(string key, string value)
		{
			lock (values)
			{
				values[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
				File.WriteAllText(path, JsonSerializer.Serialize(values));
			}
			return true;
		}

		public bool AddOrUpdateValue(string key, int value) => AddOrUpdateValue(key, value.ToString());

		public bool GetValueOrDefault(string key, bool defaultValue) =>
			bool.TryParse(GetValueOrDefault(key, (string)null), out var value) ? value : defaultValue;

		public bool AddOrUpdateValue(string key, bool value) => AddOrUpdateValue(key, value.ToString());
	}
}
