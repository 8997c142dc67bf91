/*
 * Builds the compiled settings page from its XAML, then keeps its content within the iOS safe
 * area.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();

            // The iOS-specific setting has no effect on other platforms.
            Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }
    }
}
