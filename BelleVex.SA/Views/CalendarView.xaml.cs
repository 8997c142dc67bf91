/*
 * Code-behind for a calendar page that loads its compiled XAML, keeps iOS content inside the safe
 * area, and hands a tapped appointment to the bound CalendarViewModel.
 */
using System;

using BelleVex.SA.Models;
using BelleVex.SA.ViewModels;
using BelleVex.SA.ViewModels.Base;

using Telerik.XamarinForms.Input;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views {
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class CalendarView : ContentPage {
        #region Constructors

        public CalendarView( ) {
            this.InitializeComponent( );
            this.On<iOS>( ).SetUseSafeArea( true );
        }

        #endregion

        #region Methods

        private void OnAppointmentSelected( Object sender, AppointmentTappedEventArgs e ) {
            // Taps on anything other than a Models.Appointment are ignored, as are taps when the
            // binding context is not a CalendarViewModel.
            if ( e.Appointment is Models.Appointment appointment) {
                if ( this.BindingContext is CalendarViewModel vm ) {
                    vm.SelectedAppointment = appointment;
                    vm.SelectedAppointmentVisible = true;
                }
            }

        }

        #endregion
    }
}
