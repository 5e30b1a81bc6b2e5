// Stand-in for Unity's UnityEngine.PlayerPrefs: string settings kept in one JSON file in Engine.PrefsFolder, read
// when first needed (again when the folder changes) and written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Engine.PrefsFolder, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null || _loadedFrom != Engine.PrefsFolder)
                {
                    _loadedFrom = Engine.PrefsFolder;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Writes the file on every call, unlike Unity, which keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.PrefsFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
