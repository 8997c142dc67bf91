using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
		private RadSideDrawer drawer;

		public HomeView()
		{
			InitializeComponent();
			// Android only: the soft keyboard resizes the app window instead of panning it. This
			// is set on Application.Current, so it affects every page once this page is built.
			if (Device.RuntimePlatform == Device.Android)
				Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.
					AndroidSpecific.WindowSoftInputModeAdjust.Resize);
		}

		/// <summary>
		/// Builds the page by hand: an empty RadSideDrawer becomes the whole page content.
		/// </summary>
		private void InitializeComponent()
		{
			drawer = new RadSideDrawer();
			Content = drawer;
		}
	}
}
