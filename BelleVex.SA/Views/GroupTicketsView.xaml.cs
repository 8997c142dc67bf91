/*
 * Builds a Xamarin.Forms page from compiled XAML and keeps its content inside the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupTicketsView : ContentPage
    {
        public GroupTicketsView()
        {
            InitializeComponent();
            // Pads content away from the iOS status bar and notch; other platforms ignore this
            // setting.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
