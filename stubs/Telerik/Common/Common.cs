// Stands in for Telerik UI for Xamarin's common types: the theme colours (empty) and the sort order.
namespace Telerik.XamarinForms.Common
{
    public class BlueResources : Xamarin.Forms.ResourceDictionary
    {
    }

    public enum SortOrder
    {
        Ascending,
        Descending,
    }
}
