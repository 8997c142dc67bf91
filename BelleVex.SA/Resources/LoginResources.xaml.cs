/*
 * Backs a XAML resource dictionary, with its markup compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginResources : ResourceDictionary
    {
        public LoginResources()
        {
            // Fills this dictionary from the paired XAML markup.
            InitializeComponent();
        }
    }
}
