// Stand-in for XNA on Windows Phone 8 (Microsoft.Xna.Framework.TitleContainer, FrameworkDispatcher,
// Microsoft.Xna.Framework.Audio): content files read from the program's folder, sound effects read
// from WAV streams, dynamic sound instances that queue submitted buffers, and a speaker in place of
// the phone's sound device that counts the bytes played and keeps the loudest sample.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Audio;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, name.Replace('\\', '/')));
        }
    }

    public static class FrameworkDispatcher
    {
        // Plays the queued buffers of the playing instances, then asks them for more.
        public static void Update()
        {
            foreach (DynamicSoundEffectInstance instance in DynamicSoundEffectInstance.Playing.ToList())
                instance.Pump();
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioChannels { Stereo = 2 }

    public enum SoundState { Playing, Stopped }

    // The stand-in device: 16-bit samples sent to it are counted, and the loudest is kept.
    internal static class Speaker
    {
        internal static long BytesPlayed;
        internal static int Peak;

        internal static void Play(byte[] buffer, int offset, int count)
        {
            lock (typeof(Speaker))
            {
                for (int i = offset; i + 1 < offset + count; i += 2)
                    Peak = Math.Max(Peak, Math.Abs((int)BitConverter.ToInt16(buffer, i)));
                BytesPlayed += count;
            }
        }
    }

    public class SoundEffect
    {
        byte[] data;

        public static SoundEffect FromStream(Stream stream)
        {
            var reader = new BinaryReader(stream);
            reader.ReadBytes(12);
            while (true)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "data")
                    return new SoundEffect { data = reader.ReadBytes(size) };
                reader.ReadBytes(size);
            }
        }

        public bool Play()
        {
            Speaker.Play(data, 0, data.Length);
            return true;
        }
    }

    public class DynamicSoundEffectInstance
    {
        internal static readonly List<DynamicSoundEffectInstance> Playing = new List<DynamicSoundEffectInstance>();
        readonly Queue<byte[]> queue = new Queue<byte[]>();
        readonly int sampleRate, channels;

        public DynamicSoundEffectInstance(int sampleRate, AudioChannels channels)
        {
            this.sampleRate = sampleRate;
            this.channels = (int)channels;
            State = SoundState.Stopped;
        }

        public SoundState State { get; private set; }

        public event EventHandler<EventArgs> BufferNeeded;

        public int GetSampleSizeInBytes(TimeSpan duration)
        {
            return (int)(duration.TotalSeconds * sampleRate) * channels * 2;
        }

        public void SubmitBuffer(byte[] buffer, int offset, int count)
        {
            queue.Enqueue(new ArraySegment<byte>(buffer, offset, count).ToArray());
        }

        public void Play()
        {
            State = SoundState.Playing;
            if (!Playing.Contains(this))
                Playing.Add(this);
        }

        public void Stop()
        {
            State = SoundState.Stopped;
            Playing.Remove(this);
            queue.Clear();
        }

        internal void Pump()
        {
            while (queue.Count > 0)
            {
                byte[] buffer = queue.Dequeue();
                Speaker.Play(buffer, 0, buffer.Length);
            }
            if (BufferNeeded != null)
                BufferNeeded(this, EventArgs.Empty);
        }
    }
}
