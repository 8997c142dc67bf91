/*
 * Builds a resource collection declared in XAML and compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeResources
    {
        public HomeResources()
        {
            // Populates this instance with the entries declared in the XAML markup.
            InitializeComponent();
        }
    }
}
