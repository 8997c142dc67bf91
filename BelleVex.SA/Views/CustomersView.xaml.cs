/*
 * Code-behind for a customers page that hands pull-to-refresh gestures on its Telerik list to the
 * bound CustomersViewModel and stops the list's refresh indicator once the reload finishes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;
using Telerik.XamarinForms.DataControls.ListView;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomersView : ContentPage
    {
        public CustomersView()
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area, clear of the status bar and notch.
            On<iOS>().SetUseSafeArea(true);
        }

        private async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            var viewModel = this.BindingContext as CustomersViewModel;

            // Skips the reload when the binding context is not a CustomersViewModel or a refresh
            // is already running.
            if (viewModel != null && !viewModel.IsRefreshing)
            {
                await viewModel.Refresh();
                // Runs only after the awaited reload completes.
                this.radListView.EndRefresh(false);
            }
        }
    }
}
