/*
 * Code-behind for a XAML page that builds its compiled layout and keeps content within the iOS
 * safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerDetailsView : ContentPage
	{
		public CustomerDetailsView()
		{
			InitializeComponent();
            // Only the iOS renderer reads this setting; other platforms ignore it.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
