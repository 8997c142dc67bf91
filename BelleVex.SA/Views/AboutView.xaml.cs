/*
 * Code-behind for a XAML page that loads its compiled layout and pads it on iOS.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace BelleVex.SA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutView : ContentPage
	{
		public AboutView ()
		{
			InitializeComponent ();

			// Keeps page content clear of the iOS notch and home indicator.
			On<iOS>().SetUseSafeArea(true);
		}
	}
}
