/*
 * Builds in code the list cell for a ticket with notes: a framed grid row with a sync-status
 * stripe, a type glyph, an edit button, the ticket number and an editable notes field. Item values
 * bind to the cell's own binding context, while the edit command and read-only state bind through
 * the page's BindingContext. Styles and converters are looked up first on the page, then on the
 * application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;

namespace BelleVex.SA.Views
{
	public partial class TimeRecordingView : ContentPage
	{
		private object LoadNotesTicketTemplate()
		{
			// Bindings that use this as their source read the page's view model instead of the
			// list item.
			var pageReference = FindByName("TimeRecordingPage");

			var syncStatusBox = new BoxView
			{
				WidthRequest = 10,
				CornerRadius = new CornerRadius(6, 0, 6, 0)
			};
			Grid.SetColumn(syncStatusBox, 0);
			// The same converter colours both the stripe and the glyph, so both follow SyncState
			// together.
			syncStatusBox.SetBinding(VisualElement.BackgroundColorProperty,
				new Binding("SyncState", converter: (IValueConverter)GetTemplateResource("SyncStatusColorConverter")));

			var ticketTypeLabel = new Label
			{
				Style = (Style)GetTemplateResource("GlyphLabel"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			Grid.SetColumn(ticketTypeLabel, 1);
			ticketTypeLabel.SetBinding(Label.TextProperty, new Binding("TicketTypeIcon"));
			ticketTypeLabel.SetBinding(Label.TextColorProperty,
				new Binding("SyncState", converter: (IValueConverter)GetTemplateResource("SyncStatusColorConverter")));

			var editButton = new Button
			{
				Style = (Style)GetTemplateResource("ListItemEditIconStyle")
			};
			Grid.SetColumn(editButton, 2);
			editButton.SetBinding(Button.CommandProperty,
				new Binding("BindingContext.EditCustomerDataCommand", source: pageReference));
			// Binding "." passes the whole list item to the edit command.
			editButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			editButton.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("BindingContext.IsDisabled", converter: (IValueConverter)GetTemplateResource("BooleanConverter"), source: pageReference));

			var ticketNumberLabel = new Label
			{
				Style = (Style)GetTemplateResource("ListItemHeaderStyle"),
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(ticketNumberLabel, 3);
			ticketNumberLabel.SetBinding(Label.TextProperty,
				new Binding(".", converter: (IValueConverter)GetTemplateResource("TicketNumberConverter")));

			var notesEntry = new Entry
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(notesEntry, 4);
			notesEntry.SetBinding(Entry.TextProperty, new Binding("Notes"));
			// The entry binds IsDisabled directly, while the button's visibility passes it through
			// BooleanConverter.
			notesEntry.SetBinding(InputView.IsReadOnlyProperty,
				new Binding("BindingContext.IsDisabled", source: pageReference));

			// The stripe and button size to their content, while the glyph and number get fixed
			// widths. The star column gives all remaining width to the notes entry.
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition{ Width = GridLength.Auto },
					new ColumnDefinition{ Width = 30 },
					new ColumnDefinition{ Width = GridLength.Auto },
					new ColumnDefinition{ Width = 70 },
					new ColumnDefinition{ Width = GridLength.Star }
				}
			};
			// Children are added without positions; each column comes from the earlier
			// Grid.SetColumn calls.
			grid.Children.Add(syncStatusBox);
			grid.Children.Add(ticketTypeLabel);
			grid.Children.Add(editButton);
			grid.Children.Add(ticketNumberLabel);
			grid.Children.Add(notesEntry);

			return new ListViewTemplateCell
			{
				View = new Frame
				{
					Style = (Style)GetTemplateResource("ListItemBorderStyle"),
					Content = grid
				}
			};
		}

		/// <summary>
		/// A key on the page's Resources shadows the same key in Application.Current.Resources.
		/// </summary>
		private object GetTemplateResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
