/*
 * Holds two static helpers. TextTools converts between strings and UTF-8 bytes, reads embedded
 * application resources as text, and capitalizes a first letter. VersionTools reads the assembly
 * version and stores the last-run version in preferences to detect an update. It also marks the
 * first launch with a marker file in isolated storage.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.IO.IsolatedStorage;

namespace MasterDrummer
{
    public static class TextTools
    {
        public static string GetTextFromBytes(byte[] contents) { return Encoding.UTF8.GetString(contents, 0, contents.Length); }
        public static byte[] GetBytesFromText(string s) { return Encoding.UTF8.GetBytes(s); }
        public static string LoadResource(string ns, string path)
        {
            // Component resource URI, e.g. ns "MasterDrummer" and path "Samples/sample1.txt" give
            // "/MasterDrummer;component/Samples/sample1.txt".
            string uriString = String.Format("/{0};component/{1}", ns, path);
            var resource = Application.GetResourceStream(new Uri(uriString, UriKind.Relative));
            return new StreamReader(resource.Stream).ReadToEnd();
        }

        public static Stream GetStream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }
        
        public static string ToFirstLetterUpperCase(this string value)
        {
            // An empty string is returned unchanged, which avoids indexing array[0].
            if (value.Length > 0)
            {
                char[] array = value.ToCharArray();
                array[0] = char.ToUpper(array[0]);
                return new string(array);
            }
            return value;
        }
    }

    public static class VersionTools
    {
        static string applicationVersion, shortApplicationVersion;
        public static string ApplicationVersion
        {
            get
            {
                if (applicationVersion == null)
                {
                    // The assembly full name has the form "Name, Version=..., Culture=...". Taking
                    // the text after the first '=' and then before the next comma yields the
                    // Version value.
                    string full = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('=')[1];
                    return full.Split(',')[0];
                }
                return applicationVersion;
            }
        }
        public static string ShortApplicationVersion
        {
            get
            {
                if (shortApplicationVersion == null)
                {
                    string[] split = ApplicationVersion.Split('.');
                    // Keeps the first two dot-separated parts, e.g. "a.b.c.d" becomes "a.b".
                    shortApplicationVersion = String.Format("{0}.{1}", split[0], split[1]);
                }
                return shortApplicationVersion;
            }
        }

        private static string LastVersionPreferenceName { get { return "LastVersion"; } }

        private static void SaveLastVersion(string lastVersion)
        {
            PreferenceTools.ChangePreference(LastVersionPreferenceName, lastVersion);
        }

        private static string GetLastVersion()
        {
            // Falls back to an empty string when nothing has been saved, so ApplicationJustUpdated
            // reads true until Update stores the current version.
            string lastVersion = PreferenceTools.LoadPreference(LastVersionPreferenceName, "");
            return lastVersion;
        }

        public static string LastVersion { get { return GetLastVersion(); } }

        public static void Update() { SaveLastVersion(ApplicationVersion); }

        public static bool IsFirstLaunch()
        {
            string filename = "firstlaunch";

            // The marker file's existence is the only record. The first call creates it, so only
            // that call returns true.
            if (FileTools.FileExists(filename))
            {
                return false;
            }

            FileTools.SaveText(filename, "");
            return true;
        }

        public static bool ApplicationJustUpdated { get { return LastVersion != ApplicationVersion; } }
    }
}
