/*
 * Code-behind for a XAML resource dictionary that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppListResources : ResourceDictionary
    {
        public AppListResources()
        {
            // Loads the resources declared in the XAML into this dictionary.
            InitializeComponent();
        }
    }
}
