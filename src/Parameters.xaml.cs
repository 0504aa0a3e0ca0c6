/*
 * A settings page that takes its view model from the page resources on each navigation. Its reset
 * action asks for confirmation in a MessagePrompt. Only when the answer is Ok does it erase every
 * stored .drum and .wav file and then call DrumSamples.CreateSamples.
 */
using MasterDrummer;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;

namespace MasterDrummer
{
    public partial class Parameters : PhoneApplicationPage
    {
        ParametersViewModel ViewModel;

        public Parameters()
        {
            InitializeComponent();            
        }

        // Code à exécuter lors de l'accès à cette page
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Fetched on every navigation rather than in the constructor.
            ViewModel = (ParametersViewModel)Resources["ViewModel"];
        }

        private void ResetSamples_Click(object sender, RoutedEventArgs e)
        {
            MessagePrompt prompt = new MessagePrompt
            {
                Title = StringTools.Load("ResetPromptHeader"),
                Message = StringTools.Load("ResetPromptMessage"),
                IsAppBarVisible = false,
                IsCancelVisible = true,
            };

            prompt.Completed += (o, ee) =>
            {
                if (ee.PopUpResult == PopUpResult.Ok)
                {
                    // Path.GetExtension is compared case-sensitively, so only lowercase extensions
                    // match.
                    FileTools.EraseFiles(s=> Path.GetExtension(s) == ".drum" ||
                        Path.GetExtension(s) == ".wav");
                    DrumSamples.CreateSamples();
                }
            };

            prompt.Show();
        }


    }


}
