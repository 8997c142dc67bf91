/*
 * Code-behind for a XAML-compiled page whose constructor loads its markup, then keeps the page's
 * content inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRequestDetailsView : ContentPage
    {
        public UserRequestDetailsView()
        {
            InitializeComponent();
            // Only iOS uses this setting; it pads the page so content stays clear of the notch and
            // the home indicator.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
