/*
 * Drives the pattern designer page the way a user would, through PhoneHost's Phone, and checks
 * four things: the rendered rows, the speaker counters, the mix the page holds, and the files
 * written on Back. Each test opens sample 1 and compares rows with the glyph strings that Phone's
 * Glyph produces. Expected mixes come from Session.Mix on a DrumObject whose Patterns the test
 * edits in step with its taps. As those edits show, Patterns[0] follows the ClosedHiHat row and
 * Patterns[1] the Snare row. Timers only advance inside Phone.Wait, so every timing check goes
 * through it.
 */
using System.Linq;
using System.Threading;
using PhoneHost;
using Xunit;

namespace MasterDrummer.Tests
{
    public class DesignerTests
    {
        /// <summary>
        /// The cast throws if a page other than PatternDesigner is on top, so call this only while
        /// the designer is showing.
        /// </summary>
        static byte[] Mix()
        {
            return ((PatternDesigner)Phone.Page).DrumSound.ByteArray;
        }

        // sample 1: ClosedHiHat 10101010, Snare 00001000, BassDrum 10000000, CrashCymbal 10000000.
        static DrumObject OpenSample1()
        {
            Session.Start();
            Session.Open("sample 1");
            // The DrumObject read here holds sample 1's starting patterns; tests change its
            // Patterns in step with their taps to build each expected mix.
            return DrumImport.ImportFile("sample1");
        }

        [Fact]
        public void TapTogglesASquareItsSoundAndPreviews()
        {
            DrumObject drum = OpenSample1();
            Assert.Equal("#.#.#.#.", Session.Row("ClosedHiHat"));
            Assert.Equal("....#...", Session.Row("Snare"));

            Session.TapSquare("Snare", 0);
            Assert.Equal("#...#...", Session.Row("Snare"));
            // Turning the square on previews the snare once, so the expected speaker count is
            // twice the Length that Session.Sound returns.
            Assert.Equal(Session.Sound(InstrumentType.Snare).Length * 2, Phone.SpeakerBytes);
            drum.Patterns[1] = "10001000";
            Assert.Equal(Session.Mix(drum), Mix());

            Session.TapSquare("Snare", 0);
            // Turning the square off previews nothing, so the count stays where the first tap left
            // it.
            Assert.Equal(Session.Sound(InstrumentType.Snare).Length * 2, Phone.SpeakerBytes);
            drum.Patterns[1] = "00001000";
            Assert.Equal(Session.Mix(drum), Mix());

            // A tap on the [BassDrum] label adds the bass drum's share to the count, on top of the
            // earlier snare preview.
            Session.Tap("[BassDrum]", "[BassDrum]");
            Assert.Equal(Session.Sound(InstrumentType.Snare).Length * 2 + Session.Sound(InstrumentType.BassDrum).Length * 2, Phone.SpeakerBytes);
        }

        [Fact]
        public void PlayLoopsTheMixAndMovesTheHighlightUntilStop()
        {
            OpenSample1();

            Session.Tap("app bar", "{play}");
            // Real time passes here outside Phone.Wait, so any timer that fell due meanwhile ticks
            // once as the wait begins, followed by a further second of ticks.
            Thread.Sleep(500);
            Phone.Wait(1000);
            Assert.True(Phone.SpeakerBytes > 0);
            Assert.Contains("{stop}", Phone.Show());
            // A highlighted square renders as '@' when on and 'o' when off, so one of them marks
            // where playback is in the hi-hat row.
            Assert.Contains(Session.Row("ClosedHiHat"), c => c == '@' || c == 'o');

            string screen = Session.Tap("app bar", "{stop}");
            long played = Phone.SpeakerBytes;
            Phone.Wait(300);
            // After stop, 300 ms more of timer time must add no bytes.
            Assert.Equal(played, Phone.SpeakerBytes);
            Assert.Contains("{play}", screen);
            // The highlight is gone, so the row is back to plain '#' and '.'.
            Assert.Equal("#.#.#.#.", Session.Row("ClosedHiHat"));
        }

        [Fact]
        public void MuteTakesTheRowOutAndHoldsWhenReopened()
        {
            DrumObject drum = OpenSample1();
            byte[] full = Mix();

            string screen = Session.Tap("[Snare]", "(mute off)");
            Assert.Contains("[Snare](disabled)", screen);
            // A muted row is disabled and drawn dim: '=' for an on square (opacity from 0.05 to
            // under 0.2) and '-' for an off one (under 0.05).
            Assert.Equal("----=---", Session.Row("Snare"));
            drum.Patterns[1] = "00000000";
            Assert.Equal(Session.Mix(drum), Mix());

            Session.TapSquare("Snare", 0);
            // Tapping a square in a muted row changes neither the row nor the mix.
            Assert.Equal("----=---", Session.Row("Snare"));
            Assert.Equal(Session.Mix(drum), Mix());

            Session.Tap("[Snare]", "(mute on)");
            Assert.Equal("....#...", Session.Row("Snare"));
            // Unmuting restores the row and exactly the mix taken before muting.
            Assert.Equal(full, Mix());

            Session.Tap("[Snare]", "(mute off)");
            Phone.Back();
            screen = Session.Open("sample 1");
            // The mute set before Back still holds after reopening: the Snare line shows (mute
            // on), and the mix still lacks the snare, as the cleared Patterns[1] models.
            Assert.Contains("(mute on)", screen.Split('\n').First(l => l.Contains("[Snare]")));
            Assert.Equal(Session.Mix(drum), Mix());
        }

