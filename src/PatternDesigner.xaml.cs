/*
 * Page for editing one drum pattern file: it loads the file, shows a tap grid with an instrument
 * button and a mute button per row, and plays the mixed loop while highlighting the current
 * column. The pattern is held in three linked forms: DrumArray for the grid, DrumBlock for the
 * per-instrument tracks, and DrumSound's mixed byte buffer. Taps and mutes change that buffer step
 * by step by adding or subtracting single samples. Leaving the page stores the mute state in
 * Global, syncs the grid into the block and object, and saves the pattern file and the rendered
 * .wav, which the next visit loads instead of mixing again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Xna.Framework.Audio;
using Coding4Fun.Phone.Controls;
using System.Windows.Media.Imaging;

namespace MasterDrummer
{
    public partial class PatternDesigner : PhoneApplicationPage
    {
        public string filename;
        public DrumArray DrumArray;
        public DrumBlock DrumBlock;
        public DrumObject DrumObject;
        public DrumGrid DrumGrid;
        public DrumSound DrumSound;

        /// <summary>
        /// Tick timer for the column highlight; its interval is recomputed on each tick to follow
        /// the stopwatch.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Milliseconds per bin, taken from DrumBlock.BinDuration.
        /// </summary>
        long step;

        Stopwatch watch;
        /// <summary>
        /// Column currently due for highlighting, kept within the bin count.
        /// </summary>
        int curBin;
        /// <summary>
        /// Number of bins elapsed since Play, never wrapped, and used to work out when the next bin
        /// is due.
        /// </summary>
        long bin;

        /// <summary>
        /// Cycles through 0, 1 and 2 so consecutive highlighted columns use different brushes.
        /// </summary>
        int brushIndex;

        //lock muting until the sound update is finished
        bool muteLock;
        
        public int Rows { get { return DrumObject.TrackCount; } }
        public int Cols { get { return DrumObject.BinCount; } }
        public double BeatsPerMinute { get { return DrumObject.BeatsPerMinute; } }

        public InstrumentType[] Instruments;
        public ApplicationBarIconButton playButton;

        /// <summary>
        /// True for rows whose samples are currently subtracted from DrumSound's buffer.
        /// </summary>
        bool[] mute;
        public Button[] instrumentButtons;
        public RoundToggleButton[] muteButtons;

        public static Style ButtonStyle = Application.Current.Resources["ButtonStyle"] as Style;

        /// <summary>
        /// Milliseconds since playback started, read from the stopwatch.
        /// </summary>
        long t { get { return watch.ElapsedMilliseconds; } }
        
        public PatternDesigner()
        {
            InitializeComponent();

            // The play button is the third application bar button, so this depends on the button
            // order in the page markup.
            playButton = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A filename set in Global takes precedence over the navigation query string.
            if (Global.CurrentFilename != null)
            {
                this.filename = Global.CurrentFilename;
            }
            else
            {
                this.filename = NavigationContext.QueryString["filename"];
            }

            InitializePattern();
            InitializeDrumGrid();

            watch = new Stopwatch();
            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(DrumBlock.BinDuration) };
            step = (long)(DrumBlock.BinDuration * 1000.0);
            
            timer.Tick += (o, ee) =>
            {
                // Schedules the next tick for when the next bin should start, which corrects timer
                // drift. With step 125, bin 3 and t 390, wait is 4*125-390 = 110 ms. A late tick
                // gets interval 0 and skips highlighting.
                long wait = (bin + 1) * step - t;
                timer.Interval = TimeSpan.FromMilliseconds(Math.Max(wait, 0));

                {
                    // These are the three columns before curBin, wrapping at the edge; with 16
                    // columns and curBin 1, they are 0, 15 and 14.
                    int prev = curBin == 0 ? Cols - 1 : curBin - 1;
                    int prev2 = prev == 0 ? Cols - 1 : prev - 1;
                    int prev3 = prev2 == 0 ? Cols - 1 : prev2 - 1;

                    if (wait > 0)
                        DrumGrid.HighlightColumn(curBin, brushIndex);

                    // Clearing the column three back leaves a trail of up to three highlighted
                    // columns behind the playhead.
                    DrumGrid.UnHighlightColumn(prev3);
                    brushIndex = (brushIndex + 1) % 3;
                }

                bin++;
                curBin = (curBin + 1) % DrumBlock.BinCount;
            };

            // Created before CreateButtons, which may call Mute for rows stored in
            // Global.MuteRows.
            mute = new bool[Rows];

            CreateButtons();
            Update();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Saves the mute flags so that CreateButtons can mute the same rows on the next visit.
            mute.CopyTo(Global.MuteRows, 0);
            Stop();
            // Syncs the grid's patterns into DrumBlock and DrumObject before they are exported.
            Update();
            Save();
        }

        void Save()
        {
            DrumExport.ToFile(DrumObject, filename);

            // Adds every muted row back into the buffer so the saved .wav holds all tracks; rows
            // muted through Global are subtracted again on the next load.
            Unmute();

            FileTools.Save(filename + ".wav", DrumSound.ByteArray);
        }

        void InitializePattern()
        {
            this.DrumObject = DrumImport.ImportFile(this.filename);
            this.DrumArray = this.DrumObject.GetDrumArray();
            this.DrumBlock = this.DrumObject.GetDrumBlock();

            Instruments = this.DrumObject.Instruments;

            // Runs after DrumBlock is created, because LoadBlock reads its tempo, bin count and
            // tracks.
            InitializeDrumSound();
        }

        void InitializeDrumGrid()
        {
            this.DrumGrid = new DrumGrid(DrumArray);
            this.DrumGrid.SquareTap += ClickSquare;
            this.ScrollViewer.Content = DrumGrid.Grid;
        }

        void CreateInstrumentButton(int row)
        {
            Button instrumentButton = new Button
            {
                Content = Instruments[row].ToString(),
                Style = ButtonStyle,
                HorizontalAlignment = HorizontalAlignment.Right,
                DataContext = row
            };

            instrumentButton.Click += (o, e) =>
            {
                // Plays the row's instrument on its own as a preview, separate from the looping
                // buffer.
                DrumKit.GetInstrument(Instruments[row]).Play();
            };

            Grid.SetColumn(instrumentButton, 0);
            Grid.SetRow(instrumentButton, row);
            DrumGrid.Grid.Children.Add(instrumentButton);

            instrumentButtons[row] = instrumentButton;
        }

        void CreateMuteButton(int row)
        {
            var muteButton = new RoundToggleButton()
            {
                ImageSource = new BitmapImage(new Uri("/Icons/mute.png", UriKind.Relative)),
                DataContext = row,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 8, 0, 0),
            };

            muteButton.Click += (o, e) =>
            {
                // Ignores mute clicks while an earlier mute or unmute is still changing the buffer
                // on a background thread; the worker clears the flag when it finishes.
                if (muteLock == false)
                {
                    muteLock = true;

                    // The row index comes from the button's DataContext, which was set to the row
                    // when the button was created.
                    ToggleMute((int)((RoundToggleButton)o).DataContext);
                }
            };

            // Placed in column Cols+1 of the shared grid, while the instrument buttons take column
            // 0.
            Grid.SetColumn(muteButton, Cols+1);
            Grid.SetRow(muteButton, row);
            DrumGrid.Grid.Children.Add(muteButton);

            muteButtons[row] = muteButton;
        }

        void CreateButtons()
        {
            instrumentButtons = new Button[Rows];
            muteButtons = new RoundToggleButton[Rows];

            // Created on the first visit; afterwards OnNavigatedFrom copies the mute state into
            // it.
            if (Global.MuteRows == null)
                Global.MuteRows = new bool[Rows];

            for (int row = 0; row < Rows; row++)
            {
                CreateInstrumentButton(row);
                CreateMuteButton(row);

                // Restores a stored mute by subtracting the row from the freshly loaded buffer and
                // showing the button as checked.
                if (Global.MuteRows[row] == true)
                {
                    Mute(row);
                    muteButtons[row].IsChecked = true;
                }
            }
        }

        void InitializeDrumSound()
        {
            DrumKit.Initialize();
            this.DrumSound = new DrumSound();

            string wavFilename = this.filename + ".wav";

            // A .wav from an earlier Save holds the mixed buffer, so it is loaded as is instead of
            // mixing the tracks again.
            if (FileTools.FileExists(wavFilename))
            {
                var arr = FileTools.Load(wavFilename);
                this.DrumSound.LoadBlock(this.DrumBlock, arr);
            }
            else
            {
                this.DrumSound.LoadBlock(this.DrumBlock);
            }
        }

        bool GetMute(int row)
        {
            return mute[row];
        }

        void Mute(int row, bool updateUI = true)
        {
            // The flag check prevents a row from being subtracted twice, which keeps the buffer
            // matched to the mute state. Callers pass updateUI false when they have already
            // updated the UI on the UI thread.
            if (mute[row] == false)
            {
                if (updateUI)
                {
                    //update ui
                    DrumGrid.HideRow(row);
                    instrumentButtons[row].IsEnabled = false;
                }

                // Subtracts the instrument at every step that is on in the row's track pattern.
                DrumSound.RemoveSound(Instruments[row], DrumBlock.TrackList[row].Pattern);
                mute[row] = true;
            }
        }

        void Mute()
        {
            for (int row = 0; row < Rows; row++)
            {
                Mute(row);
            }
        }

        void Unmute(int row, bool updateUI = true)
        {
            // Adds the row back only if it is muted, so a row is never mixed in twice.
            if (mute[row] == true)
            {
                if (updateUI)
                {
                    //update ui
                    DrumGrid.ShowRow(row);
                    instrumentButtons[row].IsEnabled = true;
                }

                DrumSound.AddSound(Instruments[row], DrumBlock.TrackList[row].Pattern);
                mute[row] = false;
            }
        }

        void Unmute()
        {
            for (int row = 0; row < Rows; row++)
            {
                Unmute(row);
            }
        }

        void ToggleMute(int row)
        {
            if (GetMute(row) == false)
            {
                // The UI changes happen immediately on the UI thread, and the buffer change then
                // runs on a BackgroundWorker, which also releases muteLock.
                DrumGrid.HideRow(row);
                instrumentButtons[row].IsEnabled = false;
                muteButtons[row].IsChecked = true;

                var bw = new BackgroundWorker();
                bw.DoWork += (o, e) =>
                    {
                        Mute(row, false);
                        muteLock = false;
                    };

                bw.RunWorkerAsync();
            }
            else
            {
                DrumGrid.ShowRow(row);
                instrumentButtons[row].IsEnabled = true;
                muteButtons[row].IsChecked = false;

                var bw = new BackgroundWorker();
                bw.DoWork += (o, e) =>
                { 
                    Unmute(row, false);
                    muteLock = false;
                };

                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The return value tells the grid whether the tap was accepted; taps on muted rows are
        /// rejected and change nothing.
        /// </summary>
        bool ClickSquare(int row, int col)
        {
            bool unmuted = GetMute(row) == false;

            if (unmuted)
            {
                // val is the step's state before the tap, so a step that was off gets its sample
                // added and one that was on gets it removed.
                bool val = this.DrumArray.GetValue(row, col);
                var bw = new BackgroundWorker();
                bw.DoWork += (o, e) =>
                {
                    if (!val)
                        DrumSound.AddSound(Instruments[row], col);
                    else
                        DrumSound.RemoveSound(Instruments[row], col);
                };
                bw.RunWorkerAsync();

                // Previews the instrument only when a step is turned on while the loop is stopped.
                if (!val && DrumSound.IsPlaying == false)
                {
                    DrumKit.GetInstrument(Instruments[row]).Play();
                }

                // Keeps the block's track for this instrument in step with the tap.
                DrumBlock.SetBit(Instruments[row], col, !val);
            }

            return unmuted;
        }

        void Update()
        {
            // Copies each row's '1'/'0' string from the grid into the matching DrumBlock track and
            // into DrumObject.Patterns.
            var ps = DrumArray.GetPatterns();

            for (int row = 0; row < Rows; row++)
            {
                DrumBlock.AddPattern(Instruments[row], ps[row]);
                DrumObject.Patterns[row] = ps[row];
            }
        }

        void Play()
        {
            timer.Start();
            DrumSound.Play();
            watch.Start();

            playButton.IconUri = new Uri("Icons/stop.png", UriKind.Relative);
            playButton.Text = "stop";
        }

        void Stop()
        {
            timer.Stop();
            // Resetting the stopwatch and counters makes the next Play start highlighting at
            // column 0 at time 0, which matches DrumSound.Play restarting at the start of the
            // buffer.
            watch.Reset();
            bin = 0;
            curBin = 0;

            // Restores the base interval, since the tick handler may have shortened it.
            timer.Interval = TimeSpan.FromSeconds(DrumBlock.BinDuration);
            for (int i = 0; i < Cols; i++)
                DrumGrid.UnHighlightColumn(i);

            DrumSound.Stop();

            playButton.IconUri = new Uri("Icons/play.png", UriKind.Relative);
            playButton.Text = "play";
        }

        void Clear()
        {
            Stop();

            DrumArray.Clear();
            DrumGrid.Clear();
            // Replaces the buffer with a fresh silent one sized for the current tempo and bin
            // count.
            DrumSound.Clear();
            Update();

            for (int row = 0; row < Rows; row++)
            {
                // Clears each mute flag against the new buffer, and the row's buttons are reset
                // directly here.
                Unmute(row, false);
                muteButtons[row].IsChecked = false;
                instrumentButtons[row].IsEnabled = true;
            }
        }

        void NavigateToParameters()
        {
            if (DrumSound.IsPlaying)
                Stop();

            // The filename is escaped for the query string that PatternParameters reads.
            NavigationService.Navigate(new Uri(String.Format("/PatternParameters.xaml?filename={0}", Uri.EscapeDataString(filename)), UriKind.Relative));
        }

        void PlayButton_Click(object sender, EventArgs e)
        {
            if (DrumSound.IsPlaying)
                Stop();
            else
                Play();
        }

        void ClearButton_Click(object sender, EventArgs e)
        {
            // Asks for confirmation first, and the pattern is cleared only when the prompt closes
            // with Ok.
            var msgPrompt = new MessagePrompt()
            {
                Title = StringTools.Load("ClearPromptHeader"),
                Message = StringTools.Load("ClearPromptMessage"),
                IsAppBarVisible = false,
                IsCancelVisible = true
            };
            msgPrompt.Completed += (o, ee) =>
                {
                    if (ee.PopUpResult == PopUpResult.Ok)
                    {
                        Clear();
                    }
                };
            msgPrompt.Show();
        }

        void Parameters_Click(object sender, EventArgs e)
        {
            NavigateToParameters();
        }
    }
}
