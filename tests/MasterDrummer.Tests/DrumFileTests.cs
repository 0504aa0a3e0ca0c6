/*
 * Checks the pattern file round trip, the sound buffer's length after a second LoadBlock, and the
 * byte-array Add and Substract helpers that mix 16-bit samples into a loop with wrap-around.
 */
using System;
using System.Linq;
using Xunit;

namespace MasterDrummer.Tests
{
    public class DrumFileTests
    {
        [Fact]
        public void ExportedPatternReadsBackTheSame()
        {
            Session.EmptyStore();
            DrumObject drum = DrumObject.CreateNewObject("my beat", 12, 95);
            drum.Patterns[1] = "100010001000";
            drum.Patterns[4] = "000000000001";
            drum.ToFile();

            // The file name is the pattern name without its space, and only the date part of
            // DateTime is expected back.
            DrumObject read = DrumImport.ImportFile("mybeat");

            Assert.Equal("my beat", read.Name);
            Assert.Equal(drum.DateTime.Date, read.DateTime);
            Assert.Equal(12, read.BinCount);
            Assert.Equal(95, read.BeatsPerMinute);
            Assert.Equal(drum.Instruments, read.Instruments);
            Assert.Equal(drum.Patterns, read.Patterns);
        }

        [Fact]
        public void LoadBlockAgainTakesTheNewTempo()
        {
            var sound = new DrumSound();
            sound.LoadBlock(DrumObject.CreateNewObject("slow", 8, 60).GetDrumBlock());
            sound.LoadBlock(DrumObject.CreateNewObject("fast", 8, 120).GetDrumBlock());

            // The buffer is sized by the last block: 8 bins × 44100 × 60 / 120 = 176400 bytes, not
            // the 352800 that the 60 bpm block gives.
            Assert.Equal(8 * 44100 * 60 / 120, sound.ByteArray.Length);
        }

        static byte[] Samples(params short[] samples)
        {
            return samples.SelectMany(BitConverter.GetBytes).ToArray();
        }

        [Fact]
        public void AddAndSubstractWrapPastTheEndOfTheLoop()
        {
            byte[] loop = Samples(0, 0, 0, 0);

            // Offset 6 is in bytes, so it is sample index 3: the 1 lands there, and the 2 and 3
            // wrap round to indexes 0 and 1.
            loop.Add(Samples(1, 2, 3), 6);
            Assert.Equal(Samples(2, 3, 0, 1), loop);

            loop.Substract(Samples(1, 2, 3), 6);
            Assert.Equal(Samples(0, 0, 0, 0), loop);
        }
    }
}
