using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;
using BelleVex.SA.Models;
using System.Globalization;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarView_Backup : ContentPage
    {
        #region Constructor
        /// <summary>
        /// Code-behind only forwards calendar events to the view model wired by ViewModelLocator;
        /// it does nothing until BindingContext is a CalendarViewModel_Backup.
        /// </summary>
        public CalendarView_Backup() {

            InitializeComponent();
            // Keeps the app bar row clear of the iOS notch and status bar.
            On<iOS>().SetUseSafeArea(true);
        }
        #endregion

        #region EventHandler
        private void OnAppointmentSelected(object sender, Telerik.XamarinForms.Input.AppointmentTappedEventArgs e)
        {
            // Check if tapped item is form the type of the Appointment model class
            if (e.Appointment is Appointment tappedAppointment)
            {
                // show the tapped appointment in the popup of the vm
                if (BindingContext is CalendarViewModel_Backup vm)
                {
                    // Set the appointment before the flag so the popup never opens bound to the
                    // previous appointment.
                    vm.SelectedAppointment = tappedAppointment;
                    vm.SelectedAppointmentVisible = true;
                }
            }
        }

        /// <summary> When the selected date was changed, the view model makes sure its current date is up to date.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnSelectionChanged(object sender, Telerik.XamarinForms.Input.Calendar.CalendarSelectionChangedEventArgs<object> e)
        {
                // Both the calendar's SelectedDate and DisplayDate write CurrentDate two-way, so
                // this can run after the view model already changed it.
                if (BindingContext is CalendarViewModel_Backup vm)
                {
                        await vm.EnsureCurrentDate();

                }
        }
        #endregion
    }
}
