// Stands in for Telerik UI for Xamarin's Chart theme: an empty dictionary the app merges.
namespace Telerik.XamarinForms.Chart
{
    public class TelerikThemeStyles : Xamarin.Forms.ResourceDictionary
    {
    }
}
