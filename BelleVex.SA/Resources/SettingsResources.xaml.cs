/*
 * Xamarin.Forms resource dictionary whose entries are loaded from its paired XAML on construction.
 */
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    public partial class SettingsResources : Xamarin.Forms.ResourceDictionary
    {
        public SettingsResources()
        {
            InitializeComponent();
        }
    }
}
