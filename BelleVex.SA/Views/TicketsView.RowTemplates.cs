/*
 * Builds the row views of the tickets list in code. Each of the three nested loaders exposes
 * LoadDataTemplate, which returns the content of one row. The private-ticket loader builds a
 * ListViewTemplateCell around a framed four-column grid: a header bar, the ticket id and customer
 * name, start and end times, and a go icon. It resolves styles and the page reference by walking
 * parentValues in order. The two group loaders hand the work to methods of the outer page through
 * root, so parentValues and root must be set before LoadDataTemplate runs.
 */
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelleVex.SA.Views
{
    public partial class TicketsView : ContentPage
    {
        /// <summary>
        /// Loads the row of a private ticket; parentValues are the elements around the list.
        /// </summary>
        private sealed class PrivateTicketTemplate
        {
            internal object[] parentValues;
            internal TicketsView root;

            /// <summary>
            /// Every binding here has a relative path, so the values come from the row item that
            /// the list sets as the cell's binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Style = FindStyle("ListItemBorderStyle"),
                };

                var tapGesture = new TapGestureRecognizer();
                // The command is taken from the BindingContext of the element named TicketsPage,
                // which is found through the name scopes of parentValues.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.GoCommand", source: FindReference("TicketsPage")));
                // The path "." passes the whole row item to the command as its parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                // Only the second column is Star, so the ticket info takes whatever width the
                // header bar, the times and the icon leave over.
                var grid = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                var rowHeader = new BoxView {
                    Style = FindStyle("ListItemRowHeaderStyle"),
                };
                Grid.SetColumn(rowHeader, 0);
                grid.Children.Add(rowHeader);

                var ticketLabel = new Label {
                    Style = FindStyle("ListItemHeaderStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                ticketLabel.SetBinding(Label.TextProperty, "TicketId");

                var customerLabel = new Label {
                    Style = FindStyle("ListItemHeaderStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                customerLabel.SetBinding(Label.TextProperty, "CustomerName");

                var ticketInfo = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        ticketLabel,
                        customerLabel,
                    },
                };
                Grid.SetColumn(ticketInfo, 1);
                grid.Children.Add(ticketInfo);

                var startLabel = new Label {
                    Style = FindStyle("ListItemHeaderStyle"),
                };
                // The colon is escaped for the custom format string, so a value at 14:05 shows as
                // 14:05 in 24-hour time.
                startLabel.SetBinding(Label.TextProperty, "CurrentStart", stringFormat: "{0:HH\\:mm}");

                var endLabel = new Label {
                    Style = FindStyle("ListItemHeaderStyle"),
                };
                endLabel.SetBinding(Label.TextProperty, "CurrentEnd", stringFormat: "{0:HH\\:mm}");

                var times = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        startLabel,
                        endLabel,
                    },
                };
                Grid.SetColumn(times, 2);
                grid.Children.Add(times);

                var goIcon = new Label {
                    Style = FindStyle("ListItemGoIconStyle"),
                };
                Grid.SetColumn(goIcon, 3);
                grid.Children.Add(goIcon);

                frame.Content = grid;

                return new ListViewTemplateCell
                {
                    View = frame,
                };
            }

            /// <summary>
            /// Parents are checked in array order and the first dictionary holding the key wins.
            /// Otherwise the application dictionary is used, whose indexer throws
            /// KeyNotFoundException for a missing key. The cast fails if the stored value is not a
            /// Style.
            /// </summary>
            private Style FindStyle(string key)
            {
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    // Elements without a resource dictionary are skipped rather than dereferenced.
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                        return (Style)value;
                }
                return (Style)Application.Current.Resources[key];
            }

            /// <summary>
            /// Entries that are not bindable objects, or that carry no name scope, are skipped. The
            /// first match is returned, and null if no scope knows the name.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (var parent in parentValues.OfType<BindableObject>())
                {
                    var found = NameScope.GetNameScope(parent)?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }

        /// <summary>
        /// Loads the row of a group ticket, built by CreateTicketTemplate.
        /// </summary>
        private sealed class GroupTicketTemplate
        {
            internal object[] parentValues;
            internal TicketsView root;

            /// <summary>
            /// A new template is created on each call and its content is instantiated straight
            /// away.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateTicketTemplate().CreateContent();
        }

        /// <summary>
        /// Loads the row of a group assignment, built by LoadGroupAssignmentTemplate.
        /// </summary>
        private sealed class GroupAssignmentTemplate
        {
            internal object[] parentValues;
            internal TicketsView root;

            /// <summary>
            /// Whatever LoadGroupAssignmentTemplate returns is passed on unchanged as the row
            /// content.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadGroupAssignmentTemplate();
        }
    }
}
