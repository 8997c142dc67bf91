/*
 * Code-behind for a page that uses the iOS safe area and answers the list's pull-to-refresh
 * gesture by awaiting a reload on the bound view model.
 */
using BelleVex.SA.ViewModels;
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRequestsView : ContentPage
    {
        public UserRequestsView()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            // If the binding context is another type or a refresh is already running, nothing
            // happens here, so the list's indicator is not ended.
            if (BindingContext is UserRequestsViewModel viewModel && !viewModel.IsRefreshing)
            {
                await viewModel.Refresh();
                // Runs only after the awaited reload finishes.
                radListView.EndRefresh(false);
            }
        }
    }
}
