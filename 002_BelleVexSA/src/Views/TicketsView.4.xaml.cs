using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelleVex.SA.Common;
using BelleVex.SA.Common.Resx;

using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.GroupDescriptors;
using BelleVex.SA.DataServices.DTO;
using BelleVex.SA.ViewModels;
using BelleVex.SA.Common.Interfaces;

namespace BelleVex.SA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketsView : ContentPage
	{
		/// <summary>
		/// Page layout comes from compiled XAML; the XamlCompilation attribute makes markup errors
		/// fail the build instead of at runtime.
		/// </summary>
		public TicketsView ()
		{
			// Must run first in the constructor, because named controls from the markup are null
			// until it returns.
			InitializeComponent ();
		}
	}
}
