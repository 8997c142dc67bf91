/*
 * Builds the home page in code instead of XAML: a side drawer whose menu lists the view model's
 * categories plus settings, about and logoff buttons, over a dashboard of an app bar, status
 * labels and tappable counters. Every binding is a property-name path resolved against the page's
 * BindingContext.
 */
using BelleVex.SA.Behaviors;
using BelleVex.SA.Controls;
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
		/// <summary>
		/// Holds the drawer that InitializeComponent makes the page's whole Content.
		/// </summary>
		private RadSideDrawer drawer;

		public HomeView()
		{
			InitializeComponent();
			// On Android, the window resizes when the soft keyboard opens; this is set on
			// Application.Current, so it affects every page.
			if (Device.RuntimePlatform == Device.Android)
				Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.
					AndroidSpecific.WindowSoftInputModeAdjust.Resize);
		}

		/// <summary>
		/// Builds the page by hand: a RadSideDrawer becomes the whole page content, with the menu
		/// (one CreateMenuItemCell row per category) in its drawer and the dashboard as its main
		/// content.
		/// </summary>
		private void InitializeComponent()
		{
			Resources = new ResourceDictionary { MergedDictionaries = { new Resources.HomeResources() } };
			Resources.Add("BooleanConverter", new Converters.BooleanConverter());
			NavigationPage.SetHasNavigationBar(this, false);
			Behaviors.Add(Command("Appearing", nameof(HomeViewModel.AppearingCommand)));

			var menu = new RadListView { ItemTemplate = new DataTemplate(CreateMenuItemCell), SelectionMode = ListViewSelectionMode.Single, IsPullToRefreshEnabled = false };
			menu.SetBinding(RadListView.ItemsSourceProperty, nameof(HomeViewModel.Categories));
			menu.SetBinding(Xamarin.Forms.ListView.SelectedItemProperty, nameof(HomeViewModel.SelectedCategory), BindingMode.TwoWay);
			var drawerContent = new StackLayout { Children = { menu, Button(Localization.AppResources.mni_Settings, nameof(HomeViewModel.ShowSettingsCommand)), Button(Localization.AppResources.mni_AboutUs, nameof(HomeViewModel.ShowAboutCommand)), Button(Localization.AppResources.mni_Logoff, nameof(HomeViewModel.LogoffCommand)) } };

			var appBar = new AppBar { LeftButtonText = (string)FindResource("BurgerButtonIcon"), RightButtonText = (string)FindResource("SyncIcon"), IsMiddleButtonVisible = false };
			appBar.SetBinding(AppBar.TitleProperty, nameof(HomeViewModel.User));
			appBar.SetBinding(AppBar.IsProcessingProperty, nameof(HomeViewModel.IsBusy));
			appBar.SetBinding(AppBar.LeftButtonCommandProperty, nameof(HomeViewModel.AppBarLeftButtonCommand));
			appBar.SetBinding(AppBar.RightButtonCommandProperty, nameof(HomeViewModel.AppBarRightButtonCommand));
			var dashboard = new StackLayout
			{
				Children =
				{
					appBar,
					Text(nameof(HomeViewModel.Message)),
					Text(nameof(HomeViewModel.TimeRecordingMessage)),
					Text(nameof(HomeViewModel.CurrentSyncAction)),
					Counter(Localization.AppResources.label_PrivatBookings, nameof(HomeViewModel.PrivateBookingsCount), nameof(HomeViewModel.ShowTicketsCommand)),
					Counter(Localization.AppResources.label_GroupBookings, nameof(HomeViewModel.GroupBookingsCount), nameof(HomeViewModel.ShowTicketsCommand)),
					Counter(Localization.AppResources.label_Checkouts, nameof(HomeViewModel.CheckoutsCount), nameof(HomeViewModel.ShowTimeRecordingsCommand)),
					Counter(Localization.AppResources.mni_TeamNotifications, nameof(HomeViewModel.UnreadNotificationsCount), nameof(HomeViewModel.ShowTeamNotificationsCommand)),
				}
			};

			drawer = new RadSideDrawer { MainContent = dashboard, DrawerContent = drawerContent };
			drawer.SetBinding(RadSideDrawer.IsOpenProperty, nameof(HomeViewModel.IsOpen));
			Content = drawer;
		}

		private static EventToCommandBehavior Command(string eventName, string command)
		{
			var behavior = new EventToCommandBehavior { EventName = eventName };
			// The command comes from a binding rather than a fixed value, so it follows the view
			// model.
			behavior.SetBinding(EventToCommandBehavior.CommandProperty, command);
			return behavior;
		}

		private static Label Text(string path)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		private static Xamarin.Forms.Button Button(string text, string command)
		{
			var button = new Xamarin.Forms.Button { Text = text };
			button.SetBinding(Xamarin.Forms.Button.CommandProperty, command);
			return button;
		}

		/// <summary>
		/// A dashboard tile: its count and title; a tap opens its screen.
		/// </summary>
		private static View Counter(string title, string count, string command)
		{
			// The count label comes first and the fixed title after it.
			var tile = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Text(count), new Label { Text = title } } };
			var tap = new TapGestureRecognizer();
			// Two tiles bind the same ShowTicketsCommand, so a tap on either runs the same
			// command.
			tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
			tile.GestureRecognizers.Add(tap);
			return tile;
		}
	}
}
