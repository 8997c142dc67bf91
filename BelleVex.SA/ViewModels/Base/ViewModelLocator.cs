/*
 * Builds one Autofac container for the app and resolves view models and services from it. A static
 * constructor registers the view models, services and repositories before any static member is
 * used. Resolve<T> then serves code such as ViewModelBase. The AutoWireViewModel attached property
 * lets a XAML view find its view model by naming convention and set it as its BindingContext.
 * Types marked SingleInstance are shared for the app's lifetime, while the rest get a new instance
 * on each resolve, which is Autofac's default.
 */
using System;
using System.Globalization;
using System.Reflection;
using BelleVex.SA.Configuration;
using BelleVex.SA.Services.Dialog;
using BelleVex.SA.Services.JwtService;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Navigation;
using BelleVex.SA.Services.Notification;
using BelleVex.SA.Services.Request;
using BelleVex.SA.Services.Settings;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using Autofac;
using AutoMapper;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels.Base
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Built once in the static constructor and only read afterwards.
        /// </summary>
        private static IContainer _container;

        /// <summary>
        /// Attached bool with default false; a change of its value on a view triggers
        /// OnAutoWireViewModelChanged, which does the lookup.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        public static bool UseMockService { get; set; }

        static ViewModelLocator()
        {
            // The static constructor runs once, before the first access to any static member, so
            // the container exists before Resolve or auto-wiring is used.
            ContainerBuilder builder = new ContainerBuilder();

            // ViewModels
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<AboutViewModel>();
            builder.RegisterType<CustomerDetailsViewModel>();
            builder.RegisterType<CustomersViewModel>();
            builder.RegisterType<HomeViewModel>();
            builder.RegisterType<SettingsViewModel>();
            builder.RegisterType<StaffViewModel>();
            builder.RegisterType<StaffDetailsViewModel>();
            builder.RegisterType<TimeRecordingViewModel>();
            builder.RegisterType<CalendarViewModel>();
            builder.RegisterType<ExternalDocumentsViewModel>();
            builder.RegisterType<ExternalDocumentDetailsViewModel>();
            builder.RegisterType<TicketsViewModel>();
            builder.RegisterType<GroupTicketsViewModel>();
            builder.RegisterType<TicketDetailsViewModel>();
            builder.RegisterType<SkiRacesViewModel>();
            builder.RegisterType<SkiRaceDetailsViewModel>();
            builder.RegisterType<TicketLevelsViewModel>();
            builder.RegisterType<UserRequestsViewModel>();
            builder.RegisterType<UserRequestDetailsViewModel>();
            builder.RegisterType<CustomViewModel>();
            builder.RegisterType<TeamNotificationsViewModel>();
            builder.RegisterType<TeamNotificationDetailsViewModel>();

            // Services
            builder.RegisterType<DialogService>().As<IDialogService>();
            // Settings and sync are single shared instances, so every consumer sees the same
            // state; the other services are created anew per resolve.
            builder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
            builder.RegisterType<NavigationService>().As<INavigationService>();
            builder.RegisterType<RequestService>().As<IRequestService>();
            builder.RegisterType<LoggingService>().As<ILoggingService>();
            builder.RegisterType<SyncService>().As<ISyncService>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>();

            // Repositories
            builder.RegisterType<DataContext>();
            builder.RegisterType<CustomerRepository>().SingleInstance();
            builder.RegisterType<DateRepository>().SingleInstance();
            builder.RegisterType<ExternalDocumentRepository>().SingleInstance();
            builder.RegisterType<GroupAssignmentRepository>().SingleInstance();
            builder.RegisterType<SkiRaceRepository>().SingleInstance();
            builder.RegisterType<SkiRaceAttendeeRepository>().SingleInstance();
            builder.RegisterType<StaffRepository>().SingleInstance();
            builder.RegisterType<TicketFeedbackRepository>().SingleInstance();
            builder.RegisterType<TicketLevelRepository>().SingleInstance();
            builder.RegisterType<TicketRepository>().SingleInstance();
            builder.RegisterType<TimeRecordingRepository>().SingleInstance();
            builder.RegisterType<TimeRecordingTicketItemRepository>().SingleInstance();
            builder.RegisterType<TimeRecordingTimeItemRepository>().SingleInstance();
            builder.RegisterType<ValueListRepository>().SingleInstance();
            builder.RegisterType<UserRequestRepository>().SingleInstance();
            builder.RegisterType<DispositionRepository>().SingleInstance();
            builder.RegisterType<TeamNotificationRepository>().SingleInstance();

            // Services
            builder.RegisterType<JwtSecurityService>().As<IJwtSecurityService>();
            // A prebuilt mapper instance is registered, so the mapping configuration runs once
            // here and the same object is handed out each time.
            builder.RegisterInstance<IMapper>(new AutoMapperConfiguration().Configure()).As<IMapper>();

            _container = builder.Build();
        }

        /// <summary>
        /// Autofac throws if T was not registered above.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only an Element can take a BindingContext; other bindables are ignored.
            if (!(bindable is Element view))
            {
                return;
            }

            var viewType = view.GetType();
            // Example: a view of type BelleVex.SA.Views.LoginView becomes
            // BelleVex.SA.ViewModels.LoginView. The format below appends Model plus the assembly
            // name, giving BelleVex.SA.ViewModels.LoginViewModel in the view's own assembly.
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(
                CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

            // Type.GetType returns null when no such type exists, so a view without a matching
            // view model keeps its current BindingContext.
            var viewModelType = Type.GetType(viewModelName);
            if (viewModelType == null)
            {
                return;
            }

            // Resolving through the container supplies the view model's constructor dependencies;
            // the type must be registered above or Autofac throws.
            var viewModel = _container.Resolve(viewModelType);
            view.BindingContext = viewModel;
        }
    }
}
