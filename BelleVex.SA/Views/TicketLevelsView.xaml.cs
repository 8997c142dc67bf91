/*
 * Code-behind for a XAML page that builds its compiled markup and, on iOS, lays content inside the
 * safe area.
 */
using BelleVex.SA.ViewModels.Base;

using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketLevelsView
    {
        public TicketLevelsView()
        {
            InitializeComponent();
            // Insets content away from the notch and home indicator; other platforms ignore this
            // setting.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
