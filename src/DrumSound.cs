/*
 * Builds a looping stereo drum track as one PCM byte buffer and streams it through an XNA dynamic
 * sound instance. Each step (bin) takes a fixed byte span worked out from the tempo, and
 * instrument samples are mixed into or subtracted out of that span through SoundTools. LoadBlock
 * must run before Play, because it sets the tempo and bin count, fills the buffer and creates the
 * sound instance. Initialize prepares a dispatcher timer that pumps the XNA framework dispatcher
 * while the sound plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Windows.Threading;
namespace MasterDrummer
{
    public class DrumSound
    {
        DynamicSoundEffectInstance dynamicSound;
        DispatcherTimer timer;

        int position = 0;
        int count;

        byte[] byteArray;
        public byte[] ByteArray
        {
            get { return byteArray; }
        }

        /// <summary>
        /// Cached bytes per bin; zero means it is not computed yet, and LoadBlock resets it to zero
        /// when the tempo may have changed.
        /// </summary>
        int bytesPerBin;

        public DrumSound()
        {
            Initialize();
        }
        
        public int BeatsPerMinute { get; set; }
        public int BinCount { get; set; }

        int BytesPerBin
        {
            get
            {
                if (bytesPerBin == 0)
                {
                    // At 44100 Hz 16-bit stereo (4 bytes per frame), 44100*60/BPM bytes is a
                    // quarter of one beat's duration. For example, 130 BPM gives 2646000/130 =
                    // 20353, which is rounded up to 20354 so every bin offset is a multiple of two
                    // bytes.
                    bytesPerBin = 44100 * 60 / BeatsPerMinute;

                    if (bytesPerBin % 2 == 1)
                        bytesPerBin++;
                }

                return bytesPerBin;
            }
        }

        public void AddSound(InstrumentType instrument, int bin = 0)
        {
            // Mixes the instrument's sample into the buffer starting at the bin's byte offset; for
            // example, bin 3 at 120 BPM starts at 3 * 22050 = 66150.
            SoundTools.Add(byteArray, DrumKit.Instruments[instrument].ByteArray, bin*BytesPerBin);
        }

        public void AddSound(InstrumentType instrument, bool[] pattern)
        {
            // The pattern needs at least BinCount entries, and each true entry mixes the sample in
            // at that bin.
            for (int bin = 0; bin < BinCount; bin++)
            {
                if (pattern[bin])
                    AddSound(instrument, bin);
            }
        }

        public void RemoveSound(InstrumentType instrument, int bin = 0)
        {
            // Subtracts the same sample at the same offset, which takes a step or a muted track
            // back out of the mix.
            SoundTools.Substract(byteArray, DrumKit.Instruments[instrument].ByteArray, bin * BytesPerBin);
        }

        public void RemoveSound(InstrumentType instrument, bool[] pattern)
        {
            for (int bin = 0; bin < BinCount; bin++)
            {
                if (pattern[bin])
                    RemoveSound(instrument, bin);
            }
        }

        public void Clear()
        {
            CreateByteArray();
        }

        public void LoadBlock(DrumBlock block, byte[] array = null)
        {
            BeatsPerMinute = block.BeatsPerMinute;
            BinCount = block.BinCount;
            // Forces BytesPerBin to be recomputed for the new tempo before the buffer is sized or
            // filled.
            bytesPerBin = 0;

            if (array == null)
            {
                CreateByteArray();

                foreach (var track in block.TrackList)
                {
                    for (int bin = 0; bin < BinCount; bin++)
                    {
                        if (track.Pattern[bin])
                            AddSound(track.Instrument, bin);
                    }
                }
            }
            else
            {
                // A supplied buffer, such as a saved .wav, is used as is instead of being mixed
                // again from the tracks.
                byteArray = array;
            }

            InitializeDynamicSound();
        }

        void CreateByteArray()
        {
            // While BeatsPerMinute is zero, as it is right after construction, no buffer is
            // created and byteArray stays null until LoadBlock runs.
            if (BeatsPerMinute > 0)
                byteArray = new byte[BytesPerBin * BinCount];
        }

        void InitializeDynamicSound()
        {
            dynamicSound = new DynamicSoundEffectInstance(44100, AudioChannels.Stereo);
            // Chunk size is 100 ms of audio (17640 bytes at 44100 Hz stereo 16-bit), or the whole
            // buffer if that is shorter.
            count = Math.Min(dynamicSound.GetSampleSizeInBytes(TimeSpan.FromMilliseconds(100)), byteArray.Length);
            dynamicSound.BufferNeeded += DynamicSound_BufferNeeded;
        }

        void InitializeTimer()
        {
            // 333333 ticks is about 33 ms. XNA audio in a Silverlight app needs
            // FrameworkDispatcher.Update called regularly so that events such as BufferNeeded
            // fire.
            timer = new DispatcherTimer() { Interval = TimeSpan.FromTicks(333333) };
            timer.Tick += (o, e) => { FrameworkDispatcher.Update(); };
        }

        public void Initialize()
        {
            CreateByteArray();
            InitializeTimer();
        }

        void DynamicSound_BufferNeeded(object sender, EventArgs e)
        {
            // Queues one chunk as two halves, then advances. With a 50000-byte buffer and count
            // 17640, the first call moves position to 17640. The second call moves it to 35280,
            // and because 35280+17640 exceeds 50000, the 14720-byte tail is queued and position
            // wraps to 0, which loops the track.
            dynamicSound.SubmitBuffer(byteArray, position, count / 2);

            dynamicSound.SubmitBuffer(byteArray, position + count / 2, count / 2);

            position += count;

            if (position + count > byteArray.Length)
            {
                int remaining = byteArray.Length - position;

                if (remaining > 0)
                {
                    dynamicSound.SubmitBuffer(byteArray, position, remaining);
                }

                position = 0;
            }
        }

        public void Play()
        {
            // Playback always restarts from the start of the buffer, and the dispatcher is pumped
            // once before the instance starts.
            position = 0;
            FrameworkDispatcher.Update();
            dynamicSound.Play();
            timer.Start();
        }

        public void Stop()
        {
            dynamicSound.Stop();
            timer.Stop();
        }

        public bool IsPlaying
        {
            get
            {
                // Reports false before LoadBlock has created the sound instance.
                if (dynamicSound == null)
                    return false;
                else
                    return dynamicSound.State == SoundState.Playing;
            }
        }

        public void TogglePlay()
        {
            if (IsPlaying)
                Stop();
            else
                Play();
        }
    }
}
