/*
 * Loads one sound for each InstrumentType member from a WAV asset named after that member, and
 * caches the instruments in a static dictionary the first time it is accessed. Each DrumInstrument
 * keeps the raw sample bytes for mixing and a SoundEffect for playback, and both are read from the
 * same stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MasterDrummer
{
    public class DrumInstrument
    {
        public InstrumentType InstrumentType { get; set; }
        public string AssetName { get; set; }

        SoundEffect soundEffect;

        public void LoadSound()
        {
            // A member named X loads the asset Sounds\X.wav.
            using (Stream stream = TitleContainer.OpenStream("Sounds\\" + AssetName + ".wav"))
            {
                ByteArray = SoundTools.GetBytes(stream);
                // GetBytes leaves the stream at the end of the data chunk, so it is rewound before
                // SoundEffect.FromStream parses the whole file again.
                stream.Seek(0, SeekOrigin.Begin);
                soundEffect = SoundEffect.FromStream(stream);
            }
        }
        public Byte[] ByteArray { get; set; }
        public SoundEffect SoundEffect { get { return soundEffect; } }

        public void Play()
        {
            // XNA audio needs FrameworkDispatcher.Update to be pumped; calling it before each play
            // keeps playback working outside an XNA game loop.
            FrameworkDispatcher.Update();
            soundEffect.Play();
        }
    }

    public static class DrumKit
    {
        static Dictionary<InstrumentType, DrumInstrument> instruments;

        public static void Initialize()
        {
            instruments = new Dictionary<InstrumentType, DrumInstrument>();

            // An enum type's fields include the instance field value__ along with its members;
            // IsLiteral keeps only the constants.
            FieldInfo[] fields = typeof(InstrumentType).GetFields();
            foreach (FieldInfo field in fields)
            {
                if (field.IsLiteral)
                {
                    InstrumentType instrumentType = (InstrumentType)Enum.Parse(typeof(InstrumentType), field.Name, false);
                    DrumInstrument drumInstrument = new DrumInstrument { AssetName = field.Name, InstrumentType = instrumentType };
                    drumInstrument.LoadSound();
                    instruments.Add(instrumentType, drumInstrument);
                }
            }
        }

        public static bool IsInitialized { get { return instruments != null; } }
        public static Dictionary<InstrumentType, DrumInstrument> Instruments
        {
            get
            {
                if (!IsInitialized)
                    Initialize();
                return instruments;
            }
        }

        public static DrumInstrument GetInstrument(InstrumentType type)
        {
            return Instruments[type];
        }

        public static DrumInstrument[] GetInstruments(InstrumentType[] types)
        {
            DrumInstrument[] instr = new DrumInstrument[types.Length];
            for (int i = 0; i < types.Length; i++)
                instr[i] = GetInstrument(types[i]);

            return instr;
        }
    }    
}
