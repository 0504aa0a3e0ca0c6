/*
 * Supplies localized strings for the parameters page, each read through StringTools on every
 * access.
 */
namespace MasterDrummer
{
    public class ParametersViewModel : ViewModelBase
    {
        public string ApplicationName { get { return StringTools.Load("ApplicationName"); } }
        public string PageName { get { return StringTools.Load("ParametersPageName"); } }
        public string ResetSamplesHeader { get { return StringTools.Load("ResetSamplesHeader"); } }
        public string ResetSamplesButton { get { return StringTools.Load("ResetSamplesButton"); } }
    }
}
