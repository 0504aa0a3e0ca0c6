/*
 * Taps through the main page's pattern list and app bar via Session and PhoneHost. A pattern's
 * list line carries its name with (play) or (stop), plus its [rename] and [delete] buttons. Rename
 * and delete ask for [ok] or [cancel]. The checks look at both the screen and the .drum and .wav
 * files in the store.
 */
using System.Linq;
using PhoneHost;
using Xunit;

namespace MasterDrummer.Tests
{
    public class MainPageTests
    {
        static string Line(string text)
        {
            // Returns the first screen line holding the text; First throws if no line does, which
            // fails the test.
            return Phone.Show().Split('\n').First(l => l.Contains(text));
        }

        [Fact]
        public void PlayButtonPlaysThatPatternStopsAndSwitches()
        {
            Session.EmptyStore();
            DrumObject solo = DrumObject.CreateNewObject("solo");
            // A single hit at bin 0 on track 1; the peak check below expects that track of a new
            // object to play the snare.
            solo.Patterns[1] = "10000000";
            solo.ToFile();
            Session.Start(emptyStore: false);

            Session.Tap(":solo", "(play)");
            // Gives playback time to reach the speaker.
            Phone.Wait(500);
            Assert.Contains("(stop)", Line(":solo"));
            Assert.True(Phone.SpeakerBytes > 0);
            Assert.Equal(Session.Sound(InstrumentType.Snare).Max(s => System.Math.Abs((int)s)), Phone.SpeakerPeak);

            Session.Tap(":solo", "(stop)");
            // After stop, the speaker's byte count must stay still for 300 ms.
            long played = Phone.SpeakerBytes;
            Phone.Wait(300);
            Assert.Equal(played, Phone.SpeakerBytes);
            Assert.Contains("(play)", Line(":solo"));

            // Playing a second pattern switches over: solo drops back to (play), sample 1 shows
            // (stop), and the speaker keeps receiving bytes.
            Session.Tap(":solo", "(play)");
            Session.Tap(":sample 1", "(play)");
            Assert.Contains("(play)", Line(":solo"));
            Assert.Contains("(stop)", Line(":sample 1"));
            played = Phone.SpeakerBytes;
            Phone.Wait(300);
            Assert.True(Phone.SpeakerBytes > played);
        }

        [Fact]
        public void NewMakesTheNextSampleAndOpensTheDesigner()
        {
            Session.Start();

            // With sample 1 to 4 on disk the next name is sample 5, with defaults of 8 bins, 60
            // bpm and six empty tracks.
            string screen = Session.Tap("app bar", "{new}");

            Assert.Contains("== PatternDesigner ==", screen);
            DrumObject drum = DrumImport.ImportFile("sample5");
            Assert.Equal("sample 5", drum.Name);
            Assert.Equal(8, drum.BinCount);
            Assert.Equal(60, drum.BeatsPerMinute);
            Assert.Equal(Enumerable.Repeat("00000000", 6), drum.Patterns);
            Assert.Equal("........", Session.Row("Snare"));
            Phone.Back();
            Assert.Contains(":sample 5", Phone.Show());

            // With sample 9 and 10 added, New makes sample 11 rather than the free name sample 6,
            // and leaves sample10's hit untouched.
            DrumObject.CreateNewObject("sample 9").ToFile();
            DrumObject tenth = DrumObject.CreateNewObject("sample 10");
            tenth.Patterns[0] = "10000000";
            tenth.ToFile();
            Session.Tap("app bar", "{new}");
            Assert.Equal("sample 11", DrumImport.ImportFile("sample11").Name);
            Assert.Equal("10000000", DrumImport.ImportFile("sample10").Patterns[0]);
        }

        [Fact]
        public void RenameMovesBothFilesWithOkAndNothingWithCancel()
        {
            Session.Start();

            Session.Tap(":sample 2", "[rename]");
            // The text box opens holding the current name; Cancel must leave sample2.drum in place
            // and write no other.drum.
            Phone.Set(Session.Number("[text:", "[text: sample 2]"), "other");
            Session.Tap("[cancel]", "[cancel]");
            Assert.True(FileTools.FileExists("sample2.drum"));
            Assert.False(FileTools.FileExists("other.drum"));

            Session.Tap(":sample 1", "[rename]");
            // The slash stays in the shown name but not in the file name, so the files become
            // mybeat.drum and mybeat.wav.
            Phone.Set(Session.Number("[text:", "[text:"), "my/beat");
            string screen = Session.Tap("[ok]", "[ok]");

            Assert.Contains(":my/beat", screen);
            Assert.DoesNotContain(":sample 1", screen);
            Assert.False(FileTools.FileExists("sample1.drum"));
            Assert.False(FileTools.FileExists("sample1.wav"));
            Assert.Equal("my/beat", DrumImport.ImportFile("mybeat").Name);
            Assert.Equal(Session.Mix(DrumImport.ImportFile("mybeat")), FileTools.Load("mybeat.wav"));
        }

        [Fact]
        public void DeleteRemovesWithOkAndKeepsWithCancel()
        {
            Session.Start();

            Session.Tap(":sample 3", "[delete]");
            Session.Tap("[cancel]", "[cancel]");
            Assert.True(FileTools.FileExists("sample3.drum"));

            Session.Tap(":sample 3", "[delete]");
            // OK removes both files and the list line, while the other patterns stay listed.
            string screen = Session.Tap("[ok]", "[ok]");
            Assert.False(FileTools.FileExists("sample3.drum"));
            Assert.False(FileTools.FileExists("sample3.wav"));
            Assert.DoesNotContain(":sample 3", screen);
            Assert.Contains(":sample 4", screen);
        }

        [Fact]
        public void RateShowsTheReviewTask()
        {
            Session.Start();

            // The rate button's label is the EvaluateButtonText string, and the review task shows
            // as a message.
            string screen = Session.Tap("[rate", "[" + StringTools.Load("EvaluateButtonText") + "]");

            Assert.Contains("message: store: the marketplace review page", screen);
        }
    }
}
