/*
 * Builds the user-request details page in code: a header row with back and save buttons, two
 * status labels, then five record sections whose visibility follows the view model's Show flags.
 * Controls bind two-way to UserRequest fields, and most are enabled by AllowEdit. On appearing,
 * the view model's AppearingCommand runs.
 */
using Autofac;

using BelleVex.SA.ViewModels;
using BelleVex.SA.Common.Enums;

using System;
using System.ComponentModel;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    public partial class UserRequestDetailsView : ContentPage
    {
        /// <summary>
        /// Resources must be set before the back button reads its icon resource, or that lookup
        /// fails.
        /// </summary>
        private void InitializeComponent()
        {
            Appearing += OnPageAppearing;
            this.SetBinding(IsBusyProperty, nameof(UserRequestDetailsViewModel.IsBusy));

            var listTypeLabel = new Label();
            listTypeLabel.SetBinding(Label.TextProperty, "UserRequest.ListType");

            Resources = new ResourceDictionary { MergedDictionaries = { new Resources.AppResources() } };
            var backButton = new Button { Text = (string)Resources["BackButtonIcon"] };
            backButton.SetBinding(Button.CommandProperty, nameof(UserRequestDetailsViewModel.AppBarLeftButtonCommand));

            var saveButton = new Button { Text = Localization.AppResources.btt_Save };
            saveButton.SetBinding(Button.CommandProperty, nameof(UserRequestDetailsViewModel.SaveCommand));
            saveButton.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.AllowEdit));

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "UserRequest.Status");

            var statusDetailLabel = new Label();
            statusDetailLabel.SetBinding(Label.TextProperty, "UserRequest.Status");

            var absenceBeginPicker = CreateDatePicker("UserRequest.AbsenceBegin");
            var absenceEndPicker = CreateDatePicker("UserRequest.AbsenceEnd");

            var timeOfDayPicker = new Picker();
            timeOfDayPicker.SetBinding(Picker.ItemsSourceProperty, nameof(UserRequestDetailsViewModel.AllTimesOfDay));
            timeOfDayPicker.SetBinding(Picker.SelectedItemProperty, "UserRequest.AbsenceTimeOfDay", BindingMode.TwoWay);
            timeOfDayPicker.SetBinding(IsEnabledProperty, nameof(UserRequestDetailsViewModel.AllowEdit));

            var absenceRecord = new StackLayout
            {
                Children =
                {
                    absenceBeginPicker,
                    absenceEndPicker,
                    timeOfDayPicker,
                    CreateNotesEditor(true)
                }
            };
            absenceRecord.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowAbsenceRecord));

            var ticketExtensionRecord = new StackLayout
            {
                Children =
                {
                    CreateDatePicker("UserRequest.TicketExtensionBegin"),
                    CreateDatePicker("UserRequest.TicketExtensionEnd"),
                    CreateNotesEditor(true)
                }
            };
            ticketExtensionRecord.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowTicketExtensionRecord));

            var ticketDataRecord = new StackLayout
            {
                Children =
                {
                    CreateNotesEditor(false)
                }
            };
            ticketDataRecord.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowTicketDataRecord));

            // The customer data and ski race records, with what the view model offers for them.
            var levelPicker = new Picker { Title = Localization.AppResources.label_UserRequestLevel };
            levelPicker.SetBinding(Picker.ItemsSourceProperty, nameof(UserRequestDetailsViewModel.AllLevelInfos));
            levelPicker.SetBinding(Picker.SelectedItemProperty, nameof(UserRequestDetailsViewModel.SelectedLevelInfo), BindingMode.TwoWay);
            levelPicker.SetBinding(IsEnabledProperty, nameof(UserRequestDetailsViewModel.AllowEdit));
            var customerDataRecord = new StackLayout
            {
                Children =
                {
                    CreateEntry(Localization.AppResources.label_UserRequestMobile1, "UserRequest.CustomerDataMobile1", nameof(UserRequestDetailsViewModel.AllowEdit)),
                    CreateEntry(Localization.AppResources.label_UserRequestMobile2, "UserRequest.CustomerDataMobile2", nameof(UserRequestDetailsViewModel.AllowEdit)),
                    CreateEntry(Localization.AppResources.label_UserRequestMobile3, "UserRequest.CustomerDataMobile3", nameof(UserRequestDetailsViewModel.AllowEdit)),
                    levelPicker,
                    CreateNotesEditor(true)
                }
            };
            customerDataRecord.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowCustomerDataRecord));

            var skiRaceAdd = new Label { Text = Localization.AppResources.label_UserRequestSkiRaceAdd };
            skiRaceAdd.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowSkiRaceAdd));
            var skiRaceRemove = new Label { Text = Localization.AppResources.label_UserRequestSkiRaceRemove };
            skiRaceRemove.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowSkiRaceRemove));
            var skiRaceRecord = new StackLayout
            {
                Children =
                {
                    skiRaceAdd,
                    skiRaceRemove,
                    CreateEntry(Localization.AppResources.label_UserRequestSkiRaceCustomer, "UserRequest.CustomerName", nameof(UserRequestDetailsViewModel.AllowEditCustomerName)),
                    CreateNotesEditor(true)
                }
            };
            skiRaceRecord.SetBinding(IsVisibleProperty, nameof(UserRequestDetailsViewModel.ShowSkiRaceRecord));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { backButton, listTypeLabel, saveButton }
                        },
                        statusLabel,
                        statusDetailLabel,
                        absenceRecord,
                        ticketExtensionRecord,
                        ticketDataRecord,
                        customerDataRecord,
                        skiRaceRecord
                    }
                }
            };
        }

        private Entry CreateEntry(string placeholder, string path, string enabledPath)
        {
            var entry = new Entry { Placeholder = placeholder };
            entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
            entry.SetBinding(IsEnabledProperty, enabledPath);
            return entry;
        }

        private RadDatePicker CreateDatePicker(string path)
        {
            var picker = new RadDatePicker();
            picker.SetBinding(RadDatePicker.DateProperty, path, BindingMode.TwoWay);
            picker.SetBinding(IsEnabledProperty, nameof(UserRequestDetailsViewModel.AllowEdit));
            return picker;
        }

        /// <summary>
        /// Every editor binds the same Notes path, so all sections share one value; passing false
        /// leaves it always enabled.
        /// </summary>
        private Editor CreateNotesEditor(bool bindAllowEdit)
        {
            var editor = new Editor();
            editor.SetBinding(Editor.TextProperty, "UserRequest.Notes", BindingMode.TwoWay);
            if (bindAllowEdit)
            {
                editor.SetBinding(IsEnabledProperty, nameof(UserRequestDetailsViewModel.AllowEdit));
            }
            return editor;
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            // A binding context of another type, or no command, makes this do nothing.
            var command = (BindingContext as UserRequestDetailsViewModel)?.AppearingCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
