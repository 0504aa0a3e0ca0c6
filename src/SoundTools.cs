/*
 * Pulls the sample data out of a WAV stream, and mixes or unmixes 16-bit little-endian samples
 * between byte arrays in place. Add and Substract treat the target as a loop: the source is
 * applied from index onward, and any part that runs past the end wraps to the start.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace MasterDrummer
{
    public static class SoundTools
    {
        public static Byte[] GetBytes(Stream stream)
        {

            // Skips the RIFF id, size, WAVE id and fmt id, reads the fmt chunk size, then discards
            // the six format fields.
            BinaryReader reader = new BinaryReader(stream);
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            int formatSize = reader.ReadInt32();
            reader.ReadInt16();
            reader.ReadInt16();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt16();
            reader.ReadInt16();
            // An 18-byte fmt chunk carries a size field and that many extra bytes. The data chunk
            // header is expected to follow directly.
            if (formatSize == 18)
            {
                int extraSize = reader.ReadInt16();
                reader.ReadBytes(extraSize);
            }
            reader.ReadInt32();
            int dataSize = reader.ReadInt32();
            return reader.ReadBytes(dataSize);
        }

        static Byte[] AddBytes(Byte[] arr1, Byte[] arr2, int index1, int index2)
        {
            // The Int16 sum is an int, so GetBytes gives 4 bytes and callers keep the low two:
            // 30000 + 10000 = 40000 is stored as -25536.
            return BitConverter.GetBytes(BitConverter.ToInt16(arr1, index1) + BitConverter.ToInt16(arr2, index2));
        }

        static Byte[] SubstractBytes(Byte[] arr1, Byte[] arr2, int index1, int index2)
        {
            return BitConverter.GetBytes(BitConverter.ToInt16(arr1, index1) - BitConverter.ToInt16(arr2, index2));
        }

        public static void Add(this Byte[] array1, Byte[] array2, int index = 0)
        {
            // With array1 of length 10, array2 of length 6 and index 8, array2's bytes 0–1 go to
            // 8–9 here, then the wrap loop adds bytes 2–5 at 0–3.
            for (int i = 0; i < Math.Min(array2.Length, array1.Length - index); i += 2)
            {
                Byte[] resultingBytes = SoundTools.AddBytes(array1, array2, i + index, i);
                array1[i + index] = resultingBytes[0];
                array1[i + index + 1] = resultingBytes[1];
            }
            if (array2.Length + index > array1.Length)
            {
                int offset = (array1.Length - index);
                for (int i = 0; i < Math.Min(array1.Length, array2.Length - offset); i += 2)
                {
                    Byte[] resultingBytes = SoundTools.AddBytes(array1, array2, i, offset + i);
                    array1[i] = resultingBytes[0];
                    array1[i + 1] = resultingBytes[1];
                }
            }
        }

        public static void Substract(this Byte[] array1, Byte[] array2, int index = 0)
        {
            // Both Add and Substract keep the low 16 bits, so subtracting the same array at the
            // same index exactly undoes an earlier Add.
            for (int i = 0; i < Math.Min(array2.Length, array1.Length - index); i += 2)
            {
                Byte[] resultingBytes = SoundTools.SubstractBytes(array1, array2, i + index, i);
                array1[i + index] = resultingBytes[0];
                array1[i + index + 1] = resultingBytes[1];
            }
            if (array2.Length + index > array1.Length)
            {
                int offset = (array1.Length - index);
                for (int i = 0; i < Math.Min(array1.Length, array2.Length - offset); i += 2)
                {
                    Byte[] resultingBytes = SoundTools.SubstractBytes(array1, array2, i, offset + i);
                    array1[i] = resultingBytes[0];
                    array1[i + 1] = resultingBytes[1];
                }
            }
        }
    }
}
