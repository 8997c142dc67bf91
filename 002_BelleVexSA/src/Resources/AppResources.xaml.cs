using Xamarin.Forms;

namespace BelleVex.SA.Resources
{
    public partial class AppResources : ResourceDictionary
    {
        public AppResources()
        {
            // Fills the dictionary from its XAML; skipping it leaves it empty.
            InitializeComponent();
        }
    }
}
