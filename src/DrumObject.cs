/*
 * Holds one saved drum sample (version, name, timestamp, column count, track count, tempo,
 * instruments and one pattern string per track) and converts it to and from DrumBlock, DrumArray
 * and DrumSound. CreateDrumObject and CreateNewObject build it from a block and an array.
 * GetDrumArray, GetDrumBlock and GetDrumSound rebuild those forms from the stored patterns. The
 * .drum and .wav names both come from Name through FileTools.MakeValidFileName, so a new Name
 * changes both. After BinCount changes, UpdatePatterns must run so that each pattern's length
 * matches it.
 */
using System;

namespace MasterDrummer
{
    public class DrumObject
    {
        /// <summary>
        /// Datas to save.
        /// </summary>
        public string Version { get; set; }
        public string Name { get; set; }
        public DateTime DateTime { get; set; }

        public int BinCount { get; set; }
        public int TrackCount { get; set; }
        public int BeatsPerMinute { get; set; }
        public InstrumentType[] Instruments { get; set; }
        /// <summary>
        /// One string per track, indexed like Instruments, with each character standing for one of
        /// the BinCount columns.
        /// </summary>
        public string[] Patterns { get; set; }

        public void UpdatePatterns()
        {
            for (int ti = 0; ti < TrackCount; ti++)
            {
                // Pads with '0' or truncates each of the first TrackCount patterns to exactly
                // BinCount characters. With BinCount 8, "1010" becomes "10100000" and "1010101011"
                // becomes "10101010". Patterns must hold at least TrackCount entries.
                if (Patterns[ti].Length < BinCount) Patterns[ti] = Patterns[ti].PadRight(BinCount, '0');
                else if (Patterns[ti].Length > BinCount) Patterns[ti] = Patterns[ti].Substring(0, BinCount);
            }
        }

        public static DrumObject CreateDrumObject(string name, DateTime date, DrumBlock block, DrumArray array)
        {
            var obj = new DrumObject()
            {
                Version = VersionTools.ApplicationVersion,
                Name = name,
                DateTime = date,

                BinCount = block.BinCount,
                TrackCount = block.TrackCount,
                BeatsPerMinute = block.BeatsPerMinute,
                Instruments = block.Instruments,
                Patterns = array.GetPatterns()
            };
            return obj;
        }

        /// <summary>
        /// Derived datas.
        /// </summary>
        public DrumArray GetDrumArray()
        {
            var drumArray = new DrumArray(TrackCount, BinCount);
            drumArray.FromPatterns(Patterns);
            return drumArray;
        }

        public DrumBlock GetDrumBlock()
        {
            var drumBlock = new DrumBlock(BinCount, BeatsPerMinute, Instruments);
            for (int ti = 0; ti < TrackCount; ti++)
            {
                // Pairs Instruments[ti] with Patterns[ti], so both arrays need at least TrackCount
                // entries.
                drumBlock.AddPattern(Instruments[ti], Patterns[ti]);
            }
            return drumBlock;
        }

        public DrumSound GetDrumSound(DrumBlock drumBlock)
        {
            DrumSound drumSound = new DrumSound();

            string filename = WaveFilename;
            // Reuses this sample's earlier rendered .wav when it exists; otherwise LoadBlock is
            // given null sound data.
            if (FileTools.FileExists(filename))
            {
                byte[] soundData = FileTools.Load(filename);
                drumSound.LoadBlock(drumBlock, soundData);
            }
            else
            {
                drumSound.LoadBlock(drumBlock, null);
            }

            return drumSound;
        }

        /// <summary>
        /// The name lowercased, with spaces and invalid file-name characters removed, e.g. "Sample
        /// 2" gives "sample2".
        /// </summary>
        public string Filename { get { return FileTools.MakeValidFileName(Name); } }

        public string WaveFilename { get { return String.Format("{0}.wav", Filename); } }

        public string DrumFilename { get { return String.Format("{0}.drum", Filename); } }

        public static DrumObject CreateNewObject(string name, int binCount = 8, int beatsPerMinute = 60)
        {
            // This array order, not the enum's, sets the track order of a new sample, and its
            // length sets the track count.
            InstrumentType[] allInstruments = new InstrumentType[]
            { 
                InstrumentType.ClosedHiHat,
			    InstrumentType.Snare,
			    InstrumentType.HighFloorTom,
			    InstrumentType.LowFloorTom,
				InstrumentType.BassDrum,
				InstrumentType.CrashCymbal
            };

            var block = new DrumBlock(binCount, beatsPerMinute, allInstruments);
            var array = new DrumArray(allInstruments.Length, binCount);

            var drumObject = CreateDrumObject(name, DateTime.Now, block, array);

            return drumObject;
        }
    }
}
