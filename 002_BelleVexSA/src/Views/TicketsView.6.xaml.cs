using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketsView : ContentPage
    {
        public TicketsView()
        {
            InitializeComponent();
        }
    }
}
