// Stands in for Telerik UI for Xamarin's data grid theme: an empty dictionary the app merges.
namespace Telerik.XamarinForms.DataGrid
{
    public class TelerikThemeStyles : Xamarin.Forms.ResourceDictionary
    {
    }
}
