/*
 * Builds the template cell for each menu row: a horizontal stack holding an icon label, a title
 * label and a fixed "synchronizing" label. The labels bind to the row item's IconSource, Title and
 * Enabled properties, so the bound item decides what each row shows. Fonts, colours and the
 * converter are fetched by key through FindResource, which searches the page's resources first and
 * then the application's.
 */
using BelleVex.SA.Localization;
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    public partial class HomeView : ContentPage
    {

        private ListViewTemplateCell CreateMenuItemCell()
        {
            var cell = new ListViewTemplateCell();

            var layout = new StackLayout
            {
                Padding = new Thickness(25, 5, 25, 5),
                Orientation = StackOrientation.Horizontal
            };

            var iconLabel = new Label
            {
                FontFamily = (OnPlatform<string>)FindResource("IconsFont"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = (Color)FindResource("PRIVARIAGrayColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 36,
                Margin = new Thickness(0, 0, 5, 0)
            };
            iconLabel.SetBinding(Label.TextProperty, "IconSource");
            // The icon and the title are visible only while the item's Enabled is true.
            iconLabel.SetBinding(VisualElement.IsVisibleProperty, "Enabled");
            layout.Children.Add(iconLabel);

            var titleLabel = new Label
            {
                FontFamily = "Segoe UI",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = (Color)FindResource("PRIVARIAGrayColor"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, "Enabled");
            layout.Children.Add(titleLabel);

            var synchronizingLabel = new Label
            {
                Text = AppResources.glo_Synchronizing,
                FontFamily = "Segoe UI",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Italic,
                TextColor = (Color)FindResource("PRIVARIAUltraLightColor"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // Visibility comes from Enabled passed through the "BooleanConverter" resource, so
            // whether this label shows in the same state as the title depends on that converter.
            synchronizingLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Enabled", converter: (IValueConverter)FindResource("BooleanConverter")));
            layout.Children.Add(synchronizingLabel);

            cell.View = layout;
            return cell;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page key overrides an application key of the
            // same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key returns null, and the Color casts above then throw when unboxing it.
            return null;
        }
    }
}
