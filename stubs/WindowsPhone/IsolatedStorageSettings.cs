// Stand-in for Silverlight's IsolatedStorageSettings (System.IO.IsolatedStorage): the application's
// settings, kept as text lines "key=value" in a file of the application's isolated store.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        if (store.FileExists(FileName))
                            using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                                foreach (string line in reader.ReadToEnd().Split('\n').Where(l => l.Contains('=')))
                                    applicationSettings.values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public void Save()
        {
            // Each value is written with ToString and reloads as a string, unlike Silverlight,
            // which keeps the value's type.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(FileName)))
                foreach (var entry in values)
                    writer.Write(entry.Key + "=" + entry.Value + "\n");
        }
    }
}
