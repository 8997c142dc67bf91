/*
 * Code-behind for a XAML-compiled content page; its constructor builds the layout defined in the
 * page's XAML and, on iOS, keeps that content within the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataGrid;
using BelleVex.SA.ViewModels.Base;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamNotificationDetailsView : ContentPage
    {
        public TeamNotificationDetailsView()
        {
            // Creates the elements declared in the page's XAML markup.
            InitializeComponent();

            // To support safe display of elements on iOS
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
