/*
 * Builds the tickets page in code: an app bar, a day picker bound to CurrentDate, and private and
 * group ticket lists. The two group lists share one row, and ShowGroupList or ShowGroupTicketList
 * decides which one shows. Each list sends pull-to-refresh to RefreshCommand with itself as the
 * parameter.
 */
using Acr.UserDialogs;
using BelleVex.SA.Behaviors;
using BelleVex.SA.Controls;
using BelleVex.SA.Converters;
using BelleVex.SA.Localization;
using BelleVex.SA.Resources;
using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    public partial class TicketsView : ContentPage
    {
        private TicketsView TicketsPage;
        private RadListView radListViewTickets;
        private RadListView radListViewGroupAssignments;
        private RadListView radListViewGroupTickets;

        private void InitializeComponent()
        {
            TicketsPage = this;
            // As compiled XAML does for x:Name: the row templates find the page by this name.
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TicketsPage", this);

            Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new AppListResources());
            Resources.Add("BooleanConverter", new BooleanConverter());

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            var appearingBehavior = new EventToCommandBehavior();
            appearingBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Appearing");
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("AppearingCommand"));
            Behaviors.Add(appearingBehavior);

            var mainGrid = new Grid
            {
                Style = (Style)FindResource("DetailViewMainGridStyle")
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var appBar = new AppBar();
            appBar.SetBinding(AppBar.IsProcessingProperty, new Binding("IsBusy"));
            appBar.LeftButtonText = (string)FindResource("BackButtonIcon");
            appBar.SetValue(AppBar.TitleProperty, Localization.AppResources.title_Tickets);
            appBar.SetBinding(AppBar.LeftButtonCommandProperty, new Binding("AppBarLeftButtonCommand"));
            appBar.SetValue(AppBar.IsMiddleButtonVisibleProperty, false);
            mainGrid.Children.Add(appBar);

            var dateBorder = new RadBorder
            {
                Style = (Style)FindResource("ListViewSearchBarBorderStyle")
            };
            Grid.SetRow(dateBorder, 1);

            var dateGrid = new Grid
            {
                Margin = new Thickness(20, 0, 20, 0)
            };
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var previousDayButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)FindResource("IconButtonStyle"),
                Text = (string)FindResource("PreviousButtonIcon")
            };
            Grid.SetColumn(previousDayButton, 0);
            previousDayButton.SetBinding(Button.CommandProperty, new Binding("PreviousDayCommand"));
            dateGrid.Children.Add(previousDayButton);

            var currentDateLabel = new Label
            {
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = Color.White
            };
            Grid.SetColumn(currentDateLabel, 1);
            currentDateLabel.SetBinding(Label.TextProperty, new Binding("CurrentDate", stringFormat: "{0:dd.MM.yyyy}"));
            dateGrid.Children.Add(currentDateLabel);

            var nextDayButton = new Button
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("IconButtonStyle"),
                Text = (string)FindResource("NextButtonIcon")
            };
            Grid.SetColumn(nextDayButton, 2);
            nextDayButton.SetBinding(Button.CommandProperty, new Binding("NextDayCommand"));
            dateGrid.Children.Add(nextDayButton);

            dateBorder.Content = dateGrid;
            mainGrid.Children.Add(dateBorder);

            var booleanConverter = (IValueConverter)FindResource("BooleanConverter");

            var contentGrid = new Grid
            {
                Margin = new Thickness(10)
            };
            Grid.SetRow(contentGrid, 2);
            contentGrid.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: booleanConverter));
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            var privateTicketsLabel = new Label
            {
                Text = Localization.AppResources.tab_TicketsPrivate,
                Style = (Style)FindResource("DetailItemTextLargeStyle")
            };
            Grid.SetRow(privateTicketsLabel, 0);
            contentGrid.Children.Add(privateTicketsLabel);

            radListViewTickets = new RadListView
            {
                Style = (Style)FindResource("ListStyle")
            };
            Grid.SetRow(radListViewTickets, 1);
            radListViewTickets.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: booleanConverter));
            radListViewTickets.SetBinding(RadListView.IsPullToRefreshActiveProperty, new Binding("IsRefreshing"));
            radListViewTickets.SetBinding(RadListView.ItemsSourceProperty, new Binding("PrivateTickets"));

            var ticketsRefreshBehavior = new EventToCommandBehavior();
            ticketsRefreshBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "RefreshRequested");
            ticketsRefreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("RefreshCommand"));
            ticketsRefreshBehavior.SetValue(EventToCommandBehavior.CommandParameterProperty, radListViewTickets);
            radListViewTickets.Behaviors.Add(ticketsRefreshBehavior);

            var ticketTemplate = new DataTemplate();
            var ticketTemplateLoader = new PrivateTicketTemplate
            {
                parentValues = new object[] { ticketTemplate, radListViewTickets, contentGrid, mainGrid, this },
                root = this
            };
            ((IDataTemplate)ticketTemplate).LoadTemplate = ticketTemplateLoader.LoadDataTemplate;
            radListViewTickets.ItemTemplate = ticketTemplate;
            radListViewTickets.LayoutDefinition = new ListViewLinearLayout { ItemLength = 60 };
            radListViewTickets.ItemStyle = new ListViewItemStyle { BorderLocation = Location.None };
            contentGrid.Children.Add(radListViewTickets);

            var busyIndicator = new ActivityIndicator
            {
                Style = (Style)FindResource("ListBusyIndicatorStyle")
            };
            // Beside the lists' grid, which is hidden while busy.
            Grid.SetRow(busyIndicator, 2);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy"));
            mainGrid.Children.Add(busyIndicator);

            var separatorBorder = new RadBorder
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                BorderColor = (Color)FindResource("PRIVARIABlueColor"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(separatorBorder, 2);
            contentGrid.Children.Add(separatorBorder);

            var groupTicketsLabel = new Label
            {
                Text = Localization.AppResources.tab_TicketsGroup,
                Style = (Style)FindResource("DetailItemTextLargeStyle")
            };
            Grid.SetRow(groupTicketsLabel, 3);
            contentGrid.Children.Add(groupTicketsLabel);

            radListViewGroupAssignments = new RadListView
            {
                Style = (Style)FindResource("ListStyle")
            };
            Grid.SetRow(radListViewGroupAssignments, 4);
            radListViewGroupAssignments.SetBinding(IsVisibleProperty, new Binding("ShowGroupList"));
            radListViewGroupAssignments.SetBinding(RadListView.IsPullToRefreshActiveProperty, new Binding("IsRefreshing"));
            radListViewGroupAssignments.SetBinding(RadListView.ItemsSourceProperty, new Binding("GroupAssignments"));

            var groupAssignmentsRefreshBehavior = new EventToCommandBehavior();
            groupAssignmentsRefreshBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "RefreshRequested");
            groupAssignmentsRefreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("RefreshCommand"));
            groupAssignmentsRefreshBehavior.SetValue(EventToCommandBehavior.CommandParameterProperty, radListViewGroupAssignments);
            radListViewGroupAssignments.Behaviors.Add(groupAssignmentsRefreshBehavior);

            var assignmentTemplate = new DataTemplate();
            var assignmentTemplateLoader = new GroupAssignmentTemplate
            {
                parentValues = new object[] { assignmentTemplate, radListViewGroupAssignments, contentGrid, mainGrid, this },
                root = this
            };
            ((IDataTemplate)assignmentTemplate).LoadTemplate = assignmentTemplateLoader.LoadDataTemplate;
            radListViewGroupAssignments.ItemTemplate = assignmentTemplate;
            radListViewGroupAssignments.LayoutDefinition = new ListViewLinearLayout { ItemLength = 60 };
            radListViewGroupAssignments.ItemStyle = new ListViewItemStyle { BorderLocation = Location.None };
            contentGrid.Children.Add(radListViewGroupAssignments);

            radListViewGroupTickets = new RadListView
            {
                Style = (Style)FindResource("ListStyle")
            };
            Grid.SetRow(radListViewGroupTickets, 4);
            radListViewGroupTickets.SetBinding(IsVisibleProperty, new Binding("ShowGroupTicketList"));
            radListViewGroupTickets.SetBinding(RadListView.IsPullToRefreshActiveProperty, new Binding("IsRefreshing"));
            radListViewGroupTickets.SetBinding(RadListView.ItemsSourceProperty, new Binding("GroupTickets"));

            var groupTicketsRefreshBehavior = new EventToCommandBehavior();
            groupTicketsRefreshBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "RefreshRequested");
            groupTicketsRefreshBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("RefreshCommand"));
            groupTicketsRefreshBehavior.SetValue(EventToCommandBehavior.CommandParameterProperty, radListViewGroupTickets);
            radListViewGroupTickets.Behaviors.Add(groupTicketsRefreshBehavior);

            var groupTicketTemplate = new DataTemplate();
            var groupTicketTemplateLoader = new GroupTicketTemplate
            {
                parentValues = new object[] { groupTicketTemplate, radListViewGroupTickets, contentGrid, mainGrid, this },
                root = this
            };
            ((IDataTemplate)groupTicketTemplate).LoadTemplate = groupTicketTemplateLoader.LoadDataTemplate;
            radListViewGroupTickets.ItemTemplate = groupTicketTemplate;
            radListViewGroupTickets.LayoutDefinition = new ListViewLinearLayout { ItemLength = 60 };
            radListViewGroupTickets.ItemStyle = new ListViewItemStyle { BorderLocation = Location.None };
            contentGrid.Children.Add(radListViewGroupTickets);

            mainGrid.Children.Add(contentGrid);

            Content = mainGrid;
        }

        /// <summary>
        /// Checks the page's own resources first, then falls back to application resources. The
        /// indexer throws if neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
