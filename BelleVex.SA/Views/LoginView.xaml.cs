/*
 * Code-behind for a compiled-XAML content page that builds its XAML layout and keeps it within the
 * iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {

        public LoginView()
        {

            InitializeComponent();
            // Insets the page's content away from the iOS status bar and rounded screen edges;
            // other platforms ignore this setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }
    }
}
