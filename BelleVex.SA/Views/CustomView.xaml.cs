/*
 * Content page whose XAML is compiled ahead of time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomView : ContentPage {
        public CustomView() {
            this.InitializeComponent();
            // On iOS, keeps the content inside the safe area, clear of the notch and home
            // indicator.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
