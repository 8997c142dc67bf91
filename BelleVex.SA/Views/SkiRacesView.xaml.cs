/*
 * Shows ski races in a Telerik list and turns a pull-to-refresh gesture into a call to the view
 * model's Refresh, then stops the list's refresh indicator.
 */
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SkiRacesView : ContentPage
	{
		public SkiRacesView()
		{
			InitializeComponent();
			On<iOS>().SetUseSafeArea(true);
		}

		private async void OnRefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
		{
			// Nothing runs unless the binding context is the ski races view model and no refresh
			// is already in progress.
			if (BindingContext is ViewModels.SkiRacesViewModel viewModel && !viewModel.IsRefreshing)
			{
				await viewModel.Refresh();
				// The indicator is ended only after Refresh has completed.
				radListView.EndRefresh(false);
			}
		}
	}
}
