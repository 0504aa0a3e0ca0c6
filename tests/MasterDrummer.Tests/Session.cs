using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MasterDrummer.Tests
{
    // Starts the app as PhoneHost does and acts on its screen as a user would.
    static class Session
    {
        // The app's taps hand their sound work to BackgroundWorkers: keep pool threads ready for them.
        static Session()
        {
            ThreadPool.SetMinThreads(8, 8);
        }

        public static void EmptyStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames())
                    store.DeleteFile(file);
                foreach (string directory in store.GetDirectoryNames())
                    store.DeleteDirectory(directory);
            }
        }

        public static string Start(bool emptyStore = true)
        {
            // The tests share the isolated store, Global's statics and the one Phone, which is why
            // parallel runs are turned off.
            if (emptyStore)
                EmptyStore();
            // Global's statics outlive a test. Without this reset, the previous test's open file
            // and muted rows would carry over.
            Global.CurrentFilename = null;
            Global.MuteRows = null;
            Phone.Start();
            return Phone.Show();
        }

        // The number of a token on the first screen line that holds the text.
        public static int Number(string line, string token)
        {
            string found = Phone.Show().Split('\n').First(l => l.Contains(line));
            // The token is matched literally and as a prefix, so "[text:" finds "[text: sample
            // 2]". With no match the group is empty and int.Parse throws.
            return int.Parse(Regex.Match(found, @"(\d+):" + Regex.Escape(token)).Groups[1].Value);
        }

        // Taps, lets the app's background work finish, and returns the screen.
        public static string Tap(string line, string token)
        {
            return TapNumber(Number(line, token));
        }

        public static string TapNumber(int number)
        {
            Assert.True(Phone.Tap(number));
            // A fixed 150 ms pause lets the tap's background work finish before the screen is
            // read.
            Thread.Sleep(150);
            return Phone.Show();
        }

        public static string Open(string name)
        {
            return Tap(name, name);
        }

        // The designer's row of an instrument: its squares' glyphs.
        public static string Row(string instrument)
        {
            string line = Phone.Show().Split('\n').First(l => l.Contains("[" + instrument + "]"));
            // The lookahead takes only a glyph that ends its token, so a label starting with one
            // of these characters is not counted as a square.
            return string.Concat(Regex.Matches(line, @"\d+:([#.=@o-])(?= |$)").Select(m => m.Groups[1].Value));
        }

        public static string TapSquare(string instrument, int column)
        {
            string line = Phone.Show().Split('\n').First(l => l.Contains("[" + instrument + "]"));
            // column is zero-based over the row's squares. Past the last square, it throws.
            return TapNumber(int.Parse(Regex.Matches(line, @"(\d+):[#.=@o-](?= |$)")[column].Groups[1].Value));
        }

        public static short[] Sound(InstrumentType instrument)
        {
            byte[] wav = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Sounds", instrument + ".wav"));
            // Skips the 44-byte header and reads 16-bit samples. An odd trailing byte is dropped.
            return Enumerable.Range(0, (wav.Length - 44) / 2).Select(i => BitConverter.ToInt16(wav, 44 + 2 * i)).ToArray();
        }

        // The mix a pattern should make: each sound at its bins, 16-bit sums, wrapping past the loop's end.
        public static byte[] Mix(DrumObject drum)
        {
            int bytesPerBin = 44100 * 60 / drum.BeatsPerMinute;
            // Rounding up to even keeps each bin on whole samples. At 60 beats per minute, 44100
            // becomes 44102, and 8 bins give 176408 samples.
            bytesPerBin += bytesPerBin % 2;
            var mix = new short[bytesPerBin * drum.BinCount / 2];
            for (int track = 0; track < drum.TrackCount; track++)
            {
                short[] sound = Sound(drum.Instruments[track]);
                for (int bin = 0; bin < drum.BinCount; bin++)
                    if (drum.Patterns[track][bin] == '1')
                        for (int k = 0; k < sound.Length; k++)
                        {
                            int at = (bin * bytesPerBin / 2 + k) % mix.Length;
                            // The cast keeps the low 16 bits, so loud sums overflow and wrap
                            // instead of clipping.
                            mix[at] = (short)(mix[at] + sound[k]);
                        }
            }
            return mix.SelectMany(BitConverter.GetBytes).ToArray();
        }
    }
}
