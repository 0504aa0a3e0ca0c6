/*
 * Reads and writes typed values in the application's IsolatedStorageSettings, and saves to storage
 * right after each change or removal.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace MasterDrummer
{
    public class PreferenceTools
    {
        public static void ChangePreference<T>(string key, T value)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;            
            // Replaces any value already stored under the key.
            settings[key] = value;
            SavePreferences();
        }

        static void SavePreferences()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings.Save();
        }

        public static void DeletePreference(string key)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Removing a key that is not present is not an error, and Save still runs.
            settings.Remove(key);
            SavePreferences();
        }

        public static T LoadPreference<T>(string key, T default_value)
        {
            try
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // Any failure, such as a missing key or a stored value of another type, returns
                // default_value instead of throwing.
                return (T)settings[key];
            }
            catch
            {
                return default_value;
            }
        }
    }
}
