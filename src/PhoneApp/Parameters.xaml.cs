using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace MasterDrummer
{
    public partial class Parameters : PhoneApplicationPage
    {
        ParametersViewModel ViewModel;

        // Constructeur
        public Parameters()
        {
            InitializeComponent();
        }

        // Code à exécuter lors de l'accès à cette page
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            ViewModel = (ParametersViewModel)Resources["ViewModel"];
        }
    }
}
