/*
 * Builds in code the Telerik list view cell that shows one validity ticket row. A styled frame
 * wraps a five-column grid. Most children bind to the row item for its sync state, icon, number
 * and validity dates. The edit button binds to the page's binding context instead. Styles and
 * converters are fetched by key through GetResource.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace BelleVex.SA.Views
{
    public partial class TimeRecordingView
    {
        private ListViewTemplateCell LoadValidityTicketTemplate()
        {
            var template = new ListViewTemplateCell();
            // Gives each template its own name scope, so names inside the cell are resolved apart
            // from the page's scope.
            Xamarin.Forms.Internals.NameScope.SetNameScope(template, new Xamarin.Forms.Internals.NameScope());

            var templateFrame = new Frame
            {
                Style = (Style) GetResource("ListItemBorderStyle")
            };

            // The columns are: status strip (auto), icon (30), edit button (auto), ticket number
            // (70), and the date range, which takes the rest of the width.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(30)});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(70)});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

            // CornerRadius(6, 0, 6, 0) rounds only the top-left and bottom-left corners, so the
            // 10-wide strip follows the frame's left edge.
            var syncLed = new BoxView
            {
                CornerRadius = new CornerRadius(6, 0, 6, 0),
                WidthRequest = 10
            };
            Grid.SetColumn(syncLed, 0);
            syncLed.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("SyncState", converter: (IValueConverter) GetResource("SyncStatusColorConverter")));

            grid.Children.Add(syncLed);

            var ticketType = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style) GetResource("GlyphLabel")
            };
            Grid.SetColumn(ticketType, 1);
            ticketType.SetBinding(Label.TextProperty, new Binding("TicketTypeIcon"));
            // Reuses the strip's SyncState converter, so the icon and the strip always show the
            // same colour.
            ticketType.SetBinding(Label.TextColorProperty,
                new Binding("SyncState", converter: (IValueConverter) GetResource("SyncStatusColorConverter")));

            grid.Children.Add(ticketType);

            var editBtn = new Button
            {
                Style = (Style) GetResource("ListItemEditIconStyle")
            };
            Grid.SetColumn(editBtn, 2);
            // The command is taken from the page's BindingContext, because the cell's own context
            // is the row item. Binding(".") then passes that row item as the command parameter.
            editBtn.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.EditCustomerDataCommand", source: TimeRecordingPage));
            editBtn.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // Visibility follows the page's IsDisabled flag as mapped by BooleanConverter, not any
            // property of the row.
            editBtn.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.IsDisabled",
                    converter: (IValueConverter) GetResource("BooleanConverter"), source: TimeRecordingPage));

            grid.Children.Add(editBtn);

            var ticketNumberLbl = new Label
            {
                Style = (Style) GetResource("ListItemHeaderStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(ticketNumberLbl, 3);
            // Binding(".") hands the whole item to TicketNumberConverter, so the converter alone
            // decides the displayed number text.
            ticketNumberLbl.SetBinding(Label.TextProperty,
                new Binding(".", converter: (IValueConverter) GetResource("TicketNumberConverter")));

            grid.Children.Add(ticketNumberLbl);

            var validFromSpan = new Span();
            // Formats as day.month.year. If the binding fails, the span shows "?", so a row with
            // both dates failing reads "? - ?".
            validFromSpan.SetBinding(Span.TextProperty,
                new Binding("TicketValidFrom", stringFormat: "{0:dd.MM.yyyy}") {FallbackValue = "?"});

            var validUntilSpan = new Span();
            validUntilSpan.SetBinding(Span.TextProperty,
                new Binding("TicketValidUntil", stringFormat: "{0:dd.MM.yyyy}") {FallbackValue = "?"});

            var ticketDateLbl = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style) GetResource("ListItemHeaderStyle"),
                Padding = new Thickness(0, 0, 5, 0),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        validFromSpan,
                        new Span {Text = " - "},
                        validUntilSpan
                    }
                }
            };
            Grid.SetColumn(ticketDateLbl, 4);

            grid.Children.Add(ticketDateLbl);

            templateFrame.Content = grid;

            template.View = templateFrame;

            return template;
        }
    }
}
