/*
 * Exposes a URL read from user settings, plus a back command that passes straight through to the
 * navigation service. The constructor looks up the CustomUrl user configuration once. When that
 * lookup fails, CustomUrl stays null.
 */
using BelleVex.SA.Helpers;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class CustomViewModel : ViewModelBase
    {
        private ISettingsService _settingsService;
        private string _customUrl;

        #region Commands

        public ICommand AppBarLeftButtonCommand { get; private set; }

        #endregion

        #region View Properties

        public string CustomUrl
        {
            get { return _customUrl; }
            private set
            {
                _customUrl = value;
                OnPropertyChanged("CustomUrl");
            }
        }

        #endregion

        public CustomViewModel(ISettingsService settingsService)
        {
            this._settingsService = settingsService;
            this.AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());

            // The setter is private, so this single read in the constructor is the only place the
            // value is ever set for the life of the view model.
            if (_settingsService.GetUserConfiguration(UserConfigurationKey.CustomUrl, out string customUrl))
            {
                this.CustomUrl = customUrl;
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }
    }
}
