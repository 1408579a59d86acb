// Stand-in of the Windows Phone platform: IsolatedStorageSettings, a dictionary kept in a file of
// .NET's isolated storage, loaded on first use and written by Save().
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "ApplicationSettings.json";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        /// <summary>Throws KeyNotFoundException for a missing key.</summary>
        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>Each value is kept as its type's name and its invariant text.</summary>
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream file = store.OpenFile(FileName, FileMode.Create))
                JsonSerializer.Serialize(file, values.Select(v => new[] { v.Key, v.Value.GetType().FullName, Convert.ToString(v.Value, CultureInfo.InvariantCulture) }));
        }

        /// <summary>Forgets what is in memory, as when the app ends; the next use loads the file.</summary>
        internal static void Unload()
        {
            applicationSettings = null;
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (Stream file = store.OpenFile(FileName, FileMode.Open))
                    {
                        foreach (string[] v in JsonSerializer.Deserialize<string[][]>(file))
                            settings.values[v[0]] = Convert.ChangeType(v[2], Type.GetType(v[1]), CultureInfo.InvariantCulture);
                    }
                }
            }
            return settings;
        }
    }
}
