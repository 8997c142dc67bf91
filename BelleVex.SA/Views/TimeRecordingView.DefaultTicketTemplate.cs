/*
 * Builds in code the list-row template for time recording tickets: a framed seven-column grid
 * holding a sync-state colour strip, a ticket type glyph, an edit button, the ticket number, the
 * customer name, the state text and a delete button. Row bindings resolve against each ticket
 * item. The two buttons instead bind their command and visibility through TimeRecordingPage's
 * BindingContext and pass the row item as the command parameter. Styles and converters come from
 * GetResource, which checks the page's resources before the application's.
 */
namespace BelleVex.SA.Views {
    using Telerik.XamarinForms.DataControls.ListView;
    using Xamarin.Forms;

    public partial class TimeRecordingView : ContentPage {

        /// <summary>
        /// Returns a ListViewTemplateCell whose View is the finished frame. Each call builds a
        /// fresh element tree.
        /// </summary>
        internal object LoadDefaultTicketTemplate()
        {
            var timeRecordingViewItem = new ListViewTemplateCell();
            var frame = new Frame();
            var parentGrid = new Grid();

            // A missing resource key yields null from GetResource, so the cast leaves the style
            // unset rather than throwing.
            frame.Style = (Style)GetResource("ListItemBorderStyle");

            // The seven columns follow the child order: Auto for the strip, 30 for the glyph, Auto
            // for the edit button, 70 for the number, Star so the customer name takes the
            // remaining width, then Auto for state and delete.
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var SyncState = new BoxView();
            Grid.SetColumn(SyncState, 0);
            // CornerRadius takes topLeft, topRight, bottomLeft, bottomRight, so only the two left
            // corners are rounded.
            SyncState.CornerRadius = new CornerRadius(6, 0, 6, 0);
            SyncState.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("SyncState", converter: (IValueConverter)GetResource("SyncStatusColorConverter")));
            // The strip sits in an Auto column, so this request sets that column to 10 wide.
            SyncState.WidthRequest = 10d;
            parentGrid.Children.Add(SyncState);

            var TicketTypeIcon = new Label();
            Grid.SetColumn(TicketTypeIcon, 1);
            TicketTypeIcon.SetBinding(Label.TextProperty, new Binding("TicketTypeIcon"));
            TicketTypeIcon.VerticalOptions = LayoutOptions.Center;
            TicketTypeIcon.HorizontalOptions = LayoutOptions.Start;
            TicketTypeIcon.Style = (Style)GetResource("GlyphLabel");
            // The same converter colours the glyph, so the icon and the strip show the same sync
            // colour.
            TicketTypeIcon.SetBinding(Label.TextColorProperty,
                new Binding("SyncState", converter: (IValueConverter)GetResource("SyncStatusColorConverter")));
            parentGrid.Children.Add(TicketTypeIcon);

            var EditCustomerButton = new Button();
            Grid.SetColumn(EditCustomerButton, 2);
            EditCustomerButton.Style = (Style)GetResource("ListItemEditIconStyle");
            // With the page as source, the path reaches the page's view model, not the row item.
            EditCustomerButton.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.EditCustomerDataCommand", source: TimeRecordingPage));
            // The "." path passes the whole ticket item to the command.
            EditCustomerButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            EditCustomerButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.IsDisabled", converter: (IValueConverter)GetResource("BooleanConverter"), source: TimeRecordingPage));
            parentGrid.Children.Add(EditCustomerButton);

            var TicketNumber = new Label();
            Grid.SetColumn(TicketNumber, 3);
            TicketNumber.SetBinding(Label.TextProperty,
                new Binding(".", converter: (IValueConverter)GetResource("TicketNumberConverter")));
            TicketNumber.Style = (Style)GetResource("ListItemHeaderStyle");
            TicketNumber.VerticalOptions = LayoutOptions.Center;
            parentGrid.Children.Add(TicketNumber);

            var CustomerName = new Label();
            Grid.SetColumn(CustomerName, 4);
            CustomerName.SetBinding(Label.TextProperty, new Binding("CustomerName"));
            CustomerName.VerticalOptions = LayoutOptions.Center;
            CustomerName.HorizontalOptions = LayoutOptions.FillAndExpand;
            parentGrid.Children.Add(CustomerName);

            var TicketState = new Label();
            Grid.SetColumn(TicketState, 5);
            TicketState.SetBinding(Label.TextProperty, new Binding("State"));
            // One converter feeds both TextColor and FontAttributes, so it must return a value
            // fitting each target property.
            TicketState.SetBinding(Label.TextColorProperty,
                new Binding("State", converter: (IValueConverter)GetResource("TimeRecordingTicketStateConverter")));
            TicketState.SetBinding(Label.FontAttributesProperty,
                new Binding("State", converter: (IValueConverter)GetResource("TimeRecordingTicketStateConverter")));
            TicketState.VerticalOptions = LayoutOptions.Center;
            TicketState.HorizontalOptions = LayoutOptions.FillAndExpand;
            parentGrid.Children.Add(TicketState);

            var DeleteTaskButton = new Button();
            Grid.SetColumn(DeleteTaskButton, 6);
            DeleteTaskButton.Style = (Style)GetResource("ListItemTrashIconStyle");
            DeleteTaskButton.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.RemoveTicketCommand", source: TimeRecordingPage));
            DeleteTaskButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            DeleteTaskButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.IsDisabled", converter: (IValueConverter)GetResource("BooleanConverter"), source: TimeRecordingPage));
            parentGrid.Children.Add(DeleteTaskButton);

            frame.Content = parentGrid;
            timeRecordingViewItem.View = frame;
            return timeRecordingViewItem;
        }

        private object GetResource(string key)
        {
            // Page-level resources win over application-level ones with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional covers a missing Application.Current. If neither dictionary has
            // the key, null is returned.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
