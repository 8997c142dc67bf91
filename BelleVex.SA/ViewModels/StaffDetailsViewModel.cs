/*
 * Shows one staff member and lets the user call, text or email them, or copy a value to the
 * clipboard, through the messaging and clipboard plugins. The member arrives as navigation data in
 * InitializeAsync; each time the view appears it is read again from the local staff repository by
 * UUID. Each contact action checks that the needed field is present and that the device can
 * perform the action, and otherwise shows an alert. The contact actions read StaffMember directly,
 * so they need it to be set before they run.
 */
using FFImageLoading.Forms;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using Plugin.Clipboard;
using Plugin.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class StaffDetailsViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Source used on each appearance to reload the member by UUID.
        /// </summary>
        private StaffRepository _staffRepository;
        private Staff _staffMember;

        #endregion Private fields

        #region Public fields

        public Staff StaffMember
        {
            get => _staffMember;
            set
            {
                _staffMember = value;
                // Raised on each assignment, so the view refreshes after InitializeAsync and after
                // every reload.
                OnPropertyChanged("StaffMember");
            }
        }

        #endregion Public fields

        #region Commands

        /// <summary>
        /// Command to execute the left app bar command
        /// </summary>
        public ICommand AppBarLeftButtonCommand { get; private set; }

        /// <summary>
        /// Command to call the selected staff member
        /// </summary>
        public ICommand CallPhoneCommand { get; private set; }

        /// <summary>
        /// Command to send Email to the selected staff member
        /// </summary>
        public ICommand SendEmailCommand { get; private set; }

        /// <summary>
        /// Command to send SMS to the selected staff member
        /// </summary>
        public ICommand SendSmsCommand { get; private set; }

        /// <summary>
        /// Command to copy text to the clipboard
        /// </summary>
        public ICommand CopyCommand { get; private set; }

        /// <summary>
        /// Command to execute when the view is appearing
        /// </summary>
        public ICommand AppearingCommand { get; private set; }

        #endregion

        /// <summary>
        /// Public constructor
        /// </summary>
        public StaffDetailsViewModel(StaffRepository staffRepository)
        {
            _staffRepository = staffRepository;
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppearingCommand = new Command(async () => await OnAppearingAsync());
            CallPhoneCommand = new Command(() => CallPhone());
            SendEmailCommand = new Command(() => SendEmail());
            SendSmsCommand = new Command(() => SendSms());
            // The parameter is the text the view binds to copy.
            CopyCommand = new Command(async (c) => await CopyAsync(c));
        }

        #region Overridden methods

        /// <summary>
        /// Initialises the local asynchronously.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            // Navigation data of any other type leaves StaffMember unchanged.
            if (navigationData is Staff staff)
            {
                // The assignment itself is wrapped in Task.Run.
                await Task.Run(() =>
                {
                    StaffMember = staff;
                });
            }
        }

        #endregion Overridden methods

        #region Private methods

        private async Task OnAppearingAsync()
        {
            // Without a member or with an empty UUID there is nothing to look up, so the current
            // member stays.
            if (StaffMember != null && !string.IsNullOrEmpty(StaffMember.UUID))
            {
                // The repository result replaces the whole member, so values stored since
                // navigation are shown.
                StaffMember = await _staffRepository.GetItemAsync(StaffMember.UUID);
            }
        }

        /// <summary>Send SMS message to staff member</summary>
        private void SendSms()
        {
            // An empty or null mobile number shows the no-mobile alert instead of opening the SMS
            // app.
            if (!string.IsNullOrEmpty(StaffMember.Mobile))
            {
                var smsMessenger = CrossMessaging.Current.SmsMessenger;
                // When the device cannot send SMS an alert is shown instead; alerts are started
                // with a discard and not awaited, so the method returns at once.
                if (smsMessenger.CanSendSms)
                    smsMessenger.SendSms(StaffMember.Mobile);
                else
                    _ = DialogService.ShowAlertAsync(AppResources.dia_NoSmsContract, AppResources.err_Title, AppResources.glo_Ok);
            }
            else
            {
                _ = DialogService.ShowAlertAsync(AppResources.dia_NoMobile, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        /// <summary>Copy text to clipboard</summary>
        private async Task CopyAsync(object obj)
        {
            // Only non-empty strings are copied; the alert shows the copied text with
            // msg_CopiedToClipboard as its title.
            if (obj is string text && !string.IsNullOrEmpty(text))
            {
                CrossClipboard.Current.SetText(text);
                await DialogService.ShowAlertAsync(text, AppResources.msg_CopiedToClipboard, AppResources.glo_Ok);
            }
        }

        /// <summary>Send Email to staff member</summary>
        private void SendEmail()
        {
            // Same pattern as SendSms: a missing address or a device unable to send email each
            // lead to their own alert.
            if (!string.IsNullOrEmpty(StaffMember.Email))
            {
                var emailMessenger = CrossMessaging.Current.EmailMessenger;
                if (emailMessenger.CanSendEmail)
                    emailMessenger.SendEmail(StaffMember.Email);
                else
                    _ = DialogService.ShowAlertAsync(AppResources.dia_NoEmailContract, AppResources.err_Title, AppResources.glo_Ok);
            }
            else
            {
                _ = DialogService.ShowAlertAsync(AppResources.dia_NoEmail, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        /// <summary>Call staff member</summary>
        private void CallPhone()
        {
            // Goes ahead when at least one of the two numbers is present.
            if (!string.IsNullOrEmpty(StaffMember.Phone) || !string.IsNullOrEmpty(StaffMember.Mobile))
            {
                var phoneMessenger = CrossMessaging.Current.PhoneDialer;
                if (phoneMessenger.CanMakePhoneCall)
                {
                    // Mobile wins when set. Example: Mobile empty and Phone set dials Phone; both
                    // set dials Mobile.
                    var number = string.IsNullOrEmpty(StaffMember.Mobile) ? StaffMember.Phone : StaffMember.Mobile;
                    phoneMessenger.MakePhoneCall(number);
                }
                else
                    _ = DialogService.ShowAlertAsync(AppResources.dia_NoPhoneContract, AppResources.err_Title, AppResources.glo_Ok);
            }
            else
            {
                // Reached only when both Phone and Mobile are empty or null.
                _ = DialogService.ShowAlertAsync(AppResources.dia_NoPhone, AppResources.err_Title, AppResources.glo_Ok);
            }
        }

        /// <summary>Navigates back to the previous page asynchronously</summary>
        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        #endregion Private methods
    }
}
