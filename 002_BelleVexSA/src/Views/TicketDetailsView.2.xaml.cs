namespace BelleVex.SA.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDetailsView : ContentPage
    {
        /// <summary>
        /// Page has no code-behind logic; AutoWireViewModel in XAML supplies the binding context.
        /// </summary>
        public TicketDetailsView()
        {
            this.InitializeComponent();
        }
    }
}
