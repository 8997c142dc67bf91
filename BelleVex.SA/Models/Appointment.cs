/*
 * Calendar entry model that turns a ticket, a disposition or a group assignment into one bindable
 * appointment with start, end, title, colour, all-day flag and a multi-line detail text. Each
 * constructor fills the same properties from its source, and every property setter raises
 * PropertyChanged through OnPropertyChanged so bound views refresh. Colours come from fixed RGBA
 * constants, except that a disposition may carry its own hex colour, parsed by FromHex with a
 * fallback.
 */
using System;
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Localization;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace BelleVex.SA.Models
{
    public class Appointment : IAppointment, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Only the ticket constructor sets TicketUuid and only the group-assignment constructor
        /// sets GroupAssignmentUuid, so at most one of the two is filled.
        /// </summary>
        string _ticketUuid;
        string _groupAssignmentUuid;

        private AppointmentType _itemType;
        /// <summary>
        /// The setter is private, so the type is fixed by the constructor that built the object.
        /// </summary>
        public AppointmentType ItemType
        {
            get { return _itemType; }
            private set { _itemType = value; OnPropertyChanged(); }
        }
        public string TicketUuid
        {
            get { return _ticketUuid; }
            set { _ticketUuid = value; OnPropertyChanged(); }
        }
        public string GroupAssignmentUuid
        {
            get { return _groupAssignmentUuid; }
            set { _groupAssignmentUuid = value; OnPropertyChanged(); }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; OnPropertyChanged(); }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChanged(); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        private Color _color;
        public Color Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(); }
        }

        private bool _isAllDay;
        public bool IsAllDay
        {
            get { return _isAllDay; }
            set { _isAllDay = value; OnPropertyChanged(); }
        }

        private string _detail;
        public string Detail
        {
            get { return _detail; }
            set { _detail = value; OnPropertyChanged(); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        static readonly Color _activityColor = Color.FromRgba(147, 31, 171, 255);
        static readonly Color _courseColor = Color.FromRgba(31, 171, 74, 255);
        static readonly Color _reservationColor = Color.FromRgba(200, 168, 37, 255);
        static readonly Color _dispositionColor = Color.FromRgba(147, 31, 171, 255);

        /// <summary>
        /// A missing start or end becomes DateTime.MinValue. Detail is built line by line with
        /// CRLF: the ticket name, then the paid or not-paid label, with " / " and the
        /// instructor-request label appended when the ticket's InstructorRequestId equals userId.
        /// Meeting point, meeting time and level code each add a line only when non-empty, and the
        /// person count always closes it, e.g. three persons give a last line of "3 PAX".
        /// </summary>
        public Appointment(Ticket ticket, Common.Entities.Date date, string userId)
        {
            StartDate = date.Start ?? DateTime.MinValue;
            EndDate = date.End ?? DateTime.MinValue;
            Title = ticket.CustomerName;
            Color = _reservationColor;
            IsAllDay = false;
            // A ticket counts as paid only when IsPayed has a value greater than zero; null or
            // zero shows the not-paid label.
            Detail = ticket.Name + "\r\n" + (ticket.IsPayed.HasValue && ticket.IsPayed > 0 ? AppResources.label_Payed : AppResources.label_NotPayed);
            Detail = Detail + (ticket.InstructorRequestId == userId ? " / " + AppResources.label_InstructorRequest : "");
            Detail = Detail + (!string.IsNullOrEmpty(ticket.MeetingPoint) ? "\r\n" + AppResources.label_MeetingPoint + ": " + ticket.MeetingPoint : "");
            Detail = Detail + (!string.IsNullOrEmpty(ticket.MeetingTime) ? "\r\n" + AppResources.label_MeetingTime + ": " + ticket.MeetingTime : "");
            Detail = Detail + (!string.IsNullOrEmpty(ticket.LevelCode) ? "\r\n" + AppResources.label_PerformanceGroup + ": " + ticket.LevelCode : "");
            Detail = Detail + "\r\n" + ticket.PersonCount + " PAX";
            ItemType = AppointmentType.Ticket;
            TicketUuid = ticket.UUID;
        }

        /// <summary>
        /// Notes and Level each add a line ending in CRLF only when non-empty. MeetingPoint is
        /// appended unchecked, and a null value adds nothing because C# string concatenation treats
        /// null as empty.
        /// </summary>
        public Appointment(Disposition disposition)
        {
            StartDate = disposition.TimeStart ?? DateTime.MinValue;
            EndDate = disposition.TimeEnd ?? DateTime.MinValue;
            Title = disposition.Name;
            Color = FromHex(disposition.CalendarColor, _dispositionColor);
            IsAllDay = false;
            Detail = "";
            if (!string.IsNullOrEmpty(disposition.Notes))
            {
                Detail = Detail + disposition.Notes + "\r\n";
            }
            if (!string.IsNullOrEmpty(disposition.Level))
            {
                Detail = Detail + disposition.Level + "\r\n";
            }
            Detail = Detail + disposition.MeetingPoint;
            ItemType = AppointmentType.Disposition;
        }

        /// <summary>
        /// Accepts only the seven-character "#RRGGBB" form: the leading '#' is stripped and the six
        /// hex digits go to Color.FromHex, so "#1FAB4A" passes "1FAB4A". Null, any other length, a
        /// missing '#' or an exception during parsing all return defaultColor.
        /// </summary>
        private Color FromHex(string hex, Color defaultColor)
        {
            Color color = defaultColor;
            try
            {
                if (hex != null && hex.Length == 7 && hex.Substring(0, 1) == "#")
                {
                    color = Color.FromHex(hex.Substring(1));
                }
            }
            catch (Exception) { }
            return color;
        }

        /// <summary>
        /// Start and end join the calendar day of Date with the hour, minute and second of
        /// TimeStart or TimeEnd. If Date is null, or one of the times is null, that date stays at
        /// the DateTime default.
        /// </summary>
        public Appointment(GroupAssignment groupAssignment)
        {
            if (groupAssignment.Date != null)
            {
                if(groupAssignment.TimeStart != null)
                {
                    StartDate = new DateTime(groupAssignment.Date.Value.Year, groupAssignment.Date.Value.Month, groupAssignment.Date.Value.Day, groupAssignment.TimeStart.Value.Hour, groupAssignment.TimeStart.Value.Minute, groupAssignment.TimeStart.Value.Second);
                }
                if (groupAssignment.TimeEnd != null)
                {
                    EndDate = new DateTime(groupAssignment.Date.Value.Year, groupAssignment.Date.Value.Month, groupAssignment.Date.Value.Day, groupAssignment.TimeEnd.Value.Hour, groupAssignment.TimeEnd.Value.Minute, groupAssignment.TimeEnd.Value.Second);
                }
            }
            Title = groupAssignment.Name;
            Color = _courseColor;
            IsAllDay = false;
            Detail = groupAssignment.Description;
            GroupAssignmentUuid = groupAssignment.UUID;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name; the null-conditional call skips
        /// raising when nobody has subscribed, as during construction.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));

        public enum AppointmentType
        {
            Ticket,
            Disposition
        }
    }
}
