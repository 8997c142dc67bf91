// Stands in for Telerik UI for Xamarin's input controls: a calendar holding its appointments, a
// date picker and a rating, as plain Xamarin.Forms views holding the same properties and events.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class TelerikThemeStyles : ResourceDictionary
    {
    }

    public interface IAppointment
    {
        DateTime StartDate { get; }

        DateTime EndDate { get; }

        string Title { get; }

        string Detail { get; }

        Color Color { get; }

        bool IsAllDay { get; }
    }

    public class AppointmentTappedEventArgs : EventArgs
    {
        public AppointmentTappedEventArgs(IAppointment appointment)
        {
            this.Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    public enum CalendarViewMode
    {
        Month,
        Day,
        MultiDay,
    }

    public class DayViewSettings : BindableObject
    {
        public TimeSpan DayStartTime { get; set; }

        public TimeSpan DayEndTime { get; set; }

        public TimeSpan TimelineInterval { get; set; }

        public DataTemplate AppointmentContentTemplate { get; set; }
    }

    public class MultiDayViewSettings : DayViewSettings
    {
        public int VisibleDays { get; set; }

        public bool IsWeekendVisible { get; set; }

        public bool IsCurrentTimeIndicatorVisible { get; set; }
    }

    /// <summary>
    /// Lists its appointments in the order of their start, each as a row that can be tapped.
    /// </summary>
    public class RadCalendar : ContentView
    {
        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadCalendar), null, propertyChanged: (b, o, n) => ((RadCalendar)b).Watch(o as System.Collections.Specialized.INotifyCollectionChanged, n as System.Collections.Specialized.INotifyCollectionChanged));

        private readonly StackLayout rows = new StackLayout();

        public RadCalendar()
        {
            this.Content = this.rows;
        }

        private void Watch(System.Collections.Specialized.INotifyCollectionChanged oldItems, System.Collections.Specialized.INotifyCollectionChanged newItems)
        {
            if (oldItems != null) oldItems.CollectionChanged -= this.OnAppointmentsChanged;
            if (newItems != null) newItems.CollectionChanged += this.OnAppointmentsChanged;
            this.Show();
        }

        private void OnAppointmentsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => this.Show();

        private void Show()
        {
            this.rows.Children.Clear();
            foreach (var appointment in this.AppointmentsSource?.OfType<IAppointment>().OrderBy(x => x.StartDate).ToList() ?? new System.Collections.Generic.List<IAppointment>())
            {
                var row = new Label { Text = $"{appointment.StartDate:dd.MM. HH:mm}-{appointment.EndDate:HH:mm} {appointment.Title} ({appointment.Color.ToHex()})" };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => this.TapAppointment(appointment);
                row.GestureRecognizers.Add(tap);
                this.rows.Children.Add(row);
            }
        }

        /// <summary>
        /// MinDate and MaxDate only store values; nothing keeps DisplayDate or SelectedDate inside
        /// them, unlike Telerik's calendar, which limits navigation and selection to that range.
        /// </summary>
        public static readonly BindableProperty DisplayDateProperty = BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), DateTime.Today, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadCalendar)b).SelectionChanged?.Invoke(b, new Calendar.CalendarSelectionChangedEventArgs<object>(o, n)));

        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(RadCalendar), DateTime.MinValue);

        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(RadCalendar), DateTime.MaxValue);

        public event EventHandler<AppointmentTappedEventArgs> AppointmentTapped;

        public event EventHandler<Calendar.CalendarSelectionChangedEventArgs<object>> SelectionChanged;

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)this.GetValue(AppointmentsSourceProperty);
            set => this.SetValue(AppointmentsSourceProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)this.GetValue(DisplayDateProperty);
            set => this.SetValue(DisplayDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)this.GetValue(SelectedDateProperty);
            set => this.SetValue(SelectedDateProperty, value);
        }

        public DateTime MinDate
        {
            get => (DateTime)this.GetValue(MinDateProperty);
            set => this.SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)this.GetValue(MaxDateProperty);
            set => this.SetValue(MaxDateProperty, value);
        }

        /// <summary>
        /// ViewMode and both view settings only hold values; the appointment list looks the same in
        /// every mode, where Telerik's calendar switches between month, day and multi-day layouts.
        /// </summary>
        public CalendarViewMode ViewMode { get; set; }

        public DayViewSettings DayViewSettings { get; set; }

        public MultiDayViewSettings MultiDayViewSettings { get; set; }

        /// <summary>
        /// What a tap on an appointment does.
        /// </summary>
        public void TapAppointment(IAppointment appointment)
        {
            this.AppointmentTapped?.Invoke(this, new AppointmentTappedEventArgs(appointment));
        }
    }

    /// <summary>
    /// Has no content, so nothing appears on screen; Telerik's date picker shows the picked date
    /// and opens a picker when tapped.
    /// </summary>
    public class RadDatePicker : ContentView
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(RadDatePicker), null, BindingMode.TwoWay);

        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(RadDatePicker), DateTime.MinValue);

        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(RadDatePicker), DateTime.MaxValue);

        public DateTime? Date
        {
            get => (DateTime?)this.GetValue(DateProperty);
            set => this.SetValue(DateProperty, value);
        }

        public DateTime MinimumDate
        {
            get => (DateTime)this.GetValue(MinimumDateProperty);
            set => this.SetValue(MinimumDateProperty, value);
        }

        public DateTime MaximumDate
        {
            get => (DateTime)this.GetValue(MaximumDateProperty);
            set => this.SetValue(MaximumDateProperty, value);
        }

        public Thickness BorderThickness { get; set; }

        public ControlTemplate DisplayTemplate { get; set; }

        public ControlTemplate PlaceholderTemplate { get; set; }
    }

    /// <summary>
    /// Draws no shapes and only holds Value, where Telerik's rating shows filled shapes for it.
    /// </summary>
    public class RadShapeRating : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(RadShapeRating), 0d, BindingMode.TwoWay);

        public double Value
        {
            get => (double)this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }
    }
}

namespace Telerik.XamarinForms.Input.Calendar
{
    public class CalendarSelectionChangedEventArgs<T> : EventArgs
    {
        public CalendarSelectionChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
