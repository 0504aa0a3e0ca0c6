/*
 * Supplies the main page's localized titles and texts and a bindable list of the saved drum
 * patterns found in storage.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace MasterDrummer
{
    public class MainPageViewModel : ViewModelBase
    {
        public string ApplicationName
        {
            get { return StringTools.Load("ApplicationName"); }
        }

        public string PageName
        {
            get { return StringTools.Load("ListFilesPageName"); }
        }

        public string SamplesListTitle
        {
            get { return StringTools.Load("SamplesListTitle"); }
        }

        public string AboutTitle
        {
            get { return StringTools.Load("AboutTitle"); }
        }

        public string AboutText
        {
            // The localized about text is a format string whose placeholder takes the short
            // application version.
            get { return string.Format(StringTools.Load("AboutText"), VersionTools.ShortApplicationVersion); }
        }

        public string EvaluateButtonText
        {
            get { return StringTools.Load("EvaluateButtonText"); }
        }

        public void UpdateSamplesList()
        {
            // Only names whose extension is exactly ".drum" are kept; the string comparison is
            // case-sensitive.
            var filenames = FileTools.ListFiles(s => Path.GetExtension(s) == ".drum");
            // Assigns a new collection to the field instead of clearing the old one, so the change
            // notification below is needed for bindings to pick it up.
            samplesList = new ObservableCollection<DrumObject>();

            for (int i = 0; i < filenames.Length; i++)
            {
                // Each file is imported by its name without the extension.
                samplesList.Add(DrumImport.ImportFile(Path.GetFileNameWithoutExtension(filenames[i])));
            }

            OnNotifyPropertyChanged("SamplesList");
        }

        ObservableCollection<DrumObject> samplesList;
        public ObservableCollection<DrumObject> SamplesList
        {
            get { return samplesList; }
            set 
            {
                samplesList = value;
                OnNotifyPropertyChanged("SamplesList");
            }
        }
    }
}
