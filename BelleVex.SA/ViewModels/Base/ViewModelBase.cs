/*
 * Base for view models: it shares the dialog, navigation, settings and logging services and a busy
 * flag that raises a change notification on every set, even when the value is unchanged.
 */
using System.Threading.Tasks;
using BelleVex.SA.Services.Dialog;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Navigation;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels.Base;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels.Base
{
    public abstract class ViewModelBase : ExtendedBindableObject
    {
        protected readonly IDialogService DialogService;
        protected readonly INavigationService NavigationService;
        protected readonly ISettingsService SettingsService;
        protected readonly ILoggingService LoggingService;

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Services come from the static locator rather than constructor parameters, so the
        /// locator's container must build before any view model exists.
        /// </summary>
        public ViewModelBase()
        {
            DialogService = ViewModelLocator.Resolve<IDialogService>();
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
            SettingsService = ViewModelLocator.Resolve<ISettingsService>();
            LoggingService = ViewModelLocator.Resolve<ILoggingService>();
        }

        /// <summary>
        /// The base version ignores the argument and returns a completed task; subclasses override
        /// it to receive navigation data.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.FromResult(false);
        }
    }
}
