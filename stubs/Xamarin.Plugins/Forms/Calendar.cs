// Stand-in for Xamarin.Plugin.Calendar: the Calendar control (days to tap, the selected day's events through EventTemplate) and its EventCollection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Enums;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Enums
{
    public enum WeekLayout { Week, TwoWeek, Month }
}

namespace Xamarin.Plugin.Calendar.Models
{
    /// <summary>The events of each day: keys compare by date only.</summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public EventCollection() : base(new DateOnlyComparer()) { }

        class DateOnlyComparer : IEqualityComparer<DateTime>
        {
            public bool Equals(DateTime x, DateTime y) => x.Date == y.Date;
            public int GetHashCode(DateTime obj) => obj.Date.GetHashCode();
        }
    }
}

namespace Xamarin.Plugin.Calendar.Controls
{
    /// <summary>
    /// Shows the weeks of the shown date (Day/Month/Year) as the layout says: "&lt;" and "&gt;" move by that span, the month and
    /// year between them; one button per day (AutomationId yyyy-MM-dd, text its number, " •" when it has events); under them the
    /// selected date and its events, each made from EventTemplate with the event as BindingContext. Tapping a day selects it.
    /// </summary>
    public class Calendar : ContentView
    {
        static BindableProperty Create(string name, Type type, object value) => BindableProperty.Create(name, type, typeof(Calendar), value, propertyChanged: (b, o, n) => ((Calendar)b).Build());
        public static readonly BindableProperty DayProperty = Create(nameof(Day), typeof(int), DateTime.Today.Day);
        public static readonly BindableProperty MonthProperty = Create(nameof(Month), typeof(int), DateTime.Today.Month);
        public static readonly BindableProperty YearProperty = Create(nameof(Year), typeof(int), DateTime.Today.Year);
        public static readonly BindableProperty CultureProperty = Create(nameof(Culture), typeof(CultureInfo), CultureInfo.CurrentCulture);
        public static readonly BindableProperty CalendarLayoutProperty = Create(nameof(CalendarLayout), typeof(WeekLayout), WeekLayout.Month);
        public static readonly BindableProperty EventsProperty = Create(nameof(Events), typeof(EventCollection), null);
        public static readonly BindableProperty SelectedDateProperty = Create(nameof(SelectedDate), typeof(DateTime?), null);
        public static readonly BindableProperty EventTemplateProperty = Create(nameof(EventTemplate), typeof(DataTemplate), null);

        public Calendar() { Build(); }

        public int Day { get => (int)GetValue(DayProperty); set => SetValue(DayProperty, value); }
        public int Month { get => (int)GetValue(MonthProperty); set => SetValue(MonthProperty, value); }
        public int Year { get => (int)GetValue(YearProperty); set => SetValue(YearProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public WeekLayout CalendarLayout { get => (WeekLayout)GetValue(CalendarLayoutProperty); set => SetValue(CalendarLayoutProperty, value); }
        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DataTemplate EventTemplate { get => (DataTemplate)GetValue(EventTemplateProperty); set => SetValue(EventTemplateProperty, value); }

        // Colours of the drawn calendar (this device draws none).
        public Color MonthLabelColor { get; set; }
        public Color YearLabelColor { get; set; }
        public Color EventIndicatorColor { get; set; }
        public Color EventIndicatorSelectedColor { get; set; }
        public Color DaysTitleColor { get; set; }
        public Color DeselectedDayTextColor { get; set; }
        public Color OtherMonthDayColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public Color SelectedDayBackgroundColor { get; set; }
        public Color SelectedDateColor { get; set; }
        public Color SelectedTodayTextColor { get; set; }
        public Color TodayOutlineColor { get; set; }
        public Color TodayFillColor { get; set; }
        public Color TodayTextColor { get; set; }

        DateTime ShownDate => new DateTime(Year, Math.Clamp(Month, 1, 12), Math.Clamp(Day, 1, DateTime.DaysInMonth(Year, Math.Clamp(Month, 1, 12))));

        void Show(DateTime date) { Year = date.Year; Month = date.Month; Day = date.Day; }

        void Move(int direction) => Show(CalendarLayout == WeekLayout.Month ? ShownDate.AddMonths(direction) : ShownDate.AddDays(direction * (CalendarLayout == WeekLayout.Week ? 7 : 14)));

        void Build()
        {
            if (Culture == null) return;
            var shown = ShownDate;
            var first = CalendarLayout == WeekLayout.Month ? new DateTime(shown.Year, shown.Month, 1) : shown;
            first = first.AddDays(-(((int)first.DayOfWeek - (int)Culture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
            var last = CalendarLayout == WeekLayout.Month ? new DateTime(shown.Year, shown.Month, 1).AddMonths(1).AddDays(-1)
                : first.AddDays(CalendarLayout == WeekLayout.Week ? 6 : 13);

            var previous = new Button { Text = "<", AutomationId = "calendarPrevious" };
            previous.Clicked += (s, e) => Move(-1);
            var next = new Button { Text = ">", AutomationId = "calendarNext" };
            next.Clicked += (s, e) => Move(1);
            var layout = new StackLayout();
            layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { previous, new Label { Text = shown.ToString("MMMM yyyy", Culture) }, next } });
            for (var week = first; week <= last; week = week.AddDays(7))
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                for (var day = week; day < week.AddDays(7); day = day.AddDays(1))
                {
                    var date = day;
                    var button = new Button { Text = date.Day + (Events?.ContainsKey(date) == true ? " •" : ""), AutomationId = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
                    button.Clicked += (s, e) => SelectedDate = date;
                    row.Children.Add(button);
                }
                layout.Children.Add(row);
            }
            if (SelectedDate is DateTime selected)
            {
                layout.Children.Add(new Label { Text = selected.ToString("d MMM yyyy", Culture) });
                if (EventTemplate != null && Events != null && Events.TryGetValue(selected, out var events))
                    foreach (var item in events)
                    {
                        var view = (View)EventTemplate.CreateContent();
                        view.BindingContext = item;
                        layout.Children.Add(view);
                    }
            }
            Content = layout;
        }
    }
}
