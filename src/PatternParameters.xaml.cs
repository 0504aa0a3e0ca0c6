/*
 * Edits a sample's name, column count and tempo. On arrival it imports the sample named in the
 * query string and copies its values into PatternParametersViewModel. On leaving it writes the
 * edited values back, resizes the patterns and passes the object to DrumExport.Rename with the
 * edited name. It then records the resulting file name in Global.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Coding4Fun.Phone.Controls;
using Microsoft.Xna.Framework.Audio;

namespace MasterDrummer
{
    public partial class PatternParameters : PhoneApplicationPage
    {
        PatternParametersViewModel ViewModel;

        string filename;
        DrumObject DrumObject;

        public PatternParameters()
        {
            InitializeComponent();
        }

        public void LoadDrumObject()
        {
            DrumObject = DrumImport.ImportFile(filename);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            ViewModel = (PatternParametersViewModel)Resources["ViewModel"];
            try
            {
                filename = NavigationContext.QueryString["filename"];
                LoadDrumObject();
            }
            catch
            {
            }

            ViewModel.SampleName = DrumObject.Name;
            ViewModel.ColumnsCount = DrumObject.BinCount;
            ViewModel.BeatsPerMinute = DrumObject.BeatsPerMinute;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Computed before the object changes. A new column count or tempo makes the stored
            // .wav stale, so it is deleted below and GetDrumSound cannot reuse it.
            bool needToEraseWaveFile = ViewModel.ColumnsCount != DrumObject.BinCount || ViewModel.BeatsPerMinute != DrumObject.BeatsPerMinute;

            DrumObject.BinCount = ViewModel.ColumnsCount;
            DrumObject.BeatsPerMinute = ViewModel.BeatsPerMinute;
            DrumObject.UpdatePatterns();

            DrumExport.Rename(DrumObject, ViewModel.SampleName);

            if (needToEraseWaveFile)
            {
                // Erase wave file
                FileTools.EraseFile(DrumObject.WaveFilename);
            }

            // Keeps the shared name in step with a possible rename.
            Global.CurrentFilename = DrumObject.Filename;
        }
    }
}
