using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : Xamarin.Forms.ResourceDictionary
    {
        public AppResources()
        {
            // Without this call the dictionary stays empty and no markup resources load.
            InitializeComponent();
        }
    }
}
