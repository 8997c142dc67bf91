using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using FFImageLoading.Forms.Platform;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Notification;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Android;
using Platform = ZXing.Net.Mobile.Forms.Android.Platform;

namespace BelleVex.SA.Droid
{
    /// <summary>
    /// Locked to portrait. Orientation and screen size changes are handled without recreating the
    /// activity.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/Theme.Main", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        //application context for initializing sqlite and other stuff
        internal static Context CurrentContext { get; private set; }
        internal static readonly string MSG_BODY = "body";
        internal static readonly string MSG_TITLE = "title";
        internal static readonly string CHANNEL_ID = "PRIVARIA_Channel";
        internal static readonly int NOTIFICATION_ID = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The application context outlives this activity, so it stays usable after the
            // activity is recreated.
            MainActivity.CurrentContext = base.ApplicationContext;
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Registered before the rest of start-up so that failures during initialization are
            // also reported. ExceptionObject may not be an Exception, in which case null is passed
            // on.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            //create a notification channel even though we wont use it for now, FCM requires one
            CreateNotificationChannel();
            //if Play Services isnt available, wont be able to use FGM for push
            IsPlayServicesAvailable();
            // Forces the light theme whatever the system's dark mode setting.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            //Forms things
            Acr.UserDialogs.UserDialogs.Init(() => this);
            // Forms must be initialized before the ZXing, Maps and image renderers and before
            // LoadApplication.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Platform.Init();
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();

            InitializeNLog();
            LoadApplication(new App());
        }

        protected override void OnDestroy()
        {
            // The handlers registered in OnCreate are static events, which would keep this
            // activity alive and report each error once more for every recreated activity.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            base.OnDestroy();
        }

        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            Crashes.TrackError(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Crashes.TrackError(e.ExceptionObject as Exception);
        }

        protected override void OnStart()
        {
            base.OnStart();
            //camera and location permissions needed
            ActivityCompat.RequestPermissions(this, new[] {
                Android.Manifest.Permission.AccessFineLocation,
                Android.Manifest.Permission.Camera
            }, 1);

            ManagePush(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            ManagePush(intent);
        }

        //handle permission responses so that calls dont crash
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Both Essentials and PermissionsHandler get every result, whatever the request code.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        //createa a notification channel, even though we wont be using it for now, FCM requires this
        private void CreateNotificationChannel()
        {
            // Notification channels only exist from Android 8.0 (API 26); older versions need
            // none.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };
            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        //put the message contents in a string for later consumption when a push is received
        private void ManagePush(Intent intent)
        {
            //we only push from context where app is open or in background, so will always be a bounding bundle
            if (intent != null && intent.Extras != null)
            {
                string notificationBody = intent.Extras.GetString(MSG_BODY, string.Empty);
                string notificationTitle = intent.Extras.GetString(MSG_TITLE, string.Empty);

                // Only a non-empty body triggers the in-app message; the title may be empty.
                if (!string.IsNullOrEmpty(notificationBody))
                {
                    // The body and title were copied into locals above, so the delayed call
                    // doesn't read the intent's extras. The timer runs once after one second
                    // because the callback returns false.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        DependencyService.Get<INotificationService>().ShowPush(notificationBody, notificationTitle);

                        return false;
                    });

                    intent.RemoveExtra(MSG_BODY);
                    intent.RemoveExtra(MSG_TITLE);

                    // Clears all of this app's notifications from the tray once the message has
                    // been taken in-app.
                    NotificationManagerCompat.From(this).CancelAll();
                }
            }
        }

        //check if google play is available, or app will behave erratically
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                // On an error the user can resolve, the activity stays open. Otherwise it is
                // finished, though the rest of OnCreate still runs.
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Finish();
                }

                return false;
            }

            return true;
        }

        //this is needed so I can fire a timer
        private void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Android.OS.Handler(Looper.MainLooper);

            void handlerCallback()
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }

                handler.Dispose();
                handler = null;
            }

            handler.PostDelayed(handlerCallback, (long)interval.TotalMilliseconds);
        }

        //start the file based logging service
        private void InitializeNLog()
        {
            var assembly = GetType().Assembly;
            new LocalLogService().Initialize(assembly);
        }
    }
}
