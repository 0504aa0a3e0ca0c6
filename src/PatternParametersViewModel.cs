/*
 * Backs the pattern parameters page with localized headings and with the editable sample name,
 * column count and tempo, each of which raises change notifications for the bound view.
 */
using System.Windows;

namespace MasterDrummer
{
    public class PatternParametersViewModel : ViewModelBase
    {
        public string ApplicationName
        {
            get { return StringTools.Load("ApplicationName"); }
        }

        public string PageName
        {
            get { return StringTools.Load("PatternParametersPageName"); }
        }

        public string NameHeader
        {
            get { return StringTools.Load("PatternParametersNameHeader"); }
        }

        /// <summary>
        /// Null until first read, and then caches the localized heading so it is loaded only once.
        /// </summary>
        string columnsHeader;
        public string ColumnsHeader
        {
            get
            {
                if (columnsHeader == null)
                    columnsHeader = StringTools.Load("PatternParametersColumnsHeader");
                
                return columnsHeader;
            }
        }

        public string ColumnsFullHeader
        {
            // The heading is followed by " : " and the count, so 16 columns gives "<heading> :
            // 16".
            get { return ColumnsHeader + " : " + ColumnsCount; }
        }

        /// <summary>
        /// Cached in the same way as columnsHeader, loaded on first read.
        /// </summary>
        string bpmHeader;
        public string BpmHeader
        {
            get
            {
                if (bpmHeader == null)
                    bpmHeader = StringTools.Load("PatternParametersBpmHeader");

                return bpmHeader;
            }
        }

        public string BpmFullHeader
        {
            get { return BpmHeader + " : " + BeatsPerMinute; }
        }

        string sampleName;
        public string SampleName
        {
            get { return sampleName; }
            set
            {
                sampleName = value;
                
                // Raised on every assignment, even when the value is unchanged.
                OnNotifyPropertyChanged("SampleName");
            }
        }

        int columnsCount;
        public int ColumnsCount
        {
            get { return columnsCount; }
            set
            {
                columnsCount = value;
                OnNotifyPropertyChanged("ColumnsCount");
                // ColumnsFullHeader is computed from ColumnsCount, so it must also be announced or
                // the combined label would show the old count.
                OnNotifyPropertyChanged("ColumnsFullHeader");
            }
        }

        int beatsPerMinute;
        public int BeatsPerMinute
        {
            get { return beatsPerMinute; }
            set
            {
                beatsPerMinute = value;
                OnNotifyPropertyChanged("BeatsPerMinute");
                // BpmFullHeader depends on BeatsPerMinute, so its change is raised together with
                // the tempo's.
                OnNotifyPropertyChanged("BpmFullHeader");
            }
        }
    }
}
