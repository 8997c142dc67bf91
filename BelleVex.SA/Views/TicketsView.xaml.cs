/*
 * Builds a compiled XAML page and, on iOS, keeps its content clear of notches and system bars.
 */
using Telerik.XamarinForms.DataControls;
using BelleVex.SA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;



namespace BelleVex.SA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketsView : ContentPage
	{
		public TicketsView()
		{
			InitializeComponent();
			// Other platforms ignore this iOS-only setting.
			On<iOS>().SetUseSafeArea(true);

		}
	}
}
