/*
 * Code-behind for a XAML page that builds its compiled layout and, on iOS, keeps content within
 * the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SkiRaceDetailsView : ContentPage
    {
        public SkiRaceDetailsView()
        {
            InitializeComponent();
            // This keeps content clear of the notch and home indicator; the setting applies only
            // on iOS.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
