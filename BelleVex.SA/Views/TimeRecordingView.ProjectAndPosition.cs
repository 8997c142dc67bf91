/*
 * Keeps the time-recording page's project, date and duration controls in step with the current
 * record, checks a recorded position against a known one, and saves the record. Handlers are
 * detached while a control is set from code and reattached afterwards, so a value written by the
 * page does not fire the page's own change handlers. Save asks the user before forcing a record
 * the manager declines.
 */
using BelleVex.SA.Common.Services.Abstractions;
using BelleVex.SA.Logic;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRecordingView : ContentPage
    {
        public TimeRecordingView()
        {
            InitializeComponent();
            // The subscription is made after InitializeComponent, since projectControl exists only
            // once the XAML is loaded.
            projectControl.SelectedProjectChanged += ProjectControl_SelectedProjectChanged;
        }

        private void TimeRecord_ProjectChanged()
        {
            projectControl.SelectedProjectChanged -= ProjectControl_SelectedProjectChanged;
            // Unsubscribed around this assignment so that copying the record's project into the
            // control does not run the selection handler.
            projectControl.SelectedProject = TimeRecord.Project;
            projectControl.SelectedProjectChanged += ProjectControl_SelectedProjectChanged;
        }

        private void TimeRecord_RecordTimeChanged()
        {
            SetControlValue(startDateControl, RecordDate.StartDate);
            SetControlValue(endDateControl, RecordDate.EndDate);
        }

        private void ProjectControl_SelectedProjectChanged(object sender, EventArgs e)
        {
        }

        private static async Task<bool> CheckCoordinates(Xamarin.Essentials.Location currentPosition, Location location)
        {
            // The device position is copied into a Location so that Distance can compare it with
            // the stored one.
            Location lc = new Location
            {
                Latitude = currentPosition.Latitude,
                Longitude = currentPosition.Longitude
            };

            if (location == null)
            {
                // With no known position there is nothing to compare, so the record is accepted.
                return true;
            }
            else if (location.Distance(lc) > 250)
            {
                // The distance is compared against 250, which the message reports in metres; the
                // first recognised button decides the result.
                foreach (string value in await Services.GetResolver().Resolve<IMessages>().ShowMessage($"Position errone", $"Il semblerait que cette prestations ait été réalisé à une distance trop grande du bureau, la Position de l'enregistrement est à {location.Distance(lc)}m de la position connue pour le salarié.", new string[] { "Confirmer", "Editer" }))
                {
                    switch (value)
                    {
                        case "Confirmer":
                            return true;
                        case "Editer":
                            return false;
                    }
                }
            }

            // Reached when the distance is within range or no returned value matched either
            // button.
            return true;
        }

        private void DateControl_DurationChanged(object sender, EventArgs e)
        {
            // The duration is shown as a time of day on DateTime.MinValue; a 1h30 span becomes
            // 01:30 on that date, and the control is written only when it differs.
            if (!DateTime.MinValue.Add(RecordDate.TimeSpan).Equals(endDateControl.Value))
            {
                endDateControl.PropertyChanged -= EndDateControl_PropertyChanged;
                endDateControl.Value = DateTime.MinValue.Add(RecordDate.TimeSpan);
                endDateControl.PropertyChanged += EndDateControl_PropertyChanged;
            }

            if (!RecordDate.TimeSpan.Equals(durationBox.Value))
            {
                durationBox.Increment -= DurationBox_Increment;
                durationBox.Decrement -= DurationBox_Decrement;
                durationBox.Value = RecordDate.TimeSpan;
                durationBox.Increment += DurationBox_Increment;
                durationBox.Decrement += DurationBox_Decrement;
            }
        }

        private async Task Save()
        {
            await Save(false);
        }

        private async Task Save(bool forceSaveIncoherentRecord)
        {
            // A declined save prompts the user; choosing force retries once with
            // forceSaveIncoherentRecord set to true.
            if (!TimeRecordManager.Get().Save(forceSaveIncoherentRecord)
                && await Services.GetResolver().Resolve<IMessages>().ShowMessage($"Un enregistrement potentiellement incohérent a été détecté, souhaitez vous forcer l'enregistrement ?", new string[] { ResourcesShared.ForceSave, ResourcesShared.Cancel } ) == ResourcesShared.ForceSave)
            {
                await Save(true);
            }
        }

        private void SetControlValue(TimePointControl control, DateTime date)
        {
            // Hidden or null controls are left unchanged.
            if (control != null && control.IsVisible)
            {
                control.PropertyChanged -= EndDateControl_PropertyChanged;
                control.Value = date;
                // Only the end-date control runs the end-date handler.
                if (control == endDateControl)
                {
                    control.PropertyChanged += EndDateControl_PropertyChanged;
                }
            }
        }
    }
}
