/*
 * Code-behind for a compiled XAML page: the constructor loads the markup, then keeps content
 * inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalDocumentDetailsView : ContentPage {
        public ExternalDocumentDetailsView() {
            InitializeComponent();
            // Only iOS applies this setting; on other platforms the page is unchanged.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
