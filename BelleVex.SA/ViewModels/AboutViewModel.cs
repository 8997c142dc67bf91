using BelleVex.SA.Services.Info;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
            // Opens a fixed web address through Xamarin.Forms Device.OpenUri, which hands it to
            // the platform.
            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://www.company.example/")));

            // Bound to the app bar's left button; the async lambda awaits the back navigation.
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        public ICommand OpenWebCommand { get; }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        /// <summary>
        /// Resolves IInfoService through DependencyService on every read, so the version is not
        /// cached here.
        /// </summary>
        public string Version => DependencyService.Get<IInfoService>().GetVersionNumber();
    }
}
