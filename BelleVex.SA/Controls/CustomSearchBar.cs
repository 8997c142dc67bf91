/*
 * SearchBar subclass that adds only a constructor calling the base.
 */
using Xamarin.Forms;

namespace BelleVex.SA.Controls
{
    public class CustomSearchBar : SearchBar
    {
        public CustomSearchBar(): base()
        {
        }
    }
}
