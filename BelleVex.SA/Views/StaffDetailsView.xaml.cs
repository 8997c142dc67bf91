/*
 * Shows the staff details page built from compiled XAML and, on iOS, keeps its content within the
 * safe area so the notch and home indicator don't cover it.
 */
using BelleVex.SA.Behaviors;

using BelleVex.SA.Controls;
using BelleVex.SA.Localization;
using BelleVex.SA.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffDetailsView : ContentPage
    {
        public StaffDetailsView()
        {            
            InitializeComponent();
            (On<iOS>()).SetUseSafeArea(true);
        }
    }
}
