using System;
using System.Linq;
using System.Text;

namespace MasterDrummer
{
    /// <summary>
    /// Extension methods that convert between bool step arrays and strings of '1' and '0'
    /// characters.
    /// </summary>
    public static class PatternCreator
    {
        /// <summary>
        /// Overwrites the given array in place and returns that same array, so calls can be
        /// chained.
        /// </summary>
        public static bool[] CreatePattern(this bool[] array, string pattern)
        {
            // A length mismatch throws a plain Exception before any element is written.
            if (array.Length != pattern.Length)
                throw new Exception("The pattern must have the same length as the boolean array.");

            for (int i = 0; i < array.Length; i++)
            {
                // Any character other than '1' clears the step; for example, "10x1" gives true,
                // false, false, true.
                if (pattern[i] == '1')
                    array[i] = true;
                else
                    array[i] = false;
            }

            return array;
        }

        public static string ToStringPattern(this bool[] array)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < array.Length; i++)
            {
                sb.Append(array[i] ? '1' : '0');
            }

            return sb.ToString();
        }

        public static bool[] ToBoolArray(this string pattern)
        {
            // Returns a new array of the same length as the string, so an empty string gives an
            // empty array.
            var arr = new bool[pattern.Length];

            for (int i = 0; i < pattern.Length; i++)
            {
                arr[i] = pattern[i] == '1';
            }

            return arr;
        }
    }
}
