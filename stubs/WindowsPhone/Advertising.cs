// Stand-in for Microsoft Advertising's AdControl (Microsoft.Advertising.Mobile.UI): no ad service is
// here, so the control only keeps its ids and shows as an ad box on the screen.
using System.Windows.Controls;

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : Control
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
