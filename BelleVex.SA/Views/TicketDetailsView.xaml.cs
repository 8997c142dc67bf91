/*
 * Code-behind for a compiled XAML page that builds its layout and keeps the content inside the iOS
 * safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDetailsView : ContentPage
    {
        public TicketDetailsView()
        {
            InitializeComponent();
            // This setting applies only on iOS, where it pads content away from screen cutouts and
            // system bars.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