        [Fact]
        public void ClearEmptiesGridMixAndMutesWithOkOnly()
        {
            OpenSample1();
            byte[] full = Mix();
            Session.Tap("[Snare]", "(mute off)");

            Session.Tap("app bar", "{clear}");
            Session.Tap("[cancel]", "[cancel]");
            // Cancel leaves the grid and the mute as they were.
            Assert.Equal("#.#.#.#.", Session.Row("ClosedHiHat"));
            Assert.Contains("[Snare](disabled)", Phone.Show());

            Session.Tap("app bar", "{clear}");
            string screen = Session.Tap("[ok]", "[ok]");
            // OK clears every square and every mute, and the mix turns to zeros of the same length
            // as before.
            Assert.Equal("........", Session.Row("ClosedHiHat"));
            Assert.Equal("........", Session.Row("Snare"));
            Assert.DoesNotContain("(mute on)", screen);
            Assert.All(Mix(), b => Assert.Equal(0, b));
            Assert.Equal(full.Length, Mix().Length);
        }

        [Fact]
        public void BackSavesThePatternsAndTheFullMix()
        {
            DrumObject drum = OpenSample1();
            Session.TapSquare("Snare", 0);
            Session.TapSquare("ClosedHiHat", 0);
            Session.Tap("[BassDrum]", "(mute off)");

            Phone.Back();

            // The hi-hat's first square went off and the snare's went on; the bass drum's mute
            // leaves its pattern unchanged.
            drum.Patterns[0] = "00101010";
            drum.Patterns[1] = "10001000";
            DrumObject saved = DrumImport.ImportFile("sample1");
            Assert.Equal(drum.Patterns, saved.Patterns);
            // The bass drum pattern is left in drum, so the saved WAV must match a mix that
            // includes the muted row.
            Assert.Equal(Session.Mix(drum), FileTools.Load("sample1.wav"));
            // Back returns to a screen where the pattern's name is a numbered, tappable entry,
            // shown as "N:sample 1".
            Assert.Contains(":sample 1", Phone.Show());
        }

        [Fact]
        public void ParametersRenameResizeAndChangeTheTempo()
        {
            OpenSample1();
            string screen = Session.Tap("app bar", "{parameters}");
            Assert.Contains("[text: sample 1]", screen);
            Assert.Contains(StringTools.Load("PatternParametersColumnsHeader") + " : 8", screen);
            Assert.Contains(StringTools.Load("PatternParametersBpmHeader") + " : 90", screen);

            // The two sliders are told apart by the range Token prints: 1..32 for columns
            // (BinCount) and 30..240 for tempo (BeatsPerMinute).
            Phone.Set(Session.Number("[text:", "[text:"), "fast & one");
            Phone.Set(Session.Number("1..32", "<"), "12");
            Phone.Set(Session.Number("30..240", "<"), "120");
            Phone.Back();

            Assert.Equal("#.#.#.#.....", Session.Row("ClosedHiHat"));
            // Renaming moves the pattern file to the new name without its spaces. The WAV for that
            // name is not written on leaving the parameters page, only on leaving the designer.
            Assert.False(FileTools.FileExists("sample1.drum"));
            Assert.False(FileTools.FileExists("fast&one.wav"));
            DrumObject drum = DrumImport.ImportFile("fast&one");
            Assert.Equal("fast & one", drum.Name);
            Assert.Equal(12, drum.BinCount);
            Assert.Equal(120, drum.BeatsPerMinute);
            Assert.Equal("101010100000", drum.Patterns[0]);

            Phone.Back();
            Assert.Contains(":fast & one", Phone.Show());
            // Worked length: 12 × 44100 × 60 / 120 = 264600 bytes are expected.
            Assert.Equal(12 * 44100 * 60 / 120, FileTools.Load("fast&one.wav").Length);
            Assert.Equal(Session.Mix(drum), FileTools.Load("fast&one.wav"));

            Session.Open("fast & one");
            Session.Tap("app bar", "{parameters}");
            Phone.Set(Session.Number("1..32", "<"), "4");
            Phone.Back();
            // Shrinking to 4 columns keeps the first four squares and drops the rest, both on
            // screen and in the saved pattern.
            Assert.Equal("#.#.", Session.Row("ClosedHiHat"));
            Assert.Equal("1010", DrumImport.ImportFile("fast&one").Patterns[0]);

            Session.Tap("app bar", "{parameters}");
            // The extremes, one column at 240 bpm, must still play.
            Phone.Set(Session.Number("1..32", "<"), "1");
            Phone.Set(Session.Number("30..240", "<"), "240");
            Phone.Back();
            Session.Tap("app bar", "{play}");
            Phone.Wait(300);
            Assert.True(Phone.SpeakerBytes > 0);
        }
    }
}
