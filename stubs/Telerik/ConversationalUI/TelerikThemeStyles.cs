// Stands in for Telerik UI for Xamarin's ConversationalUI theme: an empty dictionary the app merges.
namespace Telerik.XamarinForms.ConversationalUI
{
    public class TelerikThemeStyles : Xamarin.Forms.ResourceDictionary
    {
    }
}
