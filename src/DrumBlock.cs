/*
 * Holds a drum pattern as one boolean array per instrument, each with BinCount slots, kept in a
 * dictionary that the constructor fills. Slots are set one at a time by bin index, or filled from
 * a pattern string through PatternCreator, and the tracks are read back as lists or arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MasterDrummer
{
    public class DrumBlock
    {
        public int BinCount { get; set; }
        public int BeatsPerMinute { get; set; }
        
        private double binDuration;
        /// <summary>
        /// Each bin is a quarter beat, so at 120 BPM it is 60 / 120 * 0.25 = 0.125 seconds. The
        /// value is cached on first read, so a later change to BeatsPerMinute is ignored.
        /// </summary>
        public double BinDuration { get { if (binDuration == 0) binDuration = 60.0 / BeatsPerMinute * 0.25; return binDuration; } }

        Dictionary<InstrumentType, Track> Tracks;

        public int TrackCount { get { return TrackList.Count; } }
        public List<Track> TrackList { get { return Tracks.Values.ToList(); } }
        public InstrumentType[] Instruments { get { return Tracks.Keys.ToArray(); } }

        /// <summary>
        /// Throws KeyNotFoundException for an instrument that was not passed to the constructor.
        /// </summary>
        public Track GetTrack(InstrumentType type) { return Tracks[type]; }

        public void AddPattern(InstrumentType instrument, string pattern)
        {
            PatternCreator.CreatePattern(GetTrack(instrument).Pattern, pattern);
        }

        public void SetBit(InstrumentType instrument, int bin, bool value)
        {
            GetTrack(instrument).Pattern[bin] = value;           
        }

        public DrumBlock(int binCount, int beatsPerMinute, InstrumentType[] instruments)
        {
            BinCount = binCount;
            BeatsPerMinute = beatsPerMinute;
            Tracks = new Dictionary<InstrumentType, Track>();

            foreach (InstrumentType inst in instruments)
            {
                Tracks[inst] = new Track { Instrument = inst, Pattern = new bool[binCount] };
            }
        }
    }
}
