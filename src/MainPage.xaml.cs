/*
 * Main page that lists saved samples through MainPageViewModel, with play/stop, rename and delete
 * on each item, plus buttons for a new sample, settings and a store review. It keeps one DrumSound
 * for the selected sample. selectedFilename records which file that sound was built from, so a
 * repeat tap on the same item toggles it instead of importing again. Navigating to the pattern
 * editor or away from the page stops playback first, and each rename or delete refreshes the list.
 * The last tapped play button is remembered so that its icon can switch between play and stop.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Coding4Fun.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace MasterDrummer
{
    public partial class MainPage : PhoneApplicationPage
    {
        string selectedFilename;
        RoundButton playButton;

        MainPageViewModel ViewModel;
        
        DrumSound drumSound;

        // Constructeur
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Reloads the list each time the page is shown. Clearing selectedFilename makes the
            // next play tap import the sample again rather than reuse an older sound.
            ViewModel = (MainPageViewModel)Resources["ViewModel"];
            ViewModel.UpdateSamplesList();
            selectedFilename = null;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Stop();
        }

        private void File_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            DrumObject obj = (DrumObject)fe.DataContext;
            Navigate(obj.Filename);
        }

        private void Navigate(string filename)
        {
            if (drumSound != null && drumSound.IsPlaying)
            {
                Stop();
            }

            // The name is stored in Global and also passed, URI-escaped, in the query string.
            Global.CurrentFilename = filename;
            NavigationService.Navigate(new Uri(
                String.Format("/PatternDesigner.xaml?filename={0}", Uri.EscapeDataString(filename)), UriKind.Relative
            ));
        }

        private void LoadFile(string filename)
        {
            // The drum kit is initialized on the first load, before any sound is built.
            if (!DrumKit.IsInitialized)
            {
                DrumKit.Initialize();
            }

            var drumObj = DrumImport.ImportFile(filename);
            drumSound = drumObj.GetDrumSound(drumObj.GetDrumBlock());
        }

        private string CreateFile()
        {
            // Group 1 captures the number, e.g. "sample12.drum" gives 12.
            string filePatternRegex = "sample([0-9]+).drum";

            var files = FileTools.ListFiles(s => Regex.Match(s, filePatternRegex).Success).ToList();
            // Sorts by number rather than as text, so sample10 comes after sample9 and the last
            // entry has the highest number.
            files = files.OrderBy(s => int.Parse(Regex.Match(s, filePatternRegex).Groups[1].Value)).ToList();

            string last = files.LastOrDefault();

            int num = 1;
            if (last != null)
            {
                // The next number is the highest plus one, e.g. sample1 to sample4 give sample5.
                // With no sample files it starts at 1, and gaps are not reused.
                num = int.Parse(Regex.Match(last, filePatternRegex).Groups[1].Value) + 1;
            }

            // The display name keeps a space while the file base name drops it, which is exactly
            // what MakeValidFileName gives for "sample N".
            string name = String.Format("sample {0}", num);
            string filename = String.Format("sample{0}", num);
            DrumObject obj = DrumObject.CreateNewObject(name);
            DrumExport.ToFile(obj, filename);
            return filename;
        }

        private void Play()
        {
            // Does not restart a sound that is already playing; the icon switches to stop either
            // way.
            if(!drumSound.IsPlaying)
            {
                drumSound.Play();
            }
            ChangePlayIcon("stop");
        }

        private void Stop()
        {
            // Checks for null so it can run before any sound is loaded, e.g. when leaving the
            // page.
            if (drumSound != null && drumSound.IsPlaying)
            {
                drumSound.Stop();
            }
            ChangePlayIcon("play");
        }

        private void ChangePlayIcon(string icon)
        {
            // Leaves the icon alone if no play button has been tapped yet.
            if (playButton != null)
            {
                playButton.ImageSource = new BitmapImage(new Uri(String.Format("/Icons/{0}.png", icon), UriKind.Relative));
            }
        }

        private void Rename(DrumObject obj, string name)
        {
            Stop();
            DrumExport.Rename(obj, name);
            ViewModel.UpdateSamplesList();
        }

        private void Delete(DrumObject obj)
        {
            Stop();
            DrumExport.Delete(obj);
            // Also deletes the sample's rendered .wav if one exists.
            FileTools.EraseFiles(s => s == obj.WaveFilename);
            ViewModel.UpdateSamplesList();
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            var filename = ((DrumObject)((FrameworkElement)sender).DataContext).Filename;

            // For a different sample, stops the current sound and imports the new file. A tap on
            // the same sample skips loading and only toggles.
            if (filename != selectedFilename)
            {
                if (drumSound != null && drumSound.IsPlaying)
                {
                    Stop();
                }
                selectedFilename = filename;
                LoadFile(selectedFilename);
            }

            // Remembered so that Play and Stop update this button's icon.
            playButton = (RoundButton)sender;

            // Plays when a sound is loaded and idle; otherwise stops.
            if (drumSound != null && !drumSound.IsPlaying)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }

        private void NewButton_Click(object sender, EventArgs e)
        {
            string filename = CreateFile();
            Navigate(filename);
        }

        private void Parameters_Click(object sender, EventArgs e)
        {
            Stop();
            NavigationService.Navigate(new Uri("/Parameters.xaml", UriKind.Relative));
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            var obj = (DrumObject)((FrameworkElement)sender).DataContext;

            var prompt = new InputPrompt
            {
                Title = StringTools.Load("RenameHeader"),
                Message = StringTools.Load("RenameMessage"),
                Value = obj.Name,
                IsCancelVisible = true,
                IsAppBarVisible = false,
                IsSubmitOnEnterKey = true
            };
            prompt.Completed += (s, r) =>
            {
                // Renames only on Ok, using r.Result, the entered text.
                if (r.PopUpResult == PopUpResult.Ok)
                {
                    Rename(obj, r.Result);
                }
            };
            prompt.Show();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var obj = (DrumObject)((FrameworkElement)sender).DataContext;

            var prompt = new MessagePrompt
            {
                Title = StringTools.Load("DeletePromptHeader"),
                Message = StringTools.Load("DeletePromptMessage"),
                IsCancelVisible = true,
                IsAppBarVisible = false
            };
            prompt.Completed += (s, r) =>
                {
                    if (r.PopUpResult == PopUpResult.Ok)
                    {
                        Delete(obj);
                    }
                };
            prompt.Show();
        }

        private void EvaluateButton_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            // Any exception from opening the review task is ignored.
            try
            {
                marketplaceReviewTask.Show();
            }
            catch
            {
            }
        }
    }
}
