using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutResources
    {
        public AboutResources()
        {
            // Loads the XAML, whose merged AppResources must supply PRIVARIAGrayColor.
            InitializeComponent();
        }
    }
}
