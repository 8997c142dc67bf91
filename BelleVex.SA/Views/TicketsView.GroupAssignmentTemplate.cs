/*
 * Builds in code the list cell for one group assignment. The cell is a tappable frame around a
 * four-column grid: a row-header bar, the bound Name, the start time stacked above the end time,
 * and a go icon. Tapping the cell sends the item to the page's GoCommand. Each style is looked up
 * by key through FindStyle.
 */
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
	public partial class TicketsView : ContentPage
	{

		private ListViewTemplateCell LoadGroupAssignmentTemplate ()
		{
			var border = new Frame { Style = FindStyle ("ListItemBorderStyle") };

			var tap = new TapGestureRecognizer ();
			// The cell's BindingContext is the list item, so the command is bound through the
			// element named TicketsPage to reach the page's view model.
			tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.GoCommand", source: FindByName ("TicketsPage")));
			// "." passes the whole bound item as the command parameter.
			tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			border.GestureRecognizers.Add (tap);

			var grid = new Grid ();
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			// The star column gives the name all leftover width, so the times and icon stay at the
			// right edge.
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });

			var rowHeader = new BoxView { Style = FindStyle ("ListItemRowHeaderStyle") };
			Grid.SetColumn (rowHeader, 0);
			grid.Children.Add (rowHeader);

			var nameLabel = new Label
			{
				Style = FindStyle ("ListItemHeaderStyle"),
				VerticalOptions = LayoutOptions.Center
			};
			nameLabel.SetBinding (Label.TextProperty, new Binding ("Name"));
			Grid.SetColumn (nameLabel, 1);
			grid.Children.Add (nameLabel);

			var times = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn (times, 2);

			var startLabel = new Label { Style = FindStyle ("ListItemHeaderStyle") };
			// Shows 24-hour hours and minutes, such as 14:05.
			startLabel.SetBinding (Label.TextProperty, new Binding ("TimeStart", stringFormat: "{0:HH\\:mm}"));
			times.Children.Add (startLabel);

			var endLabel = new Label { Style = FindStyle ("ListItemHeaderStyle") };
			endLabel.SetBinding (Label.TextProperty, new Binding ("TimeEnd", stringFormat: "{0:HH\\:mm}"));
			times.Children.Add (endLabel);

			grid.Children.Add (times);

			var goIcon = new Label { Style = FindStyle ("ListItemGoIconStyle") };
			Grid.SetColumn (goIcon, 3);
			grid.Children.Add (goIcon);

			border.Content = grid;

			return new ListViewTemplateCell { View = border };
		}

		private Style FindStyle (string key)
		{
			// A style in the page's own resources takes precedence over an application-wide style
			// with the same key.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (Style)value;
			// The indexer throws if the key is also missing here, and the cast throws if the value
			// is not a Style.
			return (Style)Application.Current.Resources[key];
		}
	}
}
