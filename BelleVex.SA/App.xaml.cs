/*
 * Resolves the settings and logging services from the view-model locator at construction and
 * writes a local startup log entry. It then starts navigation once per platform: on UWP from the
 * constructor, and elsewhere from OnStart after App Center analytics and crash reporting start.
 */
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Navigation;
using BelleVex.SA.Services.Settings;
using NLog;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using BelleVex.SA.ViewModels.Base;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;

namespace BelleVex.SA
{
    public partial class App : Application
    {
        private ISettingsService _settingsService;
        /// <summary>
        /// Set in InitApp and used again in OnStart, which runs after the constructor.
        /// </summary>
        private ILoggingService _loggingService;  
        /// <summary>
        /// NLog logger named after this class, used for local startup logging.
        /// </summary>
        private ILogger _localLogService;


        public static bool IsUserLoggedIn { get; set; }
        public App()
        {
            InitializeComponent();
            
            // Runs before any navigation starts, so the services are resolved before they are
            // needed.
            InitApp();


           

            if (Device.RuntimePlatform == Device.UWP)
            {

            // UWP starts navigation here; OnStart's check excludes UWP, so no platform starts it
            // twice.
            InitNavigation();

            }

            Analytics.TrackEvent("Successfully Started.");

        }


        private Task InitNavigation()
        {
            var navigationService = ViewModelLocator.Resolve<INavigationService>();
            return navigationService.InitializeAsync();
        }

        private void InitApp()
        {
            _settingsService = ViewModelLocator.Resolve<ISettingsService>();
            _loggingService = ViewModelLocator.Resolve<ILoggingService>();

            _localLogService = LogManager.GetCurrentClassLogger();
            _localLogService.Info("App started");        
        }

        

        protected override void OnStart()
        {
            base.OnStart();


            
            AppCenter.Start("android={android-app-secret};" + "ios={ios-app-secret};", typeof(Analytics), typeof(Crashes));
            // Non-UWP platforms start navigation only after App Center has started.
            if (Device.RuntimePlatform != Device.UWP)
            {
                InitNavigation();

            }
                
            

            


            _loggingService.LogInfo("Successfully started.", true);
            

      
            
            
     
            base.OnResume();
         
        
        }
       

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
