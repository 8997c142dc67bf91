/*
 * Code-behind for the staff page: it loads the XAML layout, keeps content inside the iOS safe
 * area, and handles pull-to-refresh by having the bound view model reload before the list ends its
 * refresh.
 */
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffView : ContentPage
    {
        public StaffView()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            // The refresh only runs when the binding context is a StaffViewModel that is not
            // already refreshing, so a second pull cannot start an overlapping reload.
            if ((BindingContext as StaffViewModel) is StaffViewModel vm && !vm.IsRefreshing)
            {
                await vm.Refresh();
                radListView.EndRefresh(false);
            }
        }
    }
}
