/*
 * Navigation contract in which pages are chosen by view-model type. NavigateToAsync targets a
 * TViewModel, optionally with a parameter. The contract also covers back-stack removal, going
 * back, sign-out, and access to the previous page's view model.
 */
using System.Threading.Tasks;
using BelleVex.SA.ViewModels.Base;

namespace BelleVex.SA.Services.Navigation
{
    public interface INavigationService
    {
        ViewModelBase PreviousPageViewModel { get; }
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task RemoveLastFromBackStackAsync();

        Task RemoveBackStackAsync();

        Task NavigateBackAsync();

        Task SignOutAsync();
    }
}
