/*
 * Holds a rows-by-columns grid of on/off drum steps and converts it to and from one string per
 * row, with '1' for a step that is on and '0' for one that is off.
 */
using System.Linq;
using System.Text;

namespace MasterDrummer
{
    public class DrumArray
    {
        bool[,] array;

        public int Rows { get; set; }

        public int Cols { get; set; }

        public DrumArray(int rows, int cols)
        {
            this.Rows = rows;
            this.Cols = cols;
            // Clear allocates the backing array from Rows and Cols, so both must be assigned
            // before it runs.
            this.Clear();
        }

        public void ToggleSquare(int row, int col)
        {
            array[row, col] = !array[row, col];
        }

        public string[] GetPatterns()
        {
            var patterns = new string[Rows];

            for (int row = 0; row < Rows; row++)
            {
                patterns[row] = GetPattern(row);
            }

            return patterns;
        }

        string GetPattern(int row)
        {
            var sb = new StringBuilder();

            for (int col = 0; col < this.Cols; col++)
            {
                if (array[row, col])
                    sb.Append('1');
                else
                    sb.Append('0');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the live array rather than a copy, so changes made through it show up in this
        /// grid.
        /// </summary>
        public bool[,] GetArray()
        {
            return array;
        }

        public bool GetValue(int row, int col)
        {
            return array[row, col];
        }

        /// <summary>
        /// Rows and Cols are left unchanged, so later loops still use the old bounds.
        /// </summary>
        public void SetArray(bool[,] array)
        {
            this.array = array;
        }

        public void FromPatterns(string[] patterns)
        {
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    // There must be at least Rows strings, each at least Cols characters long, and
                    // any character other than '1' counts as off; for example, "1001" gives true,
                    // false, false, true.
                    array[row, col] = patterns[row][col] == '1';
                }
            }
        }

        public void Clear()
        {
            // Replaces the array with a new all-false one sized from the current Rows and Cols, so
            // changing those and then calling Clear resizes the grid.
            array = new bool[Rows, Cols];
        }
    }
}
