/*
 * Builds the per-row template for a Telerik list of tickets and resolves named styles for it. Each
 * row is a tappable frame wrapping a four-column grid: a header strip, the ticket id and customer
 * name, the start and end times, and a go icon. Tapping a row sends that row's item to the
 * GoCommand on the page's BindingContext. Styles come from the page's resources first and
 * otherwise from the application's resources.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views {
    public partial class TicketsView : ContentPage {

        private DataTemplate CreateTicketTemplate() {

            // The factory lambda runs once for each cell the list creates, so every cell gets its
            // own set of views and bindings.
            return new DataTemplate(() => {

                var frame = new Frame {
                    Style = GetStyle("ListItemBorderStyle")
                };

                var tapGesture = new TapGestureRecognizer();
                // The page is the binding source here, because the cell's own BindingContext is
                // the row item, which has no GoCommand.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.GoCommand", source: this));
                // The path "." binds the whole row item, so the command receives the ticket object
                // itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var grid = new Grid();
                // Column widths: the header strip and the last two columns size to their content,
                // and the star column gives the ticket text all the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var rowHeader = new BoxView {
                    Style = GetStyle("ListItemRowHeaderStyle")
                };
                Grid.SetColumn(rowHeader, 0);
                grid.Children.Add(rowHeader);

                var ticketStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(ticketStack, 1);

                var ticketIdLabel = new Label {
                    Style = GetStyle("ListItemHeaderStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                ticketIdLabel.SetBinding(Label.TextProperty, new Binding("TicketId"));
                ticketStack.Children.Add(ticketIdLabel);

                var customerNameLabel = new Label {
                    Style = GetStyle("ListItemHeaderStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                customerNameLabel.SetBinding(Label.TextProperty, new Binding("CustomerName"));
                ticketStack.Children.Add(customerNameLabel);

                grid.Children.Add(ticketStack);

                var timeStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(timeStack, 2);

                var startLabel = new Label {
                    Style = GetStyle("ListItemHeaderStyle")
                };
                // The escaped colon is a literal separator, so a start of 14:05:30 shows as
                // "14:05" on a 24-hour clock.
                startLabel.SetBinding(Label.TextProperty, new Binding("CurrentStart", stringFormat: "{0:HH\\:mm}"));
                timeStack.Children.Add(startLabel);

                var endLabel = new Label {
                    Style = GetStyle("ListItemHeaderStyle")
                };
                endLabel.SetBinding(Label.TextProperty, new Binding("CurrentEnd", stringFormat: "{0:HH\\:mm}"));
                timeStack.Children.Add(endLabel);

                grid.Children.Add(timeStack);

                var goIcon = new Label {
                    Style = GetStyle("ListItemGoIconStyle")
                };
                Grid.SetColumn(goIcon, 3);
                grid.Children.Add(goIcon);

                frame.Content = grid;

                return new ListViewTemplateCell {
                    View = frame
                };
            });
        }

        /// <summary>
        /// A resource that is found but is not a Style makes either cast throw
        /// InvalidCastException.
        /// </summary>
        private Style GetStyle(string key) {

            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }
    }
}
