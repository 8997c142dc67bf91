/*
 * Navigates by view model type. CreatePage maps a view model to its view by name, Views.XView for
 * ViewModels.XViewModel in the same assembly, and wires a view model onto the page if it has none.
 * Login and Home pages, or any first page, replace the MainPage with a new navigation stack; every
 * other page is pushed onto the current one. After the page is shown, its view model's
 * InitializeAsync receives the navigation parameter. The stack helpers work on
 * Application.Current.MainPage and do nothing while it is not a CustomNavigationView.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;
using BelleVex.SA.Views;
using Xamarin.Forms;

namespace BelleVex.SA.Services.Navigation
{
    /// <summary>
    /// Navigates by view model: the view is found by the naming rule ViewModelLocator uses
    /// (Views.XView for ViewModels.XViewModel). Login and Home start a new navigation stack; every
    /// other page is pushed onto the current one.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly ISettingsService _settingsService;

        public NavigationService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// Null while MainPage is not a CustomNavigationView, for example before the first
        /// navigation.
        /// </summary>
        private static CustomNavigationView Navigation => Application.Current.MainPage as CustomNavigationView;

        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var stack = Navigation?.Navigation.NavigationStack;
                // The second entry from the top is the page below the current one: with a stack of
                // 3 pages that is index 1. With one page or none the result is null.
                return stack?.Count > 1 ? stack[stack.Count - 2].BindingContext as ViewModelBase : null;
            }
        }

        public Task InitializeAsync()
        {
            // Decides the first page from the stored authentication flag.
            return _settingsService.IsAuthenticated ? NavigateToAsync<HomeViewModel>() : NavigateToAsync<LoginViewModel>();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task NavigateBackAsync()
        {
            // Pops only when a page lies underneath, so the root page is never removed.
            return Navigation?.Navigation.NavigationStack.Count > 1 ? Navigation.PopAsync() : Task.CompletedTask;
        }

        public Task RemoveLastFromBackStackAsync()
        {
            var stack = Navigation?.Navigation.NavigationStack;
            if (stack?.Count > 1)
            {
                // Removes the page directly beneath the current one, so going back skips it.
                Navigation.Navigation.RemovePage(stack[stack.Count - 2]);
            }
            return Task.CompletedTask;
        }

        public Task RemoveBackStackAsync()
        {
            var stack = Navigation?.Navigation.NavigationStack;
            // Copies every page but the top one into a list first, because removing pages changes
            // the stack while it is being walked; with no stack the list is empty.
            foreach (var page in stack?.Take(stack.Count - 1).ToList() ?? Enumerable.Empty<Page>().ToList())
            {
                Navigation.Navigation.RemovePage(page);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends the session: the token is dropped and Login shows.
        /// </summary>
        public Task SignOutAsync()
        {
            // The session data is cleared before Login is shown, so Login starts with no token.
            _settingsService.IsAuthenticated = false;
            _settingsService.Token = string.Empty;
            return NavigateToAsync<LoginViewModel>();
        }

        private async Task InternalNavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = CreatePage(viewModelType);
            // A Login or Home page, or any page while there is no navigation stack yet, becomes
            // the root of a new stack, which drops all earlier pages.
            if (page is LoginView || page is HomeView || Navigation == null)
            {
                Application.Current.MainPage = new CustomNavigationView(page);
            }
            else
            {
                await Navigation.PushAsync(page);
            }
            // The view model is initialized only after the page is shown, and receives the
            // parameter, which may be null.
            await ((ViewModelBase)page.BindingContext).InitializeAsync(parameter);
        }

        private static Page CreatePage(Type viewModelType)
        {
            // For example BelleVex.SA.ViewModels.HomeViewModel becomes BelleVex.SA.Views.HomeView.
            var viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
            // The view is looked up in the view model's assembly; a missing view type throws.
            var viewType = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelType.GetTypeInfo().Assembly.FullName))
                ?? throw new Exception($"Cannot locate page type for {viewModelType}");
            var page = (Page)Activator.CreateInstance(viewType);
            // The ViewModelLocator wiring happens only when the page did not set a view model in
            // its own constructor.
            if (!(page.BindingContext is ViewModelBase))
            {
                ViewModelLocator.SetAutoWireViewModel(page, true);
            }
            return page;
        }
    }
}
