/*
 * Builds a Grid of tappable square Canvases, one for each cell of a DrumArray, and keeps each
 * square's opacity in step with its boolean cell. A tap asks the SquareTap callback whether the
 * DrumArray cell may be toggled. Columns are recoloured with shared resource brushes and
 * storyboards, and whole rows are dimmed or restored by multiplying their opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MasterDrummer
{
    public static class BoolOpacityExtension
    {
        /// <summary>
        /// Maps a cell state to square opacity: true gives 1 and false gives InactiveOpacity.
        /// </summary>
        public static double GetOpacity(this bool b)
        {
            return b ? 1 : DrumGrid.InactiveOpacity;
        }
    }

    public class DrumGrid
    {
        /// <summary>
        /// Brushes and storyboards are read from Application.Current.Resources when the class is
        /// first used, so those keys must already be loaded by then.
        /// </summary>
        public static Brush SquareStaticBrush = (Brush)Application.Current.Resources["PhoneAccentBrush"];

        public static Brush SquareDynamicBrush1 = (Brush)Application.Current.Resources["SquareBrush1"];
        public static Brush SquareDynamicBrush2 = (Brush)Application.Current.Resources["SquareBrush2"];
        public static Brush SquareDynamicBrush3 = (Brush)Application.Current.Resources["SquareBrush3"];
        /// <summary>
        /// HighlightColumn pairs each brush with the storyboard at the same position, so valid
        /// indexes are 0 to 2.
        /// </summary>
        public static Brush[] SquareDynamicBrush = new Brush[3] { SquareDynamicBrush1, SquareDynamicBrush2, SquareDynamicBrush3 };

        public static Storyboard HighlightStoryboard1 = (Storyboard)Application.Current.Resources["HighlightStoryboard1"];
        public static Storyboard HighlightStoryboard2 = (Storyboard)Application.Current.Resources["HighlightStoryboard2"];
        public static Storyboard HighlightStoryboard3 = (Storyboard)Application.Current.Resources["HighlightStoryboard3"];
        public static Storyboard[] HighlightStoryboard = new Storyboard[] { HighlightStoryboard1, HighlightStoryboard2, HighlightStoryboard3 };

        /// <summary>
        /// Each row and column slot is GridSize pixels wide, and a square is SquareSize plus a
        /// 2-pixel margin on each side: 60 + 2 + 2 = 64.
        /// </summary>
        public static double GridSize = 64f;
        public static double SquareSize = 60f;

        public static double InactiveOpacity = 0.25;
        /// <summary>
        /// HideRow multiplies opacity by this and ShowRow by its inverse, so 0.25 becomes 0.025 and
        /// then 0.25 again, apart from floating-point rounding.
        /// </summary>
        public static double HideFactor = 0.1;

        public int Rows { get { return DrumArray.Rows; } }
        public int Cols { get { return DrumArray.Cols; } }

        Grid grid;
        public Grid Grid { get { return grid; } }        

        /// <summary>
        /// Returns true to allow the toggle; it must be assigned before the first tap, because
        /// ToggleSquare invokes it directly.
        /// </summary>
        public delegate bool SquareTapHandler(int row, int col);
        public SquareTapHandler SquareTap;
        
        Canvas[,] squares;
        public Canvas[,] Squares { get { return squares; } }

        public DrumArray DrumArray { get; set; }
        bool[,] array { get { return this.DrumArray.GetArray(); } }

        public DrumGrid(DrumArray drumArray)
        {
            this.DrumArray = drumArray;

            CreateGrid();
            CreateSquares();
        }

        public bool[,] GetArray()
        {
            return array;
        }

        void CreateGrid()
        {
            grid = new Grid();
            grid.Margin = new Thickness(0, 6, 0, 12);

            // Column 0 is 172 px wide and the last column is 128 px; squares fill columns 1 to
            // Cols, which is why each cell is placed at j + 1.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(172) });
            for (int i = 0; i < Rows; i++)
                Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(GridSize) });

            for (int i = 0; i < this.Cols; i++)
            {
                // Every fourth column gets 4 extra pixels, so with 16 columns the ones at indexes
                // 3, 7, 11 and 15 are 68 px wide and divide the squares into groups of four.
                double width = i % 4 == 3 ? 4 : 0;
                Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(GridSize + width) });
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(128) });
        }   

        void CreateSquares()
        {
            squares = new Canvas[Rows, Cols];

            Canvas square;

            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    square = new Canvas
                    {
                        Background = SquareStaticBrush,
                        Width = SquareSize,
                        Height = SquareSize,
                        Margin = new Thickness(2),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Opacity = array[i, j].GetOpacity(),
                    };

                    // Row and column are read back from the square's grid position, minus one for
                    // the leading column, and not captured from the loop variables.
                    square.Tap += (o, e) => { ToggleSquare(Grid.GetRow((Canvas)o), Grid.GetColumn((Canvas)o) - 1); };

                    Grid.SetColumn(square, j + 1);
                    Grid.SetRow(square, i);

                    Grid.Children.Add(square);
                    squares[i, j] = square;
                }
            }
        }

        public void Clear()
        {
            // Only fades the squares; the DrumArray values stay as they are.
            for (int i = 0; i < Rows; i++)
                for (int j = 0; j < Cols; j++)
                    squares[i, j].Opacity = InactiveOpacity;
        }

        private void ChangeRowOpacity(int row, double factor)
        {
            for (int i = 0; i < Cols; i++)
            {
                Canvas sq = squares[row, i];
                sq.Opacity = sq.Opacity * factor;
            }
        }

        public void HideRow(int row)
        {
            ChangeRowOpacity(row, HideFactor);
        }

        public void ShowRow(int row)
        {
            ChangeRowOpacity(row, 1.0 / HideFactor);
        }

        private void SetColumnBrush(int col, Brush brush)
        {
             for (int i = 0; i < Rows; i++)
                squares[i, col].Background = brush;
        }

        public void HighlightColumn(int col, int index = 0)
        {
            SetColumnBrush(col, SquareDynamicBrush[index]);
            HighlightStoryboard[index].Begin();
        }

        public void UnHighlightColumn(int col)
        {
            SetColumnBrush(col, SquareStaticBrush);
        }

        public void ToggleSquare(int row, int col)
        {
            // Opacity is taken again from the array after the toggle, so the square shows the
            // value that was stored.
            if (SquareTap(row, col))
            {
                DrumArray.ToggleSquare(row, col);
                squares[row, col].Opacity = array[row, col].GetOpacity();
            }
        }
    }
}
