// Stand-in for the Unity engine: PlayerPrefs, kept in memory and in PlayerPrefs.txt in the working
// folder, read at first use and written on each change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "PlayerPrefs.txt";

        // Each value keeps its type: an int, a float or a string.
        private static Dictionary<string, object> _values;

        /// <summary>
        /// The file is read once, on the first access of any kind, and later edits to the file are
        /// not seen.
        /// </summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FILE_NAME))
                    {
                        foreach (string line in File.ReadAllLines(FILE_NAME))
                        {
                            string[] parts = line.Split('\t', 3);
                            if (parts.Length == 3)
                            {
                                _values[parts[0]] = parts[1] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                                    : parts[1] == "float" ? float.Parse(parts[2], CultureInfo.InvariantCulture)
                                    : (object)parts[2];
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string inKey)
        {
            return Values.ContainsKey(inKey);
        }

        public static int GetInt(string inKey, int inDefaultValue = 0)
        {
            return Values.TryGetValue(inKey, out object value) && value is int found ? found : inDefaultValue;
        }

        public static float GetFloat(string inKey, float inDefaultValue = 0f)
        {
            return Values.TryGetValue(inKey, out object value) && value is float found ? found : inDefaultValue;
        }

        public static string GetString(string inKey, string inDefaultValue = "")
        {
            return Values.TryGetValue(inKey, out object value) && value is string found ? found : inDefaultValue;
        }

        public static void SetInt(string inKey, int inValue)
        {
            Set(inKey, inValue);
        }

        public static void SetFloat(string inKey, float inValue)
        {
            Set(inKey, inValue);
        }

        public static void SetString(string inKey, string inValue)
        {
            Set(inKey, inValue);
        }

        public static void DeleteKey(string inKey)
        {
            Values.Remove(inKey);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                lines.Add(pair.Key + "\t" + type + "\t" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FILE_NAME, lines);
        }

        private static void Set(string inKey, object inValue)
        {
            Values[inKey] = inValue;
            Save();
        }
    }
}
