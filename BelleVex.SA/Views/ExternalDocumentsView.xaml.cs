/*
 * Code-behind for a page that connects a list's pull-to-refresh gesture to the bound view model,
 * awaits its Refresh, then ends the list's refresh indicator.
 */
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BelleVex.SA.ViewModels;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalDocumentsView : ContentPage
    {
        public ExternalDocumentsView()
        {
            InitializeComponent();

            // On iOS, keeps the page content inside the safe area.
            On<iOS>().SetUseSafeArea(true);
        }

        private async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            if (BindingContext is ExternalDocumentsViewModel viewModel)
            {
                // Skips the gesture while a refresh is already running, so EndRefresh is not
                // called from this path.
                if (!viewModel.IsRefreshing)
                {
                    await viewModel.Refresh();
                    // Runs only after Refresh completes, so the indicator stays up for the whole
                    // reload.
                    radListView.EndRefresh();
                }
            }
        }
    }
}
