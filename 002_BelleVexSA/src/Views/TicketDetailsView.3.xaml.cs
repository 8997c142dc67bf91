using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDetailsView : ContentPage
    {
        /// <summary>
        /// Page for one ticket; its layout comes from compiled XAML markup.
        /// </summary>
        public TicketDetailsView()
        {
            // Must run first so named controls exist before any use.
            InitializeComponent();
        }
    }
}
