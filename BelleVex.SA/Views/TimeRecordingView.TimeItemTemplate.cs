/*
 * Builds, in code, the row template for the page's time-item list. Each row is a Frame holding a
 * five-column grid with a sync-state colour bar, the item type, start and end times, and a delete
 * button. Tapping the row and pressing the button both run commands on the page's view model,
 * found through an ancestor binding, and pass the row's item as the parameter.
 */
using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    public partial class TimeRecordingView : ContentPage
    {
        /// <summary>
        /// Builds the row template in code; every resource key it reads must be defined in the
        /// page's or the application's resources.
        /// </summary>
        DataTemplate LoadTimeItemTemplate()
        {
            // The factory lambda runs once per realized row, so each item gets its own cell,
            // gestures and bindings rather than shared instances.
            var itemTemplate = new DataTemplate(() =>
            {
                
                var cell = new ListViewTemplateCell();

                var rootGrid = new Frame() { Style = (Style)GetResource("ListItemBorderStyle") };


                // The tap recognizer goes on the Frame, so a tap anywhere on the row edits it; the
                // delete button sits inside it and has its own command.
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The row's BindingContext is the item, so the relative source climbs to the
                // enclosing TimeRecordingView and binds to its BindingContext's edit command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditTimeItemCommand", source: new RelativeBindingSource(mode: RelativeBindingSourceMode.FindAncestor, ancestorType: typeof(TimeRecordingView), ancestorLevel: 1)));
                // Binding "." passes the whole item as the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                rootGrid.GestureRecognizers.Add(tapGestureRecognizer);

                // Columns: 0 sync bar, 1 type label taking the leftover width, 2 start, 3 end, 4
                // delete button; the Auto columns size to their content.
                var contentGrid = new Grid();
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var syncStateBoxView = new BoxView();
                syncStateBoxView.SetValue(Grid.ColumnProperty, 0);
                // Corner order is top-left, top-right, bottom-left, bottom-right, so only the left
                // corners are rounded to match the frame's edge.
                syncStateBoxView.SetValue(BoxView.CornerRadiusProperty, new CornerRadius(6, 0, 6, 0));
                syncStateBoxView.SetBinding(BoxView.BackgroundColorProperty, new Binding("SyncState") { Converter = (IValueConverter)GetResource("SyncStatusColorConverter") });
                syncStateBoxView.SetValue(BoxView.WidthRequestProperty, 10d);

                contentGrid.Children.Add(syncStateBoxView);

                var itemTypeLabel = new Label() { Style = (Style)GetResource("ListItemHeaderStyle") };
                itemTypeLabel.SetValue(Grid.ColumnProperty, 1);
                itemTypeLabel.SetBinding(Label.TextProperty, new Binding("ItemTypeString"));
                itemTypeLabel.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
                itemTypeLabel.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

                contentGrid.Children.Add(itemTypeLabel);

                var startTimeLabel = new Label() { Style = (Style)GetResource("ListItemHeaderStyle") };
                startTimeLabel.SetValue(Grid.ColumnProperty, 2);
                // The backslash makes the colon a literal in the custom format; nine hours five
                // minutes shows as "09:05".
                startTimeLabel.SetBinding(Label.TextProperty, new Binding(path: "Start", stringFormat: "{0:hh\\:mm}"));
                startTimeLabel.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);

                contentGrid.Children.Add(startTimeLabel);

                var endTimeLabel = new Label() { Style = (Style)GetResource("ListItemHeaderStyle") };
                endTimeLabel.SetValue(Grid.ColumnProperty, 3);
                endTimeLabel.SetBinding(Label.TextProperty, new Binding(path: "End", stringFormat: "{0:hh\\:mm}"));
                endTimeLabel.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);

                contentGrid.Children.Add(endTimeLabel);

                var deleteButton = new Button() { Style = (Style)GetResource("ListItemTrashIconStyle") };
                deleteButton.SetValue(Grid.ColumnProperty, 4);
                deleteButton.SetBinding(Button.CommandProperty, new Binding(path: "BindingContext.RemoveTimeCommand", source: new RelativeBindingSource(mode: RelativeBindingSourceMode.FindAncestor, ancestorType: typeof(TimeRecordingView), ancestorLevel: 1)));
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // Visibility comes from the page's view model, not the item, so every row shows or
                // hides its delete button together.
                deleteButton.SetBinding(Button.IsVisibleProperty, new Binding(path: "BindingContext.AllowDeleteTime", source: new RelativeBindingSource(mode: RelativeBindingSourceMode.FindAncestor, ancestorType: typeof(TimeRecordingView), ancestorLevel: 1)));

                contentGrid.Children.Add(deleteButton);

                rootGrid.Content = contentGrid;

                // The Frame becomes the cell's view; the template returns the cell, not the Frame.
                cell.View = rootGrid;
                return cell;
            });

            return itemTemplate;
        }
    }

}
