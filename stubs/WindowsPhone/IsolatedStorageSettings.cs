/*
 * Stands in for the phone's isolated-storage application settings: the entries are lines of
 * "key<TAB>value" in a file of the app's isolated store folder, beside the app's assembly, read when
 * the settings are asked for and written on each change, so they last from one start to the next.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "IsolatedStore", "ApplicationSettings.txt");
        private readonly Dictionary<string, string> entries;

        private IsolatedStorageSettings()
        {
            this.entries = File.Exists(file) ? File.ReadAllLines(file).Select(line => line.Split('\t')).ToDictionary(entry => entry[0], entry => entry[1]) : new Dictionary<string, string>();
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return new IsolatedStorageSettings(); }
        }

        public object this[string key]
        {
            set
            {
                this.entries[key] = value.ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllLines(file, this.entries.Select(entry => entry.Key + "\t" + entry.Value));
            }
        }

        public bool Contains(string key)
        {
            return this.entries.ContainsKey(key);
        }
    }
}
