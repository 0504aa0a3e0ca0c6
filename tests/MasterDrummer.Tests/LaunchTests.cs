/*
 * Drives app launches through Session against an isolated store and checks what they write. An
 * empty store gets four six-track samples, each .drum with a .wav equal to Session.Mix of it. A
 * store holding a "firstlaunch" file gets no samples and just lists its patterns. The settings'
 * reset rewrites the four samples and drops every other pattern and mix.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using PhoneHost;
using Xunit;

namespace MasterDrummer.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstLaunchWritesTheFourSamplesAndTheirMixes()
        {
            string screen = Session.Start();

            for (int i = 1; i <= 4; i++)
            {
                Assert.Contains(":sample " + i, screen);
                DrumObject drum = DrumImport.ImportFile("sample" + i);
                Assert.Equal(6, drum.TrackCount);
                Assert.Equal(Session.Mix(drum), FileTools.Load("sample" + i + ".wav"));
            }
        }

        [Fact]
        public void LaterLaunchKeepsTheUsersFiles()
        {
            Session.Start();
            DrumObject drum = DrumImport.ImportFile("sample1");
            drum.Patterns[0] = "11111111";
            drum.ToFile();

            // Started again without emptying the store, the edited sample1 must come back as
            // saved, so a later launch does not rewrite the samples.
            Session.Start(emptyStore: false);

            Assert.Equal("11111111", DrumImport.ImportFile("sample1").Patterns[0]);
        }

        [Fact]
        public void FailedSamplesShowInitialSamplesError()
        {
            Session.EmptyStore();
            // A directory under the name sample1.drum leaves no room for that sample file, so
            // writing the samples fails.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory("sample1.drum");

            string screen = Session.Start(emptyStore: false);

            Assert.Contains("message: " + StringTools.Load("InitialSamplesError"), screen);
        }

        [Fact]
        public void MainPageListsEveryPatternWithTitlesAndVersion()
        {
            Session.EmptyStore();
            // An empty firstlaunch file makes the launch skip the samples, which is why no sample
            // 1 is expected on the list.
            FileTools.SaveText("firstlaunch", "");
            DrumObject.CreateNewObject("alpha").ToFile();
            DrumObject.CreateNewObject("beta beat").ToFile();

            string screen = Session.Start(emptyStore: false);

            Assert.Contains(":alpha", screen);
            Assert.Contains(":beta beat", screen);
            Assert.DoesNotContain("sample 1", screen);
            Assert.Contains("MASTER DRUMMER", screen);
            Assert.Contains(StringTools.Load("SamplesListTitle"), screen);
            Assert.Contains(string.Format(StringTools.Load("AboutText"), "1.0"), screen);
        }

        [Fact]
        public void ResetSamplesWithOkWritesOnlyTheFourSamplesAgain()
        {
            Session.Start();
            Session.Tap("sample 1", "[rename]");
            // Number finds the token of the rename text box; the new name "my beat" is stored as
            // mybeat.drum.
            Phone.Set(Session.Number("[text:", "[text:"), "my beat");
            Session.Tap("[ok]", "[ok]");
            // New writes sample5.drum and opens the designer; Back returns to the main page before
            // settings is opened.
            Session.Tap("app bar", "{new}");
            Phone.Back();
            Session.Tap("app bar", "{settings}");

            // Cancel must leave both the renamed pattern and sample 5 on disk.
            Session.Tap("[reset samples]", "[reset samples]");
            Session.Tap("[cancel]", "[cancel]");
            Assert.True(FileTools.FileExists("mybeat.drum"));
            Assert.True(FileTools.FileExists("sample5.drum"));

            Session.Tap("[reset samples]", "[reset samples]");
            Session.Tap("[ok]", "[ok]");
            Phone.Back();

            // The files are sorted so the check does not depend on the store's listing order, and
            // only .drum and .wav files count.
            string[] files = FileTools.ListFiles(f => f.EndsWith(".drum") || f.EndsWith(".wav")).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "sample1.drum", "sample1.wav", "sample2.drum", "sample2.wav", "sample3.drum", "sample3.wav", "sample4.drum", "sample4.wav" }, files);
            Assert.Equal(Session.Mix(DrumImport.ImportFile("sample1")), FileTools.Load("sample1.wav"));
            string screen = Phone.Show();
            Assert.DoesNotContain("my beat", screen);
            Assert.DoesNotContain("sample 5", screen);
        }
    }
}
