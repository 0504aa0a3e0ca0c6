/*
 * Wraps the application's isolated storage: it saves and loads bytes and UTF-8 text, lists,
 * renames and deletes files, and builds file names from display names. The store is opened lazily
 * on first use through myStore and kept in _myStore. Dispose releases the store and clears the
 * field, so the next call opens it again.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Linq;

namespace MasterDrummer
{
    public static class FileTools
    {
        static IsolatedStorageFile _myStore;
        static void GetUserStore()
        {
            _myStore = IsolatedStorageFile.GetUserStoreForApplication();
        }
        /// <summary>
        /// Lazy getter that every member goes through, so no caller has to open the store first.
        /// </summary>
        static IsolatedStorageFile myStore { get { if (_myStore == null) GetUserStore(); return _myStore; } }

        public static void Save(string file, byte[] contents)
        {
            // Isolated storage CreateFile overwrites an existing file, so Save replaces the whole
            // contents.
            var fs = myStore.CreateFile(file);
            fs.Write(contents, 0, contents.Length);
            fs.Close();
        }

        public static byte[] Load(string file)
        {
            var fs = myStore.OpenFile(file, FileMode.Open);
            byte[] contents = new byte[fs.Length];
            fs.ReadExactly(contents, 0, contents.Length);
            fs.Close();
            return contents;
        }

        public static void Rename(string oldfilename, string newfilename)
        {
            myStore.MoveFile(oldfilename, newfilename);
        }

        public static void SaveText(string file, string text)
        {
            byte[] contents = TextTools.GetBytesFromText(text);
            Save(file, contents);
        }

        public static string LoadText(string file)
        {
            byte[] contents;
            using (var fs = myStore.OpenFile(file, FileMode.Open))
            {
                long len = fs.Length;
                contents = new byte[len];
                int readlen, offset = 0;
                // Reads until Read returns 0 and advances offset so that a short read resumes
                // where it stopped. Once the buffer is full the requested count is zero, Read
                // returns 0, and the loop ends.
                do
                {
                    readlen = fs.Read(contents, offset, contents.Length - offset);
                    offset += readlen;
                }
                while (readlen != 0);
            }
            return TextTools.GetTextFromBytes(contents);
        }

        public static string[] ListFiles(Func<string, bool> predicate)
        {
            var files = myStore.GetFileNames();
            var matchingFiles = files.Where(predicate);
           return matchingFiles.ToArray();
        }

        public static bool FileExists(string file)
        {
            return myStore.FileExists(file);
        }

        public static void EraseFile(string file)
        {
            myStore.DeleteFile(file);
        }

        public static void EraseFiles(Func<string, bool> predicate)
        {
            // Collects the matching names into an array first, so files are deleted after the
            // listing is complete.
            var files = ListFiles(predicate);
            foreach (var f in files)
            {
                EraseFile(f);
            }
        }

        public static void Dispose()
        {
            myStore.Dispose();
            _myStore = null;
        }

        public static string MakeValidFileName(string name)
        {
            // Builds a character class from the platform's invalid file-name characters plus a
            // space. Runs of these are removed and the result is lowercased, e.g. "My Beat 1"
            // becomes "mybeat1".
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars())) + " ";
            string invalidReStr = string.Format(@"[{0}]+", invalidChars);
            return Regex.Replace(name, invalidReStr, "").ToLower();
        }
    }
}
