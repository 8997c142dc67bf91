/*
 * Page code-behind whose list, when pulled, asks the bound view model to reload and then stops the
 * list's refresh indicator.
 */
using System;
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamNotificationsView
    {
        public TeamNotificationsView()
        {
            InitializeComponent();
            this.On<iOS>().SetUseSafeArea(true);
        }

        private async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            // Skips the reload when the context isn't that view model or a refresh is already
            // running, avoiding overlapping reloads.
            if (BindingContext is TeamNotificationsViewModel viewModel && !viewModel.IsRefreshing) 
            { 
                await viewModel.Refresh();
                // Runs after the awaited reload, so the indicator stays up for all of it.
                radListView.EndRefresh(false);
            }
        }
    }
}
